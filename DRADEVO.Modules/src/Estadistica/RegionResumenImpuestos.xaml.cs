/*
 * Presents a tax summary whose rows can be sorted by description, amount, percentage or taxable
 * base, loaded from a SourceResumenImpuestos driven by a FiltroVentasPorEntidad. Nothing is loaded
 * until Initialize runs; it replaces the source and filter, defaults to today and document types 0
 * to 3, and starts the first load. Each reload path disables the date and document-type selectors
 * before calling Load, and only the SourceChanged handler turns them back on and refreshes the
 * totals. The period picker and report preview are added to CanvasRoot as overlays while the main
 * frame is hidden, then removed when they report back.
 */
#pragma warning disable 1591

using System;

namespace DRADEVO.Modules.Estadistica
{
    public partial class RegionResumenImpuestos : IRegionEstadistica
    {
        /// <summary>
        /// Null whenever the DataContext is not an IControllerEstadistica, since the cast uses
        /// "as".
        /// </summary>
        public IControllerEstadistica Controller
        {
            get
            {
                return (this.DataContext as IControllerEstadistica);
            }
        }

        /// <summary>
        /// Raised only through SendOnClosed, which the title bar close handler calls.
        /// </summary>
        public event EventHandler OnClosed;

        /// <summary>
        /// Null until Initialize runs, which is why the handlers test it before use.
        /// </summary>
        private DRADEVO.Model.Estadistica.SourceResumenImpuestos Source
        {
            get;
            set;
        }

        /// <summary>
        /// One filter instance is mutated in place by the period, document-type and training
        /// handlers and passed to every Load.
        /// </summary>
        private DRADEVO.Entities.FiltroVentasPorEntidad Filtro
        {
            get;
            set;
        }

        /// <summary>
        /// Non-null only while a report preview is on screen; the preview button checks it so that
        /// only one preview is open at a time.
        /// </summary>
        private IRegionInformeEstadistica RegionInformeEstadistica
        {
            get;
            set;
        }

        /// <summary>
        /// Non-null only while the period picker overlay is open, so a second open request is
        /// ignored.
        /// </summary>
        private IRegionSelectorPeriodo RegionSelectorPeriodo
        {
            get;
            set;
        }

        /// <summary>
        /// The constructor wires events and sets captions only; no data is loaded until Initialize
        /// is called.
        /// </summary>
        public RegionResumenImpuestos()
        {
            InitializeComponent();

            this.BarraTitulo.OnClose += BarraTitulo_OnClose;
            this.SelectorFecha.OnPeriodoChanged += SelectorFecha_OnPeriodoChanged;
            this.SelectorFecha.OnShowSelectorPeriodo += SelectorFecha_OnShowSelectorPeriodo;
            this.btDescripcion.Click += btDescripcion_Click;
            this.btImporte.Click += btImporte_Click;
            this.btPorcentaje.Click += btPorcentaje_Click;
            this.btBaseImponible.Click += btBaseImponible_Click;
            this.FrameSelectorTipoDocumento.OnTiposDocumentoSeleccionados += FrameSelectorTipoDocumento_OnTiposDocumentoSeleccionados;

            this.BarraTitulo.Titulo = DRADEVO.Recursos.Strings.Get("sResumenImpuestos");
            this.btDescripcion.Content = DRADEVO.Recursos.Strings.Get("sDescripcion");
            this.btImporte.Content = DRADEVO.Recursos.Strings.Get("sImporte");
            this.btVerInforme.Content = DRADEVO.Recursos.Strings.Get("sPrevisualizarInforme");
            this.btBaseImponible.Content = DRADEVO.Recursos.Strings.Get("sBaseImponible");
            this.tbTotales.Text = DRADEVO.Recursos.Strings.Get("sTotales");
            this.chkModoTraining.Content = DRADEVO.Recursos.Strings.Get("sModoTraining");
        }

