/*
 * Shows a list of sales statistics with sortable column headers and a totals row, with button
 * captions taken from localized string resources. SetDataSource supplies the list items and the
 * source object that the header buttons sort. Each header button asks that source to re-sort by
 * its column. The totals labels are refreshed whenever the source raises SourceChanged, and are
 * set to empty strings when there is no source or no Total.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using DRADEVO.Model.Estadistica;
using DRADEVO.Base;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;

namespace DRADEVO.Modules.Estadistica
{
    /// <summary>
    /// Lógica de interacción para PanelListBox.xaml
    /// </summary>
    public partial class PanelListBox : UserControl, IPanelListBox
    {
        #region atributos

        /// <summary>
        /// Holds the source passed to SetDataSource, cast to SourceVentasBase; it is null when the
        /// given source is not of that type, even though the list still shows it.
        /// </summary>
        private SourceVentasBase source;

        #endregion

        #region métodos

        public PanelListBox()
        {
            InitializeComponent();

            // inicializo controles de esta clase
            btCodigo.Content = Recursos.Strings.Get("sCodigo");
            btDescripcion.Content = Recursos.Strings.Get("sDescripcion");
            btOperaciones.Content = Recursos.Strings.Get("sOperaciones");
            btUnidades.Content = Recursos.Strings.Get("sUnidades");
            btPeso.Content = Recursos.Strings.Get("sPeso");
            btImporte.Content = Recursos.Strings.Get("sImporte");
            tbTotales.Text = Recursos.Strings.Get("sTotales");
            btCodigo.Click += new RoutedEventHandler(btCodigo_Click);
            btOperaciones.Click += new RoutedEventHandler(btOperaciones_Click);
            btDescripcion.Click += new RoutedEventHandler(btDescripcion_Click);
            btImporte.Click += new RoutedEventHandler(btImporte_Click);
            btUnidades.Click += new RoutedEventHandler(btUnidades_Click);
            btPeso.Click += new RoutedEventHandler(btPeso_Click);
            btGrafica.Click += new RoutedEventHandler(btGrafica_Click);
        }

        public void SetNumeroFilas(int numeroFilas)
        {
            // Each row is given a fixed height of 33, so 10 rows gives a list height of 330; the
            // paginator gets the same height so the two stay aligned.
            ListBox.Height = numeroFilas * 33;
            paginador.Height = numeroFilas * 33;
        }

        private void btOperaciones_Click(object sender, RoutedEventArgs e)
        {
            source.Sort(SortType.porOperaciones);
        }

        private void btUnidades_Click(object sender, RoutedEventArgs e)
        {
            source.Sort(SortType.porUnidades);
        }

        private void btPeso_Click(object sender, RoutedEventArgs e)
        {
            source.Sort(SortType.porPeso);
        }

        private void btImporte_Click(object sender, RoutedEventArgs e)
        {
            source.Sort(SortType.porImporte);
        }

        private void btCodigo_Click(object sender, RoutedEventArgs e)
        {
            source.Sort(SortType.porCodigo);
        }

        private void btDescripcion_Click(object sender, RoutedEventArgs e)
        {
            source.Sort(SortType.porDescripcion);
        }

        private void btGrafica_Click(object sender, RoutedEventArgs e)
        {
            // The chart button sorts by percentage rather than by a column of its own.
            source.Sort(SortType.porPorcentaje);
        }

        public void SetDataSource(IVirtualSource source)
        {
            if (this.source != null)
            {
                // Unhooks the previous source so that its later changes no longer overwrite this
                // panel's totals; a new delegate on the same method and target is equal to the
                // original, so removal works.
                this.source.SourceChanged -= new EventHandler<SourceChangedEventArgs>(source_SourceChanged);
            }
            this.source = source as SourceVentasBase;
            // The list is bound to the parameter itself, not to the cast field, so a source of
            // another type is still listed but gets no totals handling.
            ListBox.ItemsSource = source;
            if (this.source != null) 
            {
                this.source.SourceChanged += new EventHandler<SourceChangedEventArgs>(source_SourceChanged);
            }
            // Bindings inside the totals panel resolve against the cast source, or against null
            // when the cast failed.
            PanelTotales.DataContext = this.source;
        }

        private void source_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            // Clears the labels when the source has no Total, for example before the first load
            // completes.
            if (source != null && source.Total != null)
            {
                PanelTotalOperaciones.Content = source.Total.LabelOperaciones;
                PanelTotalPeso.Content = source.Total.LabelPeso;
                PanelTotalUnidades.Content = source.Total.LabelUnidades;
                PanelTotalImporte.Content = source.Total.LabelImporte;
            }
            else 
            {
                // establezco los valores a inicializar a cadena vacía
                PanelTotalOperaciones.Content = "";
                PanelTotalPeso.Content = "";
                PanelTotalUnidades.Content = "";
                PanelTotalImporte.Content = "";
            }
        }
        #endregion
    }
}
