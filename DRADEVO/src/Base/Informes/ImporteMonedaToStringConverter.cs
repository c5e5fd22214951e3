/*
 * Formats an amount (values[0], a decimal) with its currency (values[1], a Moneda) for a
 * multi-binding, and returns an empty string until both bindings have a value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DRADEVO.Entities;
using System.Windows;

namespace DRADEVO.Base.Informes
{
    public class ImporteMonedaToStringConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue)
            {
                decimal ImporteAConvertir = (decimal)values[0];
                Moneda monedaImporte = (Moneda)values[1];
                // Fallback format used when there is no currency. It drops trailing and leading
                // zeros and uses the current culture, so 1234.5 gives "1,234.5" in en-US and 0.5
                // gives ".5".
                var sImporte = ImporteAConvertir.ToString("###,###,###.##");

                // A zero amount with "CeroEnBlanco" shows blank, and any other parameter text is
                // shown as is. Without a parameter, zero falls through to the currency format.
                if (ImporteAConvertir == 0 && parameter != null)
                {
                    if ((parameter as String).Equals("CeroEnBlanco"))
                        return "";
                    return (parameter as string);
                }
                if (monedaImporte != null)
                {
                    string mascaraImporte = monedaImporte.GetMascara(true, false);
                    // Initials follow the amount unless the currency asks for them in front.
                    if (!monedaImporte.MostrarInicialesDelante)
                        return string.Format("{0} {1}", ImporteAConvertir.ToString(mascaraImporte), monedaImporte.Iniciales);
                    return string.Format("{0} {1}", monedaImporte.Iniciales, ImporteAConvertir.ToString(mascaraImporte));
                }
                return sImporte;
            }
            return "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Throws, so this converter only works in one-way bindings.
            throw new NotImplementedException();
        }

        #endregion
    }
}
