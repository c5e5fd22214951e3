/*
 * A sales-by-scale screen builds on RegionVentasBase, supplying the scale list panel, one
 * SourceVentasPorBalanza and one FiltroVentasPorEntidad. Initialize must run before any selector
 * or checkbox event, because those handlers use the filter and source it creates. A period or
 * document-type change clears the source, disables both selectors and reloads with the updated
 * filter. The source's change event enables the selectors again. GenerarInforme builds the
 * printable report from the same source the list shows.
 */
using System;
using DRADEVO.Base;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
using System.Windows.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Model.Estadistica;
using System.Windows;

namespace DRADEVO.Modules.Estadistica
{
    /// <summary>
    /// Lógica de interacción para RegionVentasPorBalanza.xaml
    /// </summary>
    public partial class RegionVentasPorBalanza : RegionVentasBase
    {
        protected override IPanelListBox PanelListBox
        {
            get
            {
                if (panelListBox == null)
                {
                    // Replaces the base panel type. The base Loaded handler adds whichever panel
                    // this returns to the root.
                    panelListBox = new PanelListBoxVentasPorBalanza();
                }
                return panelListBox;
            }
        }

        public override Canvas Root { get { return root; } }

        /// <summary>
        /// Created in Initialize, changed by the event handlers and passed to every Load.
        /// </summary>
        private FiltroVentasPorEntidad filtro;

        private SourceVentasPorBalanza sourceVentas;

        public RegionVentasPorBalanza()
        {
            InitializeComponent();

            SelectorFecha.OnPeriodoChanged += new EventHandler<PeriodoSelectedEventArgs>(ToolBarSelectorFecha_OnPeriodoChanged);
            SelectorTipoDocumento.OnTiposDocumentoSeleccionados += new EventHandler<TiposDocumentoSeleccionadosEventArgs>(SelectorTipoDocumento_OnTiposDocumentoSeleccionados);
            CheckVerVentasModoTraining.Click += new RoutedEventHandler(chkModoTraining_Click);
            // A second handler on the title bar, next to the base one that raises OnClosed. It
            // marks a running query as cancelled.
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            BarraTitulo.Titulo = Recursos.Strings.Get("sVentasPorBalanza");
        }

        public override void Initialize()
        {
            // Initialize can run again. Detaching the old source stops a discarded source from
            // enabling the selectors.
            if (sourceVentas != null)
                sourceVentas.SourceChanged -= sourceVentas_SourceChanged;
            sourceVentas = new SourceVentasPorBalanza();
            sourceVentas.SourceChanged += sourceVentas_SourceChanged;

            PanelListBox.SetDataSource(sourceVentas);

            // Defaults are today only, training off and document types 0 to 3. The selector is
            // told to select all types to match.
            filtro = new FiltroVentasPorEntidad(DateTime.Today, DateTime.Today);
            filtro.ModoTraining = false;
            filtro.TiposDocumento.Add(0);
            filtro.TiposDocumento.Add(1);
            filtro.TiposDocumento.Add(2);
            filtro.TiposDocumento.Add(3);
            SelectorTipoDocumento.SeleccionarTipoDocumento(true);

            SelectorFecha.Initialize();
            // Both selectors stay disabled until the first load raises SourceChanged.
            SelectorFecha.SetEnabled(false);
            SelectorTipoDocumento.SetEnabled(false);

            CheckVerVentasModoTraining.IsChecked = filtro.ModoTraining;
            sourceVentas.Load(filtro);
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (sourceVentas != null && sourceVentas.IsExecutingConsulta)
                sourceVentas.IsCancelled = true;
        }

        private void ToolBarSelectorFecha_OnPeriodoChanged(object sender, PeriodoSelectedEventArgs e)
        {
            filtro.FechaInicio = e.FechaInicio;
            filtro.FechaFin = e.FechaFin;
            // Clearing first empties the list so old rows are not shown under the new period.
            sourceVentas.Clear();
            SelectorFecha.SetEnabled(false);
            SelectorTipoDocumento.SetEnabled(false);
            sourceVentas.Load(filtro);
        }

        private void SelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e)
        {
            // The filter's type list is replaced with the selection, not merged into it.
            filtro.TiposDocumento.Clear();
            foreach (int tipoDocumento in e.TiposDocumento)
                filtro.TiposDocumento.Add(tipoDocumento);

            sourceVentas.Clear();
            SelectorFecha.SetEnabled(false);
            SelectorTipoDocumento.SetEnabled(false);
            sourceVentas.Load(filtro);
        }

        private void chkModoTraining_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other handlers, this one neither clears the source nor disables the
            // selectors before reloading.
            filtro.ModoTraining = CheckVerVentasModoTraining.IsChecked.Value;
            sourceVentas.Load(filtro);
        }

        private void sourceVentas_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            // Runs after each load signals a change, and lets the user change the period or types
            // again.
            SelectorFecha.SetEnabled(true);
            SelectorTipoDocumento.SetEnabled(true);
        }

        public override IInformeEstadistica GenerarInforme(out string tituloInforme)
        {
            tituloInforme = Recursos.Strings.Get("sVentasPorBalanza");

            // The report reads from the list's own source, so it reflects the current filter. The
            // last argument is the same configuration flag RegionInformeEstadistica uses to pick
            // its printer.
            InformeVentaBalanza ventasBalanza = new InformeVentaBalanza(
                    sourceVentas,
                    1000,
                    DRADEVO.Base.Dispositivos.ExternalPrinterConfiguration.IsDefaultReportPrinter);
            return ventasBalanza;
        }
    }
}
