/*
 * Shows per-article discount figures in a list box, with five header buttons that re-sort it and
 * two panels that show the totals. SetDataSource binds any IVirtualSource to the list and keeps it
 * as Source only when it is a SourceDescuentosArticulo. The click handlers sort through Source,
 * and each SourceChanged notice refreshes the total panels from Source.Total. Until SetDataSource
 * receives such a source, the buttons do nothing.
 */
#region Using derectives

#region Using DRADEVO

using DRADEVO.Base;
using DRADEVO.Model.Estadistica;

#endregion

#endregion

namespace DRADEVO.Modules.Estadistica 
{
    public partial class PanelListBoxDescuentosArticulo : System.Windows.Controls.UserControl, IPanelListBox
    {
        #region Constructores
        /// <summary>
        /// InitializeComponent must run first, because it creates the buttons that the following
        /// lines wire up and label.
        /// </summary>
        public PanelListBoxDescuentosArticulo()
        {
            InitializeComponent();

            //eventos controles
            this.btCodigo.Click += new System.Windows.RoutedEventHandler(btCodigo_Click);
            // Each header button is paired with one SortType in its handler, and every handler
            // first checks that Source is set.
            this.btDescripcion.Click += new System.Windows.RoutedEventHandler(btDescripcion_Click);
            this.btImporte.Click += new System.Windows.RoutedEventHandler(btImporte_Click);
            this.btDescuento.Click += new System.Windows.RoutedEventHandler(btDescuento_Click);
            this.btPorcentaje.Click += new System.Windows.RoutedEventHandler(btPorcentaje_Click);

            //literales
            this.btCodigo.Content = Recursos.Strings.Get("sCodigo");
            // Header captions come from the resource strings at construction, so they do not
            // change after the control is built.
            this.btDescripcion.Content = Recursos.Strings.Get("sDescripcion");
            this.btImporte.Content = Recursos.Strings.Get("sImporte");
            this.btDescuento.Content = Recursos.Strings.Get("sDescuento");
            this.btPorcentaje.Content = Recursos.Strings.Get("sPorcentaje");
        }

        #endregion

        #region Propiedades privadas
        /// <summary>
        /// Source is null until SetDataSource receives a SourceDescuentosArticulo, so every handler
        /// checks it before use.
        /// </summary>
        private SourceDescuentosArticulo Source
        {
            get;
            set;
        }
        #endregion

        #region Eventos controles
        private void btImporte_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Source != null)
            {
                // The sorts by amount, discount and percentage use the SIVA variants, matching the
                // totals.
                this.Source.Sort(SortType.porImporte);
            }
        }
        private void btPorcentaje_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Source != null)
            {
                this.Source.Sort(SortType.porPorcentaje);
            }
        }
        private void btDescuento_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Source != null)
            {
                this.Source.Sort(SortType.porDescuento);
            }
        }
        private void btDescripcion_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Source != null)
            {
                this.Source.Sort(SortType.porDescripcion);
            }
        }
        private void btCodigo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Source != null)
            {
                this.Source.Sort(SortType.porCodigo);
            }
        }
        #endregion

        #region Métodos Públicos
        /// <summary>
        /// The list box shows whatever source is passed, but sorting and totals work only through
        /// the typed Source property.
        /// </summary>
        public void SetDataSource(IVirtualSource source)
        {
            if (source != null)
            {
                // Removing before adding means passing the same source twice leaves just one
                // handler.
                source.SourceChanged -= new System.EventHandler<SourceChangedEventArgs>(source_SourceChanged);
            }
            this.ListBox.ItemsSource = source;
            // A source of another type leaves Source null. Then the sort buttons do nothing and
            // the totals show blank, while the list still shows the items.
            this.Source = (source as SourceDescuentosArticulo);

            // The handler is attached only after Source is updated, so a change raised from now on
            // reads the totals of this source.
            if (source != null)
            {
                source.SourceChanged += new System.EventHandler<SourceChangedEventArgs>(source_SourceChanged);
            }
        }
        #endregion

        /// <summary>
        /// Runs on each change notice from the bound source and copies the ready-made total labels
        /// into the panels, without computing any figures here.
        /// </summary>
        private void source_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            // With no source or no totals, both total panels are blanked rather than keeping
            // figures from an earlier source.
            if (this.Source != null && this.Source.Total != null)
            {
                this.PanelTotalImporte.Content = this.Source.Total.LabelImporte;
                this.PanelTotalDescuento.Content = this.Source.Total.LabelDescuento;
            }
            else
            {
                this.PanelTotalImporte.Content = "";
                this.PanelTotalDescuento.Content = "";
            }
        }                       
    }
}
