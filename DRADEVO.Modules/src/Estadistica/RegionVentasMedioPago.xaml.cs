/*
 * Shows sales totals grouped by payment method for one filter object, which holds a date range, a
 * currency and a training-mode flag. Initialize builds a fresh source and filter, binds the source
 * to the list and starts a load. Each later change to the period, currency or training checkbox
 * updates that same filter and reloads the same source. The period picker, currency search and
 * report preview are created on demand and placed on the root canvas while the main frame is
 * hidden. When they finish, their handlers are detached and they are removed again. Closing flags
 * a running query as cancelled before raising OnClosed.
 */
namespace DRADEVO.Modules.Estadistica
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using DRADEVO.Modules.Configuracion;
    using DRADEVO.Model.Estadistica;
    using DRADEVO.Base;
    using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
    using DRADEVO.Recursos;

    public partial class RegionVentasMedioPago : UserControl, IRegionEstadistica
    {
        event EventHandler hd;
        public event EventHandler OnClosed
        {
            add { hd += value; }
            remove { hd -= value; }
        }

        public RegionVentasMedioPago()
        {
            InitializeComponent();

            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            this.btDescripcion.Click += new RoutedEventHandler(btDescripcion_Click);
            this.btPorcentaje.Click += new RoutedEventHandler(btPorcentaje_Click);
            this.btImporte.Click += new RoutedEventHandler(btImporte_Click);
            this.chkModoTraining.Click += new RoutedEventHandler(chkModoTraining_Click);
            this.SelectorFecha.OnPeriodoChanged += new EventHandler<PeriodoSelectedEventArgs>(SelectorFecha_OnPeriodoChanged);
            this.SelectorFecha.OnShowSelectorPeriodo += new EventHandler<EventArgs>(SelectorFecha_OnShowSelectorPeriodo);


            this.BarraTitulo.Titulo = Strings.Get("sVentasPorMedioPago");
            this.btDescripcion.Content = Strings.Get("sDescripcion");
            this.btImporte.Content = Strings.Get("sImporte");
            this.btVerInforme.Content = Strings.Get("sPrevisualizarInforme");
            this.tbTotales.Text = Strings.Get("sTotales");
            this.tbFiltroMoneda.Text = Strings.Get("sMoneda");
            this.chkModoTraining.Content = Strings.Get("sModoTraining");
        }

        /// <summary>
        /// Returns null whenever the DataContext is not an IControllerEstadistica.
        /// </summary>
        public IControllerEstadistica Controller
        {
            get { return this.DataContext as IControllerEstadistica; }
        }

        SourceVentasPorMedioPago Source
        {
            get;
            set;
        }

        Entities.FiltroVentasPorEntidad Filtro
        {
            get;
            set;
        }

        /// <summary>
        /// Each sub-screen reference is non-null only while that sub-screen is open, and the null
        /// checks in the open handlers keep a second copy from being created.
        /// </summary>
        IRegionSelectorPeriodo RegionSelectorPeriodo
        {
            get;
            set;
        }

        IRegionBusquedaMoneda RegionBusquedaMoneda
        {
            get;
            set;
        }

        IRegionInformeEstadistica RegionInformeEstadistica
        {
            get;
            set;
        }

        /// <summary>
        /// Can be called again: the handler is detached from the old source first, so the discarded
        /// source no longer updates the totals panel, and then source and filter are rebuilt. For
        /// example, a fresh filter covers today to today, uses the default currency and has
        /// training off.
        /// </summary>
        public void Initialize()
        {
            if (this.Source != null)
            {
                this.Source.SourceChanged -= new EventHandler<SourceChangedEventArgs>(Source_SourceChanged);
            }
            this.Source = new SourceVentasPorMedioPago();
            this.Filtro = new Entities.FiltroVentasPorEntidad();
            this.Filtro.ModoTraining = false;
            this.Filtro.FechaInicio = DateTime.Today;
            this.Filtro.FechaFin = DateTime.Today;

            this.SelectorFecha.Initialize();

            this.Filtro.Moneda = new Model.ModelMoneda().GetMonedaDefecto();

            // The list is bound to the new source before the load, so it shows whatever that load
            // fills in.
            this.ListBoxVentasMedioPago.ItemsSource = this.Source;

            this.chkModoTraining.IsChecked = this.Filtro.ModoTraining;

            // When training mode is not used the checkbox is hidden, and the filter keeps
            // ModoTraining false.
            this.chkModoTraining.Visibility = HelperConfigManager.UseTrainingMode ? Visibility.Visible : Visibility.Collapsed;

            // The handler is attached before Load, so any SourceChanged raised by this load
            // reaches it.
            this.Source.SourceChanged += new EventHandler<SourceChangedEventArgs>(Source_SourceChanged);
            this.Source.Load(Filtro);

            this.RefreshLookUpMoneda();
        }

        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            //Parar la consulta del source
            if (this.Source != null && this.Source.IsExecutingConsulta)
            {
                // This only sets a flag that the source can check. OnClosed is raised straight
                // away without waiting for the query to stop.
                this.Source.IsCancelled = true;
            }
            this.SendOnClosed();
        }

        void SendOnClosed()
        {
            if (hd != null)
            {
                hd(this, new EventArgs());
            }
        }

        /// <summary>
        /// Re-enables the date selector that SelectorFecha_OnPeriodoChanged disabled before
        /// reloading. The totals panel shows the total's LabelImporte, or an empty string when
        /// there is no source or no total.
        /// </summary>
        void Source_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            this.SelectorFecha.SetEnabled(true);
            if (this.Source != null && this.Source.Total != null)
            {
                this.PanelTotalImporte.Content = this.Source.Total.LabelImporte;
            }
            else
            {
                this.PanelTotalImporte.Content = "";
            }
        }

        /// <summary>
        /// The sort buttons reorder the current source by amount, percentage or description without
        /// calling Load.
        /// </summary>
        void btImporte_Click(object sender, RoutedEventArgs e)
        {
            if (this.Source != null)
            {
                this.Source.Sort(SortType.porImporte);
            }
        }

        void btPorcentaje_Click(object sender, RoutedEventArgs e)
        {
            if (this.Source != null)
            {
                this.Source.Sort(SortType.porPorcentaje);
            }
        }

        void btDescripcion_Click(object sender, RoutedEventArgs e)
        {
            if (this.Source != null)
            {
                this.Source.Sort(SortType.porDescripcion);
            }
        }

        /// <summary>
        /// Opens the period picker only when none is already open. Its result comes back through
        /// RegionSelectorPeriodo_OnPeriodoSelected.
        /// </summary>
        void SelectorFecha_OnShowSelectorPeriodo(object sender, EventArgs e)
        {
            if (this.RegionSelectorPeriodo == null)
            {
                this.RegionSelectorPeriodo = new RegionSelectorPeriodo();
                this.RegionSelectorPeriodo.OnPeriodoSelected += new EventHandler<PeriodoSelectedEventArgs>(RegionSelectorPeriodo_OnPeriodoSelected);
                this.FrameVentasMedioPago.Visibility = Visibility.Hidden;
                this.CanvasRoot.Children.Add(this.RegionSelectorPeriodo as UIElement);
                this.RegionSelectorPeriodo.Show(false);
            }
        }

        /// <summary>
        /// Tears the picker down whether or not the user cancelled, and clearing the reference lets
        /// a new picker be opened later. Only a non-cancelled selection is passed on to
        /// SelectorFecha.
        /// </summary>
        void RegionSelectorPeriodo_OnPeriodoSelected(object sender, PeriodoSelectedEventArgs e)
        {
            if (this.RegionSelectorPeriodo != null)
            {
                this.RegionSelectorPeriodo.OnPeriodoSelected -= new EventHandler<PeriodoSelectedEventArgs>(RegionSelectorPeriodo_OnPeriodoSelected);
                this.RegionSelectorPeriodo.Hide();
                this.CanvasRoot.Children.Remove(this.RegionSelectorPeriodo as UIElement);
                this.FrameVentasMedioPago.Visibility = System.Windows.Visibility.Visible;
                this.RegionSelectorPeriodo = null;
                if (!e.Cancelled)
                {
                    this.SelectorFecha.SetPeriodo(e.FechaInicio, e.FechaFin);
                }
            }
        }

        /// <summary>
        /// Does nothing until Initialize has created the filter and source. The selector stays
        /// disabled until Source_SourceChanged re-enables it after the load.
        /// </summary>
        void SelectorFecha_OnPeriodoChanged(object sender, PeriodoSelectedEventArgs e)
        {
            if (this.Filtro != null && this.Source != null)
            {
                this.Filtro.FechaInicio = e.FechaInicio;
                this.Filtro.FechaFin = e.FechaFin;
                this.SelectorFecha.SetEnabled(false);
                this.Source.Load(this.Filtro);
            }
        }

        /// <summary>
        /// Opens the currency search only once at a time. Both its OnClosed and its
        /// OnMonedaSeleccionada events lead to the same teardown.
        /// </summary>
        void lookUpMoneda_Click(object sender, EventArgs e)
        {
            if (this.RegionBusquedaMoneda == null)
            {
                this.RegionBusquedaMoneda = new RegionBusquedaMoneda(false);
                this.FrameVentasMedioPago.Visibility = Visibility.Hidden;
                this.CanvasRoot.Children.Add(this.RegionBusquedaMoneda as UIElement);
                this.RegionBusquedaMoneda.OnClosed += new EventHandler(RegionBusquedaMoneda_OnClosed);
                this.RegionBusquedaMoneda.OnMonedaSeleccionada += new EventHandler<MonedaSeleccionadaEventArgs>(RegionBusquedaMoneda_OnMonedaSeleccionada);
            }
        }

        /// <summary>
        /// Teardown matches RegionBusquedaMoneda_OnClosed. A non-null currency also replaces the
        /// filter's currency, refreshes the caption and reloads, while a null currency just closes
        /// the search and leaves the filter unchanged.
        /// </summary>
        void RegionBusquedaMoneda_OnMonedaSeleccionada(object sender, MonedaSeleccionadaEventArgs e)
        {
            if (this.RegionBusquedaMoneda != null)
            {
                this.RegionBusquedaMoneda.OnClosed -= new EventHandler(RegionBusquedaMoneda_OnClosed);
                this.RegionBusquedaMoneda.OnMonedaSeleccionada -= new EventHandler<MonedaSeleccionadaEventArgs>(RegionBusquedaMoneda_OnMonedaSeleccionada);
                this.FrameVentasMedioPago.Visibility = Visibility.Visible;
                this.CanvasRoot.Children.Remove(this.RegionBusquedaMoneda as UIElement);
                this.RegionBusquedaMoneda = null;
                if (e.Moneda != null)
                {
                    this.Filtro.Moneda = e.Moneda;
                    this.RefreshLookUpMoneda();
                    if (this.Source != null)
                    {
                        this.Source.Load(this.Filtro);
                    }
                }
            }
        }

        void RegionBusquedaMoneda_OnClosed(object sender, EventArgs e)
        {
            if (this.RegionBusquedaMoneda != null)
            {
                this.RegionBusquedaMoneda.OnClosed -= new EventHandler(RegionBusquedaMoneda_OnClosed);
                this.RegionBusquedaMoneda.OnMonedaSeleccionada -= new EventHandler<MonedaSeleccionadaEventArgs>(RegionBusquedaMoneda_OnMonedaSeleccionada);
                this.FrameVentasMedioPago.Visibility = Visibility.Visible;
                this.CanvasRoot.Children.Remove(this.RegionBusquedaMoneda as UIElement);
                this.RegionBusquedaMoneda = null;
            }
        }

        /// <summary>
        /// The caption falls back to an empty string when there is no filter, no currency or a null
        /// description.
        /// </summary>
        void RefreshLookUpMoneda()
        {
            if (this.Filtro != null && this.Filtro.Moneda != null)
            {
                this.lookUpMoneda.Caption = this.Filtro.Moneda.Descripcion == null ? "" : this.Filtro.Moneda.Descripcion;
            }
            else
            {
                this.lookUpMoneda.Caption = "";
            }
        }

        /// <summary>
        /// Assumes Initialize has run, since Filtro and Source are used here without null checks.
        /// </summary>
        void chkModoTraining_Click(object sender, RoutedEventArgs e)
        {
            this.Filtro.ModoTraining = this.chkModoTraining.IsChecked.Value;
            this.Source.Load(this.Filtro);
        }

        /// <summary>
        /// Builds the report from the currently loaded source, passing 1000 and the
        /// default-report-printer flag straight to InformeVentaMedioPago. Only one preview can be
        /// open at a time.
        /// </summary>
        void btVerInforme_Click(object sender, RoutedEventArgs e)
        {
            if (this.RegionInformeEstadistica == null)
            {
                this.RegionInformeEstadistica = new RegionInformeEstadistica();
                this.RegionInformeEstadistica.OnClosed += new EventHandler<EventArgs>(RegionInformeEstadistica_OnClosed);
                this.FrameVentasMedioPago.Visibility = Visibility.Hidden;
                this.CanvasRoot.Children.Add(this.RegionInformeEstadistica as UIElement);
                IInformeEstadistica informe = new InformeVentaMedioPago(this.Source, 1000, Base.Dispositivos.ExternalPrinterConfiguration.IsDefaultReportPrinter);
                this.RegionInformeEstadistica.ShowPreview(informe, Strings.Get("sVentasPorMedioPago"));
            }
        }

        /// <summary>
        /// Removing the preview and clearing the reference lets the next click create a fresh
        /// preview.
        /// </summary>
        void RegionInformeEstadistica_OnClosed(object sender, EventArgs e)
        {
            if (this.RegionInformeEstadistica != null)
            {
                this.CanvasRoot.Children.Remove(this.RegionInformeEstadistica as UIElement);
                this.FrameVentasMedioPago.Visibility = Visibility.Visible;
                this.RegionInformeEstadistica.OnClosed -= new EventHandler<EventArgs>(RegionInformeEstadistica_OnClosed);
                this.RegionInformeEstadistica = null;
            }
        }
    }
}
