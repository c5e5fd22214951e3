using DRADEVO.Recursos;
using System;
using System.Globalization;
using System.Windows.Data;

namespace DRADEVO.Base
{
    /// <summary>
    /// Convierte una fecha en su representacion como texto.
    /// </summary>
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateToStringConverter : IValueConverter
    {
        /// <summary>
        /// Convierte la fecha en texto segun el formato indicado en el parametro
        /// (FECHALARGA, MES, MESLARGO o, por defecto, dd MMM yyyy).
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value is shown as an empty string.
            if (value == null)
            {
                return "";
            }

            // The direct cast throws if the bound value is not a DateTime.
            DateTime fecha = (DateTime)value;
            // DateTime.MinValue is treated as "no date" and rendered as an empty string.
            if (fecha != DateTime.MinValue)
            {
                string formato = (string)parameter;
                if (!String.IsNullOrEmpty(formato))
                {
                    // Matching is case-insensitive. An unknown parameter falls back to dd MMM
                    // yyyy.
                    switch (formato.ToUpper())
                    {
                        case "FECHALARGA":
                            return fecha.ToString("D", Strings.Cultura.DateTimeFormat);

                        case "MES":
                            return fecha.ToString("MMM", Strings.Cultura.DateTimeFormat);

                        case "MESLARGO":
                            // MESLARGO returns the full month name in Strings.Cultura, capitalized
                            // by HelperString.Capitalizar.
                            string mes = fecha.ToString("MMMM", Strings.Cultura.DateTimeFormat);
                            return HelperString.Capitalizar(mes);
                    }

                    return fecha.ToString("dd MMM yyyy", Strings.Cultura.DateTimeFormat);
                }

                return fecha.ToString("dd MMM yyyy", Strings.Cultura.DateTimeFormat);
            }

            return "";
        }

        /// <summary>
        /// No se soporta la conversion inversa.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion back is not supported and always yields null.
            return null;
        }
    }
}
