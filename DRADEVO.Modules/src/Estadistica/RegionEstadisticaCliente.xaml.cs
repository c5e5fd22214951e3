/*
 * Switches one host between a customer search frame and a customer statistics frame, and raises
 * OnClosed when the search is closed. Initialize shows a search frame that cannot create
 * customers. Selecting a customer swaps it for a statistics frame built for that customer's id,
 * and closing statistics brings back a fresh search. Each swap unsubscribes the handlers from the
 * frame being dropped and sets its property to null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Modules.Configuracion;

namespace DRADEVO.Modules.Estadistica
{
    public partial class RegionEstadisticaCliente : System.Windows.Controls.UserControl, IRegionEstadistica
    {
        #region Constructor
        public RegionEstadisticaCliente()
        {
            InitializeComponent();
        }
        #endregion

        public IControllerEstadistica Controller
        {
            get
            {
                return this.DataContext as IControllerEstadistica;
            }
        }

        public IRegionBusquedaCliente FrameBusquedaCliente
        {
            get;
            private set;
        }

        public IFrameEstadisticaCliente FrameEstadisticaCliente
        {
            get;
            private set;
        }

        public void Initialize()
        {
            this.FrameBusquedaCliente = new RegionBusquedaCliente();
            // The search here only picks an existing customer, because creating one is turned off.
            this.FrameBusquedaCliente.CanCreateCliente = false;
            this.FrameBusquedaCliente.OnClosed += FrameBusquedaCliente_OnClosed;
            this.FrameBusquedaCliente.OnClienteSeleccionado += FrameBusquedaCliente_OnClienteSeleccionado;
            this.Host.Content = this.FrameBusquedaCliente;
        }

        void FrameBusquedaCliente_OnClienteSeleccionado(object sender, ClienteSeleccionadoEventArgs e)
        {
            // Both handlers are removed so the discarded search frame can no longer call back into
            // this region.
            this.FrameBusquedaCliente.OnClosed -= FrameBusquedaCliente_OnClosed;
            this.FrameBusquedaCliente.OnClienteSeleccionado -= FrameBusquedaCliente_OnClienteSeleccionado;
            this.FrameBusquedaCliente = null;
            this.FrameEstadisticaCliente = new FrameEstadisticaCliente();
            this.FrameEstadisticaCliente.OnClosed += FrameEstadisticaCliente_OnClosed;
            this.Host.Content = this.FrameEstadisticaCliente;
            // Initialize runs only after the frame is already in the host, and receives the
            // selected customer's IdCliente.
            this.FrameEstadisticaCliente.Initialize(e.Cliente.IdCliente);
        }

        void FrameEstadisticaCliente_OnClosed(object sender, EventArgs e)
        {
            this.FrameEstadisticaCliente.OnClosed -= FrameEstadisticaCliente_OnClosed;
            this.FrameEstadisticaCliente = null;
            // Repeats the setup from Initialize with a new search frame instead of reusing the one
            // dropped on selection.
            this.FrameBusquedaCliente = new RegionBusquedaCliente();
            this.FrameBusquedaCliente.CanCreateCliente = false;
            this.FrameBusquedaCliente.OnClosed += FrameBusquedaCliente_OnClosed;
            this.FrameBusquedaCliente.OnClienteSeleccionado += FrameBusquedaCliente_OnClienteSeleccionado;
            this.Host.Content = this.FrameBusquedaCliente;
        }

        void FrameBusquedaCliente_OnClosed(object sender, EventArgs e)
        {
            this.FrameBusquedaCliente.OnClosed -= FrameBusquedaCliente_OnClosed;
            this.FrameBusquedaCliente.OnClienteSeleccionado -= FrameBusquedaCliente_OnClienteSeleccionado;
            this.FrameBusquedaCliente = null;
            // The host is emptied before SendOnClosed, so nothing is still shown when listeners
            // learn the region has closed.
            this.Host.Content = null;
            SendOnClosed();
        }

        public event EventHandler OnClosed;

        private void SendOnClosed()
        {
            // If no handler is subscribed, OnClosed is null and closing raises nothing.
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }
    }
}
