/*
 * Supplies the tax-summary statistics rows by asking the statistics data service for them, passing
 * the filter and the connection's current online state. Before returning, it gives entries that
 * have no tax a localized "sSinImpuesto" description.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Estadistica
{
    public class SourceResumenImpuestos : SourceVentasBase
    {
        protected override IList<VentasPorEntidad> GetVentas(FiltroVentasPorEntidad filtro)
        {
            IDataServiceEstadistica ds = Container.Instance.Get<IDataServiceEstadistica>();

            IList<VentasPorEntidad> resumenImpuestos = ds.GetResumenImpuestos(filtro, ControlConexion.Instance.IsOnLine);

            //Añadimos la descripción.
            foreach (VentasPorEntidad v in resumenImpuestos)
            {
                // Only entries with Id 0 and no description are relabelled. An Id 0 entry that
                // already has text keeps it.
                if (v.Id == 0 && String.IsNullOrEmpty(v.Descripcion))
                    v.Descripcion = Strings.Get("sSinImpuesto");
            }

            return resumenImpuestos;
        }
    }
}
