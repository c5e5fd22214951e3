/*
 * Describes the customer listing filter region, whose close event carries its own argument type.
 */
using System;

namespace DRADEVO.Modules.Estadistica
{
    public interface IRegionFiltroListadoCliente
    {
        void Inicializar();

        event EventHandler<RegionFiltroListadoClienteClosed> OnClosed;
    }
}
