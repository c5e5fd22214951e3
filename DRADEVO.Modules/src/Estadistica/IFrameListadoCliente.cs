/*
 * Describes a customer listing frame that loads data using a filter and exposes its source.
 */
using DRADEVO.Entities;
using DRADEVO.Model.Estadistica;

namespace DRADEVO.Modules.Estadistica
{
    public interface IFrameListadoCliente
    {
        SourceListadoCliente Source { get; }

        void Load(FiltroListadoCliente filtro);
    
    }
}
