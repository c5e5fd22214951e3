/*
 * Shows an int time in hhmm form as the hour, a colon and two-digit minutes. A null value gives
 * empty text, and ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DRADEVO.Base
{
    [ValueConversion(typeof(int), typeof(string))]
    public class HoraToStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                int hora = (int)value;
                // The hundreds are the hour and the remainder the minutes: 930 gives "9:30" and
                // 905 gives "9:05". Only the minutes are padded to two digits.
                int hh = hora / 100;
                int mm = hora - (hh * 100);

                string aux_hh = hh.ToString();
                string aux_mm = mm.ToString();
                if (aux_mm.Length < 2)
                    aux_mm = "0" + aux_mm;

                return aux_hh + ":" + aux_mm;
            }
            else return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
