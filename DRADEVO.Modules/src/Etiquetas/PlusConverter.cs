using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Controls;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Etiquetas
{
    /// <summary>
    ///    <example>
    ///             <TextBlock Text="{Binding Source={x:Reference docViewer}, Path=RenderTransform.ScaleX}" Padding="8,0,0,0" VerticalAlignment="Center"/>
    ///             <Slider VerticalAlignment="Center" Width="200" Minimum="-2.99" Maximum="2.99" x:Name="slAntialiasingScale" Value="0.01"/>
    ///             
    ///             <TextBlock Text="{Binding Source={x:Reference docViewer}, Path=RenderTransform.ScaleX,StringFormat=Zoom 0.##, Converter={StaticResource ConvertPlus}, ConverterParameter=0.01}"/>
    ///    </example>
    /// </summary>
    public class PlusConverter : IValueConverter
    {
        /// <summary>
        /// Adds the converter parameter to the bound value, for example 1.5 with parameter 0.01
        /// gives 1.51. The value must already be a boxed double, since an int or other type makes
        /// the unboxing cast throw.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is parsed with the current thread culture, not the culture argument,
            // so "0.01" may not parse as expected where the decimal separator is a comma.
            return (double)value + System.Convert.ToDouble(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
