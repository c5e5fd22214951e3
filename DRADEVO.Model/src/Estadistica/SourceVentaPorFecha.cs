/*
 * Supplies the sales-by-date rows for the base statistics source by passing its filter and the
 * current online state to the statistics data service.
 */
using System.Collections.Generic;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Model.Estadistica
{
    public class SourceVentaPorFecha : SourceVentasBase
    {
        protected override IList<VentasPorEntidad> GetVentas(FiltroVentasPorEntidad filtro)
        {
            IDataServiceEstadistica serviceEntidad = Container.Instance.Get<IDataServiceEstadistica>();
            IList<VentasPorEntidad> ventas = serviceEntidad.GetVentasPorFecha(filtro, ControlConexion.Instance.IsOnLine);
            return ventas;
        }
    }
}
