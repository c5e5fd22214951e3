/*
 * Panel for configuring the connection to a central server: it shows the central IP and database
 * name on two buttons and lets the user say whether data lives centrally or on this terminal. It
 * performs no connection work itself; each of the four button clicks is turned into a
 * ConexionCentralEventArgs with a matching TipoEventoConexionCentral and raised through
 * OnEventoConexionCentral, so the owner decides what selecting an IP, choosing a database,
 * initializing or cancelling means. The owner pushes values back in through IPCentral and
 * BaseDatosCentral, which refresh the button captions. SetModoInicializacion switches the panel
 * into a mode where central storage is forced and the data-location choice is hidden.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace DRADEVO.Modules.Configuracion
{
    public partial class PanelConexionCentral : UserControl
    {
        private string ipCentral;
        private string baseDatosCentral;

        /// <summary>
        /// Raised for every button click; with no subscriber the click is silently ignored.
        /// </summary>
        public event EventHandler<ConexionCentralEventArgs> OnEventoConexionCentral;

        public PanelConexionCentral()
        {
            InitializeComponent();
            // Normal mode by default; only SetModoInicializacion turns it on, and nothing here
            // turns it back off.
            IsModoInicializacion = false;
            this.tbConexionCentral.Text = DRADEVO.Recursos.Strings.Get("sConexionConCentral");
            this.tbIPCentral.Text = DRADEVO.Recursos.Strings.Get("sIPCentral");
            this.tbBaseDatosCentral.Text = DRADEVO.Recursos.Strings.Get("sBaseDatosEnCentral");
            this.rbDatosEnCentral.Content = DRADEVO.Recursos.Strings.Get("sDatosEstanEnCentral");
            this.rbDatosEnLocal.Content = DRADEVO.Recursos.Strings.Get("sDatosEstanEnTerminal");
            this.tbSeBorraranDatosTerminal.Text = DRADEVO.Recursos.Strings.Get("sSeBorraranDatosTerminal");
            this.tbSeBorraranDatosCentral.Text = DRADEVO.Recursos.Strings.Get("sSeBorraranDatosCentral");
            this.tbSeDesconectaranClientes.Text = DRADEVO.Recursos.Strings.Get("sSeReiniciaranDatosClientes");
            this.botInicializar.Content = DRADEVO.Recursos.Strings.Get("sInicializar");
            this.botCancelar.Content = DRADEVO.Recursos.Strings.Get("sCancelar");
            botIPCentral.Click += new RoutedEventHandler(botIPCentral_Click);
            botBaseDatosCentral.Click += new RoutedEventHandler(botBaseDatosCentral_Click);
            botInicializar.Click += new RoutedEventHandler(botInicializar_Click);
            botCancelar.Click += new RoutedEventHandler(botCancelar_Click);
        }

        /// <summary>
        /// The button caption mirrors the value; assigning the same string again skips the UI
        /// update.
        /// </summary>
        public string IPCentral
        {
            get { return ipCentral; }
            set {
                if (ipCentral != value) {
                    ipCentral = value;
                    botIPCentral.Content = ipCentral;
                }
            }
        }

        /// <summary>
        /// Same pattern as IPCentral: an unchanged value leaves the button caption untouched.
        /// </summary>
        public string BaseDatosCentral
        {
            get { return baseDatosCentral; }
            set {
                if (baseDatosCentral != value) {
                    baseDatosCentral = value;
                    botBaseDatosCentral.Content = value;
                }
            }
        }

        /// <summary>
        /// IsChecked is a nullable bool, so an unset or indeterminate radio button reads as false,
        /// meaning local data.
        /// </summary>
        public bool AreDatosInCentral
        {
            get { return rbDatosEnCentral.IsChecked == true; }
        }

        public bool IsModoInicializacion { get; private set; }

        /// <summary>
        /// Checks the central option before collapsing the panel that holds it, so
        /// AreDatosInCentral reports true while the user can no longer change it.
        /// </summary>
        public void SetModoInicializacion()
        {
            IsModoInicializacion = true;
            rbDatosEnCentral.IsChecked = true;
            panelSituacionDatos.Visibility = Visibility.Collapsed;
        }

        private void botIPCentral_Click(object sender, RoutedEventArgs e)
        {
            SendEventoConexionCentral(TipoEventoConexionCentral.SeleccionIPCentral);
        }

        private void botBaseDatosCentral_Click(object sender, RoutedEventArgs e)
        {
            SendEventoConexionCentral(TipoEventoConexionCentral.SeleccionBDCentral);
        }

        private void botInicializar_Click(object sender, RoutedEventArgs e)
        {
            SendEventoConexionCentral(TipoEventoConexionCentral.Inicializar);
        }

        private void botCancelar_Click(object sender, RoutedEventArgs e)
        {
            SendEventoConexionCentral(TipoEventoConexionCentral.Cancelar);
        }

        private void SendEventoConexionCentral(TipoEventoConexionCentral tipoEvento)
        {
            if (OnEventoConexionCentral != null) {
                OnEventoConexionCentral(this, new ConexionCentralEventArgs(tipoEvento));
            }
        }
    }
}
