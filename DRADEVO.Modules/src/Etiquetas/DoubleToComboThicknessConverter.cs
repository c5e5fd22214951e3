using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Globalization;
using System.Windows.Data;

namespace DRADEVO.Modules.Etiquetas
{
    /// <summary>
    /// Convierte de un valor flotante a la posición en el combo
    /// </summary>
    public class DoubleToComboThicknessConverter : IValueConverter
    {

        #region IValueConverter Members

        /// <summary>
        /// Convierte el grosor en un indice del combobox
        /// </summary>
        /// <param name="value">Número flotante con el grosor de etiquetas</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Maps thickness 1..4 to combo index 0..3, for example 3.0 gives index 2. Any other
            // value, fractions included, falls to index 0, which shows as thickness 1.
            double pixelsToConvert = System.Convert.ToDouble(value);
            if (pixelsToConvert == 1) { return 0; }
            if (pixelsToConvert == 2) { return 1; }
            if (pixelsToConvert == 3) { return 2; }
            if (pixelsToConvert == 4) { return 3; }
            return 0;
        }
        /// <summary>
        /// Convierte el número de combobox al grosor correspondiente
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is the inverse of Convert, for example index 1 gives 2. The cast throws if the
            // value is not a boxed int; an out-of-range index such as -1 gives 0, a thickness that
            // Convert then shows as index 0.
            switch ((int)value)
            {
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 4;
                default:
                    return 0;
            }
        }

        #endregion
    }
}
