/*
 * Fetches sales grouped by scale from the statistics data service, passing whether the connection
 * is online. The record with Id 0 and no description is then labelled with the localized "no
 * scale" text, so the chart has a caption for it.
 */
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Estadistica
{
    public class SourceVentasPorBalanza : SourceVentasBase
    {
        protected override IList<VentasPorEntidad> GetVentas(FiltroVentasPorEntidad filtro)
        {
            var dataService = Container.Instance.Get<IDataServiceEstadistica>();
            var result = dataService.GetVentasPorBalanza(filtro, ControlConexion.Instance.IsOnLine);

            foreach (var item in result)
                if (item.Id == 0 && string.IsNullOrEmpty(item.Descripcion))
                    item.Descripcion = Strings.Get("sSinBalanza");

            return result;
        }
    }
}
