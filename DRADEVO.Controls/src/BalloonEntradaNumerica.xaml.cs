/*
 * Shows a balloon with an on-screen keypad that edits the text field Entrada and reports the typed
 * number to subscribers of NumeroSeleccionado. The dependency properties set the content type, the
 * decimals, the mask and the arrow side, and their change callbacks pass most of these settings on
 * to Entrada. Keypad buttons handled by BotonClick add digits, toggle the sign, delete, or run a
 * two-step multiplication. Intro, from the keypad or from Entrada's keyboard exit, parses the
 * text, raises the event and hides the balloon when AutoHide is set. Percentage mode swaps in its
 * own type and decimals, saving the previous ones in fields so they can be restored. ShowInput
 * preloads and shows the balloon, ApuntarPosicion places it on a Canvas, and SetAutoClose can hide
 * it after a period without key presses.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using System.Globalization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DRADEVO.Controls
{
    public partial class BalloonEntradaNumerica : UserControl, INotifyPropertyChanged
    {
        #region DependencyProperty

        /// <summary>
        /// Default arrow is IzdaCentro. Changing it resizes the panel and moves the keypad and
        /// close button through PosicionFlecha_changed.
        /// </summary>
        public readonly static DependencyProperty PosicionFlechaProperty =
            DependencyProperty.Register(
                "PosicionFlecha",
                typeof(PosicionFlecha),
                typeof(BalloonEntradaNumerica),
                new PropertyMetadata(PosicionFlecha.IzdaCentro, PosicionFlecha_changed));

        public readonly static DependencyProperty ShowBotonCerrarProperty =
            DependencyProperty.Register(
                "ShowBotonCerrar",
                typeof(bool),
                typeof(BalloonEntradaNumerica),
                new PropertyMetadata(true));

        public readonly static DependencyProperty CaptionProperty =
                DependencyProperty.Register(
                "Caption",
                typeof(string),
                typeof(BalloonEntradaNumerica));

        /// <summary>
        /// Changes reach Entrada through Decimales_changed, except in percentage mode, where they
        /// are stored for later restoration.
        /// </summary>
        public readonly static DependencyProperty DecimalesProperty =
                DependencyProperty.Register(
                "Decimales",
                typeof(int),
                typeof(BalloonEntradaNumerica),
                new PropertyMetadata(25, Decimales_changed));

        /// <summary>
        /// Changes reach Entrada through TipoContenido_changed, with the same percentage-mode
        /// exception as Decimales.
        /// </summary>
        public readonly static DependencyProperty TipoContenidoProperty =
                DependencyProperty.Register(
                "TipoContenido",
                typeof(enumTipoContenidoLabeledTextBox),
                typeof(BalloonEntradaNumerica),
                new PropertyMetadata(enumTipoContenidoLabeledTextBox.DecimalConSigno, TipoContenido_changed));

        /// <summary>
        /// When true, Intro and the close button hide the balloon. When false, the close button
        /// raises NumeroSeleccionado instead.
        /// </summary>
        public readonly static DependencyProperty AutoHideProperty =
                DependencyProperty.Register(
                "AutoHide",
                typeof(bool),
                typeof(BalloonEntradaNumerica),
                new PropertyMetadata(true));

        /// <summary>
        /// Switching this on forces DecimalConSigno with 4 decimals. Switching it off restores the
        /// saved type and decimals.
        /// </summary>
        public readonly static DependencyProperty IsPorcentajeProperty =
                DependencyProperty.Register(
                "IsPorcentaje",
                typeof(bool),
                typeof(BalloonEntradaNumerica),
                new PropertyMetadata(false, IsPorcentaje_changed));

        /// <summary>
        /// Forwarded unchanged to Entrada.Mask by Mask_changed.
        /// </summary>
        public readonly static DependencyProperty MaskProperty =
            DependencyProperty.Register(
                "Mask",
                typeof(string),
                typeof(BalloonEntradaNumerica),
                new PropertyMetadata(null, Mask_changed));

        public readonly static DependencyProperty IsMultiplicadorEnabledProperty =
            DependencyProperty.Register("IsMultiplicadorEnabled", typeof(bool), typeof(BalloonEntradaNumerica));

        #endregion

        public PosicionFlecha PosicionFlecha
        {
            get { return (PosicionFlecha)GetValue(PosicionFlechaProperty); }
            set { SetValue(PosicionFlechaProperty, value); }
        }

        /// <summary>
        /// Arrows placed on top (IzdaArriba, ArribaCentro) get a 260-wide panel with the keypad
        /// pushed further down. Any other arrow gives a 320-wide panel. ApuntarPosicion reads this
        /// width right after setting the arrow, so the order matters there.
        /// </summary>
        private static void PosicionFlecha_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BalloonEntradaNumerica be = (BalloonEntradaNumerica)d;
            PosicionFlecha p = (PosicionFlecha)e.NewValue;
            if (p == PosicionFlecha.IzdaArriba || p == PosicionFlecha.ArribaCentro)
            {
                be.PanelOpciones.Width = 260;
                be.Teclado.Margin = new Thickness(10, 32, 12, 12);
                be.btCerrarEntradaNumerica.Margin = new Thickness(0, -30, -25, 0);
            }
            else
            {
                be.PanelOpciones.Width = 320;
                be.Teclado.Margin = new Thickness(10, 22, 12, 12);
                be.btCerrarEntradaNumerica.Margin = new Thickness(0, -35, -25, 0);
            }
        }

        public bool ShowBotonCerrar
        {
            get { return (bool)GetValue(ShowBotonCerrarProperty); }
            set { SetValue(ShowBotonCerrarProperty, value); }
        }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public int Decimales
        {
            get { return (int)GetValue(DecimalesProperty); }
            set { SetValue(DecimalesProperty, value); }
        }

        /// <summary>
        /// FChangingIsPorcentaje is set while IsPorcentaje_changed writes Decimales itself, so this
        /// callback must not overwrite the saved value then. In percentage mode an outside change
        /// is only remembered for restoration and is not applied to Entrada.
        /// </summary>
        private static void Decimales_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BalloonEntradaNumerica be = (BalloonEntradaNumerica)d;
            if (be.FChangingIsPorcentaje) return;
            if (be.IsPorcentaje)
                be.FDecimalesEntradaImporte = (int)e.NewValue;
            else
                be.Entrada.Decimales = (int)e.NewValue;
        }

        public enumTipoContenidoLabeledTextBox TipoContenido
        {
            get { return (enumTipoContenidoLabeledTextBox)GetValue(TipoContenidoProperty); }
            set { SetValue(TipoContenidoProperty, value); }
        }

        /// <summary>
        /// Same pattern as Decimales_changed: skipped during the percentage switch, and only saved
        /// while IsPorcentaje is true.
        /// </summary>
        private static void TipoContenido_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BalloonEntradaNumerica be = (BalloonEntradaNumerica)d;
            if (be.FChangingIsPorcentaje) return;
            if (be.IsPorcentaje)
                be.FTipoContenidoEntradaImporte = (enumTipoContenidoLabeledTextBox)e.NewValue;
            else
                be.Entrada.TipoContenido = (enumTipoContenidoLabeledTextBox)e.NewValue;
        }

        public bool AutoHide
        {
            get { return (bool)GetValue(AutoHideProperty); }
            set { SetValue(AutoHideProperty, value); }
        }

        public bool IsPorcentaje
        {
            get { return (bool)GetValue(IsPorcentajeProperty); }
            set { SetValue(IsPorcentajeProperty, value); }
        }

        /// <summary>
        /// The flag is raised first so that the TipoContenido and Decimales assignments below do
        /// not trigger their callbacks' saving logic. For that reason Entrada is updated explicitly
        /// afterwards. Example: with Entero and 0 decimals, turning on saves Entero/0 and switches
        /// to DecimalConSigno/4; turning off sets Entero/0 back on Entrada.
        /// </summary>
        private static void IsPorcentaje_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BalloonEntradaNumerica be = d as BalloonEntradaNumerica;
            try
            {
                be.FChangingIsPorcentaje = true;
                if ((bool)e.NewValue)
                {
                    be.FTipoContenidoEntradaImporte = be.TipoContenido;
                    be.FDecimalesEntradaImporte = be.Decimales;
                    be.TipoContenido = enumTipoContenidoLabeledTextBox.DecimalConSigno;
                    be.Decimales = 4;
                }
                else
                {
                    be.TipoContenido = be.FTipoContenidoEntradaImporte;
                    be.Decimales = be.FDecimalesEntradaImporte;
                }
                be.Entrada.Decimales = be.Decimales;
                be.Entrada.TipoContenido = be.TipoContenido;
                // Trims the existing text to the new number of decimals, so a value typed under 4
                // decimals fits an integer type when switching back.
                be.QuitarDecimalesFromEntradaTexto();
            }
            finally
            {
                // Cleared in finally so a failure cannot leave the other callbacks permanently
                // suppressed. The text is reselected so the next key press replaces it.
                be.FChangingIsPorcentaje = false;
                be.SeleccionarContenidoEntrada();
            }
        }

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        private static void Mask_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BalloonEntradaNumerica be = d as BalloonEntradaNumerica;
            be.Entrada.Mask = e.NewValue as string;
        }

        public bool IsMultiplicadorEnabled
        {
            get { return (bool)GetValue(IsMultiplicadorEnabledProperty); }
            set { SetValue(IsMultiplicadorEnabledProperty, value); }
        }

        /// <summary>
        /// Last key command: "&lt;" for deletions, "-" when a sign is added, the key caption for
        /// ordinary keys, and empty after Intro.
        /// </summary>
        private string FLastComando = string.Empty;
        /// <summary>
        /// Type and decimals saved for restoration when percentage mode is switched off.
        /// </summary>
        private enumTipoContenidoLabeledTextBox FTipoContenidoEntradaImporte;
        private int FDecimalesEntradaImporte;
        /// <summary>
        /// True only while IsPorcentaje_changed is rewriting TipoContenido and Decimales.
        /// </summary>
        private bool FChangingIsPorcentaje;
        /// <summary>
        /// First factor of a multiplication, captured when "*" is pressed and used by IntroClick.
        /// </summary>
        private double FProducto1;
        /// <summary>
        /// Multiplication progress: none, then esperandoSegundoNumero after "*", then
        /// esperandoIntro once a second number is typed.
        /// </summary>
        private enumEstadoMultiplicacion FEstadoMultiplicacion;

        #region "Constructores"
        public BalloonEntradaNumerica()
        {
            InitializeComponent();
            // Las teclas no toman el foco, como las de Teclado: el foco sigue en el campo que pide el número.
            foreach (UIElement tecla in Teclado.Children)
                tecla.Focusable = false;
            // With AutoHide the close button closes the balloon. Without it, the button reports
            // value 0 with the third argument true, unlike the false that IntroClick passes, plus
            // whether the field was empty.
            btCerrarEntradaNumerica.Click += (sender, e) =>
            {
                if (AutoHide)
                {
                    Visibility = Visibility.Hidden;
                    if (OnClosed != null)
                        OnClosed(this, new EventArgs());
                }
                else if (NumeroSeleccionado != null)
                {
                    bool IsEmpty = string.IsNullOrEmpty(Entrada.Text);
                    NumeroSeleccionado(this, new NumeroSeleccionadoEventArgs(0, IsPorcentaje, true, IsEmpty));
                }
            };
            // A keyboard exit from Entrada confirms the entry exactly as the Intro key does.
            Entrada.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(Entrada_OnExitPorTeclado);
            
            // Seeds the saved values with the defaults, so turning percentage mode off before
            // anything else was set restores DecimalConSigno with the default decimals.
            FDecimalesEntradaImporte = this.Decimales;
            FTipoContenidoEntradaImporte = this.TipoContenido;
        }
        #endregion

        #region "Métodos públicos"
        public void ShowInput()
        {
            Visibility = Visibility.Visible;
            Entrada.Text = "";
            if (TipoContenido == enumTipoContenidoLabeledTextBox.Password)
                Entrada.Password = "";
        }

        /// <summary>
        /// Only Password and Alfanumerico receive the text. For numeric types the balloon shows the
        /// current field content unchanged.
        /// </summary>
        public void ShowInput(string text)
        {
            Visibility = Visibility.Visible;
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
            Visibility = Visibility.Visible;
            Entrada.Text = GetNumeroFormateado(value);
            SeleccionarContenidoEntrada();
        }

        /// <summary>
        /// Decimal types get 4 decimals and the others 0. Decimales is set before TipoContenido, so
        /// both are in place when GetNumeroFormateado runs.
        /// </summary>
        public void ShowInput(enumTipoContenidoLabeledTextBox tipoContenido, double value)
        {
            Visibility = Visibility.Visible;
            Decimales = ((tipoContenido.Equals(enumTipoContenidoLabeledTextBox.Decimal) || (tipoContenido.Equals(enumTipoContenidoLabeledTextBox.DecimalConSigno))) ? 4 : 0);
            TipoContenido = tipoContenido;
            Entrada.Text = GetNumeroFormateado(value);
            SeleccionarContenidoEntrada();
        }

        /// <summary>
        /// The int argument resolves to the (tipoContenido, int decimales) overload, so this shows
        /// an empty field and not a preloaded value.
        /// </summary>
        public void ShowInput(enumTipoContenidoLabeledTextBox tipoContenido)
        {
            int decimales = ((tipoContenido.Equals(enumTipoContenidoLabeledTextBox.Decimal) || (tipoContenido.Equals(enumTipoContenidoLabeledTextBox.DecimalConSigno))) ? 4 : 0);
            ShowInput(tipoContenido, decimales);
        }

        public void ShowInput(enumTipoContenidoLabeledTextBox tipoContenido, double value, int decimales)
        {
            TipoContenido = tipoContenido;
            Decimales = decimales;
            Visibility = Visibility.Visible;
            Entrada.Text = GetNumeroFormateado(value);
            SeleccionarContenidoEntrada();
        }

        public void ShowInput(enumTipoContenidoLabeledTextBox tipoContenido, int decimales)
        {
            TipoContenido = tipoContenido;
            Decimales = decimales;
            Visibility = Visibility.Visible;
            Entrada.Text = "";
        }

        /// <summary>
        /// Zero appears as an empty field. Otherwise at most three decimals are kept, for example
        /// 12.5m gives "12.5" and 3.14159m gives "3.142".
        /// </summary>
        public void SetValorEntrada(decimal value, bool autoSelect)
        {
            if (value == 0)
                Entrada.Text = "";
            else
                Entrada.Text = value.ToString("######0.###");
            // A value pushed in while a multiplication waits for its second factor counts as that
            // factor, so the next Intro multiplies.
            if (FEstadoMultiplicacion == enumEstadoMultiplicacion.esperandoSegundoNumero)
                FEstadoMultiplicacion = enumEstadoMultiplicacion.esperandoIntro;
            if (autoSelect)
                SeleccionarContenidoEntrada();
        }

        /// <summary>
        /// Queued at SystemIdle priority so it runs after the dispatcher's pending work, including
        /// the visibility change that callers make just before. Selecting the whole text lets the
        /// next key press replace it.
        /// </summary>
        public void SeleccionarContenidoEntrada()
        {
            Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new ThreadStart(() =>
            {
                System.Windows.Input.Keyboard.Focus(Entrada);
                Entrada.SelectionStart = 0;
                Entrada.SelectionLength = Entrada.Text.Length;
            }));
        }

        public void Clear()
        {
            Entrada.Clear();
        }
        #endregion

        #region "Private methods"

        /// <summary>
        /// Integer types round to whole numbers, for example 3.7 gives "4". Decimal types use a
        /// "0." pattern completed by Repeat with Decimales. Any other type yields "0".
        /// </summary>
        private string GetNumeroFormateado(double value)
        {
            string SProductoFormateado = "0";
            if (TipoContenido.Equals(enumTipoContenidoLabeledTextBox.Entero) || TipoContenido.Equals(enumTipoContenidoLabeledTextBox.EnteroConSigno))
            {
                SProductoFormateado = value.ToString("0");
            }
            else if ((TipoContenido.Equals(enumTipoContenidoLabeledTextBox.Decimal)) ||
              (TipoContenido.Equals(enumTipoContenidoLabeledTextBox.DecimalConSigno)))
            {
                string SFormato = "0." + DRADEVO.Base.HelperString.Repeat("0", Decimales);
                SProductoFormateado = value.ToString(SFormato);
            }
            return SProductoFormateado;
        }

        /// <summary>
        /// Cuts the text after the current culture's separator plus Decimales digits. Example with
        /// separator "," and Decimales 4: "12,34567" becomes "12,3456". With Decimales 0, "12,5"
        /// becomes "12," and the trailing separator is then dropped, giving "12".
        /// </summary>
        private void QuitarDecimalesFromEntradaTexto()
        {
            string decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string text = Entrada.Text;
            int sepPos = text.IndexOf(decimalSeparator);
            if (sepPos >= 0)
            {
                if (sepPos + this.Decimales + 1 < text.Length)
                {
                    text = text.Remove(sepPos + this.Decimales + 1, text.Length - (sepPos + this.Decimales) - 1);
                }
            }
            if (text.EndsWith(decimalSeparator))
                text = text.Replace(decimalSeparator, "");
            Entrada.Text = text;
        }

        /// <summary>
        /// Each press restarts the auto-close countdown. The button's Content string is the
        /// command.
        /// </summary>
        public void BotonClick(object sender, RoutedEventArgs e)
        {
            if (this.timer != null)
                this.startTick = DateTime.Now.Ticks;
            string content = (sender as Button).Content as string;
            // Password entries skip the sign and multiplication handling. Apart from Intro, every
            // key goes straight to Entrada as a key press.
            if (this.TipoContenido == enumTipoContenidoLabeledTextBox.Password)
            {
                switch (content)
                {
                    case "Intro":
                        this.IntroClick();
                        break;
                    default:
                        Entrada.TecladoVirtualKeyPressed(StringToKey(content), content);
                        break;
                }
                return;
            }
            // A typed key replaces the selected text, except Intro, the close key and multiply,
            // which must act on the whole value.
            if (Entrada.SelectionLength > 0 && content != "Intro" && content != "X" && content != "*") // si varios están seleccionados borra todos excepto si es intro o borrar
                Entrada.Text = Entrada.Text.Remove(Entrada.SelectionStart, Entrada.SelectionLength);
            // The minus key works at the start of the text, every other key at the end.
            Entrada.SelectionStart = content.Equals("-") ? 0 : Entrada.Text.Length;
            switch (content)
            {
                case "Intro":
                    IntroClick();
                    break;
                case "-":
                    MinusClick();
                    break;
                // Clears the whole entry and cancels any pending multiplication.
                case "SUP":
                    Entrada.TecladoVirtualKeyPressed(StringToKey("<"), null);
                    FLastComando = "<";
                    SimboloMultiplicacion.Visibility = Visibility.Hidden;
                    FEstadoMultiplicacion = enumEstadoMultiplicacion.none;
                    Entrada.Text = "";
                    break;
                // Accepted only when no first factor is pending. Text of "1" or "0" cancels,
                // values of 1 or less leave the text as it is, and larger values become the first
                // factor. Example: "3", then "*", then "4", then Intro gives 12.
                case "*":
                    if (FEstadoMultiplicacion == enumEstadoMultiplicacion.none || FEstadoMultiplicacion == enumEstadoMultiplicacion.esperandoIntro)
                    {
                        if (Entrada.Text != "")
                        {
                            if ((Entrada.Text != "1") && (Entrada.Text != "0"))
                                try
                                {
                                    FProducto1 = Convert.ToDouble(Entrada.Text);
                                    if (FProducto1 > 1)
                                    {
                                        SimboloMultiplicacion.Visibility = Visibility.Visible;
                                        // A period in the typed text shows the factor with two
                                        // decimals, for example "2.50 X". Otherwise it is rounded
                                        // to a whole number.
                                        if (Entrada.Text.IndexOf(".") >= 0)
                                            SimboloMultiplicacion.Text = FProducto1.ToString("0.00") + " X";
                                        else
                                            SimboloMultiplicacion.Text = FProducto1.ToString("0") + " X";
                                        Entrada.Text = "";
                                        FEstadoMultiplicacion = enumEstadoMultiplicacion.esperandoSegundoNumero;
                                    }
                                }
                                catch
                                {
                                    SimboloMultiplicacion.Visibility = Visibility.Hidden;
                                    Entrada.Text = "";
                                }
                            else
                            {
                                SimboloMultiplicacion.Visibility = Visibility.Hidden;
                                FEstadoMultiplicacion = enumEstadoMultiplicacion.none;
                                Entrada.Text = "";
                            }
                        }
                    }
                    break;
                default:
                    // The first key typed after "*" begins the second factor, which arms the
                    // multiplication for Intro.
                    if (FEstadoMultiplicacion == enumEstadoMultiplicacion.esperandoSegundoNumero)
                        FEstadoMultiplicacion = enumEstadoMultiplicacion.esperandoIntro;
                    Entrada.TecladoVirtualKeyPressed(StringToKey(content), content);
                    FLastComando = content;
                    break;
            }
            Entrada.SelectionStart = Entrada.Text.Length;
        }

        private void Entrada_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            IntroClick();
        }

        /// <summary>
        /// Parses and reports only when someone subscribes to NumeroSeleccionado. An empty or
        /// unparseable password is reported as int.MinValue, and any other empty or unparseable
        /// text as 0.
        /// </summary>
        private void IntroClick()
        {
            if (NumeroSeleccionado != null)
            {
                double Valor = 0;
                try
                {
                    switch (this.TipoContenido)
                    {
                        case enumTipoContenidoLabeledTextBox.Password:
                            Valor = (!string.IsNullOrEmpty(this.Entrada.Password)) ? Convert.ToDouble(this.Entrada.Password) : int.MinValue;
                            break;
                        default:
                            Valor = (!string.IsNullOrEmpty(Entrada.Text)) ? Convert.ToDouble(Entrada.Text) : 0;
                            break;
                    }
                }
                catch
                {
                  switch (this.TipoContenido)
                  {
                    case enumTipoContenidoLabeledTextBox.Password:
                      Valor = int.MinValue;
                      break;
                    default:
                      Valor = 0;
                      break;
                  }
                }
                // Completes a pending multiplication and writes the product back into the field,
                // so IsEmpty below is computed on the product.
                if (FEstadoMultiplicacion == enumEstadoMultiplicacion.esperandoIntro)
                {
                    Valor = FProducto1 * Valor;
                    Entrada.Text = Valor.ToString();
                }
                FEstadoMultiplicacion = enumEstadoMultiplicacion.none;
                SimboloMultiplicacion.Text = "X";
                bool IsEmpty = string.IsNullOrEmpty(Entrada.Text);
                NumeroSeleccionado(this, new NumeroSeleccionadoEventArgs(Valor, IsPorcentaje, false, IsEmpty));
            }
            FLastComando = "";
            if (AutoHide)
            {
                Visibility = Visibility.Hidden;
                SimboloMultiplicacion.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Toggles a leading "-" for signed types only. Unsigned types ignore the key.
        /// </summary>
        private void MinusClick()
        {
            if ((TipoContenido.Equals(enumTipoContenidoLabeledTextBox.DecimalConSigno)) ||
              (TipoContenido.Equals(enumTipoContenidoLabeledTextBox.EnteroConSigno)))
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
        /// Translates keypad captions into the keys Entrada expects. Digits map to numpad keys,
        /// both "&lt;" and "SUP" map to Backspace, and unknown captions map to Key.None.
        /// </summary>
        private Key StringToKey(string content)
        {
            if (!string.IsNullOrEmpty(content))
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
                    default:
                        return Key.None;
                }
            }
            return Key.None;
        }

        /// <summary>
        /// Tries first to place the panel to the left of the point with the arrow at the top right.
        /// Example with height 300 and point (600, 600): Top is 560, and 560 + 300 exceeds 768, but
        /// 600 - 150 + 300 = 750 does not, so Top becomes 450 with DchaCentro. The arrow is set
        /// before the width is read, so the width is 320 and Left = 600 - 320 = 280.
        /// </summary>
        public void ApuntarPosicion(Point pos)
        {
            double Left = pos.X;
            double Top = pos.Y - 40; // para eliminar la flecha

            PosicionFlecha = PosicionFlecha.DchaArriba;
            if (Top + PanelOpciones.Height > 768) 
            {
                if (pos.Y - PanelOpciones.Height / 2 + PanelOpciones.Height < 768) // hay espacio para centrarlo apuntando al centro de la flecha
                {
                    Top = Math.Abs(pos.Y - PanelOpciones.Height / 2);
                    PosicionFlecha = PosicionFlecha.DchaCentro;
                }
                else
                {
                    Top = Math.Abs(pos.Y - PanelOpciones.Height + 40); // situamos por encima, apuntando por abajo
                    PosicionFlecha = PosicionFlecha.DchaAbajo;
                }
            }
            // When there is not enough room on the left, the balloon stays at pos.X and the arrow
            // moves to the matching left-side position. IzdaArriba then narrows the panel to 260
            // through the change callback.
            if (pos.X - PanelOpciones.Width > 150)
                Left = Left - PanelOpciones.Width; // situamos a la izquierda
            else
            {
                switch (PosicionFlecha)
                {
                    case PosicionFlecha.DchaArriba:
                        PosicionFlecha = PosicionFlecha.IzdaArriba;
                        break;
                    case PosicionFlecha.DchaCentro:
                        PosicionFlecha = PosicionFlecha.IzdaCentro;
                        break;
                    case PosicionFlecha.DchaAbajo:
                        PosicionFlecha = PosicionFlecha.IzdaAbajo;
                        break;
                }
            }

            // These are Canvas attached properties, so they only move the balloon when its parent
            // is a Canvas.
            Canvas.SetTop(this, Top);
            Canvas.SetLeft(this, Left);
        }

        public void Hide()
        {
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// confirms the entry if the entry box is not empty
        /// </summary>
        public void ReturnIfNotEmpty()
        {
            if (!String.IsNullOrEmpty(Entrada.Text))
                IntroClick();
        }
        #endregion

        #region "Eventos"
        public event EventHandler OnClosed;
        public event NumeroSeleccionadoEventHandler NumeroSeleccionado;

        private DispatcherTimer timer;
        private long startTick;
        private int secondsToClose;

        /// <summary>
        /// Checks every second whether more than the given number of seconds has passed since
        /// startTick. BotonClick resets startTick, so the countdown measures time without key
        /// presses.
        /// </summary>
        public void SetAutoClose(int seconds)
        {
            this.timer = new DispatcherTimer();
            this.timer.Tick += new EventHandler(OnCloseTimer);
            this.timer.Interval = new TimeSpan(0, 0, 0, 1);
            this.startTick = DateTime.Now.Ticks;
            this.secondsToClose = seconds;
            this.timer.Start();
        }
        /// <summary>
        /// On expiry the timer is stopped, unhooked and cleared before hiding, so later ticks do
        /// nothing and a key press no longer resets the countdown. OnClosed is then raised, as with
        /// the close button.
        /// </summary>
        private void OnCloseTimer(object sender, EventArgs e)
        {
            if (this.timer == null)
                return;
            long tickCount = DateTime.Now.Ticks;
            if (TimeSpan.FromTicks(tickCount - startTick).TotalSeconds > this.secondsToClose)
            {
                this.timer.Stop();
                this.timer.Tick -= new EventHandler(OnCloseTimer);
                this.timer = null;
                this.Hide();
                if (OnClosed != null)
                    OnClosed(this, new EventArgs());
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name only when it has subscribers.
        /// </summary>
        private void SendPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion

        #region enum's
        /// <summary>
        /// The states move from none to esperandoSegundoNumero on "*", then to esperandoIntro after
        /// a digit or SetValorEntrada, and back to none on Intro or SUP.
        /// </summary>
        enum enumEstadoMultiplicacion
        {
            none,
            esperandoSegundoNumero,
            esperandoIntro
        }
        #endregion
    }
}
