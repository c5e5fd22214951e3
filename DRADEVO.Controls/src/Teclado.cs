using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Teclado de pantalla: un teclado numérico con las teclas de venta y, si
    /// IsTecladoAlfanumericoVisible, un teclado alfanumérico (Tecla) con mayúsculas y modo
    /// extendido para los dígitos. Cada pulsación se avisa con OnTeclaPulsada y se escribe en la
    /// caja (TextBoxExtended) que tiene el foco.
    /// </summary>
    public class Teclado : UserControl, IVirtualKeyboard
    {
        private const double SIZE_TECLA = 60;
        private const double ALTO_TECLA = 50;
        private const string LETRAS = "qwertyuiopasdfghjklñzxcvbnm,.";
        private const string EXTENDIDOS = "1234567890@#€%&()-_/*+!?=:;\"'";

        public static readonly DependencyProperty IsTecladoAlfanumericoVisibleProperty =
            DependencyProperty.Register("IsTecladoAlfanumericoVisible", typeof(bool), typeof(Teclado), new PropertyMetadata(true, IsTecladoAlfanumericoVisible_changed));

        public static readonly DependencyProperty IsTecladoAlfabeticoEnabledProperty =
            DependencyProperty.Register("IsTecladoAlfabeticoEnabled", typeof(bool), typeof(Teclado), new PropertyMetadata(true, IsTecladoAlfabeticoEnabled_changed));

        private readonly List<Tecla> teclas = new List<Tecla>();
        private readonly List<Button> botonesLetras = new List<Button>();
        private readonly WrapPanel panelAlfanumerico = new WrapPanel { Width = SIZE_TECLA * 13, Margin = new Thickness(0, 0, 4, 0) };
        private bool isMayusculas;
        private bool isBloqMayus;
        private bool isModoExtendido;

        public Teclado()
        {
            Focusable = false;
            for (int i = 0; i < LETRAS.Length; i++)
            {
                Tecla tecla = new Tecla(i, GetKey(LETRAS[i]), LETRAS[i]);
                tecla.CaracteresTecla[1] = EXTENDIDOS[i];
                botonesLetras.Add(AddTeclaAlfanumerica(tecla, 1));
            }
            AddTeclaAlfanumerica(new Tecla((int)Tecla.PosicionTecla.Back, Key.Back, default(char)) { TextoTecla = "<" }, 2);
            AddTeclaAlfanumerica(new Tecla((int)Tecla.PosicionTecla.Supr, Key.Delete, default(char)) { TextoTecla = "SUP" }, 2);
            AddTeclaAlfanumerica(new Tecla((int)Tecla.PosicionTecla.LeftShift, Key.LeftShift, default(char)) { TextoTecla = "Mayús" }, 2);
            AddTeclaAlfanumerica(new Tecla((int)Tecla.PosicionTecla.BloqMayus, Key.CapsLock, default(char)) { TextoTecla = "Bloq" }, 2);
            AddTeclaAlfanumerica(new Tecla((int)Tecla.PosicionTecla.Extendido, Key.None, default(char)) { TextoTecla = "123" }, 2);
            AddTeclaAlfanumerica(new Tecla((int)Tecla.PosicionTecla.Espacio, Key.Space, ' '), 4);
            AddTeclaAlfanumerica(new Tecla((int)Tecla.PosicionTecla.Left, Key.Left, default(char)) { TextoTecla = "←" }, 1);
            AddTeclaAlfanumerica(new Tecla((int)Tecla.PosicionTecla.Up, Key.Up, default(char)) { TextoTecla = "↑" }, 1);
            AddTeclaAlfanumerica(new Tecla((int)Tecla.PosicionTecla.Down, Key.Down, default(char)) { TextoTecla = "↓" }, 1);
            AddTeclaAlfanumerica(new Tecla((int)Tecla.PosicionTecla.Right, Key.Right, default(char)) { TextoTecla = "→" }, 1);
            AddTeclaAlfanumerica(new Tecla((int)Tecla.PosicionTecla.Return, Key.Return, default(char)) { TextoTecla = "Intro" }, 2);

            UniformGrid panelNumerico = new UniformGrid { Columns = 4, Width = SIZE_TECLA * 4, Height = ALTO_TECLA * 4, VerticalAlignment = VerticalAlignment.Top };
            string separador = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            AddTeclaNumerica(panelNumerico, "7", Key.D7); AddTeclaNumerica(panelNumerico, "8", Key.D8); AddTeclaNumerica(panelNumerico, "9", Key.D9); AddTeclaNumerica(panelNumerico, "Esc", Key.Escape, "");
            AddTeclaNumerica(panelNumerico, "4", Key.D4); AddTeclaNumerica(panelNumerico, "5", Key.D5); AddTeclaNumerica(panelNumerico, "6", Key.D6); AddTeclaNumerica(panelNumerico, "C", Key.Clear, "");
            AddTeclaNumerica(panelNumerico, "1", Key.D1); AddTeclaNumerica(panelNumerico, "2", Key.D2); AddTeclaNumerica(panelNumerico, "3", Key.D3); AddTeclaNumerica(panelNumerico, "<", Key.Back, "");
            AddTeclaNumerica(panelNumerico, "0", Key.D0); AddTeclaNumerica(panelNumerico, separador, Key.Decimal); AddTeclaNumerica(panelNumerico, "*", Key.Multiply); AddTeclaNumerica(panelNumerico, "Intro", Key.Return, "");
            AddTeclaNumerica(panelNumerico, "+", Key.OemPlus); AddTeclaNumerica(panelNumerico, "-", Key.OemMinus);

            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(panelAlfanumerico);
            panel.Children.Add(panelNumerico);
            Content = panel;
        }

        public event EventHandler<TeclaPulsadaEventArgs> OnTeclaPulsada;

        public bool IsTecladoAlfanumericoVisible
        {
            get { return (bool)GetValue(IsTecladoAlfanumericoVisibleProperty); }
            set { SetValue(IsTecladoAlfanumericoVisibleProperty, value); }
        }

        /// <summary>
        /// Con false las teclas de letras del teclado alfanumérico no responden.
        /// </summary>
        public bool IsTecladoAlfabeticoEnabled
        {
            get { return (bool)GetValue(IsTecladoAlfabeticoEnabledProperty); }
            set { SetValue(IsTecladoAlfabeticoEnabledProperty, value); }
        }

        private static void IsTecladoAlfanumericoVisible_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Teclado teclado = (Teclado)d;
            teclado.panelAlfanumerico.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void IsTecladoAlfabeticoEnabled_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Teclado teclado = (Teclado)d;
            foreach (Button boton in teclado.botonesLetras)
                boton.IsEnabled = (bool)e.NewValue;
        }

        private Button AddTeclaAlfanumerica(Tecla tecla, int ancho)
        {
            Button boton = new Button { Tag = tecla, Width = SIZE_TECLA * ancho, Height = ALTO_TECLA, Focusable = false };
            boton.Content = GetCaption(tecla);
            tecla.PropertyChanged += (sender, e) => boton.Content = GetCaption(tecla);
            boton.Click += TeclaAlfanumerica_Click;
            teclas.Add(tecla);
            panelAlfanumerico.Children.Add(boton);
            return boton;
        }

        private void AddTeclaNumerica(Panel panel, string caption, Key key)
        {
            AddTeclaNumerica(panel, caption, key, caption);
        }

        private void AddTeclaNumerica(Panel panel, string caption, Key key, string texto)
        {
            Button boton = new Button { Content = caption, Focusable = false };
            boton.Click += (sender, e) => SendTeclaPulsada(key, texto);
            panel.Children.Add(boton);
        }

        private static string GetCaption(Tecla tecla)
        {
            return tecla.CaracterTeclaPpal.HasValue && tecla.CaracterTeclaPpal.Value != ' ' ? tecla.CaracterTeclaPpal.Value.ToString() : tecla.TextoTecla;
        }

        private void TeclaAlfanumerica_Click(object sender, RoutedEventArgs e)
        {
            Tecla tecla = (Tecla)((Button)sender).Tag;
            switch ((Tecla.PosicionTecla)tecla.IdTecla)
            {
                case Tecla.PosicionTecla.LeftShift:
                    SetMayusculas(!isMayusculas);
                    return;
                case Tecla.PosicionTecla.BloqMayus:
                    isBloqMayus = !isBloqMayus;
                    SetMayusculas(isBloqMayus);
                    return;
                case Tecla.PosicionTecla.Extendido:
                    isModoExtendido = !isModoExtendido;
                    foreach (Tecla t in teclas)
                        t.SetModoExtendido(isModoExtendido);
                    return;
            }

            char? caracter = tecla.CaracterTeclaPpal;
            Key key = isModoExtendido && caracter.HasValue ? GetKeyExtendida(caracter.Value) : tecla.KeyAsociada;
            SendTeclaPulsada(key, caracter.HasValue ? caracter.Value.ToString() : "");

            // Mayús solo vale para una tecla; Bloq Mayús se mantiene
            if (isMayusculas && !isBloqMayus)
                SetMayusculas(false);
        }

        /// <summary>
        /// Cambia la cultura de la distribución de los teclados de pantalla, sin tocar la del hilo.
        /// </summary>
        public static void SetCultura(string cultura)
        {
            ControlsCultureManager.CulturaTeclado = cultura;
        }

        private void SetMayusculas(bool mayusculas)
        {
            isMayusculas = mayusculas;
            string cultura = ControlsCultureManager.CulturaTeclado ?? CultureInfo.CurrentCulture.Name;
            foreach (Tecla tecla in teclas)
                tecla.SetMayusculas(mayusculas, cultura);
        }

        private static Key GetKey(char caracter)
        {
            if (caracter >= 'a' && caracter <= 'z')
                return Key.A + (caracter - 'a');
            if (caracter == ',')
                return Key.OemComma;
            if (caracter == '.')
                return Key.OemPeriod;
            return Key.None;
        }

        /// <summary>
        /// En modo extendido la tecla es la del dígito o signo que escribe, no la de la letra.
        /// </summary>
        private static Key GetKeyExtendida(char caracter)
        {
            if (char.IsDigit(caracter))
                return Key.D0 + (caracter - '0');
            switch (caracter)
            {
                case '-': return Key.OemMinus;
                case '+': return Key.OemPlus;
                case '*': return Key.Multiply;
                default: return Key.None;
            }
        }

        /// <summary>
        /// Avisa de la tecla y la escribe en la caja con el foco. Si quien atiende el aviso se lleva
        /// el foco a otra caja, ya ha tratado la tecla y no se escribe dos veces.
        /// </summary>
        private void SendTeclaPulsada(Key key, string texto)
        {
            TextBoxExtended caja = Keyboard.FocusedElement as TextBoxExtended;
            if (OnTeclaPulsada != null)
                OnTeclaPulsada(this, new TeclaPulsadaEventArgs(key, texto));
            if (caja != null && Keyboard.FocusedElement == caja)
                caja.TratarTecla(key, texto);
        }
    }
}
