/*
 * A WPF user control that lists articles for statistics, filtered by section and family and sorted
 * by the header buttons. Initialize must be called after construction: it creates the data source
 * bound to the list box, sets a default section filter and loads the rows. The section lookup, the
 * family lookup and the report preview are shown by placing them in CanvasHost through
 * ContentHost, which hides the listing while one is open. Each lookup's selection or close handler
 * unhooks that lookup's events, drops the reference and clears the host, and the report's close
 * handler does the same for the report. Filter changes edit the shared filtro object, then clear
 * the source and reload it with that filter.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DRADEVO.Recursos;
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Model.Estadistica;
using DRADEVO.Entities;
using DRADEVO.Base.Dispositivos;

namespace DRADEVO.Modules.Estadistica
{
    public partial class RegionListadoArticulos : UserControl, IRegionEstadistica
    {
        /// <summary>
        /// Only wires events and sets localized texts; no data is loaded here, so source and filtro
        /// stay null until Initialize runs.
        /// </summary>
        public RegionListadoArticulos()
        {
            InitializeComponent();
            // Eventos control
            BarraTitulo.OnClose += BarraTitulo_OnClose;
            // Eventos lookups filtros
            this.btDescripcion.Click += new RoutedEventHandler(btDescripcion_Click);
            this.btCodigo.Click += new RoutedEventHandler(btCodigo_Click);
            this.btFamilia.Click += new RoutedEventHandler(btFamilia_Click);
            this.btCodigoBarras.Click += new RoutedEventHandler(btCodigoBarras_Click);
            this.btTipoVenta.Click += new RoutedEventHandler(btTipoVenta_Click);
            // Textos
            this.BarraTitulo.Titulo = Strings.Get("sListadoArticulo");
            this.btDescripcion.Content = Strings.Get("sDescripcion");
            this.btCodigo.Content = Strings.Get("sCodigo");
            this.btFamilia.Content = Strings.Get("sFamilia");
            this.btCodigoBarras.Content = Strings.Get("sCodigoBarras");
            this.btTipoVenta.Content = Strings.Get("sTipoVenta");
            this.btVerInforme.Content = Strings.Get("sPrevisualizarInforme");
            this.tbFiltroFamilia.Text = Strings.Get("sFamilia");
            this.tbFiltroSeccion.Text = Strings.Get("sMostrador");
        }

        /// <summary>
        /// Read from DataContext on every access; yields null when the DataContext is not an
        /// IControllerEstadistica.
        /// </summary>
        public IControllerEstadistica Controller { get { return this.DataContext as IControllerEstadistica; } }

        /// <summary>
        /// Each call builds a new source and filter, replacing the list's ItemsSource and dropping
        /// any earlier filter. The filter starts with the default section from ModelSeccion and no
        /// family, and the captions are refreshed before the first load.
        /// </summary>
        public void Initialize()
        {
            // Fuente de datos
            this.source = new SourceListadoArticulos();
            this.ListBoxArticulos.ItemsSource = this.source;
            // Filtro inicial
            this.filtro = new FiltroListadoArticulos();
            ModelSeccion modelSeccion = new ModelSeccion();
            filtro.Seccion = modelSeccion.GetSeccionDefecto();
            this.RefreshCaptionLookUpFiltros();
            this.source.Load(filtro);
        }

        #region Controles

        /// <summary>
        /// A query still running is flagged as cancelled through IsCancelled, and OnClosed is
        /// raised whether or not a query was running.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if ((this.source != null) && (this.source.IsExecutingConsulta))
            {
                this.source.IsCancelled = true;
            }
            this.SendOnClosed();
        }

        /// <summary>
        /// Each sort button asks the source to reorder by its own column; before Initialize the
        /// source is null and the click does nothing.
        /// </summary>
        private void btTipoVenta_Click(object sender, RoutedEventArgs e)
        {
            if (this.source != null)
            {
                this.source.Sort(SourceListadoArticulos.SortType.TipoVenta);
            }
        }

        private void btCodigoBarras_Click(object sender, RoutedEventArgs e)
        {
            if (this.source != null)
            {
                this.source.Sort(SourceListadoArticulos.SortType.CodigoBarras);
            }
        }

        private void btFamilia_Click(object sender, RoutedEventArgs e)
        {
            if (this.source != null)
            {
                this.source.Sort(SourceListadoArticulos.SortType.Familia);
            }
        }

        private void btCodigo_Click(object sender, RoutedEventArgs e)
        {
            if (this.source != null)
            {
                this.source.Sort(SourceListadoArticulos.SortType.Codigo);
            }
        }

        private void btDescripcion_Click(object sender, RoutedEventArgs e)
        {
            if (this.source != null)
            {
                this.source.Sort(SourceListadoArticulos.SortType.Descripcion);
            }
        }

        #endregion
        #region Filtros

        /// <summary>
        /// Opens the section lookup only when none is open, so repeated clicks are ignored;
        /// assigning it to ContentHost hides the listing until it closes.
        /// </summary>
        private void lookUpSeccion_Click(object sender, EventArgs e)
        {
            if (this.RegionBusquedaSeccion == null)
            {
                this.RegionBusquedaSeccion = new RegionBusquedaSeccion();
                this.RegionBusquedaSeccion.OnClosed += RegionBusquedaSeccion_OnClosed;
                this.RegionBusquedaSeccion.OnSeccionSeleccionada += RegionBusquedaSeccion_OnSeccionSeleccionada;

                this.ContentHost = this.RegionBusquedaSeccion as UIElement;
            }
        }
        
        /// <summary>
        /// Reloads only when a section filter was set; afterwards filtro has no section, so the
        /// next load is not limited to one.
        /// </summary>
        private void btQuitarFiltroSeccion_Click(object sender, RoutedEventArgs e)
        {
            if (this.filtro.Seccion != null)
            {
                this.filtro.Seccion = null;
                this.RefreshCaptionLookUpFiltros();
                this.source.Clear();
                this.source.Load(this.filtro);
            }
        }

        /// <summary>
        /// The lookup is closed first (events unhooked, reference dropped, listing shown again) and
        /// only then is the selection applied. A null Seccion just closes the lookup and leaves the
        /// filter and rows as they were.
        /// </summary>
        private void RegionBusquedaSeccion_OnSeccionSeleccionada(object sender, SeccionSeleccionadaEventArgs e)
        {
            if (this.RegionBusquedaSeccion != null)
            {
                this.RegionBusquedaSeccion.OnClosed -= RegionBusquedaSeccion_OnClosed;
                this.RegionBusquedaSeccion.OnSeccionSeleccionada -= RegionBusquedaSeccion_OnSeccionSeleccionada;
                this.RegionBusquedaSeccion = null;

                this.ContentHost = null;
            }

            // The source is emptied before loading with the updated filter, and the captions are
            // refreshed after the load call.
            if (e.Seccion != null)
            {
                this.filtro.Seccion = e.Seccion;
                this.source.Clear();
                this.source.Load(this.filtro);

                this.RefreshCaptionLookUpFiltros();
            }
        }

        /// <summary>
        /// Cancelling the lookup only restores the listing; the filter and the loaded rows are not
        /// touched.
        /// </summary>
        private void RegionBusquedaSeccion_OnClosed(object sender, EventArgs e)
        {
            if (this.RegionBusquedaSeccion != null)
            {
                this.RegionBusquedaSeccion.OnClosed -= RegionBusquedaSeccion_OnClosed;
                this.RegionBusquedaSeccion.OnSeccionSeleccionada -= RegionBusquedaSeccion_OnSeccionSeleccionada;
                this.RegionBusquedaSeccion = null;

                this.ContentHost = null;
            }
        }


        /// <summary>
        /// Same pattern as the section lookup, except that creating a new family from the lookup is
        /// turned off through CanCreateFamilia.
        /// </summary>
        private void lookUpFamilia_Click(object sender, EventArgs e)
        {
            if (this.RegionBusquedaFamilia == null)
            {
                this.RegionBusquedaFamilia = new RegionBusquedaFamilia();
                this.RegionBusquedaFamilia.CanCreateFamilia = false;
                this.RegionBusquedaFamilia.OnClosed += RegionBusquedaFamilia_OnClosed;
                this.RegionBusquedaFamilia.OnFamiliaSeleccionada += RegionBusquedaFamilia_OnFamiliaSeleccionada;

                this.ContentHost = this.RegionBusquedaFamilia as UIElement;
            }
        }
        
        /// <summary>
        /// Does nothing when no family filter is set; otherwise clears it and reloads, as in the
        /// section case.
        /// </summary>
        private void btQuitarFiltroFamilia_Click(object sender, RoutedEventArgs e)
        {
            if (this.filtro.Familia != null)
            {
                this.filtro.Familia = null;
                this.RefreshCaptionLookUpFiltros();
                this.source.Clear();
                this.source.Load(this.filtro);
            }
        }
        
        /// <summary>
        /// Same order as the section selection: close the lookup, then apply a non-null family,
        /// reload and refresh the captions.
        /// </summary>
        private void RegionBusquedaFamilia_OnFamiliaSeleccionada(object sender, FamiliaSeleccionadaEventArgs e)
        {
            if (this.RegionBusquedaFamilia != null)
            {
                this.RegionBusquedaFamilia.OnClosed -= RegionBusquedaFamilia_OnClosed;
                this.RegionBusquedaFamilia.OnFamiliaSeleccionada -= RegionBusquedaFamilia_OnFamiliaSeleccionada;
                this.RegionBusquedaFamilia = null;

                this.ContentHost = null;
            }

            if (e.Familia != null)
            {
                this.filtro.Familia = e.Familia;
                this.source.Clear();
                this.source.Load(this.filtro);

                this.RefreshCaptionLookUpFiltros();
            }
        }

        private void RegionBusquedaFamilia_OnClosed(object sender, EventArgs e)
        {
            if (this.RegionBusquedaFamilia != null)
            {
                this.RegionBusquedaFamilia.OnClosed -= RegionBusquedaFamilia_OnClosed;
                this.RegionBusquedaFamilia.OnFamiliaSeleccionada -= RegionBusquedaFamilia_OnFamiliaSeleccionada;
                this.RegionBusquedaFamilia = null;

                this.ContentHost = null;
            }
        }

        /// <summary>
        /// Each caption shows the Descripcion of the selected entry, or an empty string when the
        /// filter or that entry is missing. For example, a filter with a section but no family
        /// gives the section's text and an empty family caption.
        /// </summary>
        private void RefreshCaptionLookUpFiltros()
        {
            if (this.filtro != null)
            {
                this.lookUpSeccion.Caption = (this.filtro.Seccion != null ? this.filtro.Seccion.Descripcion : "");
                this.lookUpFamilia.Caption = (this.filtro.Familia != null ? this.filtro.Familia.Descripcion : "");
            }
            else
            {
                this.lookUpSeccion.Caption = "";
                this.lookUpFamilia.Caption = "";
            }
        }

        #endregion

        #region Informes

        /// <summary>
        /// Only one preview at a time. The report is built over the current source object, together
        /// with a printer flag read from ExternalPrinterConfiguration, and the preview replaces the
        /// listing in the host.
        /// </summary>
        private void btVerInforme_Click(object sender, RoutedEventArgs e)
        {
            if (this.RegionInformeEstadistica == null)
            {
                this.RegionInformeEstadistica = new RegionInformeEstadistica();
                this.RegionInformeEstadistica.OnClosed += RegionInformeEstadistica_OnClosed;

                IInformeEstadistica informeEstadistica = new InformeListadoArticulo(this.source, 1000,
                    ExternalPrinterConfiguration.IsDefaultReportPrinter);
                this.RegionInformeEstadistica.ShowPreview(informeEstadistica, Strings.Get("sListadoArticulo"));

                this.ContentHost = this.RegionInformeEstadistica as UIElement;
            }
        }

        /// <summary>
        /// The host is cleared even when the reference was already null, so closing always brings
        /// the listing back.
        /// </summary>
        private void RegionInformeEstadistica_OnClosed(object sender, EventArgs e)
        {
            if (this.RegionInformeEstadistica != null)
            {
                this.RegionInformeEstadistica.OnClosed -= RegionInformeEstadistica_OnClosed;
                this.RegionInformeEstadistica = null;
            }

            this.ContentHost = null;
        }

        #endregion

        #region Propiedades

        /// <summary>
        /// Both fields stay null until Initialize; every filter handler reuses the same filtro
        /// object and edits it in place.
        /// </summary>
        private SourceListadoArticulos source;
        private FiltroListadoArticulos filtro;
        private IRegionInformeEstadistica RegionInformeEstadistica { get; set; }
        private IRegionBusquedaFamilia RegionBusquedaFamilia { get; set; }
        private IRegionBusquedaSeccion RegionBusquedaSeccion { get; set; }

        /// <summary>
        /// CanvasHost holds at most one child because the setter always clears it before adding.
        /// </summary>
        private UIElement ContentHost
        {
            // Returns the first child, or null when the host is empty.
            get
            {
                UIElement element = null;
                if (this.CanvasHost.Children.Count > 0)
                {
                    element = this.CanvasHost.Children[0];
                }
                return element;
            }
            // A non-null value hides frameListadoArticulos and shows the value in its place; null
            // leaves the host empty and shows the listing again. For example, opening the family
            // lookup hides the list, and its close handler setting null restores it.
            set
            {
                this.CanvasHost.Children.Clear();
                if (value != null)
                {
                    this.frameListadoArticulos.Visibility = System.Windows.Visibility.Collapsed;
                    this.CanvasHost.Children.Add(value);
                }
                else
                {
                    this.frameListadoArticulos.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        
        #endregion
        #region Eventos externos

        public event EventHandler OnClosed;

        /// <summary>
        /// Raises OnClosed with this control as sender; when nothing is subscribed the call is
        /// skipped.
        /// </summary>
        private void SendOnClosed()
        {
            if (this.OnClosed != null)
            {
                this.OnClosed(this, new EventArgs());
            }
        }

        #endregion
    }
}
