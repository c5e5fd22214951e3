/*
 * Drives the presentation tab of the sales configuration. It edits the default presentation, its
 * destination, per-section presentations, the inactivity timeout, display hiding and the
 * terminal's idle video against an IModelConfiguracionVenta supplied through Initialize. Checkbox
 * handlers write straight into the model's Sistema or Terminal. Choices that need a picker or an
 * input are instead raised as events for the host to handle. Handlers that read the model, and the
 * refresh, do nothing while no model has been set, so Initialize must run first.
 */
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;
using DRADEVO.Utils;
using System;
using System.Windows;
using System.Windows.Controls;

//PROPOSITO: Establece el content del TabPresentacion del modulo TabControlConfiguracion.
//Se gestiona la presentacion por defecto del subsistema.


namespace DRADEVO.Modules
{
    /// <summary>
    /// Interaction logic for TabPresentacion.xaml
    /// </summary>
    public partial class TabPresentacion : UserControl
    {
        IModelConfiguracionVenta modelConfiguracionVenta;

        public TabPresentacion()
        {
            InitializeComponent();

            tbDestinoPresentacion.Text = Strings.Get("sDestinoPresentacion");
            tbMinutos.Text = Strings.Get("sMinutos");
            chkMostrarInactividad.Content = Strings.Get("sPasarModoInactivoDespuesDe");
            tbPresentacion.Text = Strings.Get("sPresentacion");
            tbMostradores.Text = Strings.Get("sMostradores");
            chkOcultarDisplayInactividad.Content = Strings.Get("sOcultarDisplay");
            tbModoInactivo.Text = Strings.Get("sEnModoInactivo");
            chkMostrarVideo.Content = Strings.Get("sMostrarVideo");
        }

        // Initialize
        public void Initialize(IModelConfiguracionVenta modelConfiguracionVenta)
        {
            // The model is stored before the refresh because RefreshValoresControles returns at
            // once while the field is null.
            this.modelConfiguracionVenta = modelConfiguracionVenta;

            // Sections are bound directly to the model's Mostradores collection, so the
            // per-section handlers below act on the same Seccion objects the list holds.
            ListBoxSecciones.ItemsSource = modelConfiguracionVenta.Mostradores;
            RefreshValoresControles();
        }

        /// <summary>
        /// Eventos para actualizar los datos
        /// </summary>
        #region
        //SelectorDestinoPresentacionRequiered
        public event EventHandler OnSelectorDestinoPresentacionRequiered;

        private void SendOnSelectorDestinoPresentacionRequiered()
        {
            OnSelectorDestinoPresentacionRequiered?.Invoke(this, new EventArgs());
        }

        //SelectorPresentacionRequiered
        public event EventHandler OnSelectorPresentacionRequiered;

        private void SendOnSelectorPresentacionRequiered()
        {
            OnSelectorPresentacionRequiered?.Invoke(this, new EventArgs());
        }

        //SelectorMinutosInactividadRequiered
        public event EventHandler<EnabledChangedEventArgs> OnEntradaMinutosInactividadRequiered;

        /// <summary>
        /// The flag tells listeners the checked state of the inactivity option; the minutes lookup
        /// always sends true.
        /// </summary>
        private void SendOnEntradaMinutosInactividad(bool enable)
        {
            OnEntradaMinutosInactividadRequiered?.Invoke(this, new EnabledChangedEventArgs(enable));
        }

        //SelectorVideoRequiered
        public event EventHandler<EventArgs> OnSelectorVideoRequiered;

        private void SendOnSelectorVideoRequiered()
        {
            OnSelectorVideoRequiered?.Invoke(this, new EventArgs());
        }
        #endregion
        #region "Eventos"
        private void lookUpDestinoPresentacion_Click(object sender, EventArgs e)
        {
            SendOnSelectorDestinoPresentacionRequiered();
        }

        private void lookUpPresentacion_Click(object sender, EventArgs e)
        {
            SendOnSelectorPresentacionRequiered();
        }

        private void chkMostrarInactividad_Click(object sender, RoutedEventArgs e)
        {
            bool enable = (sender as CheckBox).IsChecked.Value;

            if (modelConfiguracionVenta == null)
                return;

            Sistema sistema = modelConfiguracionVenta.ModelSistema.Sistema;

            if (sistema != null)
            {
                sistema.MostrarConInactividad = enable;

                // Enabling with a zero timeout raises it to one minute, so 0 becomes 1 while 5
                // stays 5; disabling leaves the stored minutes as they are.
                if (enable && sistema.MinutosInactividad == 0)
                    sistema.MinutosInactividad = 1;
            }
            // Raised even when Sistema is null, as long as a model is set. This handler does not
            // redraw, so the minutes label shows the raised value only after the next
            // RefreshValoresControles call.
            SendOnEntradaMinutosInactividad(enable);
        }

        private void lookMinutosInactividad_Click(object sender, RoutedEventArgs e)
        {
            SendOnEntradaMinutosInactividad(true);
        }

        private void btQuitarPresentacionDefecto_Click(object sender, RoutedEventArgs e)
        {
            if (modelConfiguracionVenta != null)
            {
                // Clearing goes through the model, and the refresh then empties the lookup caption
                // and collapses this button.
                modelConfiguracionVenta.SetPresentacionDefecto(null);
                RefreshValoresControles();
            }
        }
     
        private void btQuitarPresentacionSeccion_Click(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext is expected to be the Seccion of its row; anything
            // else yields null and the click does nothing. No refresh follows here.
            Seccion seccion = ((FrameworkElement)sender).DataContext as Seccion;

            seccion?.QuitarPresentacionSeccion();
        }

