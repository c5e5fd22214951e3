/*
 * Installation region that exposes only the demo-data selection model.
 */
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Instalacion
{
    public interface IRegionSeleccionDatosDemo : IRegion
    {
        IModelSeleccionDatosDemo ModelSeleccionDatosDemo { get; }
    }
}
