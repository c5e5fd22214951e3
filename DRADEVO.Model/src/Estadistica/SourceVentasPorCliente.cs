/*
 * Supplies sales per customer from the statistics data service. The entry with Id 0 and no
 * description gets the localized "sSinCliente" label. A null list from the service is passed back
 * as it is.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System.Collections.Generic;

namespace DRADEVO.Model.Estadistica
{
   /// <summary>
   /// Manages the data of the sales by customer.
   /// </summary>
   public class SourceVentasPorCliente : SourceVentasBase
   {
      protected override IList<VentasPorEntidad> GetVentas(FiltroVentasPorEntidad filtro)
      {
         IDataServiceEstadistica dataService = Container.Instance.Get<IDataServiceEstadistica>();
         IList<VentasPorEntidad> listaVentas = dataService.GetVentasPorCliente(filtro, ControlConexion.Instance.IsOnLine);
         // A null list skips the labelling loop and is returned as null.
         if (listaVentas != null)
         {
            foreach (VentasPorEntidad venta in listaVentas)
            {
               if (venta.Id == 0 && string.IsNullOrEmpty(venta.Descripcion))
                  venta.Descripcion = Recursos.Strings.Get("sSinCliente");
            }
         }
         return listaVentas;
      }
   }
}
