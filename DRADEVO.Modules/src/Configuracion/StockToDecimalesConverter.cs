/*
 * Converts a bound Stock into a count of decimal places: 3 when it is sold by weight or when no
 * Stock is bound, otherwise 0.
 */
using System;
using System.Windows.Data;

using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    public class StockToDecimalesConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Stock stock = value as Stock;
            int decimales = (stock == null) || stock.IsPorPeso ? 3 : 0;
            return decimales;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding.DoNothing makes WPF skip writing back to the source.
            return Binding.DoNothing;
        }

        #endregion
    }
}
