/*
 * Handles license registration. Text fields and buttons pass the license number and order to a
 * ControllerLicencia taken from DataContext, and the controller reports back through
 * OnResultProcesoLicencia. On that result, the input panel is disabled and the enter-program panel
 * appears. The owner switches between online registration and offline request-file mode with
 * SetModoConexion and SetModoSinConexion. OnClosed carries a flag: false when the region is closed
 * from the title bar, true when the user chooses to enter the program.
 */
namespace DRADEVO.Modules.Licencia {
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using DRADEVO.Base;
    using DRADEVO.Recursos;
    using System;
    using DRADEVO.Controls;
    public partial class RegionLicencia : System.Windows.Controls.UserControl, IRegionLicencia {
        public RegionLicencia() {
            InitializeComponent();
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            txtNumeroLicencia.LostFocus += new RoutedEventHandler(txtNumeroLicencia_LostFocus);
            BarraTitulo.Titulo = Strings.Get("sLicencia");
            tbTitulo.Text = Strings.Get("sRegistroLicencia");
            tbOrden.Text = Strings.Get("sOrden");
            tbNumeroSerie.Text = Strings.Get("sNumeroSerie");
            btGenerarPeticion.Content = Strings.Get("sGenerarPeticion");
            btRegistrar.Content = Strings.Get("sRegistrar");
            tbParrafo1LicenciaManual.Text = Strings.Get("sRegistroManual");
            tbParrafo2LicenciaManual.Text = Strings.Get("sInstruccionesDistribuidor");
            btEntrarPrograma.Content = Strings.Get("sEntrarPrograma");
            tbTituloPanelEntradaLicencia.Text = Strings.Get("sProcesoRegistro");
            tbCursorRegistroTerminal.Text = String.Concat(Strings.Get("sRegistrando"), "...");
            // Removing the handler before adding it on the controller that just became DataContext
            // means assigning the same controller again does not attach a second handler. Nothing
            // is hooked when DataContext becomes null.
            DataContextChanged += (sender, e) => {
                if (DataContext != null) {
                    Controller.OnResultProcesoLicencia -= new EventHandler<System.EventArgs>(Controller_OnResultProcesoLicencia);
                    Controller.OnResultProcesoLicencia += new EventHandler<System.EventArgs>(Controller_OnResultProcesoLicencia);
                }
            };
        }

        void Controller_OnResultProcesoLicencia(object sender, System.EventArgs e) {
            // Marks the terminal as registered, disables further license input and reveals the
            // button that closes with isLicensed true.
            Controller.IsTerminalRegistrado = true;
            PanelEntradaLicencia.IsEnabled = false;
            PanelEntradaPrograma.Visibility = Visibility.Visible;
        }

        public void Inicializar() {
            // Puts the cursor in the license field so the user can type right away.
            HelperView.SetFocus(txtNumeroLicencia);
        }

        private event EventHandler<ClosedEventArgs> onClosed;
        public event EventHandler<ClosedEventArgs> OnClosed {
            add {
                onClosed += value;
            }
            remove {
                onClosed -= value;
            }
        }

        /// <summary>
        /// Cierra la pantalla con una variable en la que se pasa si se debe abrir la pantalla de entrada
        /// </summary>
        /// <param name="isLicensed">si se abre la pantalla de entrada o no</param>
        private void SendOnClosed(bool isLicensed) {
            if (onClosed != null) {
                onClosed(this, new ClosedEventArgs(isLicensed));
            }
        }

        private void BarraTitulo_OnClose(object sender, System.EventArgs e) {
            SendOnClosed(false);
        }

        public ControllerLicencia Controller {
            get {
                // DataContext must hold a ControllerLicencia before any focus or button event
                // fires. Any other type makes this cast throw.
                return (ControllerLicencia)this.DataContext;
            }
        }

        void txtNumeroLicencia_LostFocus(object sender, RoutedEventArgs e) {
            // Sends the current text every time the field loses focus, even if it has not changed.
            Controller.EdicionLicenciaFinalizada(txtNumeroLicencia.Text);
        }

        void btRegistrar_Click(object sender, RoutedEventArgs e) {
            Controller.Regitrar(txtNumeroLicencia.Text, txtOrden.Text);
        }

        void btGenerarPeticion_Click(object sender, RoutedEventArgs e) {
            Controller.CrearFicheroPeticion(txtNumeroLicencia.Text, txtOrden.Text);
        }

        /// <summary>
        /// Offline mode swaps the Register button for the request-file button and shows the
        /// manual-registration instructions with the given error text.
        /// </summary>
        public void SetModoSinConexion(string mensajeErrorConexion) {
            btRegistrar.Visibility = Visibility.Collapsed;
            btGenerarPeticion.Visibility = Visibility.Visible;
            PanelLicenciaManual.Visibility = Visibility.Visible;
            tbMensajeErrorConexion.Visibility = Visibility.Visible;
            tbMensajeErrorConexion.Text = mensajeErrorConexion;
        }

        /// <summary>
        /// Reverses the offline layout. The previous error text stays in the hidden block.
        /// </summary>
        public void SetModoConexion() {
            btRegistrar.Visibility = Visibility.Visible;
            btGenerarPeticion.Visibility = Visibility.Collapsed;
            PanelLicenciaManual.Visibility = Visibility.Collapsed;
            tbMensajeErrorConexion.Visibility = Visibility.Collapsed;
        }

        public void HabilitarBotonRegistro(bool habilitar) {
            btRegistrar.IsEnabled = habilitar;
        }

        public void HabilitarBotonCreacionPeticion(bool habilitar) {
            btGenerarPeticion.IsEnabled = habilitar;
        }

        private void btEntrarPrograma_Click(object sender, RoutedEventArgs e) {
            SendOnClosed(true);
        }

        #region IRegion Members

        /// <summary>
        /// Forwards to FrameworkElement.DataContext, so assigning through IRegion also raises
        /// DataContextChanged and hooks the controller's result event.
        /// </summary>
        object IRegion.DataContext {
            get {
                return this.DataContext;
            }
            set {
                this.DataContext = value;
            }
        }

        #endregion
    }
}
