/*
 * Numeric entry panel with an on-screen keypad that drives an inner entry box and reports the
 * confirmed number through NumeroSeleccionado. Its dependency properties forward content type,
 * decimals and mask to the entry box. Percentage mode saves the current type and decimals, forces
 * signed decimals with four places, and restores them when switched off. Button presses go through
 * BotonClick, where "*" starts a two-number multiplication whose product is returned on Intro. A
 * keyboard exit from the entry box confirms the value the same way as the Intro key.
 */
using DRADEVO.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DRADEVO.Controls
{
    public partial class PanelEntradaNumerica : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to 25 decimals; while percentage mode is on, new values are saved for later
        /// instead of reaching the entry box.
        /// </summary>
        public static readonly DependencyProperty DecimalesProperty = DependencyProperty.Register("Decimales", typeof(int), typeof(PanelEntradaNumerica), new PropertyMetadata(25, Decimales_changed));
        public static readonly DependencyProperty TipoContenidoProperty = DependencyProperty.Register("TipoContenido", typeof(enumTipoContenidoLabeledTextBox), typeof(PanelEntradaNumerica), new PropertyMetadata(enumTipoContenidoLabeledTextBox.DecimalConSigno, TipoContenido_changed));
        public static readonly DependencyProperty IsPorcentajeProperty = DependencyProperty.Register("IsPorcentaje", typeof(bool), typeof(PanelEntradaNumerica), new PropertyMetadata(false, IsPorcentaje_changed));
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register("Mask", typeof(string), typeof(PanelEntradaNumerica), new PropertyMetadata(null, Mask_changed));
        public static readonly DependencyProperty IsMultiplicadorEnabledProperty = DependencyProperty.Register("IsMultiplicadorEnabled", typeof(bool), typeof(PanelEntradaNumerica));

        public event NumeroSeleccionadoEventHandler NumeroSeleccionado;
        /// <summary>
        /// Multiplication goes from none to esperandoSegundoNumero after a valid "*", then to
        /// esperandoIntro once a second value is typed or set, and back to none on Intro or SUP.
        /// </summary>
        private enum enumEstadoMultiplicacion
        {
            none,
            esperandoSegundoNumero,
            esperandoIntro,
        };

        private string FLastComando = "";
        /// <summary>
        /// Type and decimals to restore when percentage mode is switched off; while it is on,
        /// outside changes land here.
        /// </summary>
        private enumTipoContenidoLabeledTextBox FTipoContenidoEntradaImporte;
        private int FDecimalesEntradaImporte;
        /// <summary>
        /// True only inside IsPorcentaje_changed, so the change callbacks skip forwarding while
        /// that handler sets TipoContenido and Decimales itself.
        /// </summary>
        private bool FChangingIsPorcentaje;
        /// <summary>
        /// First factor of a pending multiplication, taken from the entry text when "*" is pressed.
        /// </summary>
        private double FProducto1;
        private enumEstadoMultiplicacion FEstadoMultiplicacion;

        public PanelEntradaNumerica()
        {
            InitializeComponent();
            Entrada.OnExitPorTeclado += Entrada_OnExitPorTeclado;
            // Starts the saved values from the property defaults (25 decimals, signed decimal), so
            // turning percentage mode off without ever turning it on restores these.
            FDecimalesEntradaImporte = this.Decimales;
            FTipoContenidoEntradaImporte = this.TipoContenido;
        }

        public int Decimales
        {
            get { return (int)GetValue(DecimalesProperty); }
            set { SetValue(DecimalesProperty, value); }
        }

        /// <summary>
        /// Outside percentage mode the value goes straight to the entry box; inside it, the entry
        /// box keeps its four places.
        /// </summary>
        private static void Decimales_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PanelEntradaNumerica control = (PanelEntradaNumerica)d;
            if (!control.FChangingIsPorcentaje)
            {
                if (control.IsPorcentaje)
                {
                    control.FDecimalesEntradaImporte = (int)e.NewValue;
                }
                else
                {
                    control.Entrada.Decimales = (int)e.NewValue;
                }
            }
        }

        public enumTipoContenidoLabeledTextBox TipoContenido
        {
            get { return (enumTipoContenidoLabeledTextBox)GetValue(TipoContenidoProperty); }
            set { SetValue(TipoContenidoProperty, value); }
        }

        private static void TipoContenido_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PanelEntradaNumerica control = (PanelEntradaNumerica)d;
            if (!control.FChangingIsPorcentaje)
            {
                if (control.IsPorcentaje)
                {
                    control.FTipoContenidoEntradaImporte = (enumTipoContenidoLabeledTextBox)e.NewValue;
                }
                else
                {
                    control.Entrada.TipoContenido = (enumTipoContenidoLabeledTextBox)e.NewValue;
                }
            }
        }

        public bool IsPorcentaje
        {
            get { return (bool)GetValue(IsPorcentajeProperty); }
            set { SetValue(IsPorcentajeProperty, value); }
        }

        /// <summary>
        /// Turning on saves the type and decimals and forces signed decimal with four places;
        /// turning off restores the saved pair. The callbacks triggered by these assignments are
        /// suppressed by the flag, so the values are pushed to the entry box explicitly. Then
        /// excess decimals are cut from the current text. The finally block clears the flag and
        /// reselects the entry content even if an exception is thrown.
        /// </summary>
        private static void IsPorcentaje_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PanelEntradaNumerica control = d as PanelEntradaNumerica;
            control.FChangingIsPorcentaje = true;
            try
            {
                if ((bool)e.NewValue)
                {
                    control.FTipoContenidoEntradaImporte = control.TipoContenido;
                    control.FDecimalesEntradaImporte = control.Decimales;
                    control.TipoContenido = enumTipoContenidoLabeledTextBox.DecimalConSigno;
                    control.Decimales = 4;
                }
                else
                {
                    control.TipoContenido = control.FTipoContenidoEntradaImporte;
                    control.Decimales = control.FDecimalesEntradaImporte;
                }

                control.Entrada.Decimales = control.Decimales;
                control.Entrada.TipoContenido = control.TipoContenido;

                control.QuitarDecimalesFromEntradaTexto();
            }
            finally
            {
                control.FChangingIsPorcentaje = false;
                control.SeleccionarContenidoEntrada();
            }
        }

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        /// <summary>
        /// Forwarded directly, with no percentage-mode handling.
        /// </summary>
        private static void Mask_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PanelEntradaNumerica control = d as PanelEntradaNumerica;
            control.Entrada.Mask = e.NewValue as String;
        }

        public bool IsMultiplicadorEnabled
        {
            get { return (bool)GetValue(IsMultiplicadorEnabledProperty); }
            set { SetValue(IsMultiplicadorEnabledProperty, value); }
        }

        public void ShowInput()
        {
            Visibility = System.Windows.Visibility.Visible;
            Entrada.Text = "";
            // Only the password content is cleared for the password type; other types keep their
            // password field.
            if (TipoContenido == enumTipoContenidoLabeledTextBox.Password)
                Entrada.Password = "";
        }

        /// <summary>
        /// Only password and alphanumeric types take the text; for numeric types the previous text
        /// stays. The queued selection runs at idle priority, so it still applies after the text is
        /// set.
        /// </summary>
        public void ShowInput(string text)
        {
            Visibility = System.Windows.Visibility.Visible;
            SeleccionarContenidoEntrada();
            switch (TipoContenido)
            {
                case enumTipoContenidoLabeledTextBox.Password:
                    Entrada.Password = text;
                    break;
                case enumTipoContenidoLabeledTextBox.Alfanumerico:
                    Entrada.Text = text;
                    break;
            }
        }

        public void ShowInput(double value)
        {
            Visibility = System.Windows.Visibility.Visible;
            Entrada.Text = GetNumeroFormateado(value);
            SeleccionarContenidoEntrada();
        }

        /// <summary>
        /// Decimal types get four places and all other types none; decimals are set before the
        /// type, and both before formatting.
        /// </summary>
        public void ShowInput(enumTipoContenidoLabeledTextBox tipoContenido, double value)
        {
            Visibility = System.Windows.Visibility.Visible;
            Decimales = (tipoContenido.Equals(enumTipoContenidoLabeledTextBox.Decimal)
                        || tipoContenido.Equals(enumTipoContenidoLabeledTextBox.DecimalConSigno))
                        ? 4
                        : 0;
            TipoContenido = tipoContenido;
            Entrada.Text = GetNumeroFormateado(value);
            SeleccionarContenidoEntrada();
        }

        public void ShowInput(enumTipoContenidoLabeledTextBox tipoContenido)
        {
            int decimales = (tipoContenido.Equals(enumTipoContenidoLabeledTextBox.Decimal)
                        || tipoContenido.Equals(enumTipoContenidoLabeledTextBox.DecimalConSigno))
                        ? 4 : 0;
            // Because decimales is an int, this resolves to the overload taking the type and an
            // int, which clears the text instead of formatting a number.
            ShowInput(tipoContenido, decimales);
        }

        public void ShowInput(enumTipoContenidoLabeledTextBox tipoContenido, double value, int decimales)
        {
            TipoContenido = tipoContenido;
            Decimales = decimales;
            Visibility = System.Windows.Visibility.Visible;
            Entrada.Text = GetNumeroFormateado(value);
            SeleccionarContenidoEntrada();
        }

        public void ShowInput(enumTipoContenidoLabeledTextBox tipoContenido, int decimales)
        {
            TipoContenido = tipoContenido;
            Decimales = decimales;
            Visibility = System.Windows.Visibility.Visible;
            Entrada.Text = "";
        }

        /// <summary>
        /// Zero shows as an empty box; other values keep up to three decimals without trailing
        /// zeros, for example 3.14159 becomes "3.142" and 12.5 becomes "12.5".
        /// </summary>
        public void SetValorEntrada(decimal value, bool autoSelect)
        {
            if (value == 0)
            {
                Entrada.Text = "";
            }
            else
            {
                Entrada.Text = value.ToString("######0.###");
            }
            // An externally set value counts as the second factor of a pending multiplication, so
            // Intro will multiply it.
            if (FEstadoMultiplicacion == enumEstadoMultiplicacion.esperandoSegundoNumero)
                FEstadoMultiplicacion = enumEstadoMultiplicacion.esperandoIntro;
            if (autoSelect)
                SeleccionarContenidoEntrada();
        }

        public void SetValorPassword(string value)
        {
            Entrada.Password = value;
            HelperView.SetFocus(Entrada, true);
        }

        /// <summary>
        /// Returns the password content, not the visible text.
        /// </summary>
        public string GetCurrentValorEntrada()
        {
            return Entrada.Password;
        }

        /// <summary>
        /// Queued at idle priority so focus and select-all run after pending text and layout
        /// updates, letting the next key replace the whole value.
        /// </summary>
        public void SeleccionarContenidoEntrada()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new ThreadStart(delegate
            {
                Keyboard.Focus(Entrada);
                Entrada.SelectionStart = 0;
                Entrada.SelectionLength = Entrada.Text.Length;
            }));
        }

        public void Clear()
        {
            Entrada.Clear();
            Entrada.Password = "";
        }

        /// <summary>
        /// Integer types round to whole numbers (7.6 becomes "8"); decimal types use "0." followed
        /// by HelperString.Repeat("0", Decimales); any other type returns "0" whatever the value.
        /// </summary>
        private string GetNumeroFormateado(double value)
        {
            string result = "0";

            if (TipoContenido.Equals(enumTipoContenidoLabeledTextBox.Entero) || TipoContenido.Equals(enumTipoContenidoLabeledTextBox.EnteroConSigno))
            {
                result = value.ToString("0");
            }
            else if (TipoContenido.Equals(enumTipoContenidoLabeledTextBox.Decimal) || TipoContenido.Equals(enumTipoContenidoLabeledTextBox.DecimalConSigno))
            {
                string format = "0." + DRADEVO.Base.HelperString.Repeat("0", Decimales);
                result = value.ToString(format);
            }
            return result;
        }

        /// <summary>
        /// Truncates rather than rounds. With "." as separator and Decimales 4, "12.345678" has
        /// separator at 2, 2+4+1=7 &lt; 9, so 2 characters are removed, giving "12.3456". With
        /// Decimales 0, "12.5" becomes "12." and then "12".
        /// </summary>
        private void QuitarDecimalesFromEntradaTexto()
        {
            String decSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            String text = Entrada.Text;
            int separator = text.IndexOf(decSeparator);

            if (separator >= 0 && separator + Decimales + 1 < text.Length)
            {
                text = text.Remove(separator + Decimales + 1, text.Length - (separator + Decimales) - 1);
            }

            if (text.EndsWith(decSeparator))
            {
                // Replace removes every separator occurrence, which here is the trailing one.
                text = text.Replace(decSeparator, "");
            }

            Entrada.Text = text;
        }

        public void BotonClick(object sender, RoutedEventArgs e)
        {
            // The button's Content must be a string; its caption is the command.
            String content = (String)((Button)sender).Content;

            if (TipoContenido == enumTipoContenidoLabeledTextBox.Password)
            {
                // In password mode every key except Intro goes to the entry box as a virtual key,
                // and only this path raises OnEntradaChanged.
                switch (content)
                {
                    case "Intro":
                        IntroClick();
                        break;
                    default:
                        Entrada.TecladoVirtualKeyPressed(StringToKey(content), content);
                        SendEntradaChanged();
                        break;
                }
            }
            else
            {
                // A key press replaces the selected text, as in a normal text box; Intro, X and *
                // keep the selection so the selected value is what gets confirmed or multiplied.
                if (Entrada.SelectionLength > 0 && content != "Intro" && content != "X" && content != "*")
                {
                    Entrada.Text = Entrada.Text.Remove(Entrada.SelectionStart, Entrada.SelectionLength);
                }

                // "-" puts the caret at the start, where MinusClick toggles the sign; all other
                // keys work at the end.
                Entrada.SelectionStart = (content.Equals("-") ? 0 : Entrada.Text.Length);

                switch (content)
                {
                    case "Intro":
                        IntroClick();
                        break;
                    case "-":
                        MinusClick();
                        break;
                    // Sends a backspace, then clears the whole text anyway and cancels any pending
                    // multiplication.
                    case "SUP":
                        Entrada.TecladoVirtualKeyPressed(StringToKey("<"), null);
                        FLastComando = "<";
                        SimboloMultiplicacion.Visibility = System.Windows.Visibility.Hidden;
                        FEstadoMultiplicacion = enumEstadoMultiplicacion.none;
                        Entrada.Text = "";
                        break;
                    case "*":
                        // Also accepted while waiting for Intro, so a second "*" starts a new
                        // multiplication with the current text as first factor, replacing the
                        // previous one.
                        if ((FEstadoMultiplicacion == enumEstadoMultiplicacion.none) || (FEstadoMultiplicacion == enumEstadoMultiplicacion.esperandoIntro))
                        {
                            if (Entrada.Text != "")
                            {
                                // "1" and "0" are rejected as factors: the box is cleared and
                                // multiplication cancelled.
                                if ((Entrada.Text != "1") && (Entrada.Text != "0"))
                                {
                                    try
                                    {
                                        FProducto1 = Convert.ToDouble(Entrada.Text);
                                        // Only factors greater than 1 start a multiplication;
                                        // otherwise the method returns early, leaving the text and
                                        // skipping the final caret move.
                                        if (FProducto1 > 1)
                                        {
                                            SimboloMultiplicacion.Visibility = System.Windows.Visibility.Visible;

                                            // The label shows two decimals only when the text has
                                            // a literal ".", for example "2.5" shows "2.50 X", and
                                            // "3" shows "3 X".
                                            if (Entrada.Text.IndexOf(".") >= 0)
                                                SimboloMultiplicacion.Text = FProducto1.ToString("0.00") + " X";
                                            else
                                                SimboloMultiplicacion.Text = FProducto1.ToString("0") + " X";

                                            Entrada.Text = "";
                                            FEstadoMultiplicacion = enumEstadoMultiplicacion.esperandoSegundoNumero;
                                        }
                                        else
                                        {
                                            return;
                                        }
                                    }
                                    catch
                                    {
                                        // An unparsable entry hides the label and clears the box
                                        // without changing the multiplication state.
                                        SimboloMultiplicacion.Visibility = System.Windows.Visibility.Hidden;
                                        Entrada.Text = "";
                                    }
                                }
                                else
                                {
                                    SimboloMultiplicacion.Visibility = System.Windows.Visibility.Hidden;
                                    FEstadoMultiplicacion = enumEstadoMultiplicacion.none;
                                    Entrada.Text = "";
                                }
                            }
                        }
                        break;
                    default:
                        // The first key after "*" moves the state forward, so the next Intro
                        // performs the multiplication.
                        if (FEstadoMultiplicacion == enumEstadoMultiplicacion.esperandoSegundoNumero)
                        {
                            FEstadoMultiplicacion = enumEstadoMultiplicacion.esperandoIntro;
                        }

                        Entrada.TecladoVirtualKeyPressed(StringToKey(content), content);

                        FLastComando = content;
                        break;
                }

                // Puts the caret back at the end after every non-password command.
                Entrada.SelectionStart = Entrada.Text.Length;
            }
        }

        private void Entrada_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            IntroClick();
        }

        /// <summary>
        /// With no NumeroSeleccionado subscriber nothing is reported and the multiplication state
        /// stays as it is; only FLastComando is reset. Password entries that are empty or
        /// unparsable yield Int32.MinValue, other types yield 0.
        /// </summary>
        private void IntroClick()
        {
            if (NumeroSeleccionado != null)
            {
                double value = 0;
                try
                {
                    switch (TipoContenido)
                    {
                        case enumTipoContenidoLabeledTextBox.Password:
                            value = !String.IsNullOrEmpty(Entrada.Password)
                                  ? Convert.ToDouble(Entrada.Password)
                                  : Int32.MinValue;
                            break;
                        default:
                            value = !String.IsNullOrEmpty(Entrada.Text)
                                  ? Convert.ToDouble(Entrada.Text)
                                  : 0;
                            break;
                    }
                }
                catch
                {
                    switch (TipoContenido)
                    {
                        case enumTipoContenidoLabeledTextBox.Password:
                            value = Int32.MinValue;
                            break;
                        default:
                            value = 0;
                            break;
                    }
                }

                // Applies a pending product and shows it, for example first factor 2.5 and entry 4
                // gives 10; because the text is rewritten, a multiplied result is never reported
                // as empty.
                if (FEstadoMultiplicacion == enumEstadoMultiplicacion.esperandoIntro)
                {
                    value = FProducto1 * value;
                    Entrada.Text = value.ToString();
                }
                FEstadoMultiplicacion = enumEstadoMultiplicacion.none;
                SimboloMultiplicacion.Text = "X";

                // Taken after the product is written, so isEmpty reflects what the user finally
                // sees.
                bool isEmpty = string.IsNullOrEmpty(Entrada.Text);
                NumeroSeleccionado(this, new NumeroSeleccionadoEventArgs(value, IsPorcentaje, false, isEmpty));
            }

            FLastComando = "";
        }

        /// <summary>
        /// Only signed types toggle a leading minus; unsigned types ignore the key.
        /// </summary>
        private void MinusClick()
        {
            if (TipoContenido.Equals(enumTipoContenidoLabeledTextBox.DecimalConSigno) || TipoContenido.Equals(enumTipoContenidoLabeledTextBox.EnteroConSigno))
            {
                if (Entrada.Text.StartsWith("-"))
                {
                    Entrada.Text = Entrada.Text.Remove(0, 1);
                    FLastComando = "<";
                }
                else
                {
                    Entrada.Text = "-" + Entrada.Text;
                    FLastComando = "-";
                }
            }
        }

        /// <summary>
        /// Digits map to numeric keypad keys, "&lt;" and "SUP" both to backspace, and any other
        /// caption, including null or empty, to Key.None.
        /// </summary>
        private Key StringToKey(String content)
        {
            if (!String.IsNullOrEmpty(content))
            {
                switch (content)
                {
                    case ",":
                        return Key.OemComma;
                    case ".":
                        return Key.Decimal;
                    case "-":
                        return Key.Subtract;
                    case "+":
                        return Key.Add;
                    case "0":
                        return Key.NumPad0;
                    case "1":
                        return Key.NumPad1;
                    case "2":
                        return Key.NumPad2;
                    case "3":
                        return Key.NumPad3;
                    case "4":
                        return Key.NumPad4;
                    case "5":
                        return Key.NumPad5;
                    case "6":
                        return Key.NumPad6;
                    case "7":
                        return Key.NumPad7;
                    case "8":
                        return Key.NumPad8;
                    case "9":
                        return Key.NumPad9;
                    case "<":
                        return Key.Back;
                    case "SUP":
                        return Key.Back;
                }
            }
            return Key.None;
        }

        public event EventHandler OnEntradaChanged;

        private void SendEntradaChanged()
        {
            if (OnEntradaChanged != null)
            {
                OnEntradaChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Confirms only when the visible text is non-empty; password content is not checked.
        /// </summary>
        public void ReturnIfNotEmpty()
        {
            if (String.IsNullOrEmpty(Entrada.Text) == false)
            {
                IntroClick();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void SendPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
