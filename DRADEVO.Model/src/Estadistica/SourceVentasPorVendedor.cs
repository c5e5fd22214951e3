/*
 * Supplies sales per seller from the statistics data service. Any entry with Id 0 and an empty
 * description is labelled with the localized "sSinVendedor" text before the list is returned.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System.Collections.Generic;

namespace DRADEVO.Model.Estadistica
{
   /// <summary>
   /// Manages the data of the sales by seller.
   /// </summary>
   public class SourceVentasPorVendedor : SourceVentasBase
   {
      protected override IList<VentasPorEntidad> GetVentas(FiltroVentasPorEntidad filtro)
      {
         IDataServiceEstadistica dataService = Container.Instance.Get<IDataServiceEstadistica>();

         IList<VentasPorEntidad> listaVentas = dataService.GetVentasPorVendedor(filtro, ControlConexion.Instance.IsOnLine);
         foreach (VentasPorEntidad venta in listaVentas)
         {
            if (venta.Id == 0 && string.IsNullOrEmpty(venta.Descripcion))
               venta.Descripcion = Recursos.Strings.Get("sSinVendedor");
         }
         return listaVentas;
      }
   }
}
