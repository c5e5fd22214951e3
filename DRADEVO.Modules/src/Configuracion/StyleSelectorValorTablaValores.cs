/*
 * Chooses the style for value-table rows. A selected ValorTablaValoresTrazabilidad gets the
 * editing style and an unselected one the display style, both looked up by key in application
 * resources. Any other item gets null, leaving the container's default style.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
   public class StyleSelectorValorTablaValores : StyleSelector
   {
      public override Style SelectStyle(Object item, DependencyObject container)
      {
         Style style = null;
         ValorTablaValoresTrazabilidad valor = item as ValorTablaValoresTrazabilidad;
         if (valor != null)
         {
            style = ((EntidadSeleccionable)valor).IsSelected ? (Style)Application.Current.Resources["StyleEdicionValorTablaValores"] :
                                         (Style)Application.Current.Resources["StyleValorTablaValores"];
         }

         return style;
      }
            
   }
}
