/*
 * Currency formatting data: decimal places, initials, and whether the initials go before the
 * amount.
 */
namespace DRADEVO.Base
{
	public interface IFormatMoneda
	{
		int Decimales { get; }

		string Iniciales { get; }

		bool MostrarInicialesDelante { get; }
	}
}
