/*
 * Three one-way WPF value converters for calendar headers. A date becomes a year-month string, a
 * DayOfWeek is shifted by a day count passed as the binding parameter, and a DayOfWeek becomes its
 * abbreviated name. Formatting uses Cultura from the statically imported Strings class, not the
 * culture argument WPF passes in. ConvertBack returns null in all three.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using static DRADEVO.Recursos.Strings;

namespace DRADEVO.Base
{
    public sealed class MonthYearHeaderConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value is DateTime)
            {
                DateTime dt = (DateTime)value;
                // Uses Cultura's YearMonthPattern and format info and ignores the culture
                // parameter; non-DateTime values, null included, yield an empty string.
                string dtMonthYear = dt.ToString(Cultura.DateTimeFormat.YearMonthPattern, Cultura.DateTimeFormat);
                return dtMonthYear;
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }


    public sealed class DayHeaderConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DayOfWeek)
            {
                // The parameter must be a string holding an integer in invariant format, or the
                // cast or Parse throws. Example: Saturday (6) with parameter "2" gives (6 + 2) % 7
                // = 1, Monday.
                int val = Int32.Parse((string)parameter, CultureInfo.InvariantCulture);
                return (DayOfWeek)(((int)value + val) % 7);
            }
            else
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    public sealed class AbbreviatedDayNameConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DayOfWeek)
            {
                // Indexes the abbreviated-name array by the enum value, so Sunday (0) takes the
                // first name.
                return Cultura.DateTimeFormat.AbbreviatedDayNames[(int)value];
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
