/*
 * Shows the total-sales statistic in a user control. Initialize builds a fresh
 * SourceVentasTotales, binds it to ListBoxAcumulados and starts a filter. Each SourceChanged from
 * that source fills the four total panels and re-enables the document-type selector. Choosing
 * document types clears the source and filters again with the selector locked, while the six
 * header buttons only re-sort the current source. The report button swaps the statistic frame for
 * a RegionInformeEstadistica preview until that region closes, and closing from the title bar
 * cancels a running query, if any, and raises OnClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DRADEVO.Base;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using DRADEVO.Model.Estadistica;

using DRADEVO.Base.Dispositivos;

namespace DRADEVO.Modules.Estadistica
{
    /// <summary>
    /// Región gráfica de la estadística de ventas totales. Permite mostrar la información en pantalla.
    /// </summary>
    public partial class RegionVentasTotales : UserControl, IRegionEstadistica
    {
        /// <summary>
        /// Crea el control y enlaza sus eventos y textos.
        /// </summary>
        public RegionVentasTotales()
        {
            // InitializeComponent must run first, since the handlers and texts below use the named
            // elements it creates from the XAML.
            this.InitializeComponent();

            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            FrameSelectorTipoDocumento.OnTiposDocumentoSeleccionados += new EventHandler<TiposDocumentoSeleccionadosEventArgs>(FrameSelectorTipoDocumento_OnTiposDocumentoSeleccionados);

            this.btBalanza.Click += new RoutedEventHandler(btBalanza_Click);
            this.btImporte.Click += new RoutedEventHandler(btImporte_Click);
            this.btOperaciones.Click += new RoutedEventHandler(btOperaciones_Click);
            this.btPeso.Click += new RoutedEventHandler(btPeso_Click);
            this.btPorcentaje.Click += new RoutedEventHandler(btPorcentaje_Click);
            this.btUnidades.Click += new RoutedEventHandler(btUnidades_Click);

            // Captions come from Strings.Get keys, so the title and buttons follow the resource
            // set in use; btPorcentaje gets no caption here.
            this.BarraTitulo.Titulo = Strings.Get("sVentasTotales");
            this.btBalanza.Content = Strings.Get("sBalanza");
            this.btImporte.Content = Strings.Get("sImporte");
            this.btOperaciones.Content = Strings.Get("sOperaciones");
            this.btUnidades.Content = Strings.Get("sUnidades");
            this.btPeso.Content = Strings.Get("sPeso");
            this.tbTotales.Text = Strings.Get("sTotales");

            this.btVerInforme.Content = Strings.Get("sPrevisualizarInforme");
        }

        /// <summary>
        /// Controlador de estadisticas del gestor.
        /// </summary>
        public IControllerEstadistica Controller
        {
            get 
            { 
                // Yields null when the DataContext is unset or is not an IControllerEstadistica,
                // so callers must check the result.
                return DataContext as IControllerEstadistica;
            }
        }

        /// <summary>
        /// Source para las estadisticas de ventas totales.
        /// </summary>
        SourceVentasTotales Source
        {
            // Null until Initialize runs; the sort and close handlers test for that before using
            // it.
            get;
            set;
        }

        IRegionInformeEstadistica RegionInformeEstadistica
        {
            // Holds the report preview while it is shown and is null otherwise; btVerInforme_Click
            // uses it as the guard against opening a second preview.
            get;
            set;
        }

        /// <summary>
        /// Inicia la estadística con las fechas cargadas internamente en el control, las de hoy.
        /// </summary>
        public void Initialize()
        {
            if (Source != null)
            {
                // Detaching from the previous source keeps a replaced source from still updating
                // the total panels through source_SourceChanged.
                this.Source.SourceChanged -= new System.EventHandler<SourceChangedEventArgs>(source_SourceChanged);
            }            

            Source = new SourceVentasTotales();

            // Subscribing before Filtrar is called ensures a change raised by this first query is
            // not missed.
            this.Source.SourceChanged += new System.EventHandler<SourceChangedEventArgs>(source_SourceChanged);
            ListBoxAcumulados.ItemsSource = Source;
            Source.Clear();

            // The selector is disabled here and only source_SourceChanged enables it again, so no
            // second filter can be started from it until the source reports a change.
            FrameSelectorTipoDocumento.SeleccionarTipoDocumento(true);
            FrameSelectorTipoDocumento.SetEnabled(false);

            FiltroVentasTotales filtro = new FiltroVentasTotales();
            filtro.ModoTraining = false;
            // The first query runs with a filter built without document types and with
            // ModoTraining off.
            Source.Filtrar(filtro);
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // IsCancelled is only set while a query is running; the region is closed through
            // SendOnClosed in either case.
            if (Source != null && Source.IsExecutingConsulta)
            {
                Source.IsCancelled = true;
            }

            this.SendOnClosed();
        }

        private void FrameSelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e)
        {
            // Each selection starts over as Initialize does: the source is cleared, the selector
            // is locked and a new filter with the chosen types is run.
            FiltroVentasTotales filtro = new FiltroVentasTotales(e.TiposDocumento);
            filtro.ModoTraining = false;
            
            Source.Clear();

            FrameSelectorTipoDocumento.SetEnabled(false);
            Source.Filtrar(filtro);
        }

        private void btUnidades_Click(object sender, RoutedEventArgs e)
        {
            // The six sort handlers differ only in the SortType they pass; the null check covers
            // clicks made before Initialize has created the source.
            if (Source != null)
            {
                Source.Sort(SourceVentasTotales.SortType.porUnidades);
            }
        }

        private void btPorcentaje_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SourceVentasTotales.SortType.porPorcentaje);
            }
        }

        private void btPeso_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SourceVentasTotales.SortType.porPeso);
            }
        }

        private void btOperaciones_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SourceVentasTotales.SortType.porOperaciones);
            }
        }

        private void btImporte_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SourceVentasTotales.SortType.porImporte);
            }
        }

        private void btBalanza_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SourceVentasTotales.SortType.porNumeroBalanza);
            }
        }

        private void source_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            // Runs on every change of the source, which is what unlocks the document-type selector
            // after Initialize or after a new selection.
            FrameSelectorTipoDocumento.SetEnabled(true);

            // With no source or no Total, the four panels are blanked rather than left showing
            // figures from an earlier query.
            if (Source != null && Source.Total != null)
            {
                this.PanelTotalImporte.Content = Source.Total.LabelImporte;
                this.PanelTotalOperaciones.Content = Source.Total.LabelOperaciones;
                this.PanelTotalPeso.Content = Source.Total.LabelPeso;
                this.PanelTotalUnidades.Content = Source.Total.LabelUnidades;
            }
            else
            {
                this.PanelTotalImporte.Content = "";
                this.PanelTotalOperaciones.Content = "";
                this.PanelTotalPeso.Content = "";
                this.PanelTotalUnidades.Content = "";
            }
        }      

        #region informe de estadística

        private void btVerInforme_Click(object sender, RoutedEventArgs e)
        {

            // Only one preview is open at a time; further clicks do nothing until
            // RegionInformeEstadistica_OnClosed resets the property to null.
            if (RegionInformeEstadistica == null)
            {
                this.frameVentasTotales.Visibility = Visibility.Collapsed;

                this.RegionInformeEstadistica = new RegionInformeEstadistica();
                this.RegionInformeEstadistica.OnClosed += new EventHandler<EventArgs>(RegionInformeEstadistica_OnClosed);
                this.CanvasHost.Content = this.RegionInformeEstadistica;               

                // The report is built over the current Source, with whatever rows and sort order
                // it holds at this moment.
                InformeVentasTotales informe = new InformeVentasTotales(Source, 1000, ExternalPrinterConfiguration.IsDefaultReportPrinter);
                this.RegionInformeEstadistica.ShowPreview(informe, Strings.Get("sVentasTotales"));
            }
        }

        private void RegionInformeEstadistica_OnClosed(object sender, EventArgs e)
        {
            if (RegionInformeEstadistica != null)
            {
                // Undoes the swap made by btVerInforme_Click: unhook, empty the host, show the
                // statistic frame again and clear the property so a new preview can be opened.
                this.RegionInformeEstadistica.OnClosed -= new EventHandler<EventArgs>(RegionInformeEstadistica_OnClosed);

                this.CanvasHost.Content = null;
                this.frameVentasTotales.Visibility = Visibility.Visible;
                this.RegionInformeEstadistica = null;
            }
        }
        #endregion

        #region OnClosed

        /// <summary>
        /// Este evento se dispara cuando la región es cerrada.
        /// </summary>
        public event EventHandler OnClosed;

        /// <summary>
        /// Lanza el evento OnClose.
        /// </summary>
        private void SendOnClosed()
        {
            // The null test avoids an exception when nobody has subscribed to OnClosed.
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        #endregion
    }
}
