using System.Windows;
using System.Windows.Input;

namespace DRADEVO.Controls
{
    public enum enumTipoContenidoLabeledTextBox
    {
        Alfanumerico,
        Entero,
        EnteroConSigno,
        Decimal,
        DecimalConSigno,
        Password
    }

    /// <summary>
    /// Caja de entrada de los teclados numéricos de pantalla: un TextBoxExtended cuyo contenido se
    /// fija con TipoContenido. Con Password guarda lo tecleado en Password y muestra asteriscos.
    /// </summary>
    public class LabeledTextBox : TextBoxExtended
    {
        public static readonly DependencyProperty TipoContenidoProperty =
            DependencyProperty.Register("TipoContenido", typeof(enumTipoContenidoLabeledTextBox), typeof(LabeledTextBox),
            new PropertyMetadata(enumTipoContenidoLabeledTextBox.Alfanumerico, TipoContenido_changed));

        private string password = "";

        public enumTipoContenidoLabeledTextBox TipoContenido
        {
            get { return (enumTipoContenidoLabeledTextBox)GetValue(TipoContenidoProperty); }
            set { SetValue(TipoContenidoProperty, value); }
        }

        private static void TipoContenido_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LabeledTextBox control = (LabeledTextBox)d;
            switch ((enumTipoContenidoLabeledTextBox)e.NewValue)
            {
                case enumTipoContenidoLabeledTextBox.Entero:
                case enumTipoContenidoLabeledTextBox.EnteroConSigno:
                    control.Tipo = enumTipo.Entero;
                    break;
                case enumTipoContenidoLabeledTextBox.Decimal:
                case enumTipoContenidoLabeledTextBox.DecimalConSigno:
                    control.Tipo = enumTipo.Decimal;
                    break;
                default:
                    control.Tipo = enumTipo.Alfanumerico;
                    break;
            }
            control.Password = "";
        }

        /// <summary>
        /// Texto real de una entrada Password; el control solo muestra un asterisco por carácter.
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                password = value ?? "";
                if (TipoContenido == enumTipoContenidoLabeledTextBox.Password)
                    Text = new string('*', password.Length);
            }
        }

        /// <summary>
        /// Tecla pulsada en el teclado de pantalla que acompaña a la caja.
        /// </summary>
        public void TecladoVirtualKeyPressed(Key key, string text)
        {
            if (TipoContenido == enumTipoContenidoLabeledTextBox.Password)
            {
                if (key == Key.Back)
                    Password = password.Length > 0 ? password.Substring(0, password.Length - 1) : "";
                else if (!string.IsNullOrEmpty(text))
                    Password = password + text;
                return;
            }
            TratarTecla(key, text);
        }
    }
}
