/*
 * Supplies discount statistics per article. It fetches rows from the statistics service and labels
 * any unnamed catch-all row. It then replaces each row's percentage with that row's discount as a
 * share of its gross amount.
 */
using System.Collections.Generic;
using DRADEVO.Entities;
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Estadistica
{
    public class SourceDescuentosArticulo : SourceVentasBase
    {
        protected override IList<VentasPorEntidad> GetVentas(FiltroVentasPorEntidad filtro)
        {
            IDataServiceEstadistica dataService = Container.Instance.Get<IDataServiceEstadistica>();
            IList<VentasPorEntidad> lista = dataService.GetDescuentosPorArticulo(filtro, ControlConexion.Instance.IsOnLine);         
            foreach (VentasPorEntidad ventaPro in lista)
            {
                // A row with Id 0 and no description is treated as the grouped remainder and gets
                // the localized "sArticulosVarios" label.
                if (ventaPro.Id == 0 && string.IsNullOrEmpty(ventaPro.Descripcion))
                {
                    ventaPro.Descripcion = Strings.Get("sArticulosVarios");
                }
            }
            return lista;
        }

        protected override void CalcularTotales(IList<VentasPorEntidad> lista)
        {            
            // The base call still builds Total. The loop below then overwrites each row's
            // Porcentaje: Importe 90 and Descuento 10 give bruto 100 and 10 percent, and a zero
            // bruto gives 0.
            base.CalcularTotales(lista);
            foreach (VentasPorEntidad ventaPorEntidad in lista)
            {
                decimal bruto = ventaPorEntidad.Importe + ventaPorEntidad.Descuento;
                ventaPorEntidad.Porcentaje = bruto != 0 ? ventaPorEntidad.Descuento * 100 / bruto : 0;
            }
        }
    }
}
