/*
 * Fetches abonos grouped by article and gives a localized label to rows that carry no article.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using DRADEVO.Base;

namespace DRADEVO.Model.Estadistica
{
    public class SourceAbonosArticulo: SourceVentasBase
    {
        protected override IList<VentasPorEntidad> GetVentas(FiltroVentasPorEntidad filtro)
        {
            IDataServiceEstadistica service = Container.Instance.Get<IDataServiceEstadistica>();
            IList<VentasPorEntidad> lValues = service.GetAbonosPorArticulo(filtro, ControlConexion.Instance.IsOnLine);

            foreach (VentasPorEntidad venta in lValues)
            {
                // A row with Id 0 and no description gets the "sArticulosVarios" text; rows that
                // already have a description keep it.
                if (venta.Id == 0 && String.IsNullOrEmpty(venta.Descripcion))
                {
                    venta.Descripcion = Strings.Get("sArticulosVarios");
                }
            }
            return lValues;
        }
    }
}