        /// <summary>
        /// Can be called more than once; each call discards the previous source and filter and
        /// starts a fresh load.
        /// </summary>
        public void Initialize()
        {
            if (this.Source != null)
            {
                // Unhooks the old source first, otherwise its SourceChanged would still reach this
                // region after it has been replaced.
                this.Source.SourceChanged -= Source_SourceChanged;
            }

            this.Source = new DRADEVO.Model.Estadistica.SourceResumenImpuestos();
            this.Source.SourceChanged += Source_SourceChanged;
            this.Filtro = new DRADEVO.Entities.FiltroVentasPorEntidad(DateTime.Today, DateTime.Today);
            this.Filtro.ModoTraining = false;
            // Default document types 0, 1, 2 and 3, matched in the UI by
            // SeleccionarTipoDocumento(true).
            this.Filtro.TiposDocumento.Add(0);
            this.Filtro.TiposDocumento.Add(1);
            this.Filtro.TiposDocumento.Add(2);
            this.Filtro.TiposDocumento.Add(3);
            this.FrameSelectorTipoDocumento.SeleccionarTipoDocumento(true);
            this.SelectorFecha.Initialize();
            this.ListBoxResumenImpuestos.ItemsSource = this.Source;
            // Both selectors stay disabled until the source raises SourceChanged, so the filter
            // cannot be changed while the first load is pending.
            this.SelectorFecha.SetEnabled(false);
            this.FrameSelectorTipoDocumento.SetEnabled(false);
            this.chkModoTraining.IsChecked = this.Filtro.ModoTraining;
            // The training checkbox is shown only when the configuration enables training mode;
            // otherwise it is collapsed and ModoTraining stays false.
            this.chkModoTraining.Visibility = DRADEVO.Base.HelperConfigManager.UseTrainingMode ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.Source.Load(this.Filtro);
        }

        /// <summary>
        /// If a query is still running, its cancel flag is set before OnClosed is raised; OnClosed
        /// is raised in either case.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (this.Source != null && this.Source.IsExecutingConsulta)
            {
                this.Source.IsCancelled = true;
            }

            SendOnClosed();
        }

        /// <summary>
        /// Re-enables the selectors disabled before Load, then shows the total labels, or clears
        /// them when there is no source or no Total.
        /// </summary>
        private void Source_SourceChanged(object sender, DRADEVO.Base.SourceChangedEventArgs e)
        {
            this.SelectorFecha.SetEnabled(true);
            this.FrameSelectorTipoDocumento.SetEnabled(true);
            if (this.Source != null && this.Source.Total != null)
            {
                this.PanelTotalImporte.Content = this.Source.Total.LabelImporte;
                this.PanelTotalBaseImponible.Content = this.Source.Total.LabelBaseImponible;
            }
            else
            {
                this.PanelTotalImporte.Content = "";
                this.PanelTotalBaseImponible.Content = "";
            }
        }

