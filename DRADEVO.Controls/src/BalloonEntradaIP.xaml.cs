/*
 * Pop-up keypad balloon for typing into the Entrada box. Each keypad button goes through
 * BotonClick, which replaces any selected text, places the caret and forwards the key to Entrada.
 * Intro raises OnTextoSeleccionado with the typed text. The close button and Intro collapse the
 * control only when AutoHide is true. Changing PosicionFlecha resizes the panel and moves the
 * keypad and close-button margins to suit the arrow placement.
 */
using DRADEVO.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Lógica de interacción para BalloonEntradaIP.xaml
    /// </summary>
    public partial class BalloonEntradaIP : UserControl
    {
        /// <summary>
        /// Defaults to true, so the balloon collapses itself on Intro or close unless a caller
        /// turns this off.
        /// </summary>
        public static readonly DependencyProperty AutoHideProperty =
            DependencyProperty.Register("AutoHide", typeof(bool), typeof(BalloonEntradaIP), new PropertyMetadata(true));

        /// <summary>
        /// WPF does not run the change callback for the default IzdaCentro, so the markup sets the
        /// layout until the value first changes.
        /// </summary>
        public static readonly DependencyProperty PosicionFlechaProperty = DependencyProperty.Register("PosicionFlecha", typeof(PosicionFlecha),
            typeof(BalloonEntradaIP), new PropertyMetadata(PosicionFlecha.IzdaCentro, PosicionFlecha_changed));

        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(String), typeof(BalloonEntradaIP));

        public event EventHandler OnClosed;

        public event EventHandler<TextoSeleccionadoEventArgs> OnTextoSeleccionado;

        public BalloonEntradaIP()
        {

            InitializeComponent();
            // With AutoHide false this handler does nothing: the balloon stays visible and
            // OnClosed is not raised.
            btCerrarEntradaNumerica.Click += (sender, e) =>
            {
                if (this.AutoHide)
                {
                    this.Visibility = System.Windows.Visibility.Collapsed;
                    if (OnClosed != null)
                        OnClosed(this, new EventArgs());
                }
            };
            
        }

        /// <summary>
        /// Holds the last command forwarded to Entrada, with SUP stored as "&lt;"; IntroClick
        /// resets it to empty.
        /// </summary>
        private string FLastComando = "";

        public bool AutoHide
        {
            get { return (bool)GetValue(AutoHideProperty); }
            set { SetValue(AutoHideProperty, value); }
        }

        public PosicionFlecha PosicionFlecha
        {
            get { return (PosicionFlecha)GetValue(PosicionFlechaProperty); }
            set { SetValue(PosicionFlechaProperty, value); }
        }

        private static void PosicionFlecha_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BalloonEntradaIP control = (BalloonEntradaIP)d;
            PosicionFlecha posicion = (PosicionFlecha)e.NewValue;
            // IzdaCentro and ArribaCentro get a 260-wide panel with the keypad 32 from the top.
            // Every other position gets 320 wide, a top margin of 22, and the close button raised
            // 5 more (-35 instead of -30).
            switch (posicion)
            {
                case PosicionFlecha.IzdaCentro:
                case PosicionFlecha.ArribaCentro:
                    {
                        control.PanelOpciones.Width = 260;
                        control.Teclado.Margin = new Thickness(10, 32, 12, 12);
                        control.btCerrarEntradaNumerica.Margin = new Thickness(0, -30, -25, 0);
                    }
                    break;
                default:
                    {
                        control.PanelOpciones.Width = 320;
                        control.Teclado.Margin = new Thickness(10, 22, 12, 12);
                        control.btCerrarEntradaNumerica.Margin = new Thickness(0, -35, -25, 0);

                    }
                    break;
            }
        }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public void Clear()
        {
            Entrada.Clear();
        }

        public void BotonClick(object sender, RoutedEventArgs e)
        {
            string content = (String)((Button)sender).Content;
            // Any selection is deleted first so the key replaces it, e.g. 1234 with 23 selected
            // becomes 14; Intro and X keep the selection.
            if (Entrada.SelectionLength > 0 && content != "Intro" && content != "X")
                Entrada.Text = Entrada.Text.Remove(Entrada.SelectionStart, Entrada.SelectionLength);
            // Minus goes in at the start as a sign prefix; every other key goes at the end of the
            // text.
            Entrada.SelectionStart = content.Equals("-") ? 0 : Entrada.Text.Length;
            switch (content)
            {
                case "Intro":
                    IntroClick();
                    break;
                case "SUP":
                    Entrada.TecladoVirtualKeyPressed(StringToKey("<"), null);
                    FLastComando = "<";
                    break;
                default:
                    Entrada.TecladoVirtualKeyPressed(StringToKey(content), content);
                    FLastComando = content;
                    break;
            }
            // The caret always ends at the end of the text.
            Entrada.SelectionStart = Entrada.Text.Length;
        }
        
        /// <summary>
        /// The typed text is left in Entrada after the event, so Clear must be called to reset it.
        /// </summary>
        private void IntroClick()
        {
            if(OnTextoSeleccionado!=null)
                OnTextoSeleccionado(this, new TextoSeleccionadoEventArgs(Entrada.Text));
            FLastComando = "";
            if (this.AutoHide)
                this.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Digits map to numpad keys and "&lt;" or "SUP" to Backspace; any unlisted caption, such
        /// as "X", gives Key.None.
        /// </summary>
        private Key StringToKey(string content)
        {
            switch (content)
            {
                case ",": return Key.OemComma;
                case ".": return Key.Decimal;
                case "-": return Key.Subtract;
                case "+": return Key.Add;
                case "0": return Key.NumPad0;
                case "1": return Key.NumPad1;
                case "2": return Key.NumPad2;
                case "3": return Key.NumPad3;
                case "4": return Key.NumPad4;
                case "5": return Key.NumPad5;
                case "6": return Key.NumPad6;
                case "7": return Key.NumPad7;
                case "8": return Key.NumPad8;
                case "9": return Key.NumPad9;
                case "<": return Key.Back;
                case "SUP": return Key.Back;
                default: return Key.None;
            }
        }
    }
}
