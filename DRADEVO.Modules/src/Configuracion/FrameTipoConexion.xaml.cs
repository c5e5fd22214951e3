/*
 * Code-behind for a WPF panel where the user chooses how the terminal joins the network (server,
 * client or not connected), sets the scale number and the server IP, and links the terminal to a
 * central database. The constructor wires the localized texts and the control events, but the
 * network model arrives only through Initialize. Most handlers use modelNetwork and
 * currentTerminal without null checks, so Initialize must run first. Radio clicks, the number
 * calculator and the shared IP entry popup pass changes to the network model, while a separate
 * central-connection model loads the target databases and performs the first sync. Progress events
 * from the network model show the progress panel and dim the options panel until the operation
 * ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Controls;
using DRADEVO.Recursos;
using System.Net.NetworkInformation;

namespace DRADEVO.Modules.Configuracion
{
    public partial class FrameTipoConexion : UserControl
    {
        const int MAX_TIEMPO_ESPERA = 40;
        private IModelNetwork modelNetwork;
        private ModelConexionCentral modelConexionCentral;
        private Terminal currentTerminal;
        Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        /// <summary>
        /// At most one of these flags is true while the shared EntradaIP popup is open.
        /// EntradaIP_OnTextoSeleccionado uses them to tell whether the typed address is for the
        /// server or for the central, and clears both after each selection.
        /// </summary>
        private bool isEditandoIPServidor;
        private bool isEditandoIPCentral;

        public FrameTipoConexion()
        {
            InitializeComponent();

            // The central model is created here and lives as long as the control, unlike the
            // network model, which is supplied later through Initialize.
            modelConexionCentral = new ModelConexionCentral();
            modelConexionCentral.OnTargetDatabasesCaptured += new EventHandler<TargetDatabasesCapturedEventArgs>(modelConexionCentral_OnTargetDatabasesCaptured);
            modelConexionCentral.OnInicializacionFinalizada += new IsOkEventHandler(modelConexionCentral_OnInicializacionFinalizada);

            // Items are keyed by the enum value cast to short, and
            // RadioTipoConexion_OnRadioButtonClick casts e.Value back to TipoConexionRed.
            RadioTipoConexion.AddItem((short)TipoConexionRed.ServidorRed, Strings.Get("sServidorRed"));
            RadioTipoConexion.AddItem((short)TipoConexionRed.ClienteRed, Strings.Get("sClienteRed"));
            RadioTipoConexion.AddItem((short)TipoConexionRed.NoConectado, Strings.Get("sSinConexionRed"));

            RadioTipoConexion.OnRadioButtonClick += new System.EventHandler<RadioButtonListSelectionChangedEventArgs>(RadioTipoConexion_OnRadioButtonClick);

            tbTipoConexion.Text = Strings.Get("sTipoConexion");
            tbConexionServidor.Text = Strings.Get("sConexionConServidor");
            tbIpServidor.Text = Strings.Get("sIPServidor");
            tbNumeroBalanza.Text = Strings.Get("sNumeroBalanza");
            tbConexionCentral.Text = Strings.Get("sConexionConCentral");
            checkEsBalanzaBackup.Content = Strings.Get("sEsBalanzaBackup");
            botConectarCentral.Content = Strings.Get("sConectarConCentral");
            botDesconectarCentral.Content = Strings.Get("sDesconectarCentral");

            botNumeroBalanza.Click += new RoutedEventHandler(botNumeroBalanza_Click);
            botIPServidor.Click += new RoutedEventHandler(botIPServidor_Click);

            EntradaIP.OnTextoSeleccionado += new EventHandler<DRADEVO.Controls.TextoSeleccionadoEventArgs>(EntradaIP_OnTextoSeleccionado);
            Calculadora.NumeroSeleccionado += new DRADEVO.Controls.NumeroSeleccionadoEventHandler(Calculadora_NumeroSeleccionado);

            PopupSeleccionBD.OnItemSelected += new ItemSelectedEventHandler(PopupSeleccionBD_OnItemSelected);

            checkEsBalanzaBackup.Checked += new RoutedEventHandler(checkEsBalanzaBackup_Checked);
            checkEsBalanzaBackup.Unchecked += new RoutedEventHandler(checkEsBalanzaBackup_Unchecked);
            
            PanelProgreso.OnClosed += new EventHandler(PanelProgreso_OnClosed);
            // When remote control finishes, Refresh reloads the network model and re-reads the
            // terminal, so the panel shows the current settings.
            var viewManager = Container.Instance.Get<IViewManager>();
            viewManager.OnControlRemotoFinished += new EventHandler(viewManager_OnControlRemotoFinished);
            PanelConexionCentral.OnEventoConexionCentral += new EventHandler<ConexionCentralEventArgs>(PanelConexionCentral_OnEventoConexionCentral);
        }

        void viewManager_OnControlRemotoFinished(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Call this once after construction. It subscribes to the model's progress events and to
        /// the central connect and disconnect buttons, so a second call would subscribe them again
        /// and each click would then run its handler twice.
        /// </summary>
        public void Initialize(IModelNetwork modelNetwork)
        {
            this.modelNetwork = modelNetwork;

            this.modelNetwork.OnStartProgress += new EventHandler(ModelNetwork_OnStartProgress);
            this.modelNetwork.OnEndProgress += new IsOkEventHandler(modelNetwork_OnEndProgress);

            // The progress panel's list is bound directly to the updater's step collection, so it
            // shows the steps as the model reports them.
            PanelProgreso.ListBoxSteps.ItemsSource = this.modelNetwork.Updater.Progress.Steps;

            currentTerminal = modelNetwork.CurrentTerminal;
            // The terminal becomes the DataContext, so the XAML bindings read and write its
            // properties directly.
            DataContext = currentTerminal;
            // The central panel shows only for a server and the server panel only for a client.
            // For example, NoConectado hides both.
            PanelCentral.Visibility = (currentTerminal.TipoConexion == (int)TipoConexionRed.ServidorRed) ? Visibility.Visible : Visibility.Collapsed;
            PanelServidor.Visibility = (currentTerminal.TipoConexion == (int)TipoConexionRed.ClienteRed) ? Visibility.Visible : Visibility.Collapsed;
            botConectarCentral.Visibility = (currentTerminal.IsConectadoCentral) ? Visibility.Collapsed : Visibility.Visible;
            PanelDesconectarCentral.Visibility = (currentTerminal.IsConectadoCentral) ? Visibility.Visible : Visibility.Collapsed; ;

            botConectarCentral.Click += new RoutedEventHandler(botConectarCentral_Click);
            botDesconectarCentral.Click += new RoutedEventHandler(botDesconectarCentral_Click);

            // While the terminal is a server, the client option is disabled. It is enabled again
            // when NoConectado or ClienteRed is clicked, or when Refresh finds a type other than
            // server.
            if (currentTerminal.TipoConexion == (int)TipoConexionRed.ServidorRed)
            {
                RadioTipoConexion.SetEnabledItem((short)TipoConexionRed.ClienteRed, false);
            }
        }

        /// <summary>
        /// Resets the panel to its idle state. It then calls modelNetwork.Initialize() and re-reads
        /// CurrentTerminal, so the bindings and the panel visibility follow the terminal the model
        /// now holds. Before Initialize(IModelNetwork) has run, only the visual reset happens.
        /// </summary>
        private void Refresh()
        {
            PanelProgreso.Visibility = Visibility.Collapsed;
            PanelOpciones.Opacity = 1;
            PanelOpciones.IsHitTestVisible = true;

            if (modelNetwork != null)
            {
                modelNetwork.Initialize();
                currentTerminal = modelNetwork.CurrentTerminal;
                DataContext = currentTerminal;
                PanelCentral.Visibility = (currentTerminal.TipoConexion == (int)TipoConexionRed.ServidorRed) ? Visibility.Visible : Visibility.Collapsed;
                PanelServidor.Visibility = (currentTerminal.TipoConexion == (int)TipoConexionRed.ClienteRed) ? Visibility.Visible : Visibility.Collapsed;

                if (currentTerminal.TipoConexion == (int)TipoConexionRed.ServidorRed)
                {
                    RadioTipoConexion.SetEnabledItem((short)TipoConexionRed.ClienteRed, false);
                }
                else
                {
                    RadioTipoConexion.SetEnabledItem((short)TipoConexionRed.ClienteRed, true);
                }
            }
        }

        void RadioTipoConexion_OnRadioButtonClick(object sender, RadioButtonListSelectionChangedEventArgs e)
        {
            PanelProgreso.Visibility = Visibility.Collapsed;
            // The clicked item's value is cast back to the enum; the cast works because the items
            // were added with the enum values as keys.
            TipoConexionRed tipoConexion = (TipoConexionRed)e.Value;

            switch (tipoConexion)
            {
                case TipoConexionRed.NoConectado:
                    RadioTipoConexion.SetEnabledItem((short)TipoConexionRed.ClienteRed, true);
                    modelNetwork.ChangeTipoConexionToNotConnected();
                    break;
                case TipoConexionRed.ServidorRed:
                    RadioTipoConexion.SetEnabledItem((short)TipoConexionRed.ClienteRed, false);
                    modelNetwork.ChangeTipoConexionToServer();
                    break;
                case TipoConexionRed.ClienteRed:
                    RadioTipoConexion.SetEnabledItem((short)TipoConexionRed.ClienteRed, true);
                    modelNetwork.ChangeTipoConexionToClient();
                    break;
            }
            // Visibility follows the clicked value rather than currentTerminal.TipoConexion. If
            // the model call fails, modelNetwork_OnEndProgress restores the central panel from the
            // terminal.
            PanelServidor.Visibility = (tipoConexion == TipoConexionRed.ClienteRed) ? Visibility.Visible : Visibility.Collapsed;
            PanelCentral.Visibility = (tipoConexion == TipoConexionRed.ServidorRed) ? Visibility.Visible : Visibility.Collapsed;

            // Both popup editors are hidden so that neither stays open over a panel that the new
            // type has just collapsed.
            Calculadora.Visibility = Visibility.Collapsed;
            EntradaIP.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the number calculator, captioned with the label's text, and hides the other popups
        /// so only one editor shows at a time.
        /// </summary>
        void botNumeroBalanza_Click(object sender, RoutedEventArgs e)
        {
            Canvas.SetTop(Calculadora, 20);
            Calculadora.Caption = tbNumeroBalanza.Text;
            Calculadora.Clear();
            Calculadora.Visibility = Visibility.Visible;
            PopupSeleccionBD.Visibility = Visibility.Collapsed;
            EntradaIP.Visibility = Visibility.Collapsed;
        }

        void botIPServidor_Click(object sender, RoutedEventArgs e)
        {
            // Fixed canvas coordinates next to the server IP field. The central IP case uses
            // 650,60 with the arrow on the left instead.
            Canvas.SetTop(EntradaIP, 217);
            Canvas.SetLeft(EntradaIP, 270);
            EntradaIP.PosicionFlecha = PosicionFlecha.DchaArriba;
            EntradaIP.Caption = Strings.Get("sIPServidor");
            EntradaIP.Clear();
            EntradaIP.Visibility = Visibility.Visible;
            PopupSeleccionBD.Visibility = Visibility.Collapsed;
            Calculadora.Visibility = Visibility.Collapsed;
            // Marks the popup as editing the server address, so the next selected text goes to the
            // terminal and not to the central panel.
            isEditandoIPServidor = true;
            isEditandoIPCentral = false;
        }

        /// <summary>
        /// Passes the calculator result straight to the model as the scale number; it is not
        /// checked here.
        /// </summary>
        private void Calculadora_NumeroSeleccionado(object sender, NumeroSeleccionadoEventArgs e)
        {
            modelNetwork.ChangeNumeroBalanza((int)e.Value);
        }

        /// <summary>
        /// Routes the typed text by the editing flags. A server IP is written to the terminal, and
        /// the client connection type is applied again so the model uses it. A central IP replaces
        /// the panel's IP and clears its database, so a database must be chosen again for the new
        /// address.
        /// </summary>
        private void EntradaIP_OnTextoSeleccionado(object sender, DRADEVO.Controls.TextoSeleccionadoEventArgs e)
        {
            if (isEditandoIPServidor)
            {
                string ip = e.Texto;
                currentTerminal.DireccionIPServidor = ip;

                modelNetwork.ChangeTipoConexionToClient();
            }
            else if (isEditandoIPCentral)
            {
                PanelConexionCentral.IPCentral = e.Texto;
                PanelConexionCentral.BaseDatosCentral = "";
            }
            // Both flags are reset, so a later selection with no editor opened through these
            // handlers changes nothing.
            isEditandoIPServidor = false;
            isEditandoIPCentral = false;
        }

        void  checkEsBalanzaBackup_Unchecked(object sender, RoutedEventArgs e)
        {
 	        modelNetwork.ChangeIsBalanzaBackUp(false);
        }

        /// <summary>
        /// If the model rejects backup mode, the terminal's flag is set back to false, so the
        /// stored value does not stay true after the failed change.
        /// </summary>
        void checkEsBalanzaBackup_Checked(object sender, RoutedEventArgs e)
        {
            if (!modelNetwork.ChangeIsBalanzaBackUp(true))
            {
                modelNetwork.CurrentTerminal.IsBalanzaBackup = false;
            }
        }

        void PanelConexionCentral_OnEventoConexionCentral(object sender, ConexionCentralEventArgs e)
        {
            switch (e.TipoEvento)
            {
                // Reuses the same IP popup as the server field, moved to the right of the central
                // panel and marked as editing the central address.
                case TipoEventoConexionCentral.SeleccionIPCentral:
                    Canvas.SetLeft(EntradaIP, 650);
                    Canvas.SetTop(EntradaIP, 60);
                    EntradaIP.PosicionFlecha = PosicionFlecha.IzdaArriba;
                    EntradaIP.Caption = Strings.Get("sIPCentral");
                    EntradaIP.Clear();
                    EntradaIP.Visibility = Visibility.Visible;
                    PopupSeleccionBD.Visibility = Visibility.Collapsed;
                    Calculadora.Visibility = Visibility.Collapsed;
                    isEditandoIPCentral = true;
                    isEditandoIPServidor = false;
                    break;
                case TipoEventoConexionCentral.SeleccionBDCentral:
                    // A database lookup needs an IP, so without one the click is ignored. The
                    // database list arrives later through OnTargetDatabasesCaptured.
                    if (String.IsNullOrEmpty(PanelConexionCentral.IPCentral))
                        return;
                    EntradaIP.Visibility = Visibility.Collapsed;
                    Calculadora.Visibility = Visibility.Collapsed;

                    modelConexionCentral.LoadTargetDataBasesCentral(PanelConexionCentral.IPCentral);
                    break;
                case TipoEventoConexionCentral.Inicializar:
                    // Initialization needs both an IP and a database. AreDatosInCentral picks the
                    // direction: load local data from the central, or initialize the central from
                    // the local terminal.
                    if (String.IsNullOrEmpty(PanelConexionCentral.IPCentral) || String.IsNullOrEmpty(PanelConexionCentral.BaseDatosCentral))
                        return;
                    if (PanelConexionCentral.AreDatosInCentral)
                        modelConexionCentral.InicializarLocalFromCentral(PanelConexionCentral.IPCentral, PanelConexionCentral.BaseDatosCentral, modelNetwork.CurrentTerminal);
                    else
                        modelConexionCentral.InicializarCentralFromLocal(PanelConexionCentral.IPCentral, PanelConexionCentral.BaseDatosCentral, modelNetwork.CurrentTerminal);
                    break;
                // Cancelling closes the central panel and re-enables the options panel that
                // botConectarCentral_Click disabled.
                case TipoEventoConexionCentral.Cancelar:
                    PanelConexionCentral.Visibility = Visibility.Collapsed;

                    ActivarPanelIzquierda(true);
                    break;
            }
        }

        /// <summary>
        /// A failed lookup shows nothing; only a successful one fills and opens the database popup.
        /// </summary>
        void modelConexionCentral_OnTargetDatabasesCaptured(object sender, TargetDatabasesCapturedEventArgs e)
        {
            if (e.IsOk)
            {
                PopupSeleccionBD.SetDataBases(e.TargetDatabases);
                PopupSeleccionBD.Show();
            }
        }

        void PopupSeleccionBD_OnItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // The chosen item is read as a string; a value of another type leaves BaseDatosCentral
            // null, and Inicializar then ignores the request.
            PanelConexionCentral.BaseDatosCentral = e.Value as string;
        }

        /// <summary>
        /// The options panel stays disabled until OnInicializacionFinalizada reports success or the
        /// central panel raises Cancelar.
        /// </summary>
        void botConectarCentral_Click(object sender, RoutedEventArgs e)
        {
            PanelProgreso.Visibility = Visibility.Collapsed;
            PanelConexionCentral.Visibility = Visibility.Visible;
            ActivarPanelIzquierda(false);
        }

        /// <summary>
        /// On failure the central panel stays open and the options stay dimmed, so the user can
        /// retry or cancel.
        /// </summary>
        void modelConexionCentral_OnInicializacionFinalizada(object sender, IsOkEventArgs e)
        {
            if (e.IsOk)
            {
                PanelConexionCentral.Visibility = Visibility.Collapsed;
                ActivarPanelIzquierda(true);
                botConectarCentral.Visibility = Visibility.Collapsed;
                PanelDesconectarCentral.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The connect and disconnect buttons are swapped as soon as DesconectarCentral returns.
        /// </summary>
        void botDesconectarCentral_Click(object sender, RoutedEventArgs e)
        {
            PanelProgreso.Visibility = Visibility.Collapsed;
            modelConexionCentral.DesconectarCentral(modelNetwork.CurrentTerminal);
            botConectarCentral.Visibility = Visibility.Visible;
            PanelDesconectarCentral.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// When false, dims the options panel to 0.4 opacity and stops it from receiving input;
        /// when true, restores full opacity and input.
        /// </summary>
        private void ActivarPanelIzquierda(bool value)
        {
            PanelOpciones.Opacity = (value) ? 1 : 0.4;
            PanelOpciones.IsHitTestVisible = value;
        }

        void ModelNetwork_OnStartProgress(object sender, EventArgs e)
        {
            PanelProgreso.Visibility = Visibility.Visible;
            ActivarPanelIzquierda(false);
        }

        /// <summary>
        /// Runs when any network-model operation ends. On failure, it hides the progress panel and
        /// restores the central panel and the client option from the terminal's stored type. On
        /// success, the progress panel stays visible. In both cases the options panel is
        /// re-enabled.
        /// </summary>
        void modelNetwork_OnEndProgress(object sender, IsOkEventArgs e)
        {
            try
            {
                if (!e.IsOk)
                {
                    PanelProgreso.Visibility = Visibility.Collapsed;
                    PanelCentral.Visibility = (currentTerminal.TipoConexion == (int)TipoConexionRed.ServidorRed) ? Visibility.Visible : Visibility.Collapsed;
                    if (currentTerminal.TipoConexion == (int)TipoConexionRed.ServidorRed)
                    {
                        RadioTipoConexion.SetEnabledItem((short)TipoConexionRed.ClienteRed, false);
                    }
                }
                ActivarPanelIzquierda(true);

            }
            catch { }
        }

        void PanelProgreso_OnClosed(object sender, EventArgs e)
        {
        }
    }
}
