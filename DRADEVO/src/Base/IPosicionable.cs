/*
 * Gives an object a readable and settable integer position.
 */
namespace DRADEVO.Base
{
	public interface IPosicionable
	{
		int Posicion { get; set; }
	}
}
