/*
 * Picks one of two brushes for a boolean binding and takes both brushes from the converter
 * parameter; ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace DRADEVO.Base
{
    public class BoolToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter must be a BoolToBrushConverterParam: true returns ColorSeleccion and
            // false returns Color. A null parameter passes the cast but throws when its property
            // is read, and a parameter of another type throws at the cast.
            BoolToBrushConverterParam param = (BoolToBrushConverterParam)parameter;
            if ((bool)value)
                return param.ColorSeleccion;
            else
                return param.Color;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class BoolToBrushConverterParam
    {
        public Brush ColorSeleccion
        {
            get;
            set;
        }

        public Brush Color
        {
            get;
            set;
        }
    }
}
