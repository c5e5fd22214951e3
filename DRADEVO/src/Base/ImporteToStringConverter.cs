/*
 * Multi-binding converter that formats an amount (values[0], a decimal) with its currency
 * (values[1], a Moneda) as text. The string parameter selects the special cases.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    public class ImporteToStringConverter : IMultiValueConverter
    {

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            decimal importe = 0.0M;
            Moneda moneda = null;
            // While either binding is unset, importe stays 0 and moneda stays null, so every path
            // below ends in empty text.
            if (values[0] != System.Windows.DependencyProperty.UnsetValue && values[1] != System.Windows.DependencyProperty.UnsetValue)
            {
                importe = (decimal)values[0];
                moneda = (Moneda)values[1];
            }


            // The "CeroEnBlanco" check runs before the currency check, so a zero amount gives
            // empty text even when a currency is present.
            if ((importe == 0.0M) && (parameter != null) && ((parameter as String).Equals("CeroEnBlanco")))
                return "";


            if (moneda == null)
                return "";

            // "ConTodosDecimales" shows up to five decimals with trailing zeros dropped, then a
            // space and the currency initials. Any other parameter uses the mask from
            // Moneda.GetMascara(false, true).
            if ((parameter != null) && ((parameter as String).Equals("ConTodosDecimales")))
               return importe.ToString("0.#####") + " " + moneda.Iniciales;
            else
            {
                string mascara = moneda.GetMascara(false, true);
                return importe.ToString(mascara);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
