/*
 * Shows a list of per-seller hours, sales amount and sales per hour in a list box, with a totals
 * row and header buttons that re-sort the list. SetDataSource binds the list box to the source and
 * subscribes to its SourceChanged event. Each change refreshes the total labels from Source.Total,
 * or blanks them when the source or its total is null. Sort clicks do nothing until a
 * SourceControlPresencia has been set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Model.Estadistica;
using DRADEVO.Recursos;
using DRADEVO.Base;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;

namespace DRADEVO.Modules.Estadistica
{
    public partial class PanelListBoxEstadisticaControlPresencia : UserControl, IPanelListBox
    {
        public PanelListBoxEstadisticaControlPresencia()
        {
            // InitializeComponent must run first, because the button and panel fields it creates
            // are null until then.
            InitializeComponent();
            btCodigo.Click += new RoutedEventHandler(btCodigo_Click);
            btHoras.Click += new RoutedEventHandler(btHoras_Click);
            btImporteVentas.Click += new RoutedEventHandler(btImporteVentas_Click);
            btPorcentaje.Click += new RoutedEventHandler(btPorcentaje_Click);
            btVendedor.Click += new RoutedEventHandler(btVendedor_Click);
            btVentasPorHora.Click += new RoutedEventHandler(btVentasPorHora_Click);

            btCodigo.Content = Strings.Get("sCodigo");
            btVendedor.Content = Strings.Get("sVendedor");
            btHoras.Content = Strings.Get("sHoras");
            btImporteVentas.Content = Strings.Get("sImporte");
            btVentasPorHora.Content = Strings.Get("sVentasPorHora");
            tbTotales.Text = Strings.Get("sTotales");
        }

        /// <summary>
        /// Stays null until SetDataSource gets a SourceControlPresencia; any other source type also
        /// leaves it null, because the cast uses "as".
        /// </summary>
        private SourceControlPresencia Source { get; set; }

        private void btVentasPorHora_Click(object sender, RoutedEventArgs e)
        {
            // All sort handlers share this guard, so a click before a source is set has no effect.
            if (Source != null)
            {
                Source.Sort(SortType.porVentasPorHora);
            }
        }

        private void btVendedor_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                // The seller column sorts by description rather than by a seller-specific key.
                Source.Sort(SortType.porDescripcion);
            }
        }

        private void btPorcentaje_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SortType.porPorcentaje);
            }
        }

        private void btImporteVentas_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SortType.porImporte);
            }
        }

        private void btHoras_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SortType.porTiempoVenta);
            }
        }

        private void btCodigo_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SortType.porCodigo);
            }
        }

        #region IPanelListBox Members

        public void SetDataSource(DRADEVO.Base.IVirtualSource source)
        {
            // Unsubscribing the old source first stops it from updating these totals after it is
            // replaced; the new delegate removes the earlier one because delegates compare by
            // target and method.
            if (Source != null)
                Source.SourceChanged -= new EventHandler<SourceChangedEventArgs>(Source_SourceChanged);
            Source = source as SourceControlPresencia;
            // Binding a null Source clears the list when the given source is not a
            // SourceControlPresencia.
            ListBoxControlPresencia.ItemsSource = Source;
            if (Source != null)
                Source.SourceChanged += new EventHandler<SourceChangedEventArgs>(Source_SourceChanged);
        }

        /// <summary>
        /// Totals refresh only when SourceChanged is raised, so right after SetDataSource they keep
        /// their previous text.
        /// </summary>
        void Source_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            if (Source!=null && Source.Total != null)
            {
                PanelTotalHoras.Content = Source.Total.LabelTiempoVenta;
                PanelTotalImporteVentas.Content = Source.Total.LabelImporte;
                PanelTotalVentasPorHora.Content = Source.Total.LabelImportePorHora;
            }
            else
            {
                // Blanking the labels keeps old totals from showing when there is no source or no
                // total.
                PanelTotalHoras.Content = "";
                PanelTotalImporteVentas.Content = "";
                PanelTotalVentasPorHora.Content = "";
            }
            
        }

        #endregion
    }
}
