/*
 * Shows sales grouped by family in a WPF statistics region. One shared filter is edited by each
 * control event and then passed to Load on a SourceVentasPorFamilia, which is bound to the list
 * panel. The date and document-type selectors are disabled when a load starts, and the source's
 * SourceChanged event enables them again. Initialize must run before any handler fires, because
 * the handlers use the source and filter it creates.
 */
using DRADEVO.Base;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Entities;
using DRADEVO.Model.Estadistica;
using DRADEVO.Recursos;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Estadistica
{
    /// <summary>
    /// Interaction logic for RegionVentasPorFamilia.xaml
    /// </summary>
    public partial class RegionVentasPorFamilia : RegionVentasBase
    {
        /// <summary>
        /// Null until Initialize runs, which is why the close handler checks it before use.
        /// </summary>
        private SourceVentasPorFamilia sourceVentas = null;
        /// <summary>
        /// Created in Initialize, edited in place by every handler, and passed unchanged to each
        /// Load call.
        /// </summary>
        private FiltroVentasPorEntidad filtro;

        public RegionVentasPorFamilia()
        {
            InitializeComponent();

            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            this.SelectorFecha.OnPeriodoChanged += new EventHandler<PeriodoSelectedEventArgs>(ToolBarSelectorFecha_OnPeriodoChanged);
            this.SelectorTipoDocumento.OnTiposDocumentoSeleccionados += new EventHandler<TiposDocumentoSeleccionadosEventArgs>(SelectorTipoDocumento_OnTiposDocumentoSeleccionados);
            this.CheckVerVentasModoTraining.Click += new RoutedEventHandler(CheckVerVentasModoTraining_Click);

            this.BarraTitulo.Titulo = Strings.Get("sVentasPorFamilia");
        }

        public override Canvas Root
        {
            get
            {
                return this.root;
            }
        }

        public override void Initialize()
        {
            // Detaching from the previous source stops its SourceChanged events from re-enabling
            // the selectors once Initialize has run again.
            if (this.sourceVentas != null)
                this.sourceVentas.SourceChanged -= new EventHandler<SourceChangedEventArgs>(this.sourceVentas_SourceChanged);

            this.sourceVentas = new SourceVentasPorFamilia();
            this.sourceVentas.SourceChanged += new EventHandler<SourceChangedEventArgs>(this.sourceVentas_SourceChanged);
            this.PanelListBox.SetDataSource(this.sourceVentas);

            // The default query is today only, training mode off, and document types 0 through 3.
            this.filtro = new FiltroVentasPorEntidad(DateTime.Today, DateTime.Today);
            this.filtro.ModoTraining = false;

            this.filtro.ModoTraining = false;
            this.filtro.TiposDocumento.Add(0);
            this.filtro.TiposDocumento.Add(1);
            this.filtro.TiposDocumento.Add(2);
            this.filtro.TiposDocumento.Add(3);

            this.SelectorFecha.Initialize();
            this.SelectorTipoDocumento.SeleccionarTipoDocumento(true);

            // The selectors stay disabled until the first load raises SourceChanged.
            this.SelectorFecha.SetEnabled(false);
            this.SelectorTipoDocumento.SetEnabled(false);
            this.CheckVerVentasModoTraining.IsChecked = this.filtro.ModoTraining;

            this.sourceVentas.Load(this.filtro);
        }

        private void BarraTitulo_OnClose(object sender, System.EventArgs e)
        {
            // Cancellation is only flagged while a query is running; before Initialize, closing
            // does nothing.
            if (this.sourceVentas != null)
                if (this.sourceVentas.IsExecutingConsulta)
                    this.sourceVentas.IsCancelled = true;
        }

        private void ToolBarSelectorFecha_OnPeriodoChanged(object sender, PeriodoSelectedEventArgs e)
        {
            this.filtro.FechaInicio = e.FechaInicio;
            this.filtro.FechaFin = e.FechaFin;

            // Existing rows are cleared before the reload so that old-period data is not shown
            // with the new dates.
            this.sourceVentas.Clear();

            this.SelectorFecha.SetEnabled(false);
            this.SelectorTipoDocumento.SetEnabled(false);
            this.sourceVentas.Load(this.filtro);
        }

        private void SelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e)
        {
            // The selection replaces the previous set rather than adding to it; an empty selection
            // leaves the filter with no types.
            this.filtro.TiposDocumento.Clear();
            foreach (int tipo in e.TiposDocumento) { this.filtro.TiposDocumento.Add(tipo); }

            this.sourceVentas.Clear();

            this.SelectorFecha.SetEnabled(false);
            this.SelectorTipoDocumento.SetEnabled(false);
            this.sourceVentas.Load(filtro);
        }

        private void CheckVerVentasModoTraining_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only the training flag changes here, and the dates and document types stay as they
            // were for the reload.
            this.filtro.ModoTraining = this.CheckVerVentasModoTraining.IsChecked.Value;
            this.sourceVentas.Load(this.filtro);
        }

        private void sourceVentas_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            this.SelectorFecha.SetEnabled(true);
            this.SelectorTipoDocumento.SetEnabled(true);
        }

        public override IInformeEstadistica GenerarInforme(out string tituloInforme)
        {
            tituloInforme = Strings.Get("sVentasPorFamilia");
            // The report gets the current source, the value 1000, and whether the default report
            // printer is external.
            InformeVentaFamilia informe = new InformeVentaFamilia(this.sourceVentas, 1000, ExternalPrinterConfiguration.IsDefaultReportPrinter);

            return informe;
        }
    }
}
