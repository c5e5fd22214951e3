/*
 * Installation region that exposes the network settings model.
 */
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Instalacion
{
    public interface IRegionConfiguracionRed : IRegion
    {
        IModelNetwork ModelNetwork { get; }
    }
}
