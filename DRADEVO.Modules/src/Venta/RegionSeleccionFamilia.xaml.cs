/*
 * Shows product families in a one-column viewer that can be expanded into a paged grid three
 * columns wide, and collapses it again. The expanded flag drives
 * ActualizarInterficieDespliegueFamilias, which sets button and paginator visibility and computes
 * the viewer and root widths. That method runs when the control loads, when the paginator reports
 * a property change, and on each change of the flag. The dependency properties forward item
 * source, item size and viewer size to the inner viewer. The item source reaches the viewer only
 * while the region is visible. Selecting a family collapses the grid and re-raises the selection
 * as this control's event.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using DRADEVO.Base;
using DRADEVO.Controls;

namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Interaction logic for RegionSeleccionFamilia.xaml
    /// </summary>
    public partial class RegionSeleccionFamilia : UserControl
    {
        #region CONSTANTES ------------------------------------------------------

        /// <summary>
        /// Column count of the expanded viewer. The viewer width becomes ItemSize.Width times this
        /// value.
        /// </summary>
        private const int MAX_COLUMNAS_FAMILIAS_DESPLEGADAS = 3;
        /// <summary>
        /// Horizontal gap added to the root width between the expanded viewer and the paginator
        /// column.
        /// </summary>
        private const double MARGEN_LATERAL_ENTRE_VIEWER_FAMILIAS_Y_PAGINADOR = 50.0;

        #endregion

        #region MIEMBROS PRIVADOS -----------------------------------------------

        /// <summary>
        /// Backing field for IsFamiliasDesplegadas. The control starts collapsed.
        /// </summary>
        private bool isFamiliasDesplegadas = false;
        /// <summary>
        /// Sizes of the paginator's page, forward and back templates, measured once in the
        /// constructor. The widest of the three sets the width of the paginator column when
        /// expanded.
        /// </summary>
        private Size sizePaginaPaginador;
        private Size sizeBotonAvanzarPagina;
        private Size sizeBotonRetrocederPagina;

        #endregion

        #region CREACION --------------------------------------------------------

        /// <summary>
        /// RegionSeleccionFamilia
        /// </summary>
        public RegionSeleccionFamilia()
        {
            InitializeComponent();
            // Aligns the paginator panel's top with the viewer's top margin, so both columns start
            // at the same height.
            this.PanelPaginadorFamilias.Margin = new Thickness(0, this.viewerFamilias.Margin.Top, 0, 0);
            HelperTemplate helper = new HelperTemplate();
            this.sizePaginaPaginador = helper.GetTemplateSize(this.paginadorViewerFamilias.ItemTemplate);
            this.sizeBotonAvanzarPagina = helper.GetTemplateSize(this.paginadorViewerFamilias.TemplateAvanzar);
            this.sizeBotonRetrocederPagina = helper.GetTemplateSize(this.paginadorViewerFamilias.TemplateRetroceder);
            this.viewerFamilias.ItemSelelected += new ItemSelectedEventHandler(viewerFamilias_ItemSelelected);
            this.btDesplegarFamilias.Click += new RoutedEventHandler(btDesplegarFamilias_Click);
            this.btReplegarFamilias.Click += new RoutedEventHandler(btReplegarFamilias_Click);
            // Any paginator property change re-runs the layout. For example, when TotalPaginas
            // drops to 1, the expand button and the paginator panel are hidden.
            this.paginadorViewerFamilias.PropertyChanged += (sender, e) =>
            {
                this.ActualizarInterficieDespliegueFamilias(this.IsFamiliasDesplegadas);
            };
            this.Loaded += new RoutedEventHandler(SelectorFamilia_Loaded);
        }

        #endregion

        #region PROPIEDADES -----------------------------------------------------

        /// <summary>
        /// Familias desplegadas
        /// </summary>
        public bool IsFamiliasDesplegadas
        {
            get { return this.isFamiliasDesplegadas; }
            set
            {
                // Only a real change updates the layout and raises OnDespliegueFamiliasChanged.
                // Assigning the current value does neither.
                if (this.isFamiliasDesplegadas != value)
                {
                    this.isFamiliasDesplegadas = value;
                    this.ActualizarInterficieDespliegueFamilias(value);
                    // The layout is updated before subscribers are told, so handlers see the new
                    // widths and visibilities.
                    this.SendOnDespliegueFamiliasChanged(this.isFamiliasDesplegadas);
                }
            }
        }

        /// <summary>
        /// Viewer de familias
        /// </summary>
        public DRADEVO.Controls.VirtualViewer ViewerFamilias
        {
            get { return this.viewerFamilias; }
        }

        /// <summary>
        /// Paginador de familias
        /// </summary>
        public DRADEVO.Controls.PaginadorVirtualViewer Paginador
        {
            get { return this.paginadorViewerFamilias; }
        }

        /// <summary>
        /// ItemsSource
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
           DependencyProperty.Register("ItemsSource", typeof(IVirtualSource), typeof(RegionSeleccionFamilia),
           new PropertyMetadata(new PropertyChangedCallback(ItemsSource_changed)));

        public IVirtualSource ItemsSource
        {
            get { return (IVirtualSource)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        /// <summary>
        /// While the region is hidden, the new source stays only in this property. The
        /// IsRegionVisible callback pushes it to the viewer when the region becomes visible again.
        /// </summary>
        private static void ItemsSource_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RegionSeleccionFamilia region = (RegionSeleccionFamilia)d;
            IVirtualSource virtualSource = (IVirtualSource)e.NewValue;

            if (region.IsRegionVisible)
                region.ViewerFamilias.ItemsSource = virtualSource;
        }

        /// <summary>
        /// ItemSize
        /// </summary>
        public static readonly DependencyProperty ItemSizeProperty =
          DependencyProperty.Register("ItemSize", typeof(Size), typeof(RegionSeleccionFamilia),
          new PropertyMetadata(new Size(0, 0), new PropertyChangedCallback(ItemSize_changed)));

        public Size ItemSize
        {
            get { return (Size)GetValue(ItemSizeProperty); }
            set { SetValue(ItemSizeProperty, value); }
        }
        /// <summary>
        /// Only the viewer's item size is set here. The viewer and root widths derived from it are
        /// recomputed on the next layout pass of ActualizarInterficieDespliegueFamilias.
        /// </summary>
        private static void ItemSize_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RegionSeleccionFamilia region = (RegionSeleccionFamilia)d;
            region.ViewerFamilias.ItemSize = (Size)e.NewValue;
        }

        /// <summary>
        /// ViewerFamiliasSize
        /// </summary>
        public static readonly DependencyProperty ViewerFamiliasSizeProperty =
          DependencyProperty.Register("ViewerFamiliasSize", typeof(Size), typeof(RegionSeleccionFamilia),
          new PropertyMetadata(new Size(0, 0), new PropertyChangedCallback(ViewerFamiliasSize_changed)));

        public Size ViewerFamiliasSize
        {
            get { return (Size)GetValue(ViewerFamiliasSizeProperty); }
            set { SetValue(ViewerFamiliasSizeProperty, value); }
        }
        /// <summary>
        /// Sizes the inner viewer directly. The width set here is replaced by the next layout pass
        /// of ActualizarInterficieDespliegueFamilias.
        /// </summary>
        private static void ViewerFamiliasSize_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RegionSeleccionFamilia region = (RegionSeleccionFamilia)d;
            Size sizeViewer = (Size)e.NewValue;
            region.ViewerFamilias.Height = sizeViewer.Height;
            region.ViewerFamilias.Width = sizeViewer.Width;
        }

        /// <summary>
        /// IsRegionVisible
        /// </summary>
        public static readonly DependencyProperty IsRegionVisibleProperty =
           DependencyProperty.Register("IsRegionVisible", typeof(bool), typeof(RegionSeleccionFamilia),
           new PropertyMetadata(true, new PropertyChangedCallback(IsRegionVisible_changed)));

        public bool IsRegionVisible
        {
            get { return (bool)GetValue(IsRegionVisibleProperty); }
            set { SetValue(IsRegionVisibleProperty, value); }
        }
        /// <summary>
        /// Visibility and the viewer's source change together. A hidden region collapses and
        /// detaches its source, and showing it restores ItemsSource to the viewer.
        /// </summary>
        private static void IsRegionVisible_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RegionSeleccionFamilia region = (RegionSeleccionFamilia)d;
            bool isRegionVisible = (bool)e.NewValue;
            region.Visibility = isRegionVisible ? Visibility.Visible : Visibility.Collapsed;
            region.ViewerFamilias.ItemsSource = isRegionVisible ? region.ItemsSource : null;
        }

        #endregion

        #region METODOS PRIVADOS ------------------------------------------------

        /// <summary>
        /// Actualizar despliegue de familias
        /// </summary>
        private void ActualizarInterficieDespliegueFamilias(bool isFamiliasDesplegadas)
        {
            // The paginator panel appears only when the grid is expanded and there is more than
            // one page.
            this.PanelPaginadorFamilias.Visibility = this.IsFamiliasDesplegadas && this.paginadorViewerFamilias.TotalPaginas > 1 ?
               Visibility.Visible : Visibility.Collapsed;

            // The expand button is offered only when more than one page exists and the grid is
            // collapsed. It uses Hidden rather than Collapsed, so it keeps its space in the
            // layout.
            this.btDesplegarFamilias.Visibility = this.paginadorViewerFamilias.TotalPaginas > 1 && !isFamiliasDesplegadas ?
                Visibility.Visible : Visibility.Hidden;

            // The parameter and IsFamiliasDesplegadas hold the same value in every call shown,
            // because the setter assigns the field before calling.
            this.btReplegarFamilias.Visibility = isFamiliasDesplegadas ? Visibility.Visible : Visibility.Hidden;
            // Worked example with ItemSize.Width 100: expanded, the viewer is 300 wide; collapsed,
            // it is 100 wide.
            this.viewerFamilias.Width = this.IsFamiliasDesplegadas ?
                viewerFamilias.ItemSize.Width * MAX_COLUMNAS_FAMILIAS_DESPLEGADAS : viewerFamilias.ItemSize.Width;
            // Continuing the example, with paginator template widths of 80, 60 and 60, the root is
            // 100*3 + 50 + 80 = 430 when expanded. When collapsed it is 100, the width of a single
            // column.
            this.RootPanel.Width = this.IsFamiliasDesplegadas ?
                viewerFamilias.ItemSize.Width * MAX_COLUMNAS_FAMILIAS_DESPLEGADAS + MARGEN_LATERAL_ENTRE_VIEWER_FAMILIAS_Y_PAGINADOR +
                Math.Max(this.sizePaginaPaginador.Width, Math.Max(this.sizeBotonAvanzarPagina.Width, this.sizeBotonRetrocederPagina.Width)) :
                viewerFamilias.ItemSize.Width;
        }

        #endregion

        #region EVENTOS ---------------------------------------------------------

        /// <summary>
        /// Loaded
        /// </summary>
        private void SelectorFamilia_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once the visual tree is loaded, so the initial layout uses the paginator's page
            // count at that point.
            this.ActualizarInterficieDespliegueFamilias(this.IsFamiliasDesplegadas);
        }

        /// <summary>
        /// Boton despliegue de familias
        /// </summary>
        private void btDesplegarFamilias_Click(object sender, RoutedEventArgs e)
        {
            this.IsFamiliasDesplegadas = true;
        }

        /// <summary>
        /// Boton repliegue de familias
        /// </summary>
        private void btReplegarFamilias_Click(object sender, RoutedEventArgs e)
        {
            this.IsFamiliasDesplegadas = false;
        }

        /// <summary>
        /// Familia seleccionada
        /// </summary>
        private void viewerFamilias_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            // Picking a family closes the expanded grid before the selection is forwarded, so
            // listeners see the control already collapsed.
            this.IsFamiliasDesplegadas = false;
            this.SendItemSelected(e);
        }

        #endregion

        #region EVENTOS Y SUS METODOS SEND --------------------------------------

        /// <summary>
        /// Elemento seleccionado
        /// </summary>
        public event ItemSelectedEventHandler ItemSelelected;
        /// <summary>
        /// Copies value, position and panel name into new arguments, so listeners receive this
        /// control as sender rather than the inner viewer.
        /// </summary>
        private void SendItemSelected(ItemSelectedEventArgs itemSelectedEventArgs)
        {
            string namePanel = itemSelectedEventArgs.NameSelectedPanel;
            Point position = itemSelectedEventArgs.Position;
            object obj = itemSelectedEventArgs.Value;
            if (this.ItemSelelected != null)
            {
                this.ItemSelelected(this, new ItemSelectedEventArgs(obj, position, namePanel));
            }
        }

        /// <summary>
        /// Familias desplegadas / repelgadas
        /// </summary>
        public event DespliegueFamiliasChangedEventHandler OnDespliegueFamiliasChanged;
        /// <summary>
        /// Passes the new expanded state to subscribers. It is called only from the
        /// IsFamiliasDesplegadas setter, after a real change.
        /// </summary>
        private void SendOnDespliegueFamiliasChanged(bool isFamiliasDesplegadas)
        {
            if (this.OnDespliegueFamiliasChanged != null)
            {
                this.OnDespliegueFamiliasChanged(this, new DespliegueFamiliasChangedEventArgs(isFamiliasDesplegadas));
            }
        }

        #endregion
    }
}
