/*
 * Installation region that exposes only the language-selection model.
 */
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Instalacion
{
    public interface IRegionSeleccionIdioma : IRegion
    {
        IModelIdioma ModelIdioma { get; }
    }
}
