/*
 * Two-way value converter between numbers and text. Convert formats an IFormattable value with the
 * binding's string parameter, or else with the static Mascara, then tidies the zeros. ConvertBack
 * strips characters that cannot belong to a number and parses the rest into the target numeric
 * type. Both directions use the current culture and ignore the culture argument, and they return
 * Binding.DoNothing instead of throwing.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace DRADEVO.Controls
{
    /// <summary>Clase con métodos para convertir un numérico a string usando el formato «####.####» </summary>
    public class NumberConverter : IValueConverter
    {
        /// <summary>
        /// Mascara de formato numerico aplicada al valor
        /// </summary>
        public static string Mascara = null;

        /// <summary>
        /// Removes leading zeros, then keeps only digits, 'e' or 'E', the decimal separator and the
        /// signs. With '.' as the decimal separator, "001,234.5x" becomes "1,234.5x" and then
        /// "1234.5".
        /// </summary>
        private string NormalizarString(string value, CultureInfo culture)
        {
            string valorNormalizado = ""; 
            value = EliminarCerosIniciales(value, culture);
            
            for (int index = 0; index < value.Length; index++)
            {
                string character = value[index].ToString();
                // Each character is compared as a one-character string, so a separator or sign
                // longer than one character never matches and is dropped.
                if (character.Equals(culture.NumberFormat.NumberDecimalSeparator)
                    || character.Equals(culture.NumberFormat.PositiveSign)
                    || character.Equals(culture.NumberFormat.NegativeSign))
                {  
                     valorNormalizado += character;
                }
                else
                {
                    switch(value[index].ToString().ToLower())
                    {
                        case "1":
                        case "2":
                        case "3":
                        case "4":
                        case "5":
                        case "6":
                        case "7":
                        case "8":
                        case "9":
                        case "0":
                        case "e":
                            valorNormalizado += value[index].ToString();
                            break;
                    }
                }
            }
            return valorNormalizado;
            
        }

        /// <summary>
        /// Keeps the last character and leaves the value alone when its second character is the
        /// decimal separator, so "0.5" stays as it is. "0042" stops at index 2 and gives "42";
        /// "000" stops at the last index and gives "0".
        /// </summary>
        private string EliminarCerosIniciales(string value, CultureInfo culture)
        {
            string decimalSeparator = culture.NumberFormat.NumberDecimalSeparator;
            string newvalue = value;

            if (value != null && value.Length > 1 && value.StartsWith("0") && value[1].ToString().Equals(decimalSeparator) == false)
            {
                bool encontrado = false;
                int position = 0;
                while (encontrado == false)
                {
                    if (position < (value.Length-1) && value[position].ToString().Equals("0"))
                    {
                        position++;
                    }
                    else
                    {
                        encontrado = true;
                    }
                }
                if (position > 0)
                {
                    newvalue = value.Remove(0, position);
                }

            }
            return newvalue;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
			string svalue = null;
            // An invalid format string makes ToString throw, and the catch turns that into
            // Binding.DoNothing.
            try
            {
                if (value != null && value is IFormattable)
                {
                    // A string parameter takes precedence over Mascara. With neither one, the
                    // target is left unchanged, and values that are not IFormattable reach
                    // DoNothing below.
                    if (parameter is string)
                        svalue = (value as IFormattable).ToString((string)parameter, CultureInfo.CurrentCulture.NumberFormat);
                    else if( string.IsNullOrEmpty(Mascara) == false)
                        svalue = (value as IFormattable).ToString(Mascara, CultureInfo.CurrentCulture.NumberFormat);
                    else
                        return Binding.DoNothing;

                    // The format "#.##" renders 0.5 as ".5", which becomes "0.5". The format "#"
                    // renders zero as an empty string, which becomes "0".
                    if (svalue.StartsWith(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                        svalue = "0" + svalue;
                    else if (svalue.Equals(""))
                        svalue = "0";
                    else
                        svalue = EliminarCerosIniciales(svalue, CultureInfo.CurrentCulture);
                }

                if (svalue == null)
                    return Binding.DoNothing;

                return svalue;
            }
            catch { return Binding.DoNothing; }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object retorno = null;
            if(value is string)
            {
                try
                {
                    string valueToConvert = NormalizarString(value as string, CultureInfo.CurrentCulture);
                    // Text that normalizes to nothing, such as an empty box, becomes zero.
                    if (string.IsNullOrEmpty(valueToConvert))
                        valueToConvert = "0";
                    // Matches the short type name, so nullable targets (whose Name is
                    // "Nullable`1") fall to the decimal default.
                    switch (targetType.Name)
                    {
                        case "Decimal": retorno = decimal.Parse(valueToConvert, CultureInfo.CurrentCulture.NumberFormat);
                            break;
                        case "Double": retorno = double.Parse(valueToConvert, CultureInfo.CurrentCulture.NumberFormat);
                            break;
                        case "Single": retorno = float.Parse(valueToConvert, CultureInfo.CurrentCulture.NumberFormat);
                            break;
                        // int.Parse rejects decimal separators and exponents, and decimal.Parse
                        // rejects exponents such as "1e3". Such text throws and is caught.
                        case "Int32": retorno = int.Parse(valueToConvert, CultureInfo.CurrentCulture.NumberFormat);
                            break;
                        default: retorno = decimal.Parse(valueToConvert, CultureInfo.CurrentCulture.NumberFormat);
                            break;
                    }
                }
                catch
                {
                    // When a parse fails, including on overflow, the source keeps its previous
                    // value.
                    retorno = Binding.DoNothing;
                }
            }
            else
            {
                retorno = Binding.DoNothing;
            }

            return retorno;
        }
    }
}
