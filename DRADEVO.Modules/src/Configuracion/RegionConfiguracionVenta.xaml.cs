/*
 * Hosts a sales configuration frame in the `host` content area and swaps in search and selector
 * panels when that frame asks for one. `Initialize` builds the frame and listens for its close and
 * selector requests. For a request, the matching panel is created, wired and shown. When it
 * reports a choice or closes, its handlers are removed, the frame is put back and the property is
 * set to null, so the next request builds a new panel. A chosen value is passed to the frame
 * through its setter. The file selector is kept and reused between requests; it is disposed only
 * when the frame closes, after which `OnClosed` is raised.
 */
namespace DRADEVO.Modules.Configuracion
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Utils;
    using Model;
    using Etiquetas;

    /// <summary>
    /// Interaction logic for RegionConfiguracionVenta.xaml
    /// </summary>
    public partial class RegionConfiguracionVenta : UserControl, IRegionConfiguracionVenta
    {
        /// <summary>
        /// Raised by `SendOnClosed` once the configuration frame has closed and the file selector
        /// has been released.
        /// </summary>
        public event EventHandler OnClosed;

        #region Constructor
        public RegionConfiguracionVenta()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Propiedades
        /// <summary>
        /// Set only by `Initialize`; every selector handler restores `host.Content` to this frame,
        /// so it is the view shown whenever no selector is active.
        /// </summary>
        public FrameConfiguracionVenta FrameConfiguracion
        {
            get;
            private set;
        }

        /// <summary>
        /// Non-null only while the section search panel is open; choosing a section or closing the
        /// panel sets it back to null.
        /// </summary>
        public IRegionBusquedaSeccion FrameBusquedaSeccion
        {
            get;
            private set;
        }

        public IFrameBusquedaTiquets FrameBusquedaTiquets
        {
            get;
            private set;
        }

        /// <summary>
        /// Same lifetime as the section panel: it exists only while shown and is nulled on a choice
        /// or on close.
        /// </summary>
        public DRADEVO.Modules.Etiquetas.RegionBusquedaEtiqueta RegionBusquedaEtiqueta { get; private set; }

        public IRegionBusquedaPresentacion RegionBusquedaPresentacion { get; private set; }

        /// <summary>
        /// Unlike the other selectors, this one survives a choice and is reused; it is unhooked and
        /// disposed only in `FrameConfiguracion_OnClosed`.
        /// </summary>
        public IRegionSelectorFichero RegionSelectorFichero { get; private set; }

        #endregion

        #region Methods
        /// <summary>
        /// Must run before any selector can appear. The handlers are attached before the frame's
        /// own `Initialize`, so events the frame raises during that call are still handled here.
        /// </summary>
        public void Initialize()
        {
            this.FrameConfiguracion = new FrameConfiguracionVenta();
            this.FrameConfiguracion.OnClosed += new EventHandler(FrameConfiguracion_OnClosed);
            this.FrameConfiguracion.OnSelectorRequiered += new EventHandler<FrameConfiguracionVenta.SelectorRequieredEventArgs>(FrameConfiguracion_OnSelectorRequiered);
            this.FrameConfiguracion.Initialize();
            host.Content = this.FrameConfiguracion;
        }

        /// <summary>
        /// The file selector is the only panel kept between requests, so it is released here. Its
        /// handler is removed before `Dispose` and the reference cleared, so a later Video request
        /// builds a new one.
        /// </summary>
        private void FrameConfiguracion_OnClosed(object sender, EventArgs e)
        {
            if (this.RegionSelectorFichero != null)
            {
                this.RegionSelectorFichero.OnFicheroSeleccionado -= new EventHandler<FicheroSeleccionadoEventArgs>(RegionSelectorFichero_OnFicheroSeleccionado);
                this.RegionSelectorFichero.Dispose();
                this.RegionSelectorFichero = null;
            }
            this.SendOnClosed();
        }

        private void FrameConfiguracion_OnSelectorRequiered(object sender, FrameConfiguracionVenta.SelectorRequieredEventArgs e)
        {
            // Each case creates its panel only if the property is null, so a repeated request
            // while a panel is open leaves the host as it is. Video is the exception and re-shows
            // the existing selector.
            switch (e.Selector)
            {
                // Ticket template search: the chosen template becomes the frame's default ticket
                // through `SetTiquetDefecto`.
                case FrameConfiguracionVenta.SelectorRequieredEventArgs.TipoSelector.Tiquet:
                    if (this.FrameBusquedaTiquets == null)
                    {
                        this.FrameBusquedaTiquets = new FrameBusquedaTiquets();
                        this.FrameBusquedaTiquets.IsNuevoEnabled = false;
                        this.FrameBusquedaTiquets.OnClosed += new EventHandler(FrameBusquedaTiquets_OnClosed);
                        this.FrameBusquedaTiquets.OnPlantillaTiquetSeleccionada += new EventHandler<PlantillaTiquetSeleccionadaEventArgs>(FrameBusquedaTiquets_OnPlantillaTiquetSeleccionada);
                        this.host.Content = this.FrameBusquedaTiquets;
                    }
                    break;
                // Counter request uses the section search; the chosen section is passed to
                // `SetMostradorDefecto`.
                case FrameConfiguracionVenta.SelectorRequieredEventArgs.TipoSelector.Mostrador:
                    if (this.FrameBusquedaSeccion == null)
                    {
                        this.FrameBusquedaSeccion = new RegionBusquedaSeccion();
                        this.FrameBusquedaSeccion.OnClosed += new EventHandler(FrameBusquedaSeccion_OnClosed);
                        this.FrameBusquedaSeccion.OnSeccionSeleccionada += new EventHandler<SeccionSeleccionadaEventArgs>(FrameBusquedaSeccion_OnSeccionSeleccionada);
                        this.host.Content = this.FrameBusquedaSeccion;
                    }
                    break;
                // Label search; both `IsNuevoEnabled` and `IsImportacionEnabled` are turned off
                // before the panel is shown.
                case FrameConfiguracionVenta.SelectorRequieredEventArgs.TipoSelector.Etiqueta:
                    if (this.RegionBusquedaEtiqueta == null)
                    {
                        this.RegionBusquedaEtiqueta = new DRADEVO.Modules.Etiquetas.RegionBusquedaEtiqueta();
                        this.RegionBusquedaEtiqueta.IsNuevoEnabled = false;
                        this.RegionBusquedaEtiqueta.IsImportacionEnabled = false;
                        this.RegionBusquedaEtiqueta.OnClosed += new EventHandler(this.RegionBusquedaEtiqueta_OnClosed);
                        this.RegionBusquedaEtiqueta.OnEtiquetaSeleccionada += new EventHandler<DRADEVO.Modules.Etiquetas.EtiquetaSeleccionadaEventArgs>(this.RegionBusquedaEtiqueta_OnEtiquetaSeleccionada);
                        this.host.Content = this.RegionBusquedaEtiqueta;
                    }
                    break;
                // Presentation search, with `CanCreatePresentacion` turned off before it is shown.
                case FrameConfiguracionVenta.SelectorRequieredEventArgs.TipoSelector.Presentacion:
                    if (this.RegionBusquedaPresentacion == null)
                    {
                        this.RegionBusquedaPresentacion = new RegionBusquedaPresentacion();
                        this.RegionBusquedaPresentacion.CanCreatePresentacion = false;
                        this.RegionBusquedaPresentacion.OnPresentacionSeleccionada += new EventHandler<PresentacionSeleccionadaEventArgs>(RegionBusquedaPresentacion_OnPresentacionSeleccionada);
                        this.RegionBusquedaPresentacion.OnClosed += new EventHandler(RegionBusquedaPresentacion_OnClosed);
                        this.host.Content = this.RegionBusquedaPresentacion;
                    }
                    break;
                // `Inicializar` runs only when the selector is first built, but the host
                // assignment sits outside the check, so a reused selector is shown again on every
                // Video request.
                case FrameConfiguracionVenta.SelectorRequieredEventArgs.TipoSelector.Video:
                    if (this.RegionSelectorFichero == null)
                    {
                        this.RegionSelectorFichero = new RegionSelectorFichero();
                        this.RegionSelectorFichero.OnFicheroSeleccionado += new EventHandler<FicheroSeleccionadoEventArgs>(RegionSelectorFichero_OnFicheroSeleccionado);
                        this.RegionSelectorFichero.Inicializar();
                    }
                    this.host.Content = this.RegionSelectorFichero;
                    break;
            }
        }

        /// <summary>
        /// All selection handlers follow one order: remove both handlers, put the frame back in the
        /// host, pass the chosen value, then clear the property. The null check makes an event that
        /// arrives after teardown do nothing.
        /// </summary>
        private void RegionBusquedaEtiqueta_OnEtiquetaSeleccionada(object sender, DRADEVO.Modules.Etiquetas.EtiquetaSeleccionadaEventArgs e)
        {
            if (this.RegionBusquedaEtiqueta != null)
            {
                this.RegionBusquedaEtiqueta.OnClosed -= new EventHandler(RegionBusquedaEtiqueta_OnClosed);
                this.RegionBusquedaEtiqueta.OnEtiquetaSeleccionada -= new EventHandler<DRADEVO.Modules.Etiquetas.EtiquetaSeleccionadaEventArgs>(RegionBusquedaEtiqueta_OnEtiquetaSeleccionada);
                this.host.Content = this.FrameConfiguracion;
                // The host already shows the frame again when the default label is applied.
                this.FrameConfiguracion.SetEtiquetaDefecto(e.Plantilla);                
                this.RegionBusquedaEtiqueta = null;
            }
        }

        /// <summary>
        /// Closing without a choice does the same teardown but leaves the frame's label default as
        /// it was.
        /// </summary>
        private void RegionBusquedaEtiqueta_OnClosed(object sender, EventArgs e)
        {
            if (this.RegionBusquedaEtiqueta != null)
            {
                this.RegionBusquedaEtiqueta.OnClosed -= new EventHandler(this.RegionBusquedaEtiqueta_OnClosed);
                this.RegionBusquedaEtiqueta.OnEtiquetaSeleccionada -= new EventHandler<DRADEVO.Modules.Etiquetas.EtiquetaSeleccionadaEventArgs>(this.RegionBusquedaEtiqueta_OnEtiquetaSeleccionada);
                this.host.Content = this.FrameConfiguracion;                
                this.RegionBusquedaEtiqueta = null;
            }
        }

        /// <summary>
        /// The ticket template from the event args becomes the frame's default ticket. Clearing the
        /// property lets the next Tiquet request build a new search panel.
        /// </summary>
        private void FrameBusquedaTiquets_OnPlantillaTiquetSeleccionada(object sender, PlantillaTiquetSeleccionadaEventArgs e)
        {
            if (this.FrameBusquedaTiquets != null)
            {
                this.FrameBusquedaTiquets.OnClosed -= new EventHandler(FrameBusquedaTiquets_OnClosed);
                this.FrameBusquedaTiquets.OnPlantillaTiquetSeleccionada -= new EventHandler<PlantillaTiquetSeleccionadaEventArgs>(FrameBusquedaTiquets_OnPlantillaTiquetSeleccionada);
                this.host.Content = this.FrameConfiguracion;
                this.FrameConfiguracion.SetTiquetDefecto(e.PlantillaTiquet);
                this.FrameBusquedaTiquets = null;
            }
        }

        /// <summary>
        /// Cancelled ticket search: only the teardown runs, and no default is changed.
        /// </summary>
        private void FrameBusquedaTiquets_OnClosed(object sender, EventArgs e)
        {
            if (this.FrameBusquedaTiquets != null)
            {
                this.FrameBusquedaTiquets.OnClosed -= new EventHandler(FrameBusquedaTiquets_OnClosed);
                this.FrameBusquedaTiquets.OnPlantillaTiquetSeleccionada -= new EventHandler<PlantillaTiquetSeleccionadaEventArgs>(FrameBusquedaTiquets_OnPlantillaTiquetSeleccionada);
                this.host.Content = this.FrameConfiguracion;
                this.FrameBusquedaTiquets = null;
            }
        }

        /// <summary>
        /// The selected section is handed to the frame as its default counter after the frame is
        /// shown again.
        /// </summary>
        private void FrameBusquedaSeccion_OnSeccionSeleccionada(object sender, SeccionSeleccionadaEventArgs e)
        {
            if (this.FrameBusquedaSeccion != null)
            {
                this.FrameBusquedaSeccion.OnClosed -= new EventHandler(FrameBusquedaSeccion_OnClosed);
                this.FrameBusquedaSeccion.OnSeccionSeleccionada -= new EventHandler<SeccionSeleccionadaEventArgs>(FrameBusquedaSeccion_OnSeccionSeleccionada);
                this.host.Content = this.FrameConfiguracion;
                this.FrameConfiguracion.SetMostradorDefecto(e.Seccion);
                this.FrameBusquedaSeccion = null;
            }
        }

        /// <summary>
        /// Closing the section search leaves the counter default unchanged.
        /// </summary>
        private void FrameBusquedaSeccion_OnClosed(object sender, EventArgs e)
        {
            if (this.FrameBusquedaSeccion != null)
            {
                this.FrameBusquedaSeccion.OnClosed -= new EventHandler(this.FrameBusquedaSeccion_OnClosed);
                this.FrameBusquedaSeccion.OnSeccionSeleccionada -= new EventHandler<SeccionSeleccionadaEventArgs>(FrameBusquedaSeccion_OnSeccionSeleccionada);
                this.host.Content = this.FrameConfiguracion;
                this.FrameBusquedaSeccion = null;
            }
        }

        /// <summary>
        /// The chosen presentation is passed through `SetPresentacion` once the frame is back in
        /// the host.
        /// </summary>
        private void RegionBusquedaPresentacion_OnPresentacionSeleccionada(object sender, PresentacionSeleccionadaEventArgs e)
        {
            if (this.RegionBusquedaPresentacion != null)
            {
                this.RegionBusquedaPresentacion.OnPresentacionSeleccionada -= new EventHandler<PresentacionSeleccionadaEventArgs>(RegionBusquedaPresentacion_OnPresentacionSeleccionada);
                this.RegionBusquedaPresentacion.OnClosed -= new EventHandler(RegionBusquedaPresentacion_OnClosed);
                this.host.Content = this.FrameConfiguracion;
                this.FrameConfiguracion.SetPresentacion(e.Presentacion);
                this.RegionBusquedaPresentacion = null;
            }
        }

        /// <summary>
        /// No presentation chosen: handlers are removed and the frame restored, and nothing is
        /// passed to it.
        /// </summary>
        private void RegionBusquedaPresentacion_OnClosed(object sender, EventArgs e)
        {
            if (this.RegionBusquedaPresentacion != null)
            {
                this.RegionBusquedaPresentacion.OnPresentacionSeleccionada -= new EventHandler<PresentacionSeleccionadaEventArgs>(RegionBusquedaPresentacion_OnPresentacionSeleccionada);
                this.RegionBusquedaPresentacion.OnClosed -= new EventHandler(RegionBusquedaPresentacion_OnClosed);
                this.host.Content = this.FrameConfiguracion;
                this.RegionBusquedaPresentacion = null;
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one neither unsubscribes nor clears
        /// `RegionSelectorFichero`, so the same selector and its handler stay live for the next
        /// Video request. When `IsCancelled` is true, the host only returns to the frame and the
        /// video path is not touched.
        /// </summary>
        private void RegionSelectorFichero_OnFicheroSeleccionado(object sender, FicheroSeleccionadoEventArgs e)
        {
            if (this.RegionSelectorFichero != null)
            {
                if (!e.IsCancelled)
                {
                    // The selected file's `FullName` is stored as the video path.
                    this.FrameConfiguracion.SetRutaVideo(e.FicheroSeleccionado.FullName);
                }
                this.host.Content = this.FrameConfiguracion;
            }
        }

        /// <summary>
        /// Clears `DataContext` before the event is raised, so listeners get a control with no
        /// bound data. The null check skips raising when nobody has subscribed.
        /// </summary>
        private void SendOnClosed()
        {
            this.DataContext = null;

            if (this.OnClosed != null)
            {
                this.OnClosed(this, new EventArgs());
            }
        }
        #endregion
    }
}
