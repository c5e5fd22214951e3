/*
 * Installation region that exposes only the country-selection model.
 */
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Instalacion
{
    public interface IRegionSeleccionPais : IRegion
    {
        IModelSeleccionPais ModelSeleccionPais { get; }
    }
}
