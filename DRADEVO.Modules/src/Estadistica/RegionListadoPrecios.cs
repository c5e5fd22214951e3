/*
 * Shows a price list bound to a SourceListadoPrecios and lets the user sort it, filter it by
 * section, family and rate, and preview it as a report. Initialize creates the source and filter,
 * seeds the filter with the default section and rate, and loads. Each later filter change sets the
 * filter field, refreshes the three lookup captions, clears the source and reloads it, in that
 * order. Search dialogs and the report preview are shown one at a time through ContentHost, which
 * puts them in place of the list frame. Each search dialog is unhooked and removed both on
 * selection and on close. Closing the title bar flags a running query as cancelled before raising
 * OnClosed.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DRADEVO.Model.Estadistica;
using DRADEVO.Base.Dispositivos;

namespace DRADEVO.Modules.Estadistica
{
    public partial class RegionListadoPrecios : UserControl, IRegionEstadistica
    {
        /// <summary>
        /// Rows shown in ListBoxPrecios and handed to the report; null until Initialize, which is
        /// why the sort and close handlers check it.
        /// </summary>
        SourceListadoPrecios source;
        /// <summary>
        /// Current filter criteria; the filter handlers use it without a null check, so Initialize
        /// must run first.
        /// </summary>
        FiltroListadoPrecios filtro;

        public RegionListadoPrecios()
        {
            InitializeComponent();
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            btCodigo.Click += new RoutedEventHandler(btCodigo_Click);
            btDescripcionArticulo.Click += new RoutedEventHandler(btDescripcionArticulo_Click);
            btFechaOferta.Click += new RoutedEventHandler(btFechaOferta_Click);
            btPrecioOferta.Click += new RoutedEventHandler(btPrecioOferta_Click);
            btPrecioDefecto.Click += new RoutedEventHandler(btPrecioDefecto_Click);

            BarraTitulo.Titulo = Recursos.Strings.Get("sListadoPrecios");


            tbFiltroFamilia.Text = Recursos.Strings.Get("sFamilia");
            tbFiltroSeccion.Text = Recursos.Strings.Get("sMostrador");
            tbFiltroTarifa.Text = Recursos.Strings.Get("sTarifa");
            btPrecioDefecto.Content = Recursos.Strings.Get("sPrecio");
            btPrecioOferta.Content = Recursos.Strings.Get("sCambioPrecio");
            btCodigo.Content = Recursos.Strings.Get("sCodigo");
            btDescripcionArticulo.Content = Recursos.Strings.Get("sDescripcion");
            btFechaOferta.Content = Recursos.Strings.Get("sFechaCambioPrecio");
            btRango.Content = Recursos.Strings.Get("sRango");
            btVerInforme.Content = Recursos.Strings.Get("sPrevisualizarInforme");

        }

        public IControllerEstadistica Controller
        {
            get { return this.DataContext as IControllerEstadistica; }
        }

        /// <summary>
        /// Creates a fresh source and filter on each call, so calling it again discards the earlier
        /// sort and filter state.
        /// </summary>
        public void Initialize()
        {
            source = new SourceListadoPrecios();
            ListBoxPrecios.ItemsSource = source;

            filtro = new FiltroListadoPrecios();

            // The default section and its rate come from ModelSeccion; a null result shows as an
            // empty caption in RefreshCaptionLookUpFiltros.
            Model.ModelSeccion modelSeccion = new Model.ModelSeccion();
            filtro.Seccion = modelSeccion.GetSeccionDefecto();
            filtro.Tarifa = modelSeccion.GetTarifaSeccionDefecto();

            // Captions are set before the first load, and no Clear is needed because the source is
            // new.
            RefreshCaptionLookUpFiltros();
            source.Load(filtro);
        }

        public event EventHandler OnClosed;
        private void SendOnClosed()
        {
            if (OnClosed != null)
                OnClosed(this, new EventArgs());
        }

        /// <summary>
        /// Each of these four region properties is non-null only while its region is open, and the
        /// open handlers use that to avoid creating a second instance.
        /// </summary>
        private IRegionInformeEstadistica RegionInformeEstadistica
        {
            get;
            set;
        }

        private IRegionBusquedaFamilia RegionBusquedaFamilia
        {
            get;
            set;
        }

        private IRegionBusquedaSeccion RegionBusquedaSeccion
        {
            get;
            set;
        }

        private IRegionBusquedaTarifa RegionBusquedaTarifa
        {
            get;
            set;
        }

        /// <summary>
        /// Works as a single-slot host over CanvasHost. The getter returns the first child or null.
        /// The setter always empties CanvasHost first, then either adds the new element and hides
        /// the list frame, or, for null, shows the list frame again. Setting a new region therefore
        /// replaces whatever was hosted before.
        /// </summary>
        private UIElement ContentHost
        {
            get
            {
                UIElement child = null;
                if (this.CanvasHost.Children.Count > 0)
                {
                    return this.CanvasHost.Children[0] as UIElement;
                }
                return child;
            }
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
        
        #region Gestion Sort

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // Only a query in progress is flagged; with no source or no running query, the close
            // goes straight to OnClosed.
            if (source != null && source.IsExecutingConsulta)
            {
                source.IsCancelled = true;
            }
            this.SendOnClosed();
        }

        /// <summary>
        /// Each sort button maps to one SortType; clicks before Initialize are ignored because
        /// source is still null.
        /// </summary>
        void btPrecioDefecto_Click(object sender, RoutedEventArgs e)
        {
            if (source != null)
            {
                source.Sort(SourceListadoPrecios.SortType.porPrecioDefecto);
            }
        }

        void btPrecioOferta_Click(object sender, RoutedEventArgs e)
        {
            if (source != null)
            {
                source.Sort(SourceListadoPrecios.SortType.porPrecioOferta);
            }
        }

        void btFechaOferta_Click(object sender, RoutedEventArgs e)
        {
            if (source != null)
            {
                source.Sort(SourceListadoPrecios.SortType.porFechaOferta);
            }
        }

        void btDescripcionArticulo_Click(object sender, RoutedEventArgs e)
        {
            if (source != null)
            {
                source.Sort(SourceListadoPrecios.SortType.porDescripcionArticulo);
            }
        }

        void btCodigo_Click(object sender, RoutedEventArgs e)
        {
            if (source != null)
            {
                source.Sort(SourceListadoPrecios.SortType.porCodigoArticulo);
            }
        }

        #endregion

        #region Filtros

        /// <summary>
        /// Opens the section search only if none is open; hosting it through ContentHost hides the
        /// list while it shows.
        /// </summary>
        private void lookUpSeccion_Click(object sender, EventArgs e)
        {
            if (this.RegionBusquedaSeccion == null)
            {
                this.RegionBusquedaSeccion = new RegionBusquedaSeccion();
                this.RegionBusquedaSeccion.OnClosed += new EventHandler(RegionBusquedaSeccion_OnClosed);
                this.RegionBusquedaSeccion.OnSeccionSeleccionada += new EventHandler<SeccionSeleccionadaEventArgs>(RegionBusquedaSeccion_OnSeccionSeleccionada);

                this.ContentHost = this.RegionBusquedaSeccion as UIElement;
            }
        }

        /// <summary>
        /// Does nothing when no section is set, which avoids a needless reload; otherwise it drops
        /// the criterion and reloads with the remaining family and rate.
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
        /// Both events are unhooked by whichever of selection or close arrives first, so teardown
        /// happens once; the null check covers a region already torn down.
        /// </summary>
        void RegionBusquedaSeccion_OnSeccionSeleccionada(object sender, SeccionSeleccionadaEventArgs e)
        {
            if (this.RegionBusquedaSeccion != null)
            {
                this.RegionBusquedaSeccion.OnClosed -= new EventHandler(RegionBusquedaSeccion_OnClosed);
                this.RegionBusquedaSeccion.OnSeccionSeleccionada -= new EventHandler<SeccionSeleccionadaEventArgs>(RegionBusquedaSeccion_OnSeccionSeleccionada);
                this.RegionBusquedaSeccion = null;
                this.ContentHost = null;
            }
            // A null selection only closes the dialog and keeps the current section and rows.
            if (e.Seccion != null)
            {
                this.filtro.Seccion = e.Seccion;
                this.RefreshCaptionLookUpFiltros();
                this.source.Clear();
                this.source.Load(this.filtro);
            }
        }

        /// <summary>
        /// A close without a selection tears down the dialog and shows the list again, leaving the
        /// filter and rows as they were.
        /// </summary>
        void RegionBusquedaSeccion_OnClosed(object sender, EventArgs e)
        {
            if (this.RegionBusquedaSeccion != null)
            {
                this.RegionBusquedaSeccion.OnClosed -= new EventHandler(RegionBusquedaSeccion_OnClosed);
                this.RegionBusquedaSeccion.OnSeccionSeleccionada -= new EventHandler<SeccionSeleccionadaEventArgs>(RegionBusquedaSeccion_OnSeccionSeleccionada);
                this.RegionBusquedaSeccion = null;
                this.ContentHost = null;
            }
        }

        #region Familia

        private void lookUpFamilia_Click(object sender, EventArgs e)
        {
            if (this.RegionBusquedaFamilia == null)
            {
                this.RegionBusquedaFamilia = new RegionBusquedaFamilia();
                // Set before hosting so the setting is already in place when the region is first
                // shown.
                this.RegionBusquedaFamilia.CanCreateFamilia = false;
                this.RegionBusquedaFamilia.OnClosed += new EventHandler(RegionBusquedaFamilia_OnClosed);
                this.RegionBusquedaFamilia.OnFamiliaSeleccionada += new EventHandler<FamiliaSeleccionadaEventArgs>(RegionBusquedaFamilia_OnFamiliaSeleccionada);

                this.ContentHost = this.RegionBusquedaFamilia as UIElement;
            }
        }

        /// <summary>
        /// Follows the same rule as the section clear button: no reload when no family is set.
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
        /// Uses the same teardown-then-apply order as the section handler; a null Familia leaves
        /// the filter unchanged.
        /// </summary>
        void RegionBusquedaFamilia_OnFamiliaSeleccionada(object sender, FamiliaSeleccionadaEventArgs e)
        {
            if (this.RegionBusquedaFamilia != null)
            {
                this.RegionBusquedaFamilia.OnClosed -= new EventHandler(RegionBusquedaFamilia_OnClosed);
                this.RegionBusquedaFamilia.OnFamiliaSeleccionada -= new EventHandler<FamiliaSeleccionadaEventArgs>(RegionBusquedaFamilia_OnFamiliaSeleccionada);
                this.RegionBusquedaFamilia = null;
                this.ContentHost = null;
            }
            // As in the section and rate paths, the rows are cleared before the load.
            if (e.Familia != null)
            {
                this.filtro.Familia = e.Familia;
                this.RefreshCaptionLookUpFiltros();
                this.source.Clear();
                this.source.Load(this.filtro);
            }
        }

        /// <summary>
        /// Family counterpart of RegionBusquedaSeccion_OnClosed: teardown only, no change to filter
        /// or rows.
        /// </summary>
        void RegionBusquedaFamilia_OnClosed(object sender, EventArgs e)
        {
            if (this.RegionBusquedaFamilia != null)
            {
                this.RegionBusquedaFamilia.OnClosed -= new EventHandler(RegionBusquedaFamilia_OnClosed);
                this.RegionBusquedaFamilia.OnFamiliaSeleccionada -= new EventHandler<FamiliaSeleccionadaEventArgs>(RegionBusquedaFamilia_OnFamiliaSeleccionada);
                this.RegionBusquedaFamilia = null;
                this.ContentHost = null;
            }
        }

        #endregion

        #region Tarifa

        /// <summary>
        /// The rate search follows the same open, select and close pattern as the section search.
        /// </summary>
        private void lookUpTarifa_Click(object sender, EventArgs e)
        {
            if (this.RegionBusquedaTarifa == null)
            {
                this.RegionBusquedaTarifa = new RegionBusquedaTarifa();
                this.RegionBusquedaTarifa.OnClosed += new EventHandler(RegionBusquedaTarifa_OnClosed);
                this.RegionBusquedaTarifa.OnTarifaSeleccionada += new EventHandler<TarifaSeleccionadaEventArgs>(RegionBusquedaTarifa_OnTarifaSeleccionada);

                this.ContentHost = this.RegionBusquedaTarifa as UIElement;
            }
        }

        void RegionBusquedaTarifa_OnTarifaSeleccionada(object sender, TarifaSeleccionadaEventArgs e)
        {
            if (this.RegionBusquedaTarifa != null)
            {
                this.RegionBusquedaTarifa.OnClosed -= new EventHandler(RegionBusquedaTarifa_OnClosed);
                this.RegionBusquedaTarifa.OnTarifaSeleccionada -= new EventHandler<TarifaSeleccionadaEventArgs>(RegionBusquedaTarifa_OnTarifaSeleccionada);
                this.RegionBusquedaTarifa = null;
                this.ContentHost = null;
            }
            // A null Tarifa keeps the current rate, so the default seeded in Initialize stays
            // until another rate is chosen.
            if(e.Tarifa != null)
            {
                this.filtro.Tarifa = e.Tarifa;
                this.RefreshCaptionLookUpFiltros();
                this.source.Clear();
                this.source.Load(this.filtro);
            }
        }

        /// <summary>
        /// Rate counterpart of RegionBusquedaSeccion_OnClosed: teardown only.
        /// </summary>
        void RegionBusquedaTarifa_OnClosed(object sender, EventArgs e)
        {
            if (this.RegionBusquedaTarifa != null)
            {
                this.RegionBusquedaTarifa.OnClosed -= new EventHandler(RegionBusquedaTarifa_OnClosed);
                this.RegionBusquedaTarifa.OnTarifaSeleccionada -= new EventHandler<TarifaSeleccionadaEventArgs>(RegionBusquedaTarifa_OnTarifaSeleccionada);
                this.RegionBusquedaTarifa = null;
                this.ContentHost = null;
            }
        }

        #endregion

        /// <summary>
        /// Each lookup shows the Descripcion of its criterion, or an empty caption when that
        /// criterion is null; a null filter blanks all three.
        /// </summary>
        private void RefreshCaptionLookUpFiltros()
        {
            if(filtro != null)
            {
                lookUpSeccion.Caption = this.filtro.Seccion != null ? this.filtro.Seccion.Descripcion : "";
                lookUpFamilia.Caption = this.filtro.Familia != null ? this.filtro.Familia.Descripcion : "";
                lookUpTarifa.Caption = this.filtro.Tarifa != null ? this.filtro.Tarifa.Descripcion : "";
            }
            else
            {
                lookUpSeccion.Caption = "";
                lookUpFamilia.Caption = "";
                lookUpTarifa.Caption = "";
            }
        }
        #endregion

        /// <summary>
        /// Only one preview at a time; the report is built over the current source and hosted
        /// through ContentHost after ShowPreview has been called.
        /// </summary>
        private void btVerInforme_Click(object sender, RoutedEventArgs e)
        {
            if (this.RegionInformeEstadistica == null)
            {
                this.RegionInformeEstadistica = new RegionInformeEstadistica();
                this.RegionInformeEstadistica.OnClosed += new EventHandler<EventArgs>(RegionInformeEstadistica_OnClosed);

                InformeListadoPrecios informe = new InformeListadoPrecios(source, 1000, ExternalPrinterConfiguration.IsDefaultReportPrinter);

                this.RegionInformeEstadistica.ShowPreview(informe, Recursos.Strings.Get("sListadoPrecios"));

                this.ContentHost = this.RegionInformeEstadistica as UIElement;
            }
        }

        /// <summary>
        /// ContentHost is reset outside the null check, so the list frame is shown again even if
        /// the region was already gone.
        /// </summary>
        private void RegionInformeEstadistica_OnClosed(object sender, EventArgs e)
        {
            if (this.RegionInformeEstadistica != null)
            {
                this.RegionInformeEstadistica.OnClosed -= new EventHandler<EventArgs>(RegionInformeEstadistica_OnClosed);
                this.RegionInformeEstadistica = null;
            }
            this.ContentHost = null;
        }
    }
}
