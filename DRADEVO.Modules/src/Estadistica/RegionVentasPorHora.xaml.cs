/*
 * Shows a statistics list fed by a SourceVentasPorHora and lets the user narrow it by date period,
 * document types, scale number and training mode, and choose the minute interval. Initialize
 * creates the Source and the Filtro that every handler works on, so it must run before the
 * handlers fire. Most filter changes follow the same sequence: update Filtro, clear the Source,
 * disable both selectors, then call Load. When the Source raises SourceChanged, the selectors are
 * enabled again. The current Source is also what GenerarInforme passes to the printable report.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
using DRADEVO.Entities;
using DRADEVO.Model.Estadistica;
using DRADEVO.Controls;

namespace DRADEVO.Modules.Estadistica
{
    /// <summary>
    /// Interaction logic for RegionVentasPorHora.xaml
    /// </summary>
    public partial class RegionVentasPorHora : RegionVentasBase, IRegionEstadistica
    {
        #region Constructors
        /// <summary>
        /// Event wiring and the interval choices are set up once here. Initialize can run many
        /// times afterwards without adding these handlers again.
        /// </summary>
        public RegionVentasPorHora()
        {
            InitializeComponent();

            this.SelectorFecha.OnPeriodoChanged += new EventHandler<PeriodoSelectedEventArgs>(SelectorFecha_OnPeriodoChanged);
            this.SelectorTipoDocumento.OnTiposDocumentoSeleccionados += new EventHandler<TiposDocumentoSeleccionadosEventArgs>(SelectorTipoDocumento_OnTiposDocumentoSeleccionados);
            BalloonEntradaNumerica.NumeroSeleccionado += new NumeroSeleccionadoEventHandler(BalloonEntradaNumerica_NumeroSeleccionado);
            CheckVerVentasModoTraining.Click += new RoutedEventHandler(CheckVerVentasModoTraining_Click);
            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            
            // Each Comando Id is a minute count (15, 30 or 60), and listBoxIntervalos_ItemSelected
            // copies it into Source.IntervaloMinutos. Each label is the number, a space and the
            // lowercased localized "sMinutos" text.
            List<Comando> lstIntervalos = new List<Comando>();
            lstIntervalos.Add(new Comando(15, "15 " + Recursos.Strings.Get("sMinutos").ToLower()));
            lstIntervalos.Add(new Comando(30, "30 " + Recursos.Strings.Get("sMinutos").ToLower()));
            lstIntervalos.Add(new Comando(60, "60 " + Recursos.Strings.Get("sMinutos").ToLower()));
            this.listBoxIntervalos.ItemsSource = lstIntervalos;
            this.listBoxIntervalos.ItemSelected += new ItemSelectedEventHandler(listBoxIntervalos_ItemSelected);

            this.BarraTitulo.Titulo = Recursos.Strings.Get("sVentasPorHora");
            tbFiltroBalanza.Text = Recursos.Strings.Get("sBalanza");
            BalloonEntradaNumerica.Caption = Recursos.Strings.Get("sNumeroBalanza");
            tbIntervaloMinutos.Text = Recursos.Strings.Get("sIntervalo");
            tbSeleccioneIntervalo.Text = Recursos.Strings.Get("sSeleccioneIntervalo");
        }

        #endregion

        #region Public properties
        public override Canvas Root
        {
            get
            {
                return root;
            }
        }
        #endregion

        #region Private properties

        /// <summary>
        /// Creates a PanelListBoxVentasPorHora on first access and keeps it in panelListBox, so
        /// every later access returns the same panel that Initialize bound to the Source.
        /// </summary>
        protected override IPanelListBox PanelListBox
        {
            get
            {
                if (this.panelListBox == null)
                    this.panelListBox = new PanelListBoxVentasPorHora();
                return panelListBox;
            }
        }

        private SourceVentasPorHora Source { get; set; }
        private FiltroVentasPorEntidad Filtro { get; set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Builds a fresh Source and a default filter: today to today, training mode off, document
        /// types 0 to 3. It then loads the data and resets the balanza and interval captions and
        /// both balloons.
        /// </summary>
        public override void Initialize()
        {
            // The handler is detached from the previous Source before it is replaced, so the
            // discarded source can no longer re-enable the selectors.
            if (this.Source != null)
                Source.SourceChanged -= Source_SourceChanged;
            this.Source = new SourceVentasPorHora();
            Source.SourceChanged += new EventHandler<SourceChangedEventArgs>(Source_SourceChanged);
            this.Filtro = new FiltroVentasPorEntidad(DateTime.Today, DateTime.Today);
            Filtro.ModoTraining = false;
            Filtro.TiposDocumento.Add(0);
            Filtro.TiposDocumento.Add(1);
            Filtro.TiposDocumento.Add(2);
            Filtro.TiposDocumento.Add(3);

            this.SelectorTipoDocumento.SeleccionarTipoDocumento(true);
            this.SelectorFecha.Initialize();
            this.PanelListBox.SetDataSource(Source);

            CheckVerVentasModoTraining.IsChecked = Filtro.ModoTraining;

            // The selectors stay disabled while the load runs. Source_SourceChanged turns them
            // back on, which stops a second filter change from arriving mid-load.
            this.SelectorFecha.SetEnabled(false);
            this.SelectorTipoDocumento.SetEnabled(false);

            this.Source.Load(Filtro);
            this.RefreshLookUpBalanza();
            RefreshLookUpIntervalo();
            BalloonSeleccionIntervalo.Hide();
            BalloonEntradaNumerica.Hide();

        }

        /// <summary>
        /// Only flags a query that is still running as cancelled. When the Source is idle or
        /// missing, closing does nothing here.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (this.Source != null && this.Source.IsExecutingConsulta)
            {
                Source.IsCancelled = true;
            }
        }

        /// <summary>
        /// Replaces the whole document-type list with the new selection instead of merging it. A
        /// null list, or no Source or Filtro yet, ignores the event.
        /// </summary>
        private void SelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e)
        {
            if (this.Source != null && this.Filtro != null && e.TiposDocumento != null)
            {
                this.Filtro.TiposDocumento.Clear();
                this.Filtro.TiposDocumento.AddRange(e.TiposDocumento);
                this.Source.Clear();
                this.SelectorTipoDocumento.SetEnabled(false);
                this.SelectorFecha.SetEnabled(false);
                this.Source.Load(Filtro);
            }
        }

        /// <summary>
        /// A cancelled period pick leaves the filter and the loaded data untouched.
        /// </summary>
        private void SelectorFecha_OnPeriodoChanged(object sender, PeriodoSelectedEventArgs e)
        {
            if (!e.Cancelled && this.Filtro != null && this.Source != null)
            {
                this.Filtro.FechaInicio = e.FechaInicio;
                this.Filtro.FechaFin = e.FechaFin;
                this.Source.Clear();
                this.SelectorTipoDocumento.SetEnabled(false);
                this.SelectorFecha.SetEnabled(false);
                this.Source.Load(Filtro);
            }
        }

        /// <summary>
        /// The caption shows the filtered scale number, for example "7" for Balanza.Numero 7. It
        /// shows the localized "sTodas" text when no scale filter is set.
        /// </summary>
        private void RefreshLookUpBalanza()
        {
            if (this.Filtro != null && this.Filtro.Balanza != null)
                this.lookUpFiltroBalanza.Caption = this.Filtro.Balanza.Numero.ToString();
            else
                this.lookUpFiltroBalanza.Caption = Recursos.Strings.Get("sTodas");
        }

        /// <summary>
        /// The two balloons share the panel, so opening the numeric entry closes the interval
        /// picker first.
        /// </summary>
        private void lookUpFiltroBalanza_Click(object sender, EventArgs e)
        {
            BalloonSeleccionIntervalo.Hide();
            BalloonEntradaNumerica.ShowInput();
        }

        /// <summary>
        /// Closes both balloons, clears the scale filter and reloads. The reload only happens when
        /// a Source exists.
        /// </summary>
        private void btQuitarFiltroBalanza_Click(object sender, RoutedEventArgs e)
        {
            BalloonEntradaNumerica.Hide();
            BalloonSeleccionIntervalo.Hide();

            if (this.Filtro != null)
            {
                this.Filtro.Balanza = null;
                this.RefreshLookUpBalanza();
                if (this.Source != null)
                {
                    Source.Clear();
                    this.SelectorTipoDocumento.SetEnabled(false);
                    this.SelectorFecha.SetEnabled(false);
                    this.Source.Load(Filtro);
                }
            }
        }

        /// <summary>
        /// A value of 0 or less removes the scale filter, the same as btQuitarFiltroBalanza_Click.
        /// A positive value, for example 12, filters on a new Balanza with Numero 12.
        /// </summary>
        private void BalloonEntradaNumerica_NumeroSeleccionado(object sender, NumeroSeleccionadoEventArgs e)
        {
            if (this.Filtro != null)
            {
                int periferico = (int)e.Value;
                if (periferico > 0)
                {
                    Filtro.Balanza = new Balanza() { Numero = periferico };
                }
                else
                {
                    Filtro.Balanza = null;
                }
                this.RefreshLookUpBalanza();
                if (this.Source != null)
                {
                    this.Source.Clear();
                    this.SelectorTipoDocumento.SetEnabled(false);
                    this.SelectorFecha.SetEnabled(false);
                    this.Source.Load(Filtro);
                }
            }
        }

        /// <summary>
        /// Reloads with the new training flag but, unlike the other filter handlers, neither clears
        /// the Source nor disables the selectors first. It needs Filtro and Source from Initialize.
        /// </summary>
        void CheckVerVentasModoTraining_Click(object sender, RoutedEventArgs e)
        {
            Filtro.ModoTraining = CheckVerVentasModoTraining.IsChecked.Value;
            Source.Load(Filtro);
        }

        /// <summary>
        /// Undoes the SetEnabled(false) calls that come before each Load.
        /// </summary>
        void Source_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            this.SelectorFecha.SetEnabled(true);
            this.SelectorTipoDocumento.SetEnabled(true);
        }

        private void lookUpFiltroIntervaloMinutos_Click(object sender, EventArgs e)
        {
            BalloonEntradaNumerica.Hide();
            BalloonSeleccionIntervalo.Show();
        }

        /// <summary>
        /// Only changes Source.IntervaloMinutos and the caption, and issues no Load. A value that
        /// is not a Comando leaves the interval as it was but still closes the balloon.
        /// </summary>
        void listBoxIntervalos_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            var comando = e.Value as Comando;
            if (comando != null)
                Source.IntervaloMinutos = comando.Id;
            BalloonSeleccionIntervalo.Hide();
            this.RefreshLookUpIntervalo();
        }

        /// <summary>
        /// With IntervaloMinutos 30 the caption becomes "30 " followed by the lowercased localized
        /// minutes text. The caption is empty when there is no Source or the interval is 0 or less.
        /// </summary>
        private void RefreshLookUpIntervalo()
        {
            var statusIntervalo = "";
            if (this.Source != null && this.Source.IntervaloMinutos > 0)
            {
                statusIntervalo = this.Source.IntervaloMinutos.ToString() + " " + Recursos.Strings.Get("sMinutos").ToLower();
            }
            lookUpFiltroIntervaloMinutos.Caption = statusIntervalo;
        }
        /// <summary>
        /// Builds the report from the Source as it is currently loaded. The title uses the same
        /// resource key as the title bar.
        /// </summary>
        public override IInformeEstadistica GenerarInforme(out string tituloInforme)
        {
            tituloInforme = Recursos.Strings.Get("sVentasPorHora");
            var informe = new InformeVentaHora(this.Source, 1000, DRADEVO.Base.Dispositivos.ExternalPrinterConfiguration.IsDefaultReportPrinter);
            return informe;
        }
        #endregion
    }
}
