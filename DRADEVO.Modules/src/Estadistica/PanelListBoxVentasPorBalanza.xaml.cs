/*
 * A list panel shows sales grouped by scale, with a header row of sort buttons and a totals row
 * underneath. Each header button asks the attached source to re-sort itself by one column.
 * SetDataSource makes a SourceVentasBase the list's items source and subscribes to its change
 * event. That event refreshes the four total labels from the source's Total. Sort clicks made
 * before a source is attached do nothing.
 */
#region Using Directives

using System;
using DRADEVO.Base;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
using System.Windows.Controls;
using DRADEVO.Model.Estadistica;
using DRADEVO.Recursos;
using System.Windows;

#endregion

namespace DRADEVO.Modules.Estadistica
{
    public partial class PanelListBoxVentasPorBalanza : UserControl, IPanelListBox
    {
        /// <summary>
        /// Holds the attached source, which is null until SetDataSource receives a
        /// SourceVentasBase, so every handler checks for null before using it.
        /// </summary>
        private SourceVentasBase Source { get; set; }

        public PanelListBoxVentasPorBalanza()
        {
            InitializeComponent();

            btBalanza.Click += new RoutedEventHandler(btBalanza_Click);
            btImporte.Click += new RoutedEventHandler(btImporte_Click);
            btOperaciones.Click += new RoutedEventHandler(btOperaciones_Click);
            btPeso.Click += new RoutedEventHandler(btPeso_Click);
            btPorcentaje.Click += new RoutedEventHandler(btPorcentaje_Click);
            btUnidades.Click += new RoutedEventHandler(btUnidades_Click);

            // Captions come from the localized string table rather than the XAML, so they follow
            // the application's language.
            btBalanza.Content = Recursos.Strings.Get("sBalanza");
            btImporte.Content = Recursos.Strings.Get("sImporte");
            btOperaciones.Content = Recursos.Strings.Get("sOperaciones");
            btUnidades.Content = Recursos.Strings.Get("sUnidades");
            btPeso.Content = Recursos.Strings.Get("sPeso");

            tbTotales.Text = Strings.Get("sTotales");
        }

        private void btUnidades_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
                Source.Sort(SortType.porUnidades);
        }

        private void btPorcentaje_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
                Source.Sort(SortType.porPorcentaje);
        }

        private void btPeso_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
                Source.Sort(SortType.porPeso);
        }

        private void btOperaciones_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
                Source.Sort(SortType.porOperaciones);
        }

        private void btImporte_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
                Source.Sort(SortType.porImporte);
        }

        private void btBalanza_Click(object sender, RoutedEventArgs e)
        {
            // The scale header sorts with SortType.porCodigo, so clicking it orders rows by scale
            // code.
            if (Source != null)
                Source.Sort(SortType.porCodigo);
        }

        public void SetDataSource(IVirtualSource source)
        {
            // Detaching from the previous source first stops a replaced source from still updating
            // the totals, and avoids a double subscription if the same source is set again.
            if (Source != null)
                Source.SourceChanged -= Source_SourceChanged;
            // A source of another type, or null, becomes null here, which empties the list and
            // leaves no handler attached. The totals labels keep their last text because no change
            // event fires.
            Source = source as SourceVentasBase;
            ListBoxVentasBalanza.ItemsSource = Source;
            if (Source != null)
                Source.SourceChanged += Source_SourceChanged;
        }

        private void Source_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            // Total can be null, and then the labels are blanked rather than left showing figures
            // from an earlier load.
            if (Source != null && (Source as SourceVentasBase).Total != null)
            {

                PanelTotalImporte.Content = (Source as SourceVentasBase).Total.LabelImporte;
                PanelTotalOperaciones.Content = (Source as SourceVentasBase).Total.LabelOperaciones;
                PanelTotalPeso.Content = (Source as SourceVentasBase).Total.LabelPeso;
                PanelTotalUnidades.Content = (Source as SourceVentasBase).Total.LabelUnidades;
            }
            else
            {
                PanelTotalImporte.Content = "";
                PanelTotalOperaciones.Content = "";
                PanelTotalPeso.Content = "";
                PanelTotalUnidades.Content = "";
            }
        }
    }
}
