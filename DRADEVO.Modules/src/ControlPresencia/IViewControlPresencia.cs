/*
 * Describes the attendance view, with its controller and a method that shows its single region.
 */
using DRADEVO.Base;

namespace DRADEVO.Modules.ControlPresencia
{
    public interface IViewControlPresencia : IView, IRegion
    {
        IControllerControlPresencia Controller { get; }

        void ShowRegionControlPresencia();
    }
}
