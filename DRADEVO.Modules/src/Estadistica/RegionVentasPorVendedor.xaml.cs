/*
 * Shows sales totals per salesperson for a filter of date range, document types and training mode.
 * Initialize builds a fresh source and a filter set to today, four document types and training
 * off, then disables both selectors and starts the first load. A change of period or of document
 * types clears the source, disables both selectors again and reloads with the same filter object.
 * The source's SourceChanged event re-enables the selectors, so they are unlocked only after a
 * load reports back. The report built by GenerarInforme reads from that same source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DRADEVO.Modules.Estadistica;
using DRADEVO.Model.Estadistica;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using DRADEVO.Base;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;

namespace DRADEVO.Modules.Estadistica
{
    public partial class RegionVentasPorVendedor : RegionVentasBase
    {
        #region Atributos

        private SourceVentasPorVendedor sourceVentas;
        private FiltroVentasPorEntidad filtro;

        #endregion

        public RegionVentasPorVendedor()
        {
            InitializeComponent();

            BarraTitulo.Titulo = Strings.Get("sVentasPorVendedor");
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            CheckVerVentasModoTraining.Click += new RoutedEventHandler(CheckVerVentasModoTraining_Click);
            
            SelectorFecha.OnPeriodoChanged += new EventHandler<PeriodoSelectedEventArgs>(ToolBarSelectorFecha_OnPeriodoChanged);
            SelectorTipoDocumento.OnTiposDocumentoSeleccionados += new EventHandler<TiposDocumentoSeleccionadosEventArgs>(SelectorTipoDocumento_OnTiposDocumentoSeleccionados);
        }

        public override Canvas Root
        {
            get { return root; }
        }
        
        /// <summary>
        /// Initialize can run more than once, so the handler on the previous source is detached
        /// first; otherwise an old source could still re-enable the selectors.
        /// </summary>
        public override void Initialize()
        {
            if (sourceVentas != null)
                sourceVentas.SourceChanged -= new EventHandler<SourceChangedEventArgs>(sourceVentas_SourceChanged);

            sourceVentas = new SourceVentasPorVendedor();
            sourceVentas.SourceChanged += new EventHandler<SourceChangedEventArgs>(sourceVentas_SourceChanged);
            PanelListBox.SetDataSource(sourceVentas);

            // Both dates are today, so the first load covers only the current day until the date
            // selector reports a period.
            filtro = new FiltroVentasPorEntidad(DateTime.Today, DateTime.Today);
            filtro.ModoTraining = false;
            filtro.TiposDocumento.Add((int)DRADEVO.Entities.TipoDocumento.Factura);
            filtro.TiposDocumento.Add((int)DRADEVO.Entities.TipoDocumento.Tiquet);
            filtro.TiposDocumento.Add((int)DRADEVO.Entities.TipoDocumento.Envasado);
            filtro.TiposDocumento.Add((int)DRADEVO.Entities.TipoDocumento.AutoServicio);

            SelectorTipoDocumento.SeleccionarTipoDocumento(true);
            SelectorFecha.Initialize();
            
            // The selectors stay locked until sourceVentas_SourceChanged runs, so no second filter
            // change can start while a load is in progress.
            SelectorTipoDocumento.SetEnabled(false);
            SelectorFecha.SetEnabled(false);
            CheckVerVentasModoTraining.IsChecked = filtro.ModoTraining;

            sourceVentas.Load(filtro);
        }

        /// <summary>
        /// Closing only sets a cancel flag, and only when a query is running; it does not wait for
        /// the query to stop.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (sourceVentas != null && sourceVentas.IsExecutingConsulta)
                sourceVentas.IsCancelled = true;
        }

        private void ToolBarSelectorFecha_OnPeriodoChanged(object sender, PeriodoSelectedEventArgs e)
        {
            filtro.FechaInicio = e.FechaInicio;
            filtro.FechaFin = e.FechaFin;
            sourceVentas.Clear();
            
            SelectorFecha.SetEnabled(false);
            SelectorTipoDocumento.SetEnabled(false);
            sourceVentas.Load(filtro);
        }

        /// <summary>
        /// The whole document-type list is replaced with the selector's list; an empty selection
        /// gives an empty list to Load.
        /// </summary>
        private void SelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e)
        {
            filtro.TiposDocumento.Clear();
            foreach (var item in e.TiposDocumento)
                filtro.TiposDocumento.Add(item);

            sourceVentas.Clear();

            SelectorFecha.SetEnabled(false);
            SelectorTipoDocumento.SetEnabled(false);
            sourceVentas.Load(filtro);
        }

        void sourceVentas_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            SelectorFecha.SetEnabled(true);
            SelectorTipoDocumento.SetEnabled(true);
        }

        /// <summary>
        /// Unlike the period and document-type handlers, this reload neither clears the source nor
        /// locks the selectors.
        /// </summary>
        private void CheckVerVentasModoTraining_Click(object sender, RoutedEventArgs e)
        {
            filtro.ModoTraining = (bool)CheckVerVentasModoTraining.IsChecked;
            sourceVentas.Load(filtro);
        }

        #region RegionBaseBusqueda

        public override IInformeEstadistica GenerarInforme(out string tituloInforme)
        {            
            tituloInforme = Strings.Get("sVentasPorVendedor");
            // The report reads sourceVentas directly, so it shows whatever the last completed load
            // produced.
            InformeVentaVendedor informe = new InformeVentaVendedor(sourceVentas, 1000, ExternalPrinterConfiguration.IsDefaultReportPrinter);
            return informe;
        }

        #endregion
    }
}
