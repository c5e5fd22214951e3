/*
 * Switches a single content host between three frames: a ticket-template search, a template editor
 * and a barcode search. Initialize builds the search frame and shows it. Choosing an existing
 * template or asking for a new one initializes the shared editor and shows it, and closing the
 * editor refreshes the search and returns to it. The editor's element panel can open the barcode
 * search, and both picking and closing a barcode lead back to the editor and discard that frame.
 * Closing the search frame clears DataContext and raises OnClosed, and Initialize must run first
 * because FrameBusqueda stays null until then.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Controls;
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
	public partial class RegionTiquets : UserControl, IRegionTiquets
	{
        #region Campos

        private IFrameBusquedaTiquets frameBusqueda = null;
        private IFrameEdicionTiquet frameEdicion = null;
        private RegionBusquedaCodigoBarra frameBusquedaCodigoBarras = null;
        #endregion
        #region Constructors

        public RegionTiquets()
        {
            InitializeComponent();
        }

        #endregion

        #region Métodos públicos

        /// <summary>
        /// Must be called before the control is used, because the editor's close handler calls
        /// FrameBusqueda.Refresh and FrameBusqueda is only assigned here.
        /// </summary>
        public void Initialize()
        {
            frameBusqueda = new FrameBusquedaTiquets();
            frameBusqueda.IsNuevoEnabled = true;
            frameBusqueda.OnClosed += FrameBusqueda_OnClosed;
            frameBusqueda.OnPlantillaTiquetSeleccionada += frameBusqueda_OnPlantillaTiquetSeleccionada;
            frameBusqueda.OnNuevaPlantillaTiquet += frameBusqueda_OnNuevaPlantillaTiquet;

            host.Content = FrameBusqueda;
        }

        #endregion

		#region IFrameBusquedaTiquets / IFrameEdicionTiquet

		public IFrameBusquedaTiquets FrameBusqueda
		{
			get { return frameBusqueda; }
		}

        /// <summary>
        /// Built once on first access and then kept, so its handlers are attached only once. The
        /// property read on the OnClosed line returns the field already assigned just above, so it
        /// does not build a second instance.
        /// </summary>
        public IFrameEdicionTiquet FrameEdicion
		{
            get
            {
                if (frameEdicion == null)
                {
                    frameEdicion = new FrameEdicionTiquet();
                    frameEdicion.TabConfiguracion.PanelEditorElemento.OnSeleccionCodigoBarras += PanelEditorElemento_OnSeleccionCodigoBarras;
                    FrameEdicion.OnClosed += FrameEdicion_OnClosed;
                }
				return frameEdicion;
            }
		}

        /// <summary>
        /// Built again on each request after a barcode is chosen or the frame is closed, because
        /// both handlers detach it and null the field.
        /// </summary>
        public RegionBusquedaCodigoBarra FrameBusquedaCodigoBarras
        {
            get
            {
                if (frameBusquedaCodigoBarras == null)
                {
                    frameBusquedaCodigoBarras = new RegionBusquedaCodigoBarra();
                    frameBusquedaCodigoBarras.IsNuevoEnabled = false;
                    frameBusquedaCodigoBarras.OnCodigoBarrasSeleccionado += frameBusquedaCodigoBarras_OnCodigoBarrasSeleccionado;
                    frameBusquedaCodigoBarras.OnClosed += frameBusquedaCodigoBarras_OnClosed;
                }
                return frameBusquedaCodigoBarras;
            }
        }
		#endregion

		#region Lanzar eventos

		private void SendOnClosed()
		{
			// DataContext is cleared before OnClosed is raised, so listeners receive a control
			// already detached from its data.
			this.DataContext = null;
			if (OnClosed != null)
			{
				OnClosed(this, new EventArgs());
			}
        }
        #endregion

        #region Eventos

        public event EventHandler OnClosed;

        #endregion

        #region

		void FrameEdicion_OnClosed(object sender, EventArgs e)
		{
            // The search frame is refreshed before it is shown again, so it is not redisplayed in
            // the state it had before editing.
            FrameBusqueda.Refresh();
            host.Content = FrameBusqueda;
		}

        void FrameBusqueda_OnClosed(object sender, EventArgs e)
		{
			SendOnClosed();
		}

        void PanelEditorElemento_OnSeleccionCodigoBarras(object sender, EventArgs e)
        {
            host.Content = FrameBusquedaCodigoBarras;
        }

        void frameBusquedaCodigoBarras_OnCodigoBarrasSeleccionado(object sender, CodigoBarrasSeleccionadoEventArgs e)
        {
            // The barcode goes to the panel of the existing editor. The handlers are then detached
            // and the field nulled, so the discarded instance can no longer call back here, and
            // the next request creates a new instance.
            FrameEdicion.TabConfiguracion.PanelEditorElemento.ChangeCodigoBarras(e.CodigoBarras);
            host.Content = FrameEdicion;
            frameBusquedaCodigoBarras.OnCodigoBarrasSeleccionado -= frameBusquedaCodigoBarras_OnCodigoBarrasSeleccionado;
            frameBusquedaCodigoBarras.OnClosed -= frameBusquedaCodigoBarras_OnClosed;
            frameBusquedaCodigoBarras = null;
        }

        void frameBusquedaCodigoBarras_OnClosed(object sender, EventArgs e)
        {
            // Same cleanup as a selection, but the editor's barcode is left unchanged.
            host.Content = FrameEdicion;
            frameBusquedaCodigoBarras.OnCodigoBarrasSeleccionado -= frameBusquedaCodigoBarras_OnCodigoBarrasSeleccionado;
            frameBusquedaCodigoBarras.OnClosed -= frameBusquedaCodigoBarras_OnClosed;
            frameBusquedaCodigoBarras = null;
        }

        void frameBusqueda_OnPlantillaTiquetSeleccionada(object sender, PlantillaTiquetSeleccionadaEventArgs e)
        {
            FrameEdicion.Initialize(e.PlantillaTiquet);
            host.Content = FrameEdicion;
        }

        void frameBusqueda_OnNuevaPlantillaTiquet(object sender, EventArgs e)
        {
            // Passing null initializes the same reused editor for a new template instead of an
            // existing one.
            FrameEdicion.Initialize(null);
            host.Content = FrameEdicion;
        }
        #endregion
    }
}
