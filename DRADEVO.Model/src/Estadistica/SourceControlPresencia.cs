/*
 * Supplies the data for the staff presence report. It gets per-seller hourly sales from the
 * statistics data service and labels the entry with Id 0 and no description as having no seller.
 * After the base totals are computed, it sets each entry's percentage of the summed ImportePorHora
 * and a bar width scaled so that the largest value gets 85.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System.Collections.Generic;
using System.Linq;

namespace DRADEVO.Model.Estadistica
{
   /// <summary>
   /// Manages the data of the employee control report.
   /// </summary>
   public class SourceControlPresencia : SourceVentasBase
   {
      protected override IList<VentasPorEntidad> GetVentas(FiltroVentasPorEntidad filtro)
      {
         IDataServiceEstadistica dataService = Container.Instance.Get<IDataServiceEstadistica>();
         IList<VentasPorEntidad> listaVentas = dataService.GetVentasVendedorPorHora(filtro, ControlConexion.Instance.IsOnLine);
         foreach (VentasPorEntidad venta in listaVentas)
         {
            // An entry with Id 0 and no description gets the localized "sSinVendedor" label so it
            // does not show up blank.
            if (venta.Id == 0 && string.IsNullOrEmpty(venta.Descripcion))
               venta.Descripcion = Recursos.Strings.Get("sSinVendedor");
         }
         return listaVentas;
      }

      protected override void CalcularTotales(IList<VentasPorEntidad> lista)
      {
         // The base totals run first because the percentage guard below reads
         // Total.ImportePorHora.
         base.CalcularTotales(lista);

         // For example, hourly amounts of 20 and 40 give a max of 40 and a sum of 60. The entry
         // with 20 gets Porcentaje 33.33 and WidthBarra 42.5. The guard tests
         // Total.ImportePorHora, but the divisor is the sum computed here.
         decimal maximoVentasBasicas = lista.Count > 0 ? lista.Max(i => i.ImportePorHora) : 0.1M;
         decimal totalSinImportesMaximos = lista.Count > 0 ? lista.Sum(i => i.ImportePorHora) : 0.1M;
         foreach (VentasPorEntidad venta in lista)
         {
             if (venta.ImportePorHora > 0)
             {
                 venta.Porcentaje = Total.ImportePorHora != 0 ? System.Math.Round((venta.ImportePorHora * 100) / totalSinImportesMaximos, 2) : 0;
             }
             else
             {
                 // An entry with zero or negative hourly sales gets a small fixed percentage of
                 // 0.1 instead of 0.
                 venta.Porcentaje = 0.1M;
             }
            venta.WidthBarra = maximoVentasBasicas > 0 ? (double)((venta.ImportePorHora * 85) / maximoVentasBasicas) : 0.0;
         }
      }
   }
}
