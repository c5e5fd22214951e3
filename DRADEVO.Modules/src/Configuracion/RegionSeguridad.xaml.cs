/*
 * Switches its host between a security-profile search frame and a lazily created edit frame.
 * Initialize must run first: it builds the search frame, loads profiles, wires its events and
 * shows it. Choosing a profile, or asking for a new one, opens the edit frame. Closing the edit
 * frame reloads the search list and shows it again. Closing the search frame clears DataContext
 * and raises OnClosed.
 */
using System;
using System.Windows;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Interaction logic for RegionSeguridad.xaml
    /// </summary>
    public partial class RegionSeguridad : IRegionSeguridad, IRegion
    {
        private FrameBusquedaFichaSeguridad frameBusqueda;
        private FrameEdicionFichaSeguridad frameEdicion;

        public RegionSeguridad()
        {
            InitializeComponent();
        }

        public void Initialize()
        {
            frameBusqueda = new FrameBusquedaFichaSeguridad();
            frameBusqueda.LoadAllPerfilesSeguridad();

            frameBusqueda.OnClosed += FrameBusqueda_OnClosed;
            frameBusqueda.OnPerfilSeleccionado += FrameBusqueda_OnPerfilSeleccionado;
            frameBusqueda.OnNuevoPerfil += frameBusqueda_OnNuevoPerfil;

            host.Content = FrameBusqueda;
        }

        public FrameBusquedaFichaSeguridad FrameBusqueda
        {
            get { return frameBusqueda; }
        }

        private void FrameBusqueda_OnClosed(object sender, EventArgs e)
        {
            SendOnClosed();
        }

        public FrameEdicionFichaSeguridad FrameEdicion
        {
            // Created on first access and reused for every later edit.
            get { return frameEdicion ?? (frameEdicion = new FrameEdicionFichaSeguridad()); }
        }

        private void FrameBusqueda_OnPerfilSeleccionado(object sender, PerfilSeguridadSeleccionadoEventArgs e)
        {
            EditarPerfil(e.Perfil);
        }

        private void EditarPerfil(PerfilSeguridad perfil)
        {
            // Added on each edit and removed in FrameEdicion_OnClosed, so one close runs the
            // handler once.
            FrameEdicion.OnClosed += FrameEdicion_OnClosed;
            FrameEdicion.Initialize(perfil);

            host.Content = FrameEdicion;
        }

        private void frameBusqueda_OnNuevoPerfil(object sender, EventArgs e)
        {
            FrameEdicion.OnClosed += FrameEdicion_OnClosed;
            // Null starts the edit frame on a new profile instead of an existing one.
            FrameEdicion.Initialize(null);

            host.Content = FrameEdicion;
        }

        private void FrameEdicion_OnClosed(object sender, EventArgs e)
        {
            // Removing the handler here keeps the next edit's subscription from stacking a second
            // one.
            FrameEdicion.OnClosed -= FrameEdicion_OnClosed;

            // Reloading makes changes saved in the edit frame appear in the list.
            frameBusqueda.LoadAllPerfilesSeguridad();
            host.Content = FrameBusqueda;
        }

        private void SendOnClosed()
        {
            DataContext = null;
            if (OnClosed != null)
                OnClosed(this, new EventArgs());
        }

        public event EventHandler OnClosed;

        /// <summary>
        /// Forwards IRegion's DataContext to this element's own DataContext.
        /// </summary>
        object IRegion.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
