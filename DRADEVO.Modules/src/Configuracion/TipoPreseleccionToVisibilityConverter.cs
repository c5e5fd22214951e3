/*
 * Turns a bound value into `Visibility.Visible` only when its string form equals the converter
 * parameter; otherwise `Collapsed`. It works in one direction only.
 */
using System;
using System.Windows.Data;

namespace DRADEVO.Modules.Configuracion
{
    public class TipoPreseleccionToVisibilityConverter : IValueConverter
    {
        #region IValueConverter members

        /// <summary>
        /// An empty or missing value or parameter always yields `Collapsed`. Example: value "A"
        /// with parameter "A" gives `Visible`; parameter "a" gives `Collapsed`, because
        /// `string.Equals` compares case-sensitively.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Windows.Visibility visibilidad = System.Windows.Visibility.Collapsed;

            string tipoPreseleccionActual = value != null ? value.ToString() : "";
            string tipoPreseleccion = parameter as string;

            if (!string.IsNullOrEmpty(tipoPreseleccion) && !string.IsNullOrEmpty(tipoPreseleccionActual))
            {
                visibilidad = tipoPreseleccion.Equals(tipoPreseleccionActual) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }

            return visibilidad;
        }


        /// <summary>
        /// Returns `Binding.DoNothing`, so changes on the target never write back to the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        #endregion
    }

}
