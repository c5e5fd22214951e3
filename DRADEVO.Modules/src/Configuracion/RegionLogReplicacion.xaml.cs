/*
 * Displays replication log messages in a list. Inicializar subscribes to the replication
 * singleton's OnMessage event, and no messages appear until it is called. Each message is queued
 * onto the control's dispatcher and appended to an observable collection bound to ListBox. The
 * close button unsubscribes and then raises OnClosed.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Base;
using DRADEVO.Replicacion;

namespace DRADEVO.Modules.Configuracion
{
	public partial class RegionLogReplicacion : UserControl, IRegionLogReplicacion
    {
		#region Variables
    	private ObservableCollection<string> log;
        #endregion

        #region Constructor
        public RegionLogReplicacion()
        {
            InitializeComponent();
            //
            // Evento de botón cerrar
            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            //
            this.log = new ObservableCollection<string>();
            this.ListBox.ItemsSource = this.log;
        }
    	#endregion

        #region Eventos Barra Título
        private void BarraTitulo_OnClose(object sender, System.EventArgs e)
        {
            // Unsubscribing stops the singleton from delivering further messages to this region
            // once it is closed.
            Replication.Instance.OnMessage -= Instance_OnMessage;
            //
            SendOnClosed();
        }

        public void Inicializar()
        {
            Replication.Instance.OnMessage += Instance_OnMessage;
        }

        private void Instance_OnMessage(object sender, MessageEventArgs e)
        {
            // BeginInvoke queues the append on the control's dispatcher at Render priority without
            // blocking the sender, so the bound collection changes on the dispatcher's thread.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new System.Threading.ThreadStart(delegate
                {
                    this.log.Add(e.Message);
                }));
        }
        
        #endregion

        #region Eventos propios

        public event EventHandler<System.EventArgs> OnClosed;

        private void SendOnClosed()
        {
            if (OnClosed != null)
                OnClosed(this, new System.EventArgs());
        }

		#endregion
    }
}
