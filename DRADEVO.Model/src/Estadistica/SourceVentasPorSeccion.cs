/*
 * Sales-by-section data source: GetVentas fetches rows from the statistics service, passing the
 * current online state. Before returning them, it labels any entry with Id 0 and no description
 * with localized text.
 */
using System.Collections.Generic;

using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Estadistica
{
    public class SourceVentasPorSeccion : SourceVentasBase
    {

        #region SourceVentasBase

        protected override IList<VentasPorEntidad> GetVentas(FiltroVentasPorEntidad filtro)
        {
            var service = Container.Instance.Get<IDataServiceEstadistica>();
            var lstVentasPorSeccion = service.GetVentasPorSeccion(filtro, ControlConexion.Instance.IsOnLine);

            //modificado para que aparezca el valor localizado
            foreach (VentasPorEntidad venta in lstVentasPorSeccion)
            {
                // Only rows with Id 0 and a null or empty description are relabeled. Rows are
                // changed in place and the same list is returned.
                if (venta.Id == 0 && string.IsNullOrEmpty(venta.Descripcion))
                {
                    venta.Descripcion = Strings.Get("sSinMostrador");
                }
            }

            return lstVentasPorSeccion;
        }

        #endregion SourceVentasBase

    }
}
