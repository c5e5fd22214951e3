/*
 * Back-office main menu region: each button, and the title bar's close, maps to one
 * OpcionMenuBackupOffice value raised through OnOpcionSeleccionada, which leaves the navigation to
 * whoever subscribes. Button captions and the title are localized on Loaded rather than in the
 * constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;

namespace DRADEVO.Modules.BackOffice
{
    #region OpcionMenuBackOfficeSeleccionadaEventArgs
    /// <summary>
    /// Carries the chosen menu option, which is set only at construction.
    /// </summary>
    public class OpcionMenuBackOfficeSeleccionadaEventArgs : EventArgs
    {
        public OpcionMenuBackOfficeSeleccionadaEventArgs(OpcionMenuBackupOffice opcion)
        {
            Opcion = opcion;
        }
        
        public OpcionMenuBackupOffice Opcion
        {
            get;
            private set;
        }
    }
    #endregion
    
    public partial class RegionMenuBackOffice : UserControl, IRegionMenuBackOffice
    {
        #region Constructora

        public RegionMenuBackOffice()
        {
            InitializeComponent();

            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            this.Loaded += new RoutedEventHandler(RegionMenuBackOffice_Loaded);
        }

        void RegionMenuBackOffice_Loaded(object sender, RoutedEventArgs e)
        {
            this.btSeleccionarBasedatos.Content = Recursos.Strings.Get("sSeleccionarTienda");
            this.btConfiguracion.Content = Recursos.Strings.Get("sConfiguracion");
            this.btEstadisitica.Content = Recursos.Strings.Get("sEstadistica");
            this.btConsulta.Content = Recursos.Strings.Get("sConsultaVentas");
            this.BarraTitulo.Titulo = Recursos.Strings.Get("sTienda");
        }
        #endregion

        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // Closing from the title bar is reported as a SalirAplicacion choice through the
            // option event, not through OnClosed.
            this.SendOnOpcionMenuBackOfficeSeleccionada(OpcionMenuBackupOffice.SalirAplicacion);
        }

        private void btSeleccionarBasedatos_Click(object sender, RoutedEventArgs e)
        {
            this.SendOnOpcionMenuBackOfficeSeleccionada(OpcionMenuBackupOffice.SeleccionarTienda);
        }

        private void btConfiguracion_Click(object sender, RoutedEventArgs e)
        {
            this.SendOnOpcionMenuBackOfficeSeleccionada(OpcionMenuBackupOffice.EjecutarModuloConfiguracion);
        }

        private void btEstadisitica_Click(object sender, RoutedEventArgs e)
        {
            this.SendOnOpcionMenuBackOfficeSeleccionada(OpcionMenuBackupOffice.EjecutarModuloEstadistica);
        }

        private void btConsulta_Click(object sender, RoutedEventArgs e)
        {
            this.SendOnOpcionMenuBackOfficeSeleccionada(OpcionMenuBackupOffice.EjecutarModuloConsultaVentas);
        }

        private void btEditarTienda_Click(object sender, RoutedEventArgs e)
        {
            this.SendOnOpcionMenuBackOfficeSeleccionada(OpcionMenuBackupOffice.EditarTienda);
        }        

        #region IRegion Members

        /// <summary>
        /// The explicit IRegion implementation forwards to the control's own DataContext, so region
        /// code and WPF binding see the same object.
        /// </summary>
        object IRegion.DataContext { get { return this.DataContext; } set { this.DataContext = value; } }
        #endregion           

        #region IRegionMenuBackOffice Members

        public event EventHandler<DRADEVO.Base.ClosedEventArgs> OnClosed;

        /// <summary>
        /// Raises OnClosed with the given result; with no subscribers nothing happens.
        /// </summary>
        private void SendOnClosed(object result)
        {
            if (this.OnClosed != null)
                this.OnClosed(this, new DRADEVO.Base.ClosedEventArgs(result));
        }

        public event EventHandler<OpcionMenuBackOfficeSeleccionadaEventArgs> OnOpcionSeleccionada;

        /// <summary>
        /// With no subscriber the selection is silently dropped; each click creates a new event
        /// args object carrying its option.
        /// </summary>
        private void SendOnOpcionMenuBackOfficeSeleccionada(OpcionMenuBackupOffice opcion)
        {
            if (this.OnOpcionSeleccionada != null)
                this.OnOpcionSeleccionada(this, new OpcionMenuBackOfficeSeleccionadaEventArgs(opcion));
        }
        #endregion
    }
}
