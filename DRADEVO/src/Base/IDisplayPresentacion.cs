/*
 * Exposes a description display, plus Initialize and Dispose for its lifetime.
 */
namespace DRADEVO.Base
{
	public interface IDisplayPresentacion
	{
		IDescriptionDisplay DescriptionDisplay { get; }

		void Initialize();

		void Dispose();
	}
}
