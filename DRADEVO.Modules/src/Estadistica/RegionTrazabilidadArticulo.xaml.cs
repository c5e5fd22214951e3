/*
 * Runs a three-step traceability lookup inside the Host content control, showing one frame at a
 * time. Initialize opens a search frame where the user picks a kind of traceability record.
 * Picking a kind replaces it with a record query frame in statistics mode. Leaving that frame with
 * a chosen record opens the article traceability frame; any other exit goes back to the first
 * search. Closing the traceability frame also returns to the first search, and only closing the
 * first search frame raises this control's OnClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Utils;
using DRADEVO.Modules.Configuracion;

namespace DRADEVO.Modules.Estadistica
{
    /// <summary>
    /// Interaction logic for RegionTrazabilidadArticulo.xaml
    /// </summary>
    public partial class RegionTrazabilidadArticulo : UserControl, IRegionEstadistica
    {
        //
        // Constructor
        //

        public RegionTrazabilidadArticulo()
        {
            InitializeComponent();
        }

        //
        // Properties
        //
        public IControllerEstadistica Controller
        {
            // Read from DataContext on each access; null when DataContext is not an
            // IControllerEstadistica.
            get { return this.DataContext as IControllerEstadistica; }
        }

        public IFrameBusquedaTipoFichaTrazabilidad FrameBusquedaTipoFicha { get; private set; }

        public IFrameConsultaFichasTrazabilidad FrameBusquedaFicha { get; private set; }

        public IFrameTrazabilidadArticulo FrameTrazabilidadArticulo { get; private set; }

        //
        // Public methods
        //
        public void Initialize()
        {
            // The constructor only builds the XAML, so nothing shows in Host until this is called.
            ShowFrameBusquedaTipoFicha();
        }


        //
        // Private methods
        //
        private void ShowFrameBusquedaTipoFicha()
        {
            // Skips creation while a frame is still held, so repeated calls never attach duplicate
            // handlers.
            if (FrameBusquedaTipoFicha == null)
            {
                FrameBusquedaTipoFicha = new FrameBusquedaTipoFichaTrazabilidad();
                FrameBusquedaTipoFicha.CanCreateTipoFicha = false;
                FrameBusquedaTipoFicha.OnClosed += FrameBusquedaTipoFicha_OnClosed;
                FrameBusquedaTipoFicha.OnTipoFichaSeleccionada += FrameBusquedaTipoFicha_OnTipoFichaSeleccionada;
                this.Host.Content = FrameBusquedaTipoFicha;
            }
        }

        private void FrameBusquedaTipoFicha_OnTipoFichaSeleccionada(object sender, TipoFichaTrazabilidadSeleccionadaEventArgs e)
        {
            // Hide must run before Show: Hide clears Host.Content, so running it second would
            // blank the frame that Show just placed.
            HideFrameBusquedaTipoFicha();
            ShowFrameBusquedaFicha(e.TipoFicha);
        }

        private void FrameBusquedaTipoFicha_OnClosed(object sender, EventArgs e)
        {
            HideFrameBusquedaTipoFicha();
            SendOnClosed();
        }

        private void HideFrameBusquedaTipoFicha()
        {
            if (FrameBusquedaTipoFicha != null)
            {
                // Handlers are detached before the reference is dropped, so a discarded frame can
                // no longer drive this region.
                FrameBusquedaTipoFicha.OnClosed -= FrameBusquedaTipoFicha_OnClosed;
                FrameBusquedaTipoFicha.OnTipoFichaSeleccionada -= FrameBusquedaTipoFicha_OnTipoFichaSeleccionada;
                FrameBusquedaTipoFicha = null;
                this.Host.Content = null;
            }
        }

        private void ShowFrameBusquedaFicha(DRADEVO.Entities.TipoFichaTrazabilidad tipoFichaTrazabilidad)
        {
            if (FrameBusquedaFicha == null)
            {
                FrameBusquedaFicha = new FrameConsultaFichasTrazabilidad();
                FrameBusquedaFicha.OnClosed += FrameBusquedaFicha_OnClosed;
                FrameBusquedaFicha.Initialize(tipoFichaTrazabilidad,FrameConsultaFichasTrazabilidad.Modo.Estadistica);
                this.Host.Content = FrameBusquedaFicha;
            }
        }

        private void FrameBusquedaFicha_OnClosed(object sender, ConsultaFichasTrazabilidadClosedEventArgs e)
        {
            // Salir with a selected record moves on to the traceability frame. Any other action,
            // or Salir with no record, restarts at the first search.
            if (e.Action == ConsultaFichasTrazabilidadClosedEventArgs.ActionType.Salir && e.FichaTrazabilidadSeleccionada != null)
            {
                HideFrameBusquedaFicha();
                ShowFrameTrazabilidadArticulo(e.FichaTrazabilidadSeleccionada);
            }
            else
            {
                HideFrameBusquedaFicha();
                ShowFrameBusquedaTipoFicha();
            }
        }

        /// <summary>
        /// Host.Content is cleared only when a frame is held, so a second call does nothing.
        /// </summary>
        private void HideFrameBusquedaFicha()
        {
            if (FrameBusquedaFicha != null)
            {
                FrameBusquedaFicha.OnClosed -= FrameBusquedaFicha_OnClosed;
                FrameBusquedaFicha = null;
                this.Host.Content = null;
            }
        }

        private void ShowFrameTrazabilidadArticulo(DRADEVO.Entities.FichaTrazabilidad ficha)
        {
            if (FrameTrazabilidadArticulo == null)
            {
                FrameTrazabilidadArticulo = new FrameTrazabilidadArticulo();
                FrameTrazabilidadArticulo.OnClosed += FrameTrazabilidadArticulo_OnClosed;
                FrameTrazabilidadArticulo.Initialize(ficha);
                this.Host.Content = FrameTrazabilidadArticulo;
            }
        }

        private void FrameTrazabilidadArticulo_OnClosed(object sender, EventArgs e)
        {
            // Because Hide nulled the property, the guard in ShowFrameBusquedaTipoFicha passes and
            // a fresh first-search frame is built.
            HideFrameTrazabilidadArticulo();
            ShowFrameBusquedaTipoFicha();
        }

        private void HideFrameTrazabilidadArticulo()
        {
            if(FrameTrazabilidadArticulo != null)
            {
                // Detaching here keeps a closed traceability frame from triggering another return
                // to the first search.
                FrameTrazabilidadArticulo.OnClosed -= FrameTrazabilidadArticulo_OnClosed;
                FrameTrazabilidadArticulo = null;
                this.Host.Content = null;
            }
        }

        //
        // Eventos
        //
        public event EventHandler OnClosed;
        private void SendOnClosed()
        {
            // With no subscribers the event is null, so the raise is skipped instead of throwing.
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }
    }
}
