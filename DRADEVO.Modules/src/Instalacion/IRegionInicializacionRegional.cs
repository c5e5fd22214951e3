/*
 * Installation region with the regional-initialization model and a call that applies the regional
 * configuration for a given Region entity.
 */
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Instalacion
{
    public interface IRegionInicializacionRegional : IRegion
    {
        IModelInicializacionRegional ModelInicializacionRegional { get; }

        void InicializarConfiguracionRegional(Region region);
    }
}
