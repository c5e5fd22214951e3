/*
 * Turns a boxed decimal into display text for a WPF binding, using the binding's converter
 * parameter as a numeric format string when one is given.
 */
namespace DRADEVO.Base
{
	using System;
	using System.Windows;
	using System.Windows.Data;
	using System.Windows.Controls;

	public class DecimalToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null value yields an empty string rather than null.
			string formattedValue = "";
			if (value != null)
			{
				string format = parameter as string;
				if (format != null)
				{
					decimal valueAsDecimal = (decimal)value;
					formattedValue = valueAsDecimal.ToString(format);
				}
				else
				{
					formattedValue = ((decimal)value).ToString();
				}
			}
			return formattedValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Binding.DoNothing leaves the source untouched, so text typed in the target is never
			// parsed back.
			return Binding.DoNothing;
		}

	}
}
