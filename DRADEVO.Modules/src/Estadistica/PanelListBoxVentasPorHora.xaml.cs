using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
using DRADEVO.Model.Estadistica;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Estadistica
{
    /// <summary>
    /// Panel de consulta de las ventas por horas de operaciones finalizadas
    /// </summary> 
    public partial class PanelListBoxVentasPorHora : UserControl, IPanelListBox
    {
        /// <summary>
        /// Constructor por defecto 
        /// </summary>
        public PanelListBoxVentasPorHora()
        {
            // Handlers are attached once here. btPorcentaje gets no text from Strings.
            InitializeComponent();

            this.btHora.Click += new RoutedEventHandler(btHora_Click);
            this.btImporte.Click += new RoutedEventHandler(btImporte_Click);
            this.btOperaciones.Click += new RoutedEventHandler(btOperaciones_Click);
            this.btPeso.Click += new RoutedEventHandler(btPeso_Click);
            this.btPorcentaje.Click += new RoutedEventHandler(btPorcentaje_Click);
            this.btUnidades.Click += new RoutedEventHandler(btUnidades_Click);

            this.btHora.Content = Strings.Get("sHora");
            this.btImporte.Content = Strings.Get("sImporte");
            this.btOperaciones.Content = Strings.Get("sOperaciones");
            this.btPeso.Content = Strings.Get("sPeso");
            this.btUnidades.Content = Strings.Get("sUnidades"); 
        }

        /// <summary>
        /// Propiedad sobre la que se realiza el Bind
        /// </summary>
        SourceVentasBase Source { set; get; }

        /// <summary>
        /// Ordena el listado por unidades
        /// </summary>
        /// <param name="sender">Objeto que envia el evento</param>
        /// <param name="e">Parámetro del evento</param>
        private void btUnidades_Click(object sender, RoutedEventArgs e)
        {
            // Sorting is skipped until a source of the expected type has been set.
            if(Source != null)
            {
                Source.Sort(SortType.porUnidades);
            }
        }

        /// <summary>
        /// Ordena el listado por porcentaje
        /// </summary>
        /// <param name="sender">Objeto que envia el evento</param>
        /// <param name="e">Parámetro del evento</param>
        private void btPorcentaje_Click(object sender, RoutedEventArgs e)
        {
            if(Source != null)
            {
                Source.Sort(SortType.porPorcentaje);
            }
        }

        /// <summary>
        /// Ordena el listado por peso
        /// </summary>
        /// <param name="sender">Objeto que envia el evento</param>
        /// <param name="e">Parámetro del evento</param>
        private void btPeso_Click(object sender, RoutedEventArgs e)
        {
            if(Source != null)
            {
                Source.Sort(SortType.porPeso);
            }
        }

        /// <summary>
        /// Ordena el listado por operaciones
        /// </summary>
        /// <param name="sender">Objeto que envia el evento</param>
        /// <param name="e">Parámetro del evento</param>
        private void btOperaciones_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SortType.porOperaciones);
            }
        }

        /// <summary>
        /// Ordena el listado por Importe
        /// </summary>
        /// <param name="sender">Objeto que envia el evento</param>
        /// <param name="e">Parámetro del evento</param>
        private void btImporte_Click(object sender, RoutedEventArgs e)
        {
            if(Source != null)
            {
                Source.Sort(SortType.porImporte);
            }
        }

        /// <summary>
        /// Ordena el listado por hora
        /// </summary>
        /// <param name="sender">Objeto que envia el evento</param>
        /// <param name="e">Parámetro del evento</param>
        private void btHora_Click(object sender, RoutedEventArgs e)
        {
            if(Source != null)
            {
                Source.Sort(SortType.porHora);
            }
        }

        /// <summary>
        /// Asigna la IVirtualSource al panel
        /// </summary>
        /// <param name="source">Datos del listado</param>
        public void SetDataSource(IVirtualSource source)
        {
            // The old source is unhooked before it is replaced, so it cannot keep updating the
            // totals of this panel.
            if(this.Source != null)
            {
                ((VirtualSource)this.Source).SourceChanged -= new System.EventHandler<SourceChangedEventArgs>(Source_SourceChanged);
            }

            // The list is bound even when the cast fails, so it is cleared when the source is not
            // a SourceVentasBase.
            this.Source = source as SourceVentasBase;
            this.ListBoxVentasHora.ItemsSource = this.Source;

            // The cast to VirtualSource assumes every SourceVentasBase derives from it, and it
            // throws otherwise.
            if(this.Source != null)
            {
                ((VirtualSource)this.Source).SourceChanged += new System.EventHandler<SourceChangedEventArgs>(Source_SourceChanged);
            }
        }

        /// <summary>
        /// Evento de cambio del Source
        /// </summary>
        /// <param name="sender">Objeto que dispara el evento</param>
        /// <param name="e">Datos del evento</param>
        private void Source_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            // The totals are recomputed on every source change. Without a source or a Total, the
            // four total cells are emptied, not left stale.
            if(this.Source != null && this.Source.Total != null)
            {
                this.PanelTotalImporte.Content = Source.Total.LabelImporte;
                this.PanelTotalOperaciones.Content = Source.Total.LabelOperaciones;
                this.PanelTotalPeso.Content = Source.Total.LabelPeso;
                this.PanelTotalUnidades.Content = Source.Total.LabelUnidades;
            }
            else
            {
                this.PanelTotalImporte.Content = @"";
                this.PanelTotalOperaciones.Content = @"";
                this.PanelTotalPeso.Content = @"";
                this.PanelTotalUnidades.Content = @"";
            }
        }
    }
}
