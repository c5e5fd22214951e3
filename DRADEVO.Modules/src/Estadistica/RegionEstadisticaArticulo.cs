/*
 * A user control that shows one child frame at a time in Host, moving between an article search
 * view and an article statistics view. Initialize must run first to show the search frame.
 * Choosing an article replaces it with a statistics frame loaded for that article's id, and
 * closing statistics brings back a new search frame. Closing the search empties Host and raises
 * this control's OnClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace DRADEVO.Modules.Estadistica
{
    /// <summary>
    /// Lógica de interacción para RegionEstadisticaArticulo.xaml
    /// </summary>
    public partial class RegionEstadisticaArticulo : UserControl, IRegionEstadistica
    {
        public IControllerEstadistica Controller
        {
            get
            {
                // Null when DataContext is unset or is not an IControllerEstadistica.
                return DataContext as IControllerEstadistica;
            }
        }

        public IRegionBusquedaArticulo FrameBusquedaArticulo { get; private set; }

        public IFrameEstadisticaArticulo FrameEstadisticaArticulo { get; private set; }

        public RegionEstadisticaArticulo()
        {
            InitializeComponent();                    
        }

        public void Initialize()
        {
            FrameBusquedaArticulo = new RegionBusquedaArticulo();
            // A search frame opened from this control never offers creating an article.
            FrameBusquedaArticulo.CanCreateArticulo = false;
            FrameBusquedaArticulo.OnClosed += FrameBusquedaArticulo_OnClosed;
            FrameBusquedaArticulo.OnArticuloSeleccionado += FrameBusquedaArticulo_OnArticuloSeleccionado;
            Host.Content = FrameBusquedaArticulo;
        }

        private void FrameBusquedaArticulo_OnArticuloSeleccionado(object sender, ArticuloSeleccionadoEventArgs e)
        {
            // Handlers come off before the reference is dropped, so the discarded search frame can
            // no longer drive this control.
            FrameBusquedaArticulo.OnClosed -= FrameBusquedaArticulo_OnClosed;
            FrameBusquedaArticulo.OnArticuloSeleccionado -= FrameBusquedaArticulo_OnArticuloSeleccionado;
            FrameBusquedaArticulo = null;
            FrameEstadisticaArticulo = new FrameEstadisticaArticulo();
            FrameEstadisticaArticulo.OnClosed += FrameEstadisticaArticulo_OnClosed;
            Host.Content = FrameEstadisticaArticulo;
            // The frame is placed in Host first and then loaded with the selected article's id.
            FrameEstadisticaArticulo.Initialize(e.IdArticulo);
        }

        private void FrameEstadisticaArticulo_OnClosed(object sender, System.EventArgs e)
        {
            FrameEstadisticaArticulo.OnClosed -= FrameEstadisticaArticulo_OnClosed;
            // A new search frame is built on each return, set up the same way as in Initialize.
            FrameBusquedaArticulo = new RegionBusquedaArticulo();
            FrameBusquedaArticulo.CanCreateArticulo = false;
            FrameBusquedaArticulo.OnClosed += FrameBusquedaArticulo_OnClosed;
            FrameBusquedaArticulo.OnArticuloSeleccionado += FrameBusquedaArticulo_OnArticuloSeleccionado;
            Host.Content = FrameBusquedaArticulo;
        }

        private void FrameBusquedaArticulo_OnClosed(object sender, System.EventArgs e)
        {
            FrameBusquedaArticulo.OnClosed -= FrameBusquedaArticulo_OnClosed;
            FrameBusquedaArticulo.OnArticuloSeleccionado -= FrameBusquedaArticulo_OnArticuloSeleccionado;
            FrameBusquedaArticulo = null;
            // Host stays empty after this, so showing the search again needs another call to
            // Initialize.
            Host.Content = null;
            SendOnClosed();
        }

        public event System.EventHandler OnClosed;
        private void SendOnClosed()
        {
            // With no subscribers, closing raises nothing.
            if (OnClosed != null)
                OnClosed(this, new System.EventArgs());
        }
    }
}
