/*
 * Formats an amount for display from four bound values: the amount, the number of decimals, a
 * currency label and whether the label goes before the number. It builds a custom numeric format
 * string and applies it to the parsed decimal; conversion works in one direction only.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;
using System.Text;
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    public class ImportePiezaMonedaToStringConverter : IMultiValueConverter
    {
        #region IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any count other than four yields an empty string.
            if (values == null || values.Length != 4)
            {
                return "";
            }
            
            for (int i = 0; i < values.Length; i++)
            {
                // Index 2, the currency label, may be null or unset; every other value must be
                // present.
                if (i != 2)
                {
                    if (values[i] == null || values[i].Equals(DependencyProperty.UnsetValue))
                    {
                        return "";
                    }
                }
            }

            //Creo el formato del numero
            StringBuilder format = new StringBuilder();
            format.Append("#0");
            // A value of 2 gives "#0.00", and 0 or less gives "#0" with no decimal point; a
            // non-integer value here throws.
            int decimales = int.Parse(values[1].ToString());
            if(decimales > 0)
            {
                format.Append(".");
                for(int i = 0; i < decimales; i++)
                {
                    format.Append("0");
                }
            }

            //Creo el string con la moneda
            string etiqueta = values[2] as string;
            etiqueta = etiqueta == null ? "" : etiqueta;

            //Creo el formato del importe
            bool ponerMonedaDelante = values[3].ToString().Equals(bool.TrueString);
            string sFormato = ponerMonedaDelante ? etiqueta + " " + format.ToString() : format.ToString() + " " + etiqueta;
            decimal d = new decimal(0);
            // An unparseable amount yields zero, because TryParse sets its output to zero on
            // failure.
            decimal.TryParse(values[0].ToString(), out d);
            string nuevoImporte = d.ToString(sFormato);
            if(nuevoImporte != null && nuevoImporte.Equals("0"))
            {
                nuevoImporte = "";
            }

            return nuevoImporte;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
