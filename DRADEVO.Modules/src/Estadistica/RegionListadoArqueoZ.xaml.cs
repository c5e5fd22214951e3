/*
 * Lists the arqueo records for a balanza number and shows the report of the selected one, with
 * printing to the ticket printer. Initialize subscribes to connection changes first. As a network
 * client with no connection, it shows a message and closes once that message is dismissed.
 * Otherwise it binds a SourceArqueosPorBalanza to the list, reads the terminal's balanza number
 * from ModelInformeArqueo and loads it. Each SourceChanged selects the first record and shows its
 * report. Choosing another number, sorting or selecting an item reuses the same source and model.
 * Finalizar, reached from the close button or the lost-connection message, unsubscribes and raises
 * OnClosed.
 */
#region Using directives

using System;

using DRADEVO.Controls;

using DRADEVO.Model;

using DRADEVO.Recursos;

#endregion

namespace DRADEVO.Modules.Estadistica 
{
    public partial class RegionListadoArqueoZ : System.Windows.Controls.UserControl, IRegionEstadistica
    {   
        #region Atributos
        /// <summary>
        /// Both stay null when Initialize stops early because there is no connection, which is why
        /// the handlers check source before using it.
        /// </summary>
        private SourceArqueosPorBalanza source = null;
        private ModelInformeArqueo modelInformeArqueo = null;
        #endregion

        #region Constructores
        public RegionListadoArqueoZ()
        {
            InitializeComponent();            
            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            this.btNumero.Content = Strings.Get("sNumero");
            this.btFecha.Content = Strings.Get("sFecha");
            this.BarraTitulo.Titulo = Strings.Get("sArqueoZ");
            this.tbFiltroBalanza.Text = Strings.Get("sBalanza");
            this.btImprimir.Content = Strings.Get("sImprimir");
            this.BalloonEntradaNumerica.Caption = Strings.Get("sNumeroBalanza");
        }
        #endregion

        #region Propiedades
        /// <summary>
        /// Null when DataContext is unset or is not an IControllerEstadistica.
        /// </summary>
        public IControllerEstadistica Controller
        {
            get
            {
                return this.DataContext as IControllerEstadistica;
            }
        }
        #endregion

        #region Métodos Publicos
        /// <summary>
        /// The subscription happens before the early return, so the offline path still has a
        /// handler for Finalizar to remove.
        /// </summary>
        public void Initialize()
        {
            //Control de la conexion MODO Thin Client, si hay perdida de conexion, daremos un aviso y cerraremos la ventana
            ControlConexion.Instance.OnConnectionChanged += new EventHandler<ConnectionChangedEventArgs>(Instance_OnConnectionChanged);
            if (ControlConexion.Instance.IsClienteRed                   //Estamos en modo thin client  
                && !ControlConexion.Instance.IsOnLine)                  //y hemos perdido la conexion
            {
                ShowMessageBoxSinConexion();
                return;
            }

            // SourceChanged is hooked before the source is bound and loaded, so the first load
            // already selects the first record and shows its report.
            this.source = new SourceArqueosPorBalanza();
            this.source.SourceChanged += new EventHandler<DRADEVO.Base.SourceChangedEventArgs>(source_SourceChanged);
            this.ListBoxArqueo.ItemsSource = this.source;

            //Cargamos modelo
            this.modelInformeArqueo = new ModelInformeArqueo();
            this.modelInformeArqueo.Initialize();

            //Cargamos datos de la cabecera
            int numeroBalanza = this.modelInformeArqueo.NumeroBalanzaTerminal;
            // The caption is the only store of the chosen balanza number; ShowInformeArqueo reads
            // it back as text when it builds each report.
            this.lookUpFiltroBalanza.Caption = numeroBalanza.ToString();

            //Cargamos datos a listar
            this.source.Load(numeroBalanza);
        }
        #endregion

        #region Eventos
        /// <summary>
        /// If GetFirst or setting Current throws, the error is shown and ShowInformeArqueo(null)
        /// clears the viewer. Without a source nothing happens.
        /// </summary>
        private void source_SourceChanged(object sender, DRADEVO.Base.SourceChangedEventArgs e)
        {
            Entities.Arqueo arqueo = null;
            if (this.source != null)
            {
                //Establece el primero, como seleccionado
                try
                {
                    arqueo = this.source.GetFirst();
                    this.source.Current = arqueo;
                }
                catch (Exception ex)
                {
                    arqueo = null;
                    Base.IViewManager vm = Base.Container.Instance.Get<Base.IViewManager>();
                    vm.ShowMessageBox(Base.MessageType.Error, ex.Message);
                }

                //Carga informe para el primero
                this.ShowInformeArqueo(arqueo);
            }
        }

        //Boton cerrar
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            this.Finalizar();
        }
        /// <summary>
        /// Both closing paths end here. Removing the handler with a new delegate instance detaches
        /// the one added in Initialize, since the target and method match.
        /// </summary>
        private void Finalizar()
        {
            //Finalizamos control de la conexion MODO Thin Client
            ControlConexion.Instance.OnConnectionChanged -= new EventHandler<ConnectionChangedEventArgs>(Instance_OnConnectionChanged);

            this.SendOnClosed();
        }

