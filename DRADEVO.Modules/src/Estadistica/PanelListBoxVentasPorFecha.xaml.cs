using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
using DRADEVO.Model.Estadistica;

namespace DRADEVO.Modules.Estadistica
{
    public partial class PanelListBoxVentasPorFecha : UserControl, IPanelListBox
    {
        /// <summary>
        /// Handlers are attached only here, so each button triggers one sort per click for the
        /// control's whole lifetime.
        /// </summary>
        public PanelListBoxVentasPorFecha()
        {
            InitializeComponent();
            btFecha.Click += new RoutedEventHandler(btFecha_Click);
            btImporte.Click += new RoutedEventHandler(btImporte_Click);
            btOperaciones.Click += new RoutedEventHandler(btOperaciones_Click);
            btPeso.Click += new RoutedEventHandler(btPeso_Click);
            btPorcentaje.Click += new RoutedEventHandler(btPorcentaje_Click);
            btUnidades.Click += new RoutedEventHandler(btUnidades_Click);

            // Header captions come from the localized string table by key, so a missing key
            // affects only that caption.
            btFecha.Content = Recursos.Strings.Get("sFecha");
            btImporte.Content = Recursos.Strings.Get("sImporte");
            btOperaciones.Content = Recursos.Strings.Get("sOperaciones");
            btPeso.Content = Recursos.Strings.Get("sPeso");
            btUnidades.Content = Recursos.Strings.Get("sUnidades");
        }

        private SourceVentasBase Source { get; set; }


        #region IPanelListBox Members

        /// <summary>
        /// Detaches from the previous source before replacing it, so a source that has been swapped
        /// out can no longer rewrite this panel's totals row.
        /// </summary>
        public void SetDataSource(DRADEVO.Base.IVirtualSource source)
        {
            if (Source != null)
                Source.SourceChanged -= new EventHandler<SourceChangedEventArgs>(Source_SourceChanged);
            // A source that is not a SourceVentasBase becomes null here. The list is then emptied
            // and no handler is attached, so the column buttons do nothing.
            Source = source as SourceVentasBase;
            // The list binds to the source object itself. The sort buttons reorder it in place
            // rather than assigning a new ItemsSource.
            ListBoxVentasFecha.ItemsSource = Source;
            if (Source != null)
                Source.SourceChanged += new EventHandler<SourceChangedEventArgs>(Source_SourceChanged);
        }

        /// <summary>
        /// Refreshes the totals row whenever the bound source reports a change.
        /// </summary>
        void Source_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            // With no source or no Total, the totals are blanked rather than left showing figures
            // from the previous data.
            if (Source != null && Source.Total != null)
            {
                PanelTotalImporte.Content = Source.Total.LabelImporte;
                PanelTotalOperaciones.Content = Source.Total.LabelOperaciones;
                PanelTotalPeso.Content = Source.Total.LabelPeso;
                PanelTotalUnidades.Content = Source.Total.LabelUnidades;
            }
            else
            {
                PanelTotalImporte.Content = "";
                PanelTotalOperaciones.Content = "";
                PanelTotalPeso.Content = "";
                PanelTotalUnidades.Content = "";
            }
        }

        #endregion

        #region Eventos Buttons
        /// <summary>
        /// Evento producido al pulsar el botón de unidades
        /// reordena el contenido del "ListBox" 
        /// </summary>
        private void btUnidades_Click(object sender, RoutedEventArgs e)
        {
            // Clicking before any data source is assigned is ignored.
            if (Source != null)
            {
                Source.Sort(SortType.porUnidades);
            }
        }

        /// <summary>
        /// Evento producido al pulsar el botón de porcentaje
        /// reordena el contenido del "ListBox" 
        /// </summary>
        private void btPorcentaje_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SortType.porPorcentaje);
            }
        }

        /// <summary>
        /// Evento producido al pulsar el botón de peso
        /// reordena el contenido del "ListBox" 
        /// </summary>
        private void btPeso_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SortType.porPeso);
            }
        }

        /// <summary>
        /// Evento producido al pulsar el botón de operaciones
        /// reordena el contenido del "ListBox" 
        /// </summary>
        private void btOperaciones_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SortType.porOperaciones);
            }
        }

        /// <summary>
        /// Evento producido al pulsar el botón importe
        /// reordena el contenido del "ListBox" 
        /// </summary>
        private void btImporte_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SortType.porImporte);
            }
        }

        /// <summary>
        /// Evento producido al pulsar el botón fecha
        /// reordena el contenido del "ListBox" 
        /// </summary>
        private void btFecha_Click(object sender, RoutedEventArgs e)
        {
            if (Source != null)
            {
                Source.Sort(SortType.porFecha);
            }
        }

        #endregion
    }
}
