using System;
using System.Windows;
using System.Windows.Controls;

using DRADEVO.Base;
using DRADEVO.Controls;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Region con el teclado numérico.
    /// </summary>
    public partial class RegionTeclado : UserControl, IRegionTeclado
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public RegionTeclado()
        {
            InitializeComponent();
            // The region starts numeric-only; the alphabetic keyboard is shown only when
            // ShowTecladoAlfabetico(true) is called.
            teclado.IsTecladoAlfanumericoVisible = false;
            teclado.OnTeclaPulsada += TeclaPulsadaEnTecladoPantalla;
        }

        #region Implementing IRegionTeclado

        /// <summary>
        /// Texto en el teclado asociado al control
        /// </summary>
        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// Starts true to match the default Visible state of a UserControl, so the first assignment
        /// of true changes nothing.
        /// </summary>
        private bool isRegionVisible = true;
 
        /// <summary>
        /// Mostrar u ocultar el teclado
        /// </summary>
        public bool IsRegionVisible
        {
            get
            {
                return isRegionVisible;
            }
            set
            {
                // Visibility is only touched on a real change, so repeating the same value leaves
                // any Visibility set elsewhere unchanged.
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;
                    if (isRegionVisible)
                    {
                        Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Captura de las teclas del módulo.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TeclaPulsadaEnTecladoPantalla(object sender, TeclaPulsadaEventArgs e)
        {
            // Module keys (Enter, Escape, +, -, *, Back/Delete, F7) have already sent their own
            // notification inside ComprobarKey and leave Text unchanged; only the other keys reach
            // this branch.
            if (!ComprobarKey(e.Key))
            {
                // Clear sends CLEAR without resetting Text, so listeners receive the last text
                // typed.
                if (e.Key == System.Windows.Input.Key.Clear)
                { 
                    SendNotificacionTeclado(TipoNotificacionTeclado.Clear);
                }
                else
                {
                    // Text is assigned before the notification is sent because
                    // SendNotificacionTeclado reads Text into the event args.
                    Text = e.TextoPulsado;
                    SendNotificacionTeclado(TipoNotificacionTeclado.TextoCambiado);
                }
            } 
        }

        /// <summary>
        /// Teclas de venta: envían la notificación que llevan en Tag.
        /// </summary>
        void TeclaVenta_Click(object sender, RoutedEventArgs e)
        {
            SendNotificacionTeclado((TipoNotificacionTeclado)((Button)sender).Tag);
        }

        /// <summary>
        /// Captura de pulsaciones de teclado y emisión eventos si es una tecla del módulo
        /// </summary>
        /// <param name="key">tecla a comprobar</param>
        /// <returns>True si es tecla de módulo</returns>
        private Boolean ComprobarKey(System.Windows.Input.Key key)
        {
            // This method has a side effect: it sends the notification itself for module keys, so
            // callers must not send another one.
            switch (key)
            {
                case System.Windows.Input.Key.Return:
                    SendNotificacionTeclado(TipoNotificacionTeclado.Intro);
                    return true;

                case System.Windows.Input.Key.Escape:
                    SendNotificacionTeclado(TipoNotificacionTeclado.Escape);
                    return true;

                case System.Windows.Input.Key.OemPlus:
                    SendNotificacionTeclado(TipoNotificacionTeclado.Mas);
                    return true;

                case System.Windows.Input.Key.OemMinus:
                    SendNotificacionTeclado(TipoNotificacionTeclado.Menos);
                    return true;

                 case System.Windows.Input.Key.Multiply:
                    SendNotificacionTeclado(TipoNotificacionTeclado.Precio);
                    return true;

                // Back and Delete are treated as the same key and both send DEL.
                case System.Windows.Input.Key.Back:
                case System.Windows.Input.Key.Delete:
                    SendNotificacionTeclado(TipoNotificacionTeclado.Delete);
                    return true;

                case System.Windows.Input.Key.F7:
                    SendNotificacionTeclado(TipoNotificacionTeclado.Fix);
                    return true;
            }
            return false;           
        }

        /// <summary>
        /// Muestra el teclado alfabético en la región en aquellas regiones que sea compatible (RegionTecladoTtf)
        /// </summary>
        /// <param name="value">True para mostrar el teclado alfabético</param>
        public void ShowTecladoAlfabetico(bool value)
        {
            teclado.IsTecladoAlfanumericoVisible = value;
        }

        public void SetTecladoAlfabeticoEnabled(bool enabled)
        {
            teclado.IsTecladoAlfabeticoEnabled = enabled;
        }

        #region Evento OnNotificacionTeclado
        /// <summary>
        /// Evento asociado al pulsado de las teclas.
        /// </summary>
        public event NotificacionTecladoEventHandler OnNotificacionTeclado;

        /// <summary>
        /// Emite un evento con el tipo de tecla pulsada y el texto asignado
        /// </summary>
        /// <param name="tipo">tipo de tecla pulsada</param>
        private void SendNotificacionTeclado(TipoNotificacionTeclado tipo)
        {
            // With no subscribers the keypress is dropped silently.
            if (OnNotificacionTeclado != null)
            {
                OnNotificacionTeclado(this, new NotificacionTecladoEventArgs(tipo, Text));
            }
        }
        #endregion
    }
}
