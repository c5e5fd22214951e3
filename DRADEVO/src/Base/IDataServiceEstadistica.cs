/*
 * Read-only statistics queries. Every method takes a filter object and an isOnLine flag and
 * returns a list. The first group shares one filter type and one row type, VentasPorEntidad, so
 * grouping by article, family, seller, date, hour, client, section, scale, payment method or
 * traceability sheet depends only on which method is called. The listings return entity objects
 * instead of rows.
 */
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    public interface IDataServiceEstadistica
    {
        #region Métodos para estadísticas basadas en VentasPorEntidad

        IList<VentasPorEntidad> GetVentasPorArticulo(FiltroVentasPorEntidad filtro, bool isOnLine);
        IList<VentasPorEntidad> GetVentasPorFamilia(FiltroVentasPorEntidad filtro, bool isOnLine);
        IList<VentasPorEntidad> GetVentasPorVendedor(FiltroVentasPorEntidad filtro, bool isOnLine);
        IList<VentasPorEntidad> GetVentasPorFecha(FiltroVentasPorEntidad filtro, bool isOnLine);
        IList<VentasPorEntidad> GetVentasPorHora(FiltroVentasPorEntidad filtro, bool isOnLine);
        IList<VentasPorEntidad> GetVentasPorCliente(FiltroVentasPorEntidad filtro, bool isOnLine);
        IList<VentasPorEntidad> GetVentasPorSeccion(FiltroVentasPorEntidad filtro, bool isOnLine);
        IList<VentasPorEntidad> GetVentasPorBalanza(FiltroVentasPorEntidad filtro, bool isOnLine);
        /// <summary>
        /// Tax totals come back in the same VentasPorEntidad rows as the sales groupings.
        /// </summary>
        IList<VentasPorEntidad> GetResumenImpuestos(FiltroVentasPorEntidad filtro, bool isOnLine);
        IList<VentasPorEntidad> GetVentasVendedorPorHora(FiltroVentasPorEntidad filtro, bool isOnLine);
        IList<VentasPorEntidad> GetVentasPorMedioPago(FiltroVentasPorEntidad filtro, bool isOnLine);
        IList<VentasPorEntidad> GetVentasPorFichaTrazabilidad(FiltroVentasPorEntidad filtro, bool isOnLine);
        /// <summary>
        /// Refunds and discounts per article also use the shared row type.
        /// </summary>
        IList<VentasPorEntidad> GetAbonosPorArticulo(FiltroVentasPorEntidad filtro, bool isOnLine);
        IList<VentasPorEntidad> GetDescuentosPorArticulo(FiltroVentasPorEntidad filtro, bool isOnLine);


        #endregion
        
        #region Métodos para listados, que retornan objetos de datos 

        /// <summary>
        /// Each listing has its own filter type and returns entity objects such as clients, users,
        /// articles, stock or prices.
        /// </summary>
        IList<Cliente> GetListadoCliente(FiltroListadoCliente filtro, bool isOnLine);
        IList<Usuario> GetListadoVendedor(FiltroListadoVendedor filtro, bool isOnLine);
        IList<Articulo> GetListadoArticulo(FiltroListadoArticulos filtro, bool isOnLine);
        IList<Stock> GetListadoInventario(FiltroListadoInventario filtro, bool isOnLine);
        IList<Precio> GetListadoPrecio(FiltroListadoPrecios filtro, bool isOnLine);

        #endregion


        /// <summary>
        /// Sales totals have their own filter and return AcumuladoVenta rows.
        /// </summary>
        IList<AcumuladoVenta> GetVentasTotales(FiltroVentasTotales filtro, bool isOnLine);

        #region Métodos para las estadísticas de menú Estadísticas

        /// <summary>
        /// The statistics-menu queries share FiltroEstadisticaEntidad and also return
        /// VentasPorEntidad rows.
        /// </summary>
        IList<VentasPorEntidad> GetEstadisticaArticulo(FiltroEstadisticaEntidad filtro, bool isOnLine);
        IList<VentasPorEntidad> GetEstadisticaCliente(FiltroEstadisticaEntidad filtro, bool isOnLine);
        IList<VentasPorEntidad> GetEstadisticaVendedor(FiltroEstadisticaEntidad filtro, bool isOnLine);

        #endregion
    }
}
