/*
 * Describes the customer listing region, which contains a listing frame, a report preview region
 * and a filter region.
 */
using System;

namespace DRADEVO.Modules.Estadistica
{
    public interface IRegionListadoCliente
    {
        void Initialize();

        IFrameListadoCliente FrameListadoCliente { get; }

        IRegionInformeEstadistica RegionInformeEstadistica { get; }

        IRegionFiltroListadoCliente RegionFiltroListadoCliente { get; }

        event EventHandler OnClosed; 
    }
}
