/*
 * Lists sales per section over a date period, filtered by document types and training mode, and
 * builds a printable report from the same data source. Initialize replaces any earlier source and
 * detaches its change handler, binds the new source to the list panel, and sets a default filter:
 * today only, four document types, training off. It then starts the first load. A period or
 * document-type change clears the source, disables both selectors and reloads, and the
 * SourceChanged handler enables them again. Closing only flags a running query as cancelled.
 */
namespace DRADEVO.Modules.Estadistica
{
    using DRADEVO.Base;
    using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
    using DRADEVO.Entities;
    using DRADEVO.Model.Estadistica;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using DRADEVO.Recursos;

    /// <summary>
    /// Interaction logic for RegionVentasPorSeccion.xaml
    /// </summary>
    public partial class RegionVentasPorSeccion : RegionVentasBase
    {
        /// <summary>
        /// Initialize creates both of these. The handlers use them without null checks, so
        /// Initialize must run before any selector event.
        /// </summary>
        FiltroVentasPorEntidad filtro;
        SourceVentasPorSeccion sourceVentas;

        public RegionVentasPorSeccion()
        {
            InitializeComponent();

            this.BarraTitulo.Titulo = Strings.Get("sVentasPorMostrador");
            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            this.SelectorFecha.OnPeriodoChanged += new EventHandler<PeriodoSelectedEventArgs>(ToolBarSelectorFecha_OnPeriodoChanged);
            this.SelectorTipoDocumento.OnTiposDocumentoSeleccionados += new EventHandler<TiposDocumentoSeleccionadosEventArgs>(SelectorTipoDocumento_OnTiposDocumentoSeleccionados);
            this.CheckVerVentasModoTraining.Click += new RoutedEventHandler(chkModoTraining_Click);
        }

        public override void Initialize()
        {
            // Detaching from the previous source means that after a repeated Initialize, only the
            // new source can re-enable the selectors.
            if (this.sourceVentas != null)
                this.sourceVentas.SourceChanged -= new EventHandler<SourceChangedEventArgs>(sourceVentas_SourceChanged);

            this.sourceVentas = new SourceVentasPorSeccion();
            this.sourceVentas.SourceChanged += new EventHandler<SourceChangedEventArgs>(sourceVentas_SourceChanged);

            this.PanelListBox.SetDataSource(sourceVentas);

            this.filtro = new FiltroVentasPorEntidad();
            this.filtro.ModoTraining = false;
            this.filtro.FechaInicio = DateTime.Today;
            this.filtro.FechaFin = DateTime.Today;

            this.SelectorFecha.Initialize();

            // Clearing before adding makes the default set exactly these four types.
            this.filtro.TiposDocumento.Clear();
            this.filtro.TiposDocumento.Add((int)TipoDocumento.Factura);
            this.filtro.TiposDocumento.Add((int)TipoDocumento.Tiquet);
            this.filtro.TiposDocumento.Add((int)TipoDocumento.Envasado);
            this.filtro.TiposDocumento.Add((int)TipoDocumento.AutoServicio);
            this.CheckVerVentasModoTraining.IsChecked = filtro.ModoTraining;

            this.SelectorTipoDocumento.SeleccionarTipoDocumento(true);

            this.sourceVentas.Load(filtro);
        }

        #region Eventos

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // Only a query that is already executing is cancelled. Nothing else is released or
            // detached here.
            if (this.sourceVentas != null && this.sourceVentas.IsExecutingConsulta)
                this.sourceVentas.IsCancelled = true;
        }

        private void ToolBarSelectorFecha_OnPeriodoChanged(object sender, PeriodoSelectedEventArgs e)
        {
            filtro.FechaInicio = e.FechaInicio;
            filtro.FechaFin = e.FechaFin;

            // Clearing first empties the list while the new period loads. The selectors stay
            // disabled until SourceChanged fires.
            sourceVentas.Clear();

            SelectorFecha.SetEnabled(false);
            SelectorTipoDocumento.SetEnabled(false);

            sourceVentas.Load(filtro);
        }

        private void SelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e)
        {
            filtro.TiposDocumento.Clear();
            // The selected types replace the filter's types one by one, so an empty selection
            // leaves none.
            foreach (int tipoDoc in e.TiposDocumento)
                filtro.TiposDocumento.Add(tipoDoc);

            sourceVentas.Clear();

            SelectorFecha.SetEnabled(false);
            SelectorTipoDocumento.SetEnabled(false);

            sourceVentas.Load(filtro);
        }

        private void chkModoTraining_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unlike the other filters, the training toggle reloads without clearing the source or
            // disabling the selectors.
            filtro.ModoTraining = CheckVerVentasModoTraining.IsChecked.Value;
            sourceVentas.Load(filtro);
        }

        /// <summary>
        /// Re-enables both selectors whenever the source reports a change, whatever that change is.
        /// </summary>
        private void sourceVentas_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            SelectorFecha.SetEnabled(true);
            SelectorTipoDocumento.SetEnabled(true);
        }
        #endregion

        override public Canvas Root
        {
            get { return root; }
        }

        public override IInformeEstadistica GenerarInforme(out string tituloInforme)
        {
            tituloInforme = Strings.Get("sVentasPorMostrador");

            // The report is built over the current source, so it reflects the last loaded filter.
            // The 1000 and the default-printer flag are passed to InformeVentaSeccion as they are.
            InformeVentaSeccion informe = new InformeVentaSeccion(this.sourceVentas, 1000, Base.Dispositivos.ExternalPrinterConfiguration.IsDefaultReportPrinter);
            return informe;
        }
    }
}
