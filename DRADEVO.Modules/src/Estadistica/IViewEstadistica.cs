/*
 * Defines the statistics view contract and TipoRegionEstadistica, which lists the region kinds the
 * view can show. Unlike the configuration view, this view reaches its regions through GetRegion by
 * kind rather than through one getter per region.
 */
using DRADEVO.Base;

namespace DRADEVO.Modules.Estadistica
{
    /// <summary>
    /// None is declared first, so it is the enum's default value. Members are numbered from 0 in
    /// declaration order.
    /// </summary>
    public enum TipoRegionEstadistica
    {
        None,
        RegionEsquemaEstadistica,
        RegionListadoPrecios,
        RegionVentasPorArticulo,
        RegionVentasPorFamilia,
        RegionTrazabilidadArticulo,
        RegionAbonosArticulo,
        RegionDescuentosArticulo,
        RegionListadoInventario,
        RegionVentasPorVendedor,
        RegionVentasPorFecha,
        RegionVentasPorHora,
        RegionVentasPorCliente,
        RegionVentasPorSeccion,
        RegionVentasPorBalanza,
        RegionListadoCliente,
        RegionListadoVendedor,
        RegionListadoArticulos,
        RegionVentasTotales,
        RegionVentasPorMedioPago,
        RegionResumenImpuestos,
        RegionEstadisticaArticulo,
        RegionEstadisticaCliente,
        RegionEstadisticaVendedor,
        RegionEstadisticaControlPresencia,
        RegionSistema,
        RegionListadoArqueoZ,
        RegionListadoTiquets
    }

 


    public interface IViewEstadistica : IView, IRegion
    {
        IControllerEstadistica Controller { get; }

       
        /// <summary>
        /// Returns the region typed as the IRegionEstadistica base. Region-specific members, such
        /// as SelectorFecha on IRegionEstadisticaFecha, need the narrower type.
        /// </summary>
        IRegionEstadistica GetRegion(TipoRegionEstadistica tipoRegion);

        void ShowRegion(TipoRegionEstadistica tipoRegion);

    }
}