        private void lookUpPresentacionSeccion_Click(object sender, EventArgs e)
        {
            if (modelConfiguracionVenta == null || modelConfiguracionVenta.Mostradores == null)
                return;

            Seccion seccionRef = ((FrameworkElement)sender).DataContext as Seccion;

            // Leaves at most one section flagged: the clicked one gets IsSelected true and every
            // other one false, and a click without a Seccion context clears all flags. The event
            // raised next is the same one the default-presentation lookup raises with empty
            // EventArgs, so these flags are the only difference between the two requests.
            foreach (Seccion seccion in modelConfiguracionVenta.Mostradores)
                seccion.IsSelected = seccionRef != null && seccionRef == seccion;

            SendOnSelectorPresentacionRequiered();
        }

        private void chkOcultarDisplayInactividad_Click(object sender, RoutedEventArgs e)
        {
            bool enable = (sender as CheckBox).IsChecked.Value;

            // Writes only when the whole chain down to Sistema exists, then redraws so the
            // checkbox reflects the stored value.
            if (modelConfiguracionVenta != null && modelConfiguracionVenta.ModelSistema != null && modelConfiguracionVenta.ModelSistema.Sistema != null)
            {
                modelConfiguracionVenta.ModelSistema.Sistema.OcultarDisplayConInactividad = enable;
                RefreshValoresControles();
            }
        }
        #endregion

        private void lookUpFicheroVideo_Click(object sender, EventArgs e)
        {
            SendOnSelectorVideoRequiered();
        }

        private void chkMostrarVideo_Click(object sender, RoutedEventArgs e)
        {
            bool enable = (sender as CheckBox).IsChecked.Value;

            if (modelConfiguracionVenta != null && modelConfiguracionVenta.ModelSistema != null && modelConfiguracionVenta.ModelSistema.FichaTerminal != null
                && modelConfiguracionVenta.ModelSistema.FichaTerminal.Terminal != null)
            {
                // Refreshing after saving the flag also re-evaluates whether the video file
                // selector is visible.
                modelConfiguracionVenta.ModelSistema.FichaTerminal.Terminal.MostrarVideoModoInactivo = enable;
                RefreshValoresControles();
            }
        }

        /// <summary>
        /// Reads the model into the controls and never writes it back; being public, it can be
        /// re-run whenever the model changes outside this tab.
        /// </summary>
        public void RefreshValoresControles()
        {
            if (modelConfiguracionVenta == null)
            {
                return;
            }
          
            // Presentacion por defecto del subsistema
            // Destino de la presentacion en el subsistema
            // Minutos inactividad
            // Volver a modo inactivo
            // Ocultar inactividad
            if (modelConfiguracionVenta != null && modelConfiguracionVenta.PresentacionDefecto != null)
            {
                // With a default presentation, its description is shown and the remove button
                // appears; without one, the caption is blanked and the button collapsed.
                lookUpPresentacion.Caption = modelConfiguracionVenta.PresentacionDefecto.Descripcion;
                btQuitarPresentacionDefecto.Visibility = Visibility.Visible;
            }
            else
            {
                lookUpPresentacion.Caption = "";
                btQuitarPresentacionDefecto.Visibility = Visibility.Collapsed;
            }

            if (modelConfiguracionVenta != null && modelConfiguracionVenta.ModelSistema != null)
            {
                Sistema sistema = modelConfiguracionVenta.ModelSistema.Sistema;

                if (sistema != null)
                {
                    lookUpDestinoPresentacion.Caption = sistema.DescripcionDestinoPresentacion;
                    // Shows the stored number as plain text, for example 1 after inactivity was
                    // enabled with a zero timeout.
                    lookMinutosInactividad.Content = sistema.MinutosInactividad.ToString();
                    chkMostrarInactividad.IsChecked = sistema.MostrarConInactividad;
                    chkOcultarDisplayInactividad.IsChecked = sistema.OcultarDisplayConInactividad;

                    // For example, DestinoPresentacion 1 swaps the single presentation lookup for
                    // the section list, while 0 or any other value shows the lookup and hides the
                    // list.
                    if (sistema.DestinoPresentacion == 1) //Para mostradores mostrar el listado
                    {
                        PanelPresentacion.Visibility = Visibility.Collapsed;
                        PanelSecciones.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        PanelPresentacion.Visibility = Visibility.Visible;
                        PanelSecciones.Visibility = Visibility.Collapsed;
                    }
                }

                //Cargamos los datos de configuracion del video para esta terminal
                Terminal term = modelConfiguracionVenta.ModelSistema.FichaTerminal?.Terminal;
                // The video checkbox is shown only when HelperVLC.IsVLCInstalled returns true,
                // whether or not a terminal exists.
                chkMostrarVideo.Visibility = HelperVLC.IsVLCInstalled() ? Visibility.Visible : Visibility.Collapsed;
                // The file selector follows the terminal's video option, the value the checkbox is
                // loaded from below; without a terminal it stays hidden.
                lookUpFicheroVideo.Visibility = HelperVLC.IsVLCInstalled() && term != null && term.MostrarVideoModoInactivo ? Visibility.Visible : Visibility.Collapsed;

                // Without a terminal, the checkbox is unchecked and the caption blanked, so no
                // values from an earlier terminal remain on screen.
                if (term != null)
                {
                    this.chkMostrarVideo.IsChecked = term.MostrarVideoModoInactivo;
                    lookUpFicheroVideo.Caption = term.RutaVideoModoInactivo;
                }
                else
                {
                    chkMostrarVideo.IsChecked = false;
                    lookUpFicheroVideo.Caption = "";
                }
            }
        }
    }
}
