/*
 * Installation region holding the system-initialization model and the parameterless call that runs
 * it.
 */
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Instalacion
{
    public interface IRegionInicializacionSistema : IRegion
    {
        IModelInicializacionSistema ModelInicializacionSistema { get; }

        void InicializarSistema();
    }
}
