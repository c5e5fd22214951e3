/*
 * Shows an IVirtualSource in a list box with column header buttons and a totals row. When the
 * source is a SourceAbonosArticulo, each header button sorts it by its column, and every
 * SourceChanged event refreshes the unit, weight and amount totals from its Total. Any other
 * source is listed but cannot be sorted, and its totals stay blank.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
using DRADEVO.Model.Estadistica;
using DRADEVO.Recursos;
using DRADEVO.Utils;
using DRADEVO.Controls;

namespace DRADEVO.Modules.Estadistica
{
    public partial class PanelListBoxAbonosArticulo : UserControl, IPanelListBox
    {
        public PanelListBoxAbonosArticulo()
        {
            InitializeComponent();

            btCodigo.Click += new RoutedEventHandler(btCodigo_Click);
            btDescripcion.Click += new RoutedEventHandler(btDescripcion_Click);
            btUnidades.Click += new RoutedEventHandler(btUnidades_Click);
            btPeso.Click += new RoutedEventHandler(btPeso_Click);
            btImporte.Click += new RoutedEventHandler(btImporte_Click);

            btCodigo.Content = Strings.Get("sCodigo");
            btDescripcion.Content = Strings.Get("sDescripcion");
            btUnidades.Content = Strings.Get("sUnidades");
            btPeso.Content = Strings.Get("sPeso");
            btImporte.Content = Strings.Get("sImporte");

        }

        /// <summary>
        /// Null when no source is set or when the given source is another IVirtualSource type; in
        /// that case the header buttons do nothing.
        /// </summary>
        private SourceAbonosArticulo Source { get; set; }

        /// <summary>
        /// Each header button sorts by its own key, and the sorting itself is done by the source.
        /// </summary>
        private void btImporte_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SortType.porImporte);
            }
        }

        private void btPeso_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SortType.porPeso);
            }
        }

        private void btUnidades_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SortType.porUnidades);
            }
        }

        private void btDescripcion_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SortType.porDescripcion);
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

        /// <summary>
        /// Removing the handler from the incoming source before adding it keeps a single
        /// subscription when the same source is passed again. A null source empties the list and
        /// sets Source to null.
        /// </summary>
        public void SetDataSource(IVirtualSource source)
        {
            if (source != null)
            {
                source.SourceChanged -= new EventHandler<SourceChangedEventArgs>(source_SourceChanged);
            }

            ListBox.ItemsSource = source;

            Source = source as SourceAbonosArticulo;

            if (source != null)
            {
                source.SourceChanged += new EventHandler<SourceChangedEventArgs>(source_SourceChanged);
            }

        }

        private void source_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            // Totals show only when a Total exists; otherwise all three labels are cleared rather
            // than left with old values.
            if(Source != null && Source.Total != null)
            {
                PanelTotalImporte.Content = Source.Total.LabelImporte;
                PanelTotalPeso.Content = Source.Total.LabelPeso;
                PanelTotalUnidades.Content = Source.Total.LabelUnidades;
            }
            else
            {
                PanelTotalImporte.Content = "";
                PanelTotalPeso.Content = "";
                PanelTotalUnidades.Content = "";      
            }
        }

        #endregion
    }
}
