/*
 * Shows the current step by its index, and IsInTopPosition picks where it is placed.
 */
namespace DRADEVO.Base
{
	public interface IStepInfoDisplay
	{
		bool IsInTopPosition { get; set; }
		void SetStep(int indexStep);
	}
}
