using System;
using System.Windows.Data;
using System.Windows;

using DRADEVO.Entities;

namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Convertidor para establecer el estilo de la selección de las celdas del resumen de venta
    /// </summary>
    public class ResumenVentaStyleConverter : IMultiValueConverter
    {
        #region Implementing IMultiValueConverter
        /// <summary>
        /// Convierte los valores a un estilo
        /// </summary>
        /// <param name="values">Valores esperados: 0: ResumenVentaDia; </param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the empty style while either binding is unset or no cell name is given.
            // values[1] is not read beyond this check; it only adds a binding that retriggers the
            // conversion.
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue || parameter == null)
            {
                return (Style)Application.Current.Resources["RectCellGridEmpty"];
            }

            // If values[0] is set but is not a ResumenVentaDia, the cast gives null and the
            // property reads below throw.
            ResumenVentaDia resumenVenta = values[0] as ResumenVentaDia;
            string cell = parameter as string;

            // Valores para establecer el estilo
            bool haveValue = false;
            bool isSelected = false;

            // Calculamos el estilo de la celda en la que estamos
            switch (cell)
            {
                case "Tiquet":
                    haveValue = resumenVenta.TiquetsCount > 0;
                    // A cell counts as selected only while its whole row is selected as well.
                    isSelected = resumenVenta.IsSelected ? resumenVenta.IsTiquetSelected : false;
                    break;

                case "Venta":
                    haveValue = resumenVenta.VentasCount > 0;
                    isSelected = resumenVenta.IsSelected ? resumenVenta.IsVentaSelected : false;
                    break;

                case "Envasado":
                    haveValue = resumenVenta.EnvasadoCount > 0;
                    isSelected = resumenVenta.IsSelected ? resumenVenta.IsEnvasadoSelected : false;
                    break;

                case "AutoServicio":
                    haveValue = resumenVenta.AutoServicioCount > 0;
                    isSelected = resumenVenta.IsSelected ? resumenVenta.IsAutoServicioSelected : false;
                    break;
            }

            // Devolvemos el estilo
            if (isSelected)
            {
                return (Style)Application.Current.Resources["RectCellGridSelected"];
            }
            else
            {
                if (haveValue)
                {
                    return (Style)Application.Current.Resources["RectCellGridWithValue"];
                }
                else
                {
                    return (Style)Application.Current.Resources["RectCellGridEmpty"];
                }
            }
            
        }

        /// <summary>
        /// No implementado
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter; nothing is converted back.
            return null;
        }

        #endregion    
    }
}
