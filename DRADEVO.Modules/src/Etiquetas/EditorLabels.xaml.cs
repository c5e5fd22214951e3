/*
 * Two value converters for the label editor, plus the EditorLabels control. The control takes its
 * label controller from a dependency property, hands it to the embedded font editor when loaded,
 * and flags the current label record as modified whenever a key is pressed in the value box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace DRADEVO.Modules.Etiquetas
{
    public class IntToFontCodigoBarrasConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Every input, null included, gives 0, so the switch has no effect on the result.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return 0;
            switch (value.ToString())
            {
                case ("IDAutomationHC39M"):
                    return 0;                    
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns the same font family for every integer; value must be a boxed int, or the cast
        /// throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Windows.Media.FontFamilyConverter converter = new System.Windows.Media.FontFamilyConverter();
            int fuente = (int)value;
            switch (fuente)
            {
                case 0:
                    return converter.ConvertFromString("IDAutomationHC39M");                    
                default:
                    return converter.ConvertFromString("IDAutomationHC39M");
            }
        }

        #endregion
    }


    public class BoolToDoubleConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double dvalue = System.Convert.ToDouble(value);
            double dparameter = System.Convert.ToDouble(parameter);
            return dvalue == dparameter;
        }

        /// <summary>
        /// When unchecked, nothing is written back, so the value set by the newly checked button
        /// stays.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Value must be a boxed bool, or the cast throws.
            bool selected = (bool)value;

            if (selected == true)
                return System.Convert.ToDouble(parameter);
            else
                return Binding.DoNothing;
        }



        #endregion
    }

    /// <summary>
    /// Interaction logic for EditorLabels.xaml
    /// </summary>
    public partial class EditorLabels : UserControl
    {
        /// <summary>
        /// Registered with empty metadata, so the default is null and there is no change callback.
        /// </summary>
        public static readonly DependencyProperty ControllerEtiquetaProperty =
            DependencyProperty.Register("ControllerEtiqueta", typeof(IControllerEtiqueta), typeof(EditorLabels), new PropertyMetadata());
        
        public EditorLabels()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(EditorLabels_Loaded);
            tbTexto.Text = Recursos.Strings.Get("sTexto");
        }

        private void EditorLabels_Loaded(object sender, RoutedEventArgs e)
        {
            // The controller is copied only on Loaded, so a ControllerEtiqueta set after loading
            // does not reach editorFuente.
            editorFuente.ControllerEtiqueta = this.ControllerEtiqueta;
        }
        
        public IControllerEtiqueta ControllerEtiqueta
        {
            get { return (IControllerEtiqueta)GetValue(ControllerEtiquetaProperty); }
            set { SetValue(ControllerEtiquetaProperty, value); }
        }

        private void txtValor_KeyDown(object sender, KeyEventArgs e)
        {            
            // Any key, including navigation keys, marks the record modified. ControllerEtiqueta,
            // its model, Ficha and Current must all be non-null by then.
            ControllerEtiqueta.ModelEtiqueta.Ficha.Current.IsModified = true;
        }
    }
}
