using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DRADEVO.Entities;
using DRADEVO.Base;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
using DRADEVO.Model.Estadistica;
using DRADEVO.Controls;
using DRADEVO.Base.Dispositivos;

namespace DRADEVO.Modules.Estadistica
{
    /// <summary>
    /// Lógica de interacción para RegionVentasPorFecha.xaml
    /// </summary>
    public partial class RegionVentasPorFecha : RegionVentasBase, IRegionEstadistica
    {
        #region atributos

        #endregion

        #region propiedades

        public override Canvas Root
        {
            get { return root; }
        }

        protected override IPanelListBox PanelListBox
        {
            get
            {
                if (panelListBox == null)
                {
                    panelListBox = new PanelListBoxVentasPorFecha();
                }
                return panelListBox;
            }
        }

        private SourceVentaPorFecha Source
        {
            get;
            set;
        }

        private FiltroVentasPorEntidad Filtro
        {
            get;
            set;
        }

        #endregion

        #region métodos

        public RegionVentasPorFecha()
            : base()
        {
            InitializeComponent();

            // inicializo los manejadores de eventos de los controles de esta región
            this.BalloonEntradaNumerica.NumeroSeleccionado += new NumeroSeleccionadoEventHandler(BalloonEntradaNumerica_NumeroSeleccionado);
            this.SelectorFecha.OnPeriodoChanged += new EventHandler<PeriodoSelectedEventArgs>(SelectorFecha_OnPeriodoChanged);
            this.SelectorTipoDocumento.OnTiposDocumentoSeleccionados += new EventHandler<TiposDocumentoSeleccionadosEventArgs>(SelectorTipoDocumento_OnTiposDocumentoSeleccionados);
            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            this.CheckVerVentasModoTraining.Click += new RoutedEventHandler(CheckVerVentasModoTraining_Click);

            // inicializo los textos estáticos de los controles de esta región
            this.BarraTitulo.Titulo = Recursos.Strings.Get("sVentasPorFecha");
            this.tbFiltroBalanza.Text = Recursos.Strings.Get("sBalanza");
            BalloonEntradaNumerica.Caption = Recursos.Strings.Get("sNumeroBalanza");
        }

        public override void Initialize()
        {
            // reinicio los manejadores de eventos del datasource si corresponde
            if (Source != null)
            {
                // The handler is detached from the previous source before a new one is built, so a
                // region initialized again stops reacting to the old source's events.
                Source.SourceChanged -= new EventHandler<SourceChangedEventArgs>(Source_SourceChanged);
            }

            // inicializo el datasource y los manejadores de eventales producidos sobre el datasource
            this.Source = new SourceVentaPorFecha();
            this.Source.SourceChanged += new EventHandler<SourceChangedEventArgs>(Source_SourceChanged);

            // creo el filtro de consulta inicializándolo con valores del día de hoy
            Filtro = new FiltroVentasPorEntidad(DateTime.Today, DateTime.Today);
            Filtro.ModoTraining = false;
            // The query starts with all four document types, codes 0 to 3, selected.
            Filtro.TiposDocumento.Add(0);
            Filtro.TiposDocumento.Add(1);
            Filtro.TiposDocumento.Add(2);
            Filtro.TiposDocumento.Add(3);

            // selecciono por defecto la opción de bonos en el selector de tipos de documento
            SelectorTipoDocumento.SeleccionarTipoDocumento(true);

            // inicializo controles de esta región
            SelectorFecha.Initialize();
            // This runs after the filter is rebuilt with no scale, so the lookup always shows the
            // "all" text after initialization.
            RefreshLookUpBalanza();

            // desabilito controles hasta obtener los primeros datos de ventas existentes
            SelectorFecha.SetEnabled(false);
            // The date and document type selectors stay locked until Source_SourceChanged fires,
            // which re-enables them after the load.
            SelectorTipoDocumento.SetEnabled(false);

            // asigno el datasource al control de vista de datos (lista)
            PanelListBox.SetDataSource(Source);

            // actualizo el check de ventas en modo training
            CheckVerVentasModoTraining.IsChecked = Filtro.ModoTraining;

            // inicio la carga de datos
            Source.Load(Filtro);
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (Source != null)
            {
                if (Source.IsExecutingConsulta)
                {
                    // Closing the region only raises the cancel flag on a running query; the
                    // source is not cleared or detached here.
                    Source.IsCancelled = true;
                }
            }
        }

