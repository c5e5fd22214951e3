/*
 * Shows the network connection settings screen and pauses replication on its own network model
 * while the control is loaded, restarting it on unload. Initialize must be called to prepare the
 * model and hand it to the connection-type frame. When the title bar is closed, the close is
 * refused with a warning while the model reports it is working. Otherwise the connection
 * controller is reinitialized and OnClosed is raised.
 */
namespace DRADEVO.Modules.Configuracion
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel;
    using Base;
    using DRADEVO.Model;
    using DRADEVO.Recursos;

    public partial class RegionConfiguracionSistema : UserControl, IRegionConfiguracionSistema
    {
        IModelNetwork modelNetwork;
        event EventHandler<ClosedEventArgs> he;
        /// <summary>
        /// Subscriptions are stored in the private delegate field, which SendOnClosed invokes
        /// directly.
        /// </summary>
        public event EventHandler<ClosedEventArgs> OnClosed
        {
            add { he += value; }
            remove { he -= value; }
        }

        public RegionConfiguracionSistema()
        {
            InitializeComponent();
            this.BarraTitulo.Titulo = Strings.Get("sConfiguracionRed");
            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            // One instance is created per control, and the Loaded and Unloaded handlers and
            // Initialize all act on this same object.
            modelNetwork = new ModelNetwork();

            this.Loaded += new RoutedEventHandler(RegionConfiguracionSistema_Loaded);
            this.Unloaded += new RoutedEventHandler(RegionConfiguracionSistema_Unloaded);
        }

        void RegionConfiguracionSistema_Loaded(object sender, RoutedEventArgs e)
        {
            modelNetwork.StopReplication();
        }

        void RegionConfiguracionSistema_Unloaded(object sender, RoutedEventArgs e)
        {
            modelNetwork.StartReplication();
        }

        public void Initialize()
        {
            this.modelNetwork.Initialize();
            this.FrameTipoConexion.Initialize(this.modelNetwork);           
        }

        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // While a process is still running, only a warning popup is shown and OnClosed is not
            // raised, so the user has to close again once the process finishes.
            if (modelNetwork.IsWorking)
            {
                var vmc = Base.Container.Instance.Get<IViewManager>();
                vmc.ShowMessagePopup(Strings.Get("sEspereAQueFinaliceProceso"), MessagePopupType.Warning);
            }
            else
            {
                // Runs before SendOnClosed, so listeners reacting to the close find the connection
                // controller already reinitialized.
                DRADEVO.Model.ControlConexion.Instance.Initialize();
                SendOnClosed();
            }
        }

        void SendOnClosed()
        {
            if (he != null)
            {
                // The ClosedEventArgs payload is always null here.
                he(this, new ClosedEventArgs(null));
            }
        }
    }
}
