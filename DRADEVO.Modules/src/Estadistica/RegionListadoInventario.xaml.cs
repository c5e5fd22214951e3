/*
 * An inventory listing with a family filter, a positive-stock check box, four sort buttons and a
 * report preview. Initialize creates the SourceListadoInventario and a default filter with no
 * family and no stock restriction, then loads the list. After that, every filter change edits the
 * same filtro and reloads the source. The family search and the report preview each open in host
 * while the listing frame is hidden. Their close handlers unsubscribe, drop the reference, clear
 * host and show the listing again. Closing from the title bar flags any running query as
 * cancelled, then raises OnClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Entities;
using DRADEVO.Model.Estadistica;

namespace DRADEVO.Modules.Estadistica
{
    public partial class RegionListadoInventario : UserControl, IRegionEstadistica
    {
        public event EventHandler OnClosed;

        public IControllerEstadistica Controller
        {
            get
            {
                return DataContext as IControllerEstadistica;
            }
        }

        /// <summary>
        /// Non-null only while the family search occupies host. That null check keeps repeated
        /// clicks from stacking a second search.
        /// </summary>
        private IRegionBusquedaFamilia RegionBusquedaFamilia { get; set; }

        private IRegionInformeEstadistica RegionInformeEstadistica { get; set; }

        /// <summary>
        /// source and filtro stay null until Initialize runs. The handlers check them, so clicks
        /// before then do nothing.
        /// </summary>
        private SourceListadoInventario source;

        FiltroListadoInventario filtro;

        public RegionListadoInventario()
        {
            InitializeComponent();

            BarraTitulo.OnClose += BarraTitulo_OnClose;

            btArticulo.Click += btArticulo_Click;

            btFamilia.Click += btFamilia_Click;

            btUnidades.Click += btUnidades_Click;

            btCodigo.Click += btCodigo_Click;

            BarraTitulo.Titulo = Recursos.Strings.Get("sInventario");

            btVerInforme.Content = Recursos.Strings.Get("sPrevisualizarInforme");

            tbFiltroFamilia.Text = Recursos.Strings.Get("sFamilia");

            chkMostrarArticulosStockPositivo.Content = Recursos.Strings.Get("sArticulosUnidadesPositivas");

            btArticulo.Content = Recursos.Strings.Get("sArticulo");

            btFamilia.Content = Recursos.Strings.Get("sFamilia");

            btCodigo.Content = Recursos.Strings.Get("sCodigo");

            btUnidades.Content = Recursos.Strings.Get("sUnidades");
        }

        public void Initialize()
        {
            source = new SourceListadoInventario();
            ListBoxInventario.ItemsSource = source;

            filtro = new FiltroListadoInventario();
            filtro.MostrarArticulosConStockPositivo = false;
            filtro.Familia = null;
            ActualizarControlesFiltro();

            source.Load(filtro);
        }

        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // A load still in progress is marked cancelled before the close is reported.
            if (source != null && source.IsExecutingConsulta)
            {
                source.IsCancelled = true;
            }

            SendOnClosed();
        }

        private void lookUpFamilia_Click(object sender, EventArgs e)
        {
            frameListadoInventario.Visibility = Visibility.Hidden;

            if (RegionBusquedaFamilia == null)
            {
                RegionBusquedaFamilia = new RegionBusquedaFamilia();
                // The search is used only to pick an existing family, not to create one.
                RegionBusquedaFamilia.CanCreateFamilia = false;
                RegionBusquedaFamilia.OnClosed += RegionBusquedaFamilia_OnClosed;
                RegionBusquedaFamilia.OnFamiliaSeleccionada += RegionBusquedaFamilia_OnFamiliaSeleccionada;
                // host shows the search while the listing frame stays hidden. Both of its close
                // paths unhook the handlers and restore the frame.
                host.Content = RegionBusquedaFamilia as UIElement;
            }
        }

        void RegionBusquedaFamilia_OnFamiliaSeleccionada(object sender, FamiliaSeleccionadaEventArgs e)
        {
            frameListadoInventario.Visibility = Visibility.Visible;

            if (RegionBusquedaFamilia != null)
            {
                RegionBusquedaFamilia.OnClosed -= RegionBusquedaFamilia_OnClosed;
                RegionBusquedaFamilia.OnFamiliaSeleccionada -= RegionBusquedaFamilia_OnFamiliaSeleccionada;
                RegionBusquedaFamilia = null;
                host.Content = null;
            }

            // A null Familia leaves the filter and the list as they were. Otherwise the list is
            // cleared and reloaded for the chosen family, and the lookup caption shows its
            // Descripcion.
            if (e.Familia != null)
            {
                filtro.Familia = e.Familia;
                source.Clear();
                source.Load(filtro);
                ActualizarControlesFiltro();
            }
        }

        void RegionBusquedaFamilia_OnClosed(object sender, EventArgs e)
        {
            frameListadoInventario.Visibility = Visibility.Visible;

            if (RegionBusquedaFamilia != null)
            {
                RegionBusquedaFamilia.OnClosed -= RegionBusquedaFamilia_OnClosed;
                RegionBusquedaFamilia.OnFamiliaSeleccionada -= RegionBusquedaFamilia_OnFamiliaSeleccionada;
                RegionBusquedaFamilia = null;
                host.Content = null;
            }
        }

        private void btQuitarFiltroFamilia_Click(object sender, RoutedEventArgs e)
        {
            if (filtro != null)
            {
                // Removing the family keeps the positive-stock flag and reloads with it.
                filtro.Familia = null;
                ActualizarControlesFiltro();
                if (source != null)
                {
                    source.Load(filtro);
                }
            }
        }

        private void chkMostrarArticulosStockPositivo_Click(object sender, RoutedEventArgs e)
        {
            if (filtro != null)
            {
                bool value = (bool)chkMostrarArticulosStockPositivo.IsChecked;
                // The family choice is kept. Only the stock flag changes before the reload.
                filtro.MostrarArticulosConStockPositivo = value;
                if (source != null)
                {
                    source.Load(filtro);
                }
            }
        }

        void btCodigo_Click(object sender, RoutedEventArgs e)
        {
            // Only the sort order changes; filtro is not touched.
            if (source != null)
                source.Sort(SourceListadoInventario.SortType.porCodigoArticulo);
        }

        void btUnidades_Click(object sender, RoutedEventArgs e)
        {
            if (source != null)
                source.Sort(SourceListadoInventario.SortType.porUnidades);
        }

        void btFamilia_Click(object sender, RoutedEventArgs e)
        {
            if (source != null)
                source.Sort(SourceListadoInventario.SortType.porFamilia);
        }

        void btArticulo_Click(object sender, RoutedEventArgs e)
        {
            if (source != null)
                source.Sort(SourceListadoInventario.SortType.porDescripcionArticulo);
        }

        private void ActualizarControlesFiltro()
        {
            if (filtro != null)
            {
                // For example, with no family chosen the lookup caption is empty and the check box
                // mirrors the stored flag.
                lookUpFamilia.Caption = filtro.Familia != null ? filtro.Familia.Descripcion : "";
                chkMostrarArticulosStockPositivo.IsChecked = filtro.MostrarArticulosConStockPositivo;
            }
            else
            {
                // Before Initialize, the controls show the defaults: no family and unchecked.
                lookUpFamilia.Caption = "";
                chkMostrarArticulosStockPositivo.IsChecked = false;
            }
        }

        private void btVerInforme_Click(object sender, RoutedEventArgs e)
        {
            frameListadoInventario.Visibility = Visibility.Hidden;

            if (RegionInformeEstadistica == null)
            {
                this.RegionInformeEstadistica = new RegionInformeEstadistica();
                this.RegionInformeEstadistica.OnClosed += RegionInformeEstadistica_OnClosed;

                // The report gets the same source instance the list is bound to, and 1000 is
                // passed exactly as written.
                InformeListadoInventario informe = new InformeListadoInventario(source, 1000, ExternalPrinterConfiguration.IsDefaultReportPrinter);

                RegionInformeEstadistica.ShowPreview(informe, Recursos.Strings.Get("sInventario"));
                host.Content = RegionInformeEstadistica as UIElement;
            }
        }

        void RegionInformeEstadistica_OnClosed(object sender, EventArgs e)
        {
            frameListadoInventario.Visibility = Visibility.Visible;

            if (this.RegionInformeEstadistica != null)
            {
                this.RegionInformeEstadistica.OnClosed -= RegionInformeEstadistica_OnClosed;
                this.RegionInformeEstadistica = null;
            }

            // host is emptied even when the field was already null.
            host.Content = null;
        }

        private void SendOnClosed()
        {
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }
    }
}