        private void SelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e)
        {
            // The whole block is skipped until Initialize has created Source and Filtro, so events
            // fired before that change nothing.
            if (Source != null && Filtro != null && e.TiposDocumento != null)
            {
                // reinicio datos en controles
                this.Filtro.TiposDocumento.Clear();
                // The previous selection is replaced rather than merged, so the filter holds
                // exactly the types in the event.
                this.Filtro.TiposDocumento.AddRange(e.TiposDocumento);
                Source.Clear();

                // bloqueo la interación del usuario con los controles de filtro hasta que termine la carga
                SelectorFecha.SetEnabled(false);
                SelectorTipoDocumento.SetEnabled(false);

                // cargo datos de nuevo según nuevo filtro
                Source.Load(Filtro);
            }
        }

        private void SelectorFecha_OnPeriodoChanged(object sender, PeriodoSelectedEventArgs e)
        {
            // A cancelled period pick leaves the filter and the loaded data untouched.
            if (!e.Cancelled && Filtro != null && Source != null)
            {
                // actualizo datos de filtro
                this.Filtro.FechaInicio = e.FechaInicio;
                this.Filtro.FechaFin = e.FechaFin;

                // reinicio datos en controles
                Source.Clear();

                // bloqueo la interación del usuario con los controles de filtro hasta que termine la carga
                SelectorFecha.SetEnabled(false);
                SelectorTipoDocumento.SetEnabled(false);

                // cargo datos de nuevo según nuevo filtro
                Source.Load(Filtro);
            }
        }

        /// <summary>
        /// This handler exists to re-enable the filter controls locked before each Load.
        /// </summary>
        private void Source_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            SelectorFecha.SetEnabled(true);
            SelectorTipoDocumento.SetEnabled(true);
        }

        private void RefreshLookUpBalanza()
        {
            if (Filtro != null && Filtro.Balanza != null)
            {
                // A selected scale shows its number in the lookup; with no scale the lookup shows
                // the "all" text.
                this.lookUpFiltroBalanza.Caption = Filtro.Balanza.Numero.ToString();
            }
            else
            {
                this.lookUpFiltroBalanza.Caption = Recursos.Strings.Get("sTodas");
            }
        }

        private void lookUpFiltroBalanza_Click(object sender, EventArgs e)
        {
            BalloonEntradaNumerica.ShowInput();
        }

        private void btQuitarFiltroBalanza_Click(object sender, RoutedEventArgs e)
        {
            // The numeric input balloon is hidden first so a pending entry cannot set a scale
            // after the filter was cleared.
            BalloonEntradaNumerica.Hide();
            if (Filtro != null)
            {
                Filtro.Balanza = null;
                RefreshLookUpBalanza();
                if (Source != null)
                {
                    Source.Clear();

                    // bloqueo la interación del usuario con los controles de filtro hasta que termine la carga
                    SelectorFecha.SetEnabled(false);
                    SelectorTipoDocumento.SetEnabled(false);

                    Source.Load(Filtro);
                }
            }
        }

        private void BalloonEntradaNumerica_NumeroSeleccionado(object sender, NumeroSeleccionadoEventArgs e)
        {
            if (Filtro != null)
            {
                // The entered value is cast to int, which drops any fraction; zero or a negative
                // number means every scale and removes the filter.
                int numero = (int)e.Value;
                if (numero > 0)
                {
                    Filtro.Balanza = new Balanza() { Numero = numero };
                }
                else
                {
                    Filtro.Balanza = null;
                }

                RefreshLookUpBalanza();

                if (Source != null)
                {
                    // no es necesario bloquear los controles de selección de fecha y tipo de documento
                    // porque no se limpian datos del datasource

                    Source.Load(Filtro);
                }
            }
        }

        private void CheckVerVentasModoTraining_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other handlers, this one does not check Filtro or Source, so it relies on
            // Initialize having run first.
            Filtro.ModoTraining = CheckVerVentasModoTraining.IsChecked.Value;
            // Here the source is not cleared and the selectors are not locked before loading.
            Source.Load(Filtro);
        }

        public override IInformeEstadistica GenerarInforme(out string tituloInforme)
        {
            tituloInforme = Recursos.Strings.Get("sVentasPorFecha");
            // The report is built from the currently loaded source, so it shows the active filter
            // and sort order.
            IInformeEstadistica informe = new InformeVentaFecha(Source, 1000, ExternalPrinterConfiguration.IsDefaultReportPrinter);
            return informe;
        }

        #endregion

    }
}
