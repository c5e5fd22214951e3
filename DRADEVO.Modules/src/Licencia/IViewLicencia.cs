/*
 * License view whose settable license region is displayed by ShowRegionLicencia.
 */
using DRADEVO.Base;

namespace DRADEVO.Modules.Licencia
{
    public interface IViewLicencia : IView, IRegion
    {
        IRegionLicencia RegionLicencia { get; set; }

        void ShowRegionLicencia();
    }
}