        /// <summary>
        /// The four sort handlers ask the source to reorder itself by one key and do nothing before
        /// Initialize has created a source.
        /// </summary>
        private void btPorcentaje_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Source != null)
            {
                this.Source.Sort(DRADEVO.Model.Estadistica.SortType.porPorcentaje);
            }
        }

        private void btImporte_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Source != null)
            {
                this.Source.Sort(DRADEVO.Model.Estadistica.SortType.porImporte);
            }
        }

        private void btDescripcion_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Source != null)
            {
                this.Source.Sort(DRADEVO.Model.Estadistica.SortType.porDescripcion);
            }
        }

        private void btBaseImponible_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Source != null)
            {
                this.Source.Sort(DRADEVO.Model.Estadistica.SortType.porBaseImponible);
            }
        }

        /// <summary>
        /// Creates the picker, hides the summary frame behind it and shows it; it is torn down
        /// again in RegionSelectorPeriodo_OnPeriodoSelected.
        /// </summary>
        private void SelectorFecha_OnShowSelectorPeriodo(object sender, EventArgs e)
        {
            if (this.RegionSelectorPeriodo == null)
            {
                this.RegionSelectorPeriodo = new DRADEVO.Modules.RegionSelectorPeriodo();
                this.RegionSelectorPeriodo.OnPeriodoSelected += RegionSelectorPeriodo_OnPeriodoSelected;

                this.CanvasRoot.Children.Add(this.RegionSelectorPeriodo as System.Windows.UIElement);
                this.FrameResumenImpuestos.Visibility = System.Windows.Visibility.Hidden;

                this.RegionSelectorPeriodo.Show(true);
            }
        }

        /// <summary>
        /// The overlay is removed and the summary frame restored whether or not the user cancelled;
        /// only an accepted choice is passed to SelectorFecha.
        /// </summary>
        private void RegionSelectorPeriodo_OnPeriodoSelected(object sender, PeriodoSelectedEventArgs e)
        {
            if (this.RegionSelectorPeriodo != null)
            {
                this.RegionSelectorPeriodo.OnPeriodoSelected -= RegionSelectorPeriodo_OnPeriodoSelected;
                this.CanvasRoot.Children.Remove(this.RegionSelectorPeriodo as System.Windows.UIElement);
                this.RegionSelectorPeriodo = null;
                this.FrameResumenImpuestos.Visibility = System.Windows.Visibility.Visible;
                if (!e.Cancelled)
                {
                    this.SelectorFecha.SetPeriodo(e.FechaInicio, e.FechaFin);
                }
            }
        }

        /// <summary>
        /// A cancelled change is ignored; otherwise the dates go into the shared filter, the old
        /// rows are cleared and a new load starts with the selectors locked.
        /// </summary>
        private void SelectorFecha_OnPeriodoChanged(object sender, PeriodoSelectedEventArgs e)
        {
            if (!e.Cancelled && this.Filtro != null && this.Source != null)
            {
                this.Filtro.FechaInicio = e.FechaInicio;
                this.Filtro.FechaFin = e.FechaFin;
                this.Source.Clear();
                this.SelectorFecha.SetEnabled(false);
                this.FrameSelectorTipoDocumento.SetEnabled(false);
                this.Source.Load(this.Filtro);
            }
        }

        /// <summary>
        /// The filter's document types are replaced, not merged, with the list from the event
        /// before the source is cleared and reloaded.
        /// </summary>
        private void FrameSelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e)
        {
            if (this.Filtro != null && this.Source != null)
            {
                this.Filtro.TiposDocumento.Clear();
                this.Filtro.TiposDocumento.AddRange(e.TiposDocumento);
                this.Source.Clear();
                this.SelectorFecha.SetEnabled(false);
                this.FrameSelectorTipoDocumento.SetEnabled(false);
                this.Source.Load(this.Filtro);
            }
        }

        /// <summary>
        /// Reloads with the new training flag; unlike the period and type handlers it does not
        /// clear the source or disable the selectors first.
        /// </summary>
        private void chkModoTraining_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Filtro.ModoTraining = this.chkModoTraining.IsChecked.Value;
            this.Source.Load(this.Filtro);
        }

        /// <summary>
        /// Only one preview at a time; the report is built from the current source, the value 1000
        /// and the external printer's default-report setting.
        /// </summary>
        private void btVerInforme_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.RegionInformeEstadistica == null)
            {
                this.RegionInformeEstadistica = new DRADEVO.Modules.Estadistica.RegionInformeEstadistica();
                this.RegionInformeEstadistica.OnClosed += RegionInformeEstadistica_OnClosed;
                this.FrameResumenImpuestos.Visibility = System.Windows.Visibility.Hidden;
                this.CanvasRoot.Children.Add(this.RegionInformeEstadistica as System.Windows.UIElement);

                DRADEVO.Model.Estadistica.InformeResumenImpuestos informeEstadistica = new DRADEVO.Model.Estadistica.InformeResumenImpuestos(this.Source, 1000, DRADEVO.Base.Dispositivos.ExternalPrinterConfiguration.IsDefaultReportPrinter);
                this.RegionInformeEstadistica.ShowPreview(informeEstadistica, DRADEVO.Recursos.Strings.Get("sResumenImpuestos"));
            }
        }

        /// <summary>
        /// Reverses btVerInforme_Click: detaches the handler, shows the summary frame again,
        /// removes the overlay and clears the field so a new preview can be opened.
        /// </summary>
        private void RegionInformeEstadistica_OnClosed(object sender, EventArgs e)
        {
            if (this.RegionInformeEstadistica != null)
            {
                this.RegionInformeEstadistica.OnClosed -= RegionInformeEstadistica_OnClosed;
                this.FrameResumenImpuestos.Visibility = System.Windows.Visibility.Visible;
                this.CanvasRoot.Children.Remove(this.RegionInformeEstadistica as System.Windows.UIElement);
                this.RegionInformeEstadistica = null;
            }
        }

        #region "Eventos"

        /// <summary>
        /// The null check skips raising the event when no handler is attached.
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
