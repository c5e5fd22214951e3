/*
 * Fetches the sales-by-family figures from the statistics data service for the given filter and
 * the current online state, then labels the entry with Id 0 and no description with the localized
 * "sArticulosVarios" text.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Estadistica
{
    public class SourceVentasPorFamilia : SourceVentasBase
    {
        protected override IList<VentasPorEntidad> GetVentas(FiltroVentasPorEntidad filtro)
        {
            IDataServiceEstadistica dataService = DRADEVO.Base.Container.Instance.Get<IDataServiceEstadistica>();
            var ventas = dataService.GetVentasPorFamilia(filtro, ControlConexion.Instance.IsOnLine);
            foreach (var item in ventas)
            {
                if (item.Id == 0 && String.IsNullOrEmpty(item.Descripcion))
                    item.Descripcion = Strings.Get("sArticulosVarios");
            }
            return ventas;
        }
    }
}
