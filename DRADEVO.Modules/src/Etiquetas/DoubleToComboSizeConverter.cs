/*
 * Maps a font size to a combo box index and back, treating the combo as holding sizes 4 through 20
 * in order, so the index equals the size minus 4. Convert accepts any value System.Convert can
 * turn into an int, while ConvertBack expects a boxed int such as a SelectedIndex.
 */
using System;
using System.Windows.Data;

namespace DRADEVO.Modules.Etiquetas
{
    /// <summary>
    /// Conversor de un double (FontSize), a un indice para el combo
    /// 
    /// 4  --> 0
    /// 5  --> 1
    /// 6  --> 2
    /// 7  --> 3
    /// 8  --> 4
    /// 9  --> 5
    /// 10 --> 6
    /// 11 --> 7
    /// 12 --> 8
    /// 13 --> 9
    /// 14 --> 10
    /// 15 --> 11
    /// 16 --> 12
    /// 17 --> 13
    /// 18 --> 14
    /// 19 --> 15
    /// 20 --> 16
    /// </summary>
    public class DoubleToComboSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {          
            // ToInt32 rounds a double to the nearest integer with halves going to the even one, so
            // 10.5 gives 10 and index 6 while 11.5 gives 12 and index 8; null becomes 0 and falls
            // to the default.
            switch (System.Convert.ToInt32(value))
            {
                case 4: return 0;
                case 5: return 1;
                case 6: return 2;
                case 7: return 3;
                case 8: return 4;
                case 9: return 5;
                case 10: return 6;
                case 11: return 7;
                case 12: return 8;
                case 13: return 9;
                case 14: return 10;
                case 15: return 11;
                case 16: return 12;
                case 17: return 13;
                case 18: return 14;
                case 19: return 15;
                case 20: return 16;
                // Sizes outside 4 to 20 select index 0, the entry for size 4.
                default: return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((int)value)
            {
                case 0: return 4;
                case 1: return 5;
                case 2: return 6;
                case 3: return 7;
                case 4: return 8;
                case 5: return 9;
                case 6: return 10;
                case 7: return 11;
                case 8: return 12;
                case 9: return 13;
                case 10: return 14;
                case 11: return 15;
                case 12: return 16;
                case 13: return 17;
                case 14: return 18;
                case 15: return 19;
                case 16: return 20;
                // An index outside 0 to 16, such as -1 when nothing is selected, yields size 10,
                // not the size 4 that Convert's default index stands for.
                default: return 10;
            }
        }
    }
}