        #region Generacion de evento Closed al sistema
        /// <summary>
        /// Same pattern as the frame's closed event: a private delegate behind Synchronized
        /// accessors, raised only when it has listeners.
        /// </summary>
        private event EventHandler onClosed;
        public event EventHandler OnClosed
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.onClosed += value;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.onClosed -= value;
            }
        }
        private void SendOnClosed()
        {
            if (this.onClosed != null)
            {
                this.onClosed(this, new EventArgs());
            }
        }
        #endregion

        //Balanca
        private void lookUpFiltroBalanza_Click(object sender, EventArgs e)
        {
            this.BalloonEntradaNumerica.ShowInput();
        }
        /// <summary>
        /// A cancelled input changes nothing. The caption is updated before Load, so if Load throws
        /// it keeps the new number even though the list may still show the previous one.
        /// </summary>
        private void BalloonEntradaNumerica_NumeroSeleccionado(object sender, NumeroSeleccionadoEventArgs e)
        {
            if (!e.Cancelado)
            {
                //Establece el numero en el lookup
                int numeroBalanza = (int)e.Value;
                this.lookUpFiltroBalanza.Caption = numeroBalanza.ToString();

                //Carga listado arqueo zeta
                if (this.source != null)
                {
                    try
                    {
                        this.source.Load(numeroBalanza);
                    }
                    catch (Exception ex)
                    {
                        Base.IViewManager vm = Base.Container.Instance.Get<Base.IViewManager>();
                        vm.ShowMessageBox(Base.MessageType.Error, ex.Message);
                    }
                }
            }
        }

        //Ordenacion
        private void btNumero_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.source != null)
            {
                // Sorts the already loaded records by code; btFecha does the same by date. Neither
                // calls Load again.
                this.source.Sort(DRADEVO.Model.Estadistica.SortType.porCodigo);
            }
        }
        private void btFecha_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.source != null)
            {
                this.source.Sort(DRADEVO.Model.Estadistica.SortType.porFecha);
            }
        }
        
        //Informe arqueo
        private void ListBoxArqueo_ItemSelelected(object sender, DRADEVO.Base.ItemSelectedEventArgs e)
        {
            // Current is cast with as, so a non-Arqueo item becomes null and ShowInformeArqueo
            // clears the viewer.
            if (this.source != null && this.source.Current != null)
            {
                Entities.Arqueo arqueo = this.source.Current as Entities.Arqueo;                
                this.ShowInformeArqueo(arqueo);                
            }
        }
        /// <summary>
        /// A null arqueo leaves informe null, which clears the viewer. If GetInforme throws, the
        /// error is shown and the viewer is cleared too, so it never shows a report for the wrong
        /// record.
        /// </summary>
        private void ShowInformeArqueo(Entities.Arqueo arqueo)
        {
            try
            {
                InformeArqueo informe = null;
                if (arqueo != null)
                {
                    string numeroBalanza = this.lookUpFiltroBalanza.Caption;
                    informe = this.modelInformeArqueo.GetInforme(arqueo, numeroBalanza);
                }

                this.VisualizadorInforme.Informe = informe;
            }
            catch (Exception ex)
            {
                DRADEVO.Base.IViewManager vm = DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IViewManager>();
                vm.ShowMessageBox(Base.MessageType.Error, ex.Message);
                this.VisualizadorInforme.Informe = null;
            }
        }

        //Imprimir
        private void btImprimir_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Prints whatever report the viewer currently holds. It returns silently when
                // there is no ticket printer or no report.
                DRADEVO.Base.Dispositivos.Impresora impresora = DRADEVO.Base.Dispositivos.ServidorImpresion.ImpresoraTiquets;
                if (impresora == null || this.VisualizadorInforme.Informe == null)
                {
                    return;
                }

                impresora.Imprimir(this.VisualizadorInforme.Informe);
            }
            catch (Exception ex)
            {
                Base.IViewManager vm = Base.Container.Instance.Get<Base.IViewManager>();
                vm.ShowMessageBox(Base.MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Gestion de Perdida de conexion (ThinClient)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_OnConnectionChanged(object sender, ConnectionChangedEventArgs e)
        {
            // Only a change from connected to disconnected shows the message; a reconnection is
            // ignored.
            if (e.OldValue && !e.NewValue)      //Hemos perdido la conexion
            {
                this.ShowMessageBoxSinConexion();
            }
        }
        /// <summary>
        /// Hooks the next OnMessageBoxClosed of the view manager before showing the message, so
        /// dismissing it leads to Finalizar.
        /// </summary>
        private void ShowMessageBoxSinConexion()
        {
            Base.IViewManager viewManager = Base.Container.Instance.Get<Base.IViewManager>();
            viewManager.OnMessageBoxClosed += new EventHandler<Base.MessageBoxClosedEventArgs>(viewManager_OnMessageBoxPerdidaConexionClosed);
            viewManager.ShowMessageBox(Base.MessageType.Information, Strings.Get("sNoPuedeRealizarseAccionSinConexion"));
        }
        /// <summary>
        /// The handler removes itself first, so it runs once per message shown, and then closes the
        /// region.
        /// </summary>
        private void viewManager_OnMessageBoxPerdidaConexionClosed(object sender, Base.MessageBoxClosedEventArgs e)
        {
            (sender as Base.IViewManager).OnMessageBoxClosed -= new EventHandler<Base.MessageBoxClosedEventArgs>(viewManager_OnMessageBoxPerdidaConexionClosed);
            this.Finalizar();
        }
        #endregion       
    }
}
