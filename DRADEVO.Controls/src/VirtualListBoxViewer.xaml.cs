/*
 * Shows the records of an IVirtualSource as a grid of fixed-size ListBoxItems split into pages,
 * which the user scrolls vertically by dragging, flinging or pressing the indicator buttons, with
 * data fetched one page block at a time. The items live in the page panels under Root, where page
 * n is normally drawn in panel n % 3. PosicionarPaneles moves those panels to n * Root.Height as
 * the scroll crosses page boundaries, while a TranslateTransform on Root shows the current offset.
 * GetBloqueDatos asks the source for the lowest missing page with a numbered request.
 * OnBloqueDatosLoaded drops answers older than idPeticionesValidas, appends the rest to a flat
 * cache addressed through Pagina.PosicionCache and fills the panel that peticiones says is waiting
 * for that page. Nothing is laid out until the first Loaded; selection uses SelectedItem in Single
 * mode and the seleccionados list otherwise, mirrored into ISeleccionable data and
 * ItemsSource.Current.
 */
using DRADEVO.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Threading;
using System.Windows.Threading;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Interaction logic for VirtualListBoxViewer.xaml
    /// </summary>
    public partial class VirtualListBoxViewer : UserControl, INotifyPropertyChanged
    {
        #region constantes

        /// <summary>
        /// Overscroll allowance in the same units as scrollVertical: a drag may pull the content up
        /// to 30 beyond the top or beyond the last page before OnPreviewMouseUp springs it back to
        /// the limit.
        /// </summary>
        private const double SCROLL_EXTRA_VERTICAL = 30.0;
        private const int PAGINAS_PETICION = 1;

        /// <summary>
        /// Minimum time in milliseconds between press and release for the release to count as a
        /// click on a ListBoxItem; a press released within 15 ms selects nothing.
        /// </summary>
        private const double MIN_INTERVALO_MOUSE_DOWN_MOUSE_UP = 15;        

        #endregion

        #region propiedades dependency

        /// <summary>
        /// Changing the source re-subscribes the viewer to the source's block, current-item and
        /// source-changed events and, once loaded, rebuilds the pages from offset 0.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IVirtualSource), typeof(VirtualListBoxViewer),
             new PropertyMetadata(ItemsSource_changed));
        /// <summary>
        /// The template gives both the look of each item and, through its root's explicit Width,
        /// Height and Margin, the fixed item size behind every page and layout calculation.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(ControlTemplate), typeof(VirtualListBoxViewer),
            new PropertyMetadata(ItemTemplate_changed));
        public static readonly DependencyProperty EmptyTemplateProperty =
            DependencyProperty.Register("EmptyTemplate", typeof(ControlTemplate), typeof(VirtualListBoxViewer),
            new PropertyMetadata(EmptyTemplate_changed));
        public static readonly DependencyProperty ShowScrollsProperty =
            DependencyProperty.Register("ShowScrolls", typeof(bool), typeof(VirtualListBoxViewer),
            new PropertyMetadata(false, ShowScrolls_changed));
        public static readonly DependencyProperty StyleScrollTopProperty =
            DependencyProperty.Register("StyleScrollTop", typeof(Style), typeof(VirtualListBoxViewer),
            new PropertyMetadata(StyleScrollTop_changed));
        public static readonly DependencyProperty StyleScrollBottomProperty =
            DependencyProperty.Register("StyleScrollBottom", typeof(Style), typeof(VirtualListBoxViewer),
            new PropertyMetadata(StyleScrollBottom_changed));
        public static readonly DependencyProperty StyleScrollLeftProperty =
            DependencyProperty.Register("StyleScrollLeft", typeof(Style), typeof(VirtualListBoxViewer),
            new PropertyMetadata(StyleScrollLeft_changed));
        public static readonly DependencyProperty StyleScrollRightProperty =
            DependencyProperty.Register("StyleScrollRight", typeof(Style), typeof(VirtualListBoxViewer),
            new PropertyMetadata(StyleScrollRight_changed));
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(VirtualListBoxViewer),
            new PropertyMetadata(null, SelectedItem_changed));
        /// <summary>
        /// No change callback: a new mode affects only the next selection, SelectedItem reads and
        /// block assignments; seleccionados is not rebuilt.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("SelectionModeProperty", typeof(SelectionMode), typeof(VirtualListBoxViewer),
            new PropertyMetadata(SelectionMode.Single));
        /// <summary>
        /// When false, presses and releases are used only for the click test; there is no mouse
        /// capture, no drag and no gesture processing.
        /// </summary>
        public static readonly DependencyProperty IsScrollEnabledProperty =
            DependencyProperty.Register("IsScrollEnabledProperty", typeof(bool), typeof(VirtualListBoxViewer),
            new PropertyMetadata(true));

        #endregion

        #region atributos

        private GestureControl gestureControl;
        /// <summary>
        /// Logical vertical offset of Root: 0 at the top, negative as the content moves up, down to
        /// -HeightScrollable, and up to SCROLL_EXTRA_VERTICAL past either limit during a drag. Page
        /// animations and spring-backs set it to their target, so it can be ahead of the screen
        /// until CancelarAnimacionScrollActiva reads the transform back.
        /// </summary>
        private double scrollVertical;//este campo se debe solo modificar en los animation endede o cuando desplazamos la animacion(scroll)
        /// <summary>
        /// 1 while a fling (gesture with velocity) is being handled, 0 otherwise; OnGestureCaptured
        /// applies a plain drag only while this is 0 or the last animation has finished.
        /// </summary>
        private int currentVelocidad;
        /// <summary>
        /// Index of the page at the top of the view, floor(|scrollVertical| / Root.Height); set to
        /// -1 on a source reset so that the next PosicionarPaneles sees a page change.
        /// </summary>
        private int paginaActual;
        /// <summary>
        /// Hash code of the TranslateTransform created by the last elastic spring-back, matched by
        /// IsExecutingAnimation; -1 before the first one.
        /// </summary>
        private int idAnimacionElastica = -1;
        private List<Pagina> paginas;
        /// <summary>
        /// Positive values are pending pages downwards, negative ones upwards; the Completed
        /// handler in RealizarAnimacionAcelerada replays them one step at a time.
        /// </summary>
        private int avancesPaginaPendientes;//acumulador de peticiones que intento desplazar el paginador mientras se ejecutaba una animacion
        /// <summary>
        /// Outer size of one item: template root Width/Height plus margins. It is NaN when the
        /// template declares no explicit size, which makes CalcularRegistrosPagina return 0.
        /// </summary>
        private Size itemSize;
        /// <summary>
        /// Set by the first Loaded, even when setup throws; until then property callbacks only
        /// store values.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Records per page as counted by CalcularRegistrosPagina. It starts at 1 so divisions by
        /// it before loading cannot fail, and it becomes 0 for NaN item sizes, in which case
        /// ActualizarPaginasPaginador does nothing.
        /// </summary>
        private int registrosPagina = 1;

        /// <summary>
        /// Identificador de la peticion mas reciente realizada al ItemsSource.
        /// Es utilizado para determinar si los datos recibidos en un momento se deben
        /// mostrar o se deben desechar (porque existen peticiones mas recientes que los han
        /// obsoletado, etc)
        /// </summary>
        private long idPeticion = -1;
        /// <summary>
        /// Identificador de las peticiones a partir del cual son validas en el viewer.
        /// Se usa cuando se modifica el ItemsSource (por ejemplo al añadir/quitar). En ese momento
        /// tiempo se incrementa el numero de idPeticionesValidas para que no tenga en cuenta peticiones
        /// anteriores (que probablemente seran incorrectas)
        /// </summary>
        private long idPeticionesValidas = -1;

        /// <summary>
        /// Flat store of loaded records. Pages are appended in the order their data arrives, not in
        /// page order, so a page's records are found only through its Pagina.PosicionCache and its
        /// record count.
        /// </summary>
        private List<object> cache;
        /// <summary>
        /// Asocia un panel visual y el identificador del indice del datasource que debe estar visible
        /// en ese panel.
        /// </summary>
        private Dictionary<Panel, int> peticiones;

        /// <summary>
        /// Press time and press source used by OnPreviewMouseUp to tell a click from a drag; the
        /// source is null when the press stopped an animation or hit an inner Button, TextBox or
        /// CheckBox.
        /// </summary>
        private DateTime timeMouseDown;
        private FrameworkElement originalSourceMouseDown;

        private Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Lista de items seleccionados en el caso multiple o extended
        /// Para single se usa el dependency property SelectedItem
        /// </summary>
        private List<object> seleccionados;
        #endregion

        #region contructor

        public VirtualListBoxViewer()
        {
            InitializeComponent();

            this.gestureControl = new GestureControl();
            this.cache = new List<object>();
            this.paginas = new List<Pagina>();
            // Capacity is derived from the page panels that InitializeComponent has just created.
            this.peticiones = new Dictionary<Panel, int>((int)(this.Root.Children.Count * 1.3));
            this.itemSize = new Size(0, 0);
            this.EmptyTemplate = (ControlTemplate)this.Resources["EmptyTemplate"];
            this.seleccionados = new List<object>();
            // Default indicator styles come from the control's resources; the StyleScroll*
            // properties replace them through their change callbacks.
            this.btIndicadorScrollBottom.Style = (Style)this.FindResource("StyleScrollBottom");
            this.btIndicadorScrollLeft.Style = (Style)this.FindResource("StyleScrollLeft");
            this.btIndicadorScrollRight.Style = (Style)this.FindResource("StyleScrollRight");
            this.btIndicadorScrollTop.Style = (Style)this.FindResource("StyleScrollTop");

            // The maximum Z-index keeps the indicators drawn above the page panels.
            Panel.SetZIndex(this.btIndicadorScrollBottom, int.MaxValue);
            Panel.SetZIndex(this.btIndicadorScrollLeft, int.MaxValue);
            Panel.SetZIndex(this.btIndicadorScrollRight, int.MaxValue);
            Panel.SetZIndex(this.btIndicadorScrollTop, int.MaxValue);

            // With the default ShowScrolls of false this collapses all four indicators.
            this.ActualizarEstadoIndicadoresScroll();
            // Layout waits for Loaded because page sizes are derived from the control's Width and
            // Height.
            this.Loaded += VirtualListBoxViewer_Loaded;
        }

        #endregion

        #region liberacion recursos

        /// <summary>
        /// A finalizer runs on the finalizer thread, so the teardown is queued to the control's
        /// Dispatcher at ApplicationIdle priority, where WPF objects with thread affinity can be
        /// touched. It unhooks the handlers added in Loaded, empties the panels, drops the cache
        /// and the request map, and clears the DataContext.
        /// </summary>
        ~VirtualListBoxViewer()
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                (ThreadStart)(() =>
                {
                    this.SizeChanged -= VirtualListBoxViewer_SizeChanged;
                    this.Loaded -= VirtualListBoxViewer_Loaded;

                    if (this.gestureControl != null)
                    {
                        this.gestureControl.OnGestureCaptured -= OnGestureCaptured;
                        this.gestureControl = null;
                    }

                    for (int i = 0; i < this.Root.Children.Count; i++)
                    {
                        var pagina = this.Root.Children[i] as Panel;
                        
                        pagina.DataContextChanged -= this.PanelPagina_DataContextChanged;
                        pagina.DataContext = null;
                        pagina.Children.Clear();
                    }

                    if (this.cache != null)
                    {
                        this.cache.Clear();
                        this.cache = null;
                    }

                    if (this.peticiones != null)
                    {
                        this.peticiones.Clear();
                        this.peticiones = null;
                    }

                    this.DataContext = null;
                }));
        }
        #endregion

        #region inicia componentes

        void VirtualListBoxViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire each time the control enters a visual tree; isInitialized limits the
            // setup to the first time.
            if (!this.isInitialized)
            {
                try
                {
                    this.gestureControl.OnGestureCaptured += OnGestureCaptured;
                    this.SizeChanged += VirtualListBoxViewer_SizeChanged;

                    // The page size is the control size rounded down to whole items.
                    // RedimensionarPaginas applies it to Root, PanelViewer and every panel before
                    // the record count is derived from it.
                    Size sizePagina = this.GetDimensionesPaginaAdaptada();

                    this.RedimensionarPaginas(sizePagina);
                    this.registrosPagina = this.CalcularRegistrosPagina(sizePagina, this.itemSize);

                    for (int i = 0; i < this.Root.Children.Count; i++)
                    {
                        var pagina = this.Root.Children[i] as Panel;
                        
                        // Stacks the panels one page apart, so that panel i starts at page i.
                        Canvas.SetTop(pagina, i * sizePagina.Height);
                        // Lets each panel switch its items between ItemTemplate and EmptyTemplate
                        // when its data is set or cleared.
                        pagina.DataContextChanged += this.PanelPagina_DataContextChanged;
                    }

                    // The offset is reset first so that the pages start at page 0.
                    // ActualizarPaginasPaginador(null) then builds the Pagina list, clears the
                    // cache, creates the ListBoxItems and requests the first block.
                    this.ResetScroll();
                    this.ActualizarPaginasPaginador(null);


                    this.ActualizarEstadoIndicadoresScroll();
                }
                finally
                {
                    // Marking the control initialized even after an exception keeps later
                    // callbacks working and stops the setup from repeating.
                    this.isInitialized = true;
                }
            }
        }

        #endregion           

        #region propiedades DP

        #region ItemsSource

        public IVirtualSource ItemsSource
        {
            get { return (IVirtualSource)this.GetValue(ItemsSourceProperty); }
            set
            {
                this.SetValue(ItemsSourceProperty, value);
            }
        }

        private static void ItemsSource_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (VirtualListBoxViewer)d;
            var value = (IVirtualSource)e.NewValue;
            // Detaches from the old source so that its late blocks and current-item changes no
            // longer reach this viewer.
            if (e.OldValue is IVirtualSource)
            {
                (e.OldValue as IVirtualSource).BloqueDatosLoaded -= viewer.OnBloqueDatosLoaded;
                (e.OldValue as IVirtualSource).CurrentChanged -= viewer.ItemsSource_CurrentChanged;
                (e.OldValue as IVirtualSource).SourceChanged -= viewer.SourceChanged;
            }

            // Selections from the previous source are discarded.
            viewer.seleccionados.Clear();
            if (value != null)
            {
                // Goes through the CLR setter, but ItemsSource.Current already equals the value,
                // so nothing is written back to the source.
                viewer.SelectedItem = value.Current;
                // actualizamos la lista. Para single no es necesario pues se 
                // utiliza directamente la propiedad
                if (value.Current != null && viewer.SelectionMode != SelectionMode.Single)
                {
                    viewer.seleccionados.Add(value.Current);
                }

                value.BloqueDatosLoaded += viewer.OnBloqueDatosLoaded;
                value.CurrentChanged += viewer.ItemsSource_CurrentChanged;
                value.SourceChanged += viewer.SourceChanged;

                // Before Loaded, the Loaded handler builds the pages instead.
                if (viewer.isInitialized)
                {
                    //asigna las propiedades iniciales
                    viewer.ResetScroll();
                    viewer.ActualizarPaginasPaginador(null);
                }
            }
            else
            {
                //establece el idPeticionesValidas como el siguiente que se usará por si se envian peticiones anteriores
                viewer.idPeticionesValidas = viewer.idPeticion + 1;

                // A null source leaves an empty viewer: no pages (raising PropertyChanged), no
                // cached records, no panel assignments, no ListBoxItems, and paginaActual -1 for
                // no page.
                viewer.Paginas = new List<Pagina>();
                viewer.cache.Clear();
                viewer.peticiones.Clear();
                viewer.paginaActual = -1;

                //fix, limpiar children
                foreach (Panel pagina in viewer.Root.Children)
                {
                    pagina.Children.Clear();
                }
            }

            viewer.ActualizarEstadoIndicadoresScroll();
        }

        /// <summary>
        /// Handles the source's SourceChanged by discarding everything derived from the old
        /// contents and rebuilding as for a new source, but it keeps the event subscriptions,
        /// SelectedItem and seleccionados.
        /// </summary>
        public void SourceChanged(object sender, DRADEVO.Base.SourceChangedEventArgs e)
        {
            //establece el idPeticionesValidas como el siguiente que se usará por si se envian peticiones anteriores
            this.idPeticionesValidas = this.idPeticion + 1;
            this.Paginas = new List<Pagina>();
            this.cache.Clear();
            this.peticiones.Clear();
            this.paginaActual = -1;

            //fix, limpiar children
            foreach (Panel pagina in this.Root.Children)
            {
                pagina.Children.Clear();
            }

            if (this.isInitialized)
            {
                //asigna las propiedades iniciales
                this.ResetScroll();
                this.ActualizarPaginasPaginador(null);
            }

            this.ActualizarEstadoIndicadoresScroll();
        }

        #endregion

        #region ItemTemplate

        public ControlTemplate ItemTemplate
        {
            get { return (ControlTemplate)this.GetValue(ItemTemplateProperty); }
            set
            {
                this.SetValue(ItemTemplateProperty, value);
            }
        }

        private static void ItemTemplate_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualListBoxViewer viewer = (VirtualListBoxViewer)d;
            ControlTemplate value = (ControlTemplate)e.NewValue;
            Size itemSizeAdaptado = new Size(0, 0);
            if (value != null)
            {
                // Builds a throwaway instance of the template only to read its declared size.
                // Example: Width 100, Height 50 and Margin 5 on every side give an item of 110 x
                // 60. A root that is not a FrameworkElement leaves the size at 0 x 0.
                FrameworkElement fw = value.LoadContent() as FrameworkElement;
                if (fw != null)
                {
                    itemSizeAdaptado.Height = fw.Height + fw.Margin.Top + fw.Margin.Bottom;
                    itemSizeAdaptado.Width = fw.Width + fw.Margin.Left + fw.Margin.Right;
                }
            }

            viewer.itemSize = itemSizeAdaptado;

            Size sizePagina = viewer.GetDimensionesPaginaAdaptada();
            int registrosPagina = viewer.CalcularRegistrosPagina(sizePagina, itemSizeAdaptado);

            if (viewer.isInitialized)
            {
                // Passing the old count lets ActualizarPaginasPaginador keep the reusable part of
                // the cache through ReorganizarCache instead of clearing it.
                int oldRegistrosPagina = viewer.registrosPagina;
                //maneja el scroll actual, prevalecer el offset actual y no la pagina por donde se queda partido en medio el viewer
                int registroActual = viewer.GetRegistroMantenerVisible();
                viewer.RedimensionarPaginas(sizePagina);

                viewer.registrosPagina = registrosPagina;
                viewer.ActualizarPaginasPaginador(oldRegistrosPagina);
                viewer.CancelarAnimacionScrollActiva();

                if (viewer.HeightScrollable > 0)
                {
                    int registrosHorizontales = viewer.CalcularRegistrosHorizontales(sizePagina.Width, itemSizeAdaptado.Width);
                    // Scrolls so that the row holding registroActual is at the top. Example:
                    // scrollVertical -600, registroActual 14, 4 items per row, item height 60: row
                    // 3, offset 600 - 180 = 420, and RealizarScroll adds it to -600 to land on
                    // -180.
                    double nuevoOffSet = Math.Abs(viewer.scrollVertical) - (registroActual / registrosHorizontales) * (itemSizeAdaptado.Height);

                    if (!double.IsNaN(nuevoOffSet))
                    {
                        viewer.RealizarScroll(nuevoOffSet);
                    }
                }
                else
                {
                    // With one page or none there is nothing to scroll, so Root is snapped back to
                    // offset 0 and the panels are forced into place even if the page index did not
                    // change.
                    viewer.DesplazarEjeY(viewer.scrollVertical, 0, 0);
                    viewer.scrollVertical = 0;
                    viewer.PosicionarPaneles(true);
                }
            }
            else
            {
                viewer.registrosPagina = registrosPagina;
            }
        }
        #endregion

        #region EmptyTemplate

        /// <summary>
        /// Plantilla que utiliza el viewer cuando no tiene asignado ningún item dentro de su 
        /// datasource. Utiliza un template vacio ya que no es necesario y evitaria tener posibles
        /// errores de renderizado (en caso de que se utilice una ventana que utiliza un viewer
        /// y son plantillas incompatibles)
        /// </summary>
        public ControlTemplate EmptyTemplate
        {
            get { return (ControlTemplate)this.GetValue(EmptyTemplateProperty); }
            set
            {
                this.SetValue(EmptyTemplateProperty, value);
            }
        }

        private static void EmptyTemplate_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualListBoxViewer viewer = (VirtualListBoxViewer)d;
            ControlTemplate value = (ControlTemplate)e.NewValue;

            // Only items without data take the new empty template; items showing records keep
            // ItemTemplate. Every panel child is a ListBoxItem created by
            // RellenarPaginasListBoxItems.
            foreach (Panel pagina in viewer.Root.Children)
            {
                foreach (ListBoxItem item in pagina.Children)
                {
                    if (item.DataContext == null)
                    {
                        item.Template = value;
                    }
                }
            }            
        }
        #endregion

        #region ShowScrolls

        /// <summary>
        /// Indica si se debe mostrar los indicadores de scroll cuando es posible realizar el scroll
        /// </summary>
        public bool ShowScrolls
        {
            get { return (bool)this.GetValue(ShowScrollsProperty); }
            set { this.SetValue(ShowScrollsProperty, value); }
        }

        private static void ShowScrolls_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualListBoxViewer viewer = (VirtualListBoxViewer)d;
            viewer.ActualizarEstadoIndicadoresScroll();
        }

        #endregion

        #region StyleScrollTop

        /// <summary>
        /// Estilo utilizado para el indicador del scroll top
        /// </summary>
        public Style StyleScrollTop
        {
            get { return (Style)this.GetValue(StyleScrollTopProperty); }
            set { this.SetValue(StyleScrollTopProperty, value); }
        }

        private static void StyleScrollTop_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualListBoxViewer viewer = (VirtualListBoxViewer)d;
            Style valor = (Style)e.NewValue;

            viewer.btIndicadorScrollTop.Style = valor;
        }

        #endregion

        #region StyleScrollBottom

        /// <summary>
        /// Estilo utilizado para el indicador del scroll bottom
        /// </summary>
        public Style StyleScrollBottom
        {
            get { return (Style)this.GetValue(StyleScrollBottomProperty); }
            set { this.SetValue(StyleScrollBottomProperty, value); }
        }

        private static void StyleScrollBottom_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualListBoxViewer viewer = (VirtualListBoxViewer)d;
            Style valor = (Style)e.NewValue;

            viewer.btIndicadorScrollBottom.Style = valor;
        }

        #endregion

        #region StyleScrollLeft
        /// <summary>
        /// Estilo utilizado para el indicador del scroll Left
        /// </summary>
        public Style StyleScrollLeft
        {
            get { return (Style)this.GetValue(StyleScrollLeftProperty); }
            set { this.SetValue(StyleScrollLeftProperty, value); }
        }

        private static void StyleScrollLeft_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualListBoxViewer viewer = (VirtualListBoxViewer)d;
            Style valor = (Style)e.NewValue;

            viewer.btIndicadorScrollLeft.Style = valor;
        }

        #endregion

        #region StyleScrollRight

        /// <summary>
        /// Estilo utilizado para el indicador del scroll Right
        /// </summary>
        public Style StyleScrollRight
        {
            get { return (Style)this.GetValue(StyleScrollRightProperty); }
            set { this.SetValue(StyleScrollRightProperty, value); }
        }

        private static void StyleScrollRight_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualListBoxViewer viewer = (VirtualListBoxViewer)d;
            Style valor = (Style)e.NewValue;

            viewer.btIndicadorScrollRight.Style = valor;
        }

        #endregion

        #region SelectedItem        

        /// <summary>
        /// Item seleccionado del viewer
        /// </summary>
        public object SelectedItem
        {
            get
            {
                object ret = null;
                // In Multiple and Extended mode the stored property value is ignored and the most
                // recently selected entry of seleccionados, or null, is returned.
                if (this.SelectionMode == System.Windows.Controls.SelectionMode.Single)
                {
                    ret = this.GetValue(SelectedItemProperty);
                }
                else
                {
                    // devuelve el ultimo elemento seleccionado o null si no existen seleccionados
                    ret = this.seleccionados.Count > 0 ? this.seleccionados[this.seleccionados.Count - 1] : null;
                }
                
                return ret;
            }
            set
            {
                // Writing through this CLR setter also moves ItemsSource.Current; bindings and
                // direct SetValue calls change the dependency property without that step.
                this.SetValue(SelectedItemProperty, value);

                if (this.ItemsSource != null && this.ItemsSource.Current != value)
                {
                    this.ItemsSource.Current = value;
                }
            }
        }

        private static void SelectedItem_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualListBoxViewer viewer = (VirtualListBoxViewer)d;
            object selected = e.NewValue;
            // Single mode compares each visible item's DataContext with SelectedItem by reference
            // and mirrors the result into ISeleccionable data. The other modes only re-read
            // seleccionados, and they skip the refresh when the new value is null.
            if (viewer.SelectionMode == SelectionMode.Single)
            {
                //al cambiar el selectedItem, alctualizamos el datacontext en las listboxitems visibles y los ponemos en seleccionado
                foreach (Panel pagina in viewer.Root.Children)
                {
                    foreach (ListBoxItem child in pagina.Children)
                    {
                        bool isSelectable = child.DataContext == viewer.SelectedItem;
                        child.IsSelected = isSelectable;

                        ISeleccionable seleccionable = child.DataContext as ISeleccionable;
                        if (seleccionable != null)
                        {
                            seleccionable.IsSelected = isSelectable;
                        }
                    }
                }
            }
            else if(selected != null) //multiple o extended
            {
                foreach (Panel panel in viewer.Root.Children)
                {
                    foreach (ListBoxItem child in panel.Children)
                    {
                        child.IsSelected = viewer.seleccionados.Contains(child.DataContext);
                    }
                }
            }
        }
        #endregion

        #region SelectionMode

        /// <summary>
        /// Tipo de seleccion
        /// </summary>
        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }
        #endregion

        #region IsScrollEnabled

        /// <summary>
        /// Indica si es necesario scroll vertical (no es soportado el horizontal)
        /// </summary>
        public bool IsScrollEnabled
        {
            get { return (bool)GetValue(IsScrollEnabledProperty); }
            set { SetValue(IsScrollEnabledProperty, value); }
        }
        #endregion

        #endregion

        #region propiedades privadas

        public List<Pagina> Paginas
        {
            get
            {
                return this.paginas;
            }
            private set
            {
                // Setting a different list raises PropertyChanged("Paginas"); the pages'
                // IsSelected flags are kept in step with paginaActual by PosicionarPaneles and
                // ResetScroll.
                if (this.paginas != value)
                {
                    this.paginas = value;
                    this.SendPropertyChanged("Paginas");
                }
            }
        }

        /// <summary>
        /// Altura que se puede desplazar con el scroll (todas las paginas salvo la primera)
        /// </summary>
        private double HeightScrollable
        {
            get
            {
                double ret = 0;
                // Example: 5 pages with Root.Height 300 give 1200, so scrollVertical rests between
                // 0 and -1200. With 0 or 1 page it is 0, which disables RealizarScroll and
                // AvanzarPagina.
                if (this.paginas != null && this.paginas.Count > 1)
                {
                    ret = this.Root.Height * (this.Paginas.Count - 1);
                }

                return ret;
            }
        }
        #endregion

        #region override

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // With scrolling off, a press only records its source and time for the click test in
            // OnPreviewMouseUp.
            if (this.IsScrollEnabled == false)
            {
                this.originalSourceMouseDown = e.OriginalSource as FrameworkElement;
                this.timeMouseDown = DateTime.Now;
            }
            else if (HelperArbolVisualizacion.GetParent(e.OriginalSource as FrameworkElement, typeof(Button), true) != null ||
                HelperArbolVisualizacion.GetParent(e.OriginalSource as FrameworkElement, typeof(TextBox), true) != null ||
                HelperArbolVisualizacion.GetParent(e.OriginalSource as FrameworkElement, typeof(CheckBox), true) != null)
            {
                //si el origen es de un control que posee necesidad de liberar el capture
                if (this.IsMouseCaptured)
                {
                    // A press inside a Button, TextBox or CheckBox gives up the mouse capture so
                    // that the inner control receives the input.
                    this.ReleaseMouseCapture();
                }
                //estamos pulsando sobre un control interno, detenemos la animacion actual del scroll en caso de estar ejecutandose
                //y detenemos el evento de scrollar
                if (this.IsExecutingAnimation(this.idAnimacionElastica))
                {
                    // A zero-length animation to scrollVertical stops an elastic spring-back at
                    // the offset it was heading for, because that target was stored when the
                    // animation started.
                    this.DesplazarEjeY(this.scrollVertical, this.scrollVertical, 0);
                }
                // With the source cleared, the release will not select again; for inner controls
                // the selection is made here, at press time.
                this.originalSourceMouseDown = null;

                //fix, si el origen es de un listboxitem y este posee datacontext, realizamos la seleccion
                var parentLBI = HelperArbolVisualizacion.GetParent(e.OriginalSource as FrameworkElement, typeof(ListBoxItem), true) as ListBoxItem;
                if (parentLBI != null && parentLBI.DataContext != null)
                {
                    this.SeleccionarItem(parentLBI.DataContext, e.GetPosition(this), e.OriginalSource as FrameworkElement);
                }           
            }
            else
            {
                if (!this.IsMouseCaptured)
                {
                    // The capture keeps move and release events arriving while the pointer is
                    // dragged outside the control.
                    this.CaptureMouse();
                }

                //estamos pulsando sobre un control interno, detenemos la animacion actual del scroll en caso de estar ejecutandose
                //y detenemos el evento de scrollar
                if (this.IsExecutingAnimation(this.idAnimacionElastica))
                {
                    this.DesplazarEjeY(this.scrollVertical, this.scrollVertical, 0);
                }

                // A press that lands while an animation is still moving only stops it; the null
                // source keeps the release from being read as a click.
                this.originalSourceMouseDown = this.IsAnimationCompleted() ? e.OriginalSource as FrameworkElement : null;
                this.timeMouseDown = DateTime.Now;
                // The gesture control tracks from this point, and its captured gestures arrive in
                // OnGestureCaptured.
                this.gestureControl.MouseDown(e.GetPosition(this));
            }

            base.OnPreviewMouseDown(e);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (this.IsMouseCaptured && this.IsScrollEnabled)
            {
                // The gesture control's result picks the scroll cursor; with nothing to scroll the
                // cursor stays an arrow.
                bool enabled = this.gestureControl.MouseMove(e.GetPosition(this));
                if (this.HeightScrollable > 0)
                {
                    this.Cursor = enabled ? Cursors.ScrollAll : Cursors.Arrow;
                }
                else
                {
                    this.Cursor = Cursors.Arrow;
                }
            }

            base.OnPreviewMouseMove(e);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (this.IsMouseCaptured)
            {
                this.ReleaseMouseCapture();
            }

            if (this.IsScrollEnabled)
            {
                // The release is marked handled unless it is inside a Button, so Buttons still get
                // their click.
                e.Handled = HelperArbolVisualizacion.GetParent(e.OriginalSource as FrameworkElement, typeof(Button), true) == null;
                
                //si estamos en medio de un scroll realizamos la animacion elastica hasta los limites, ocultandola
                if (this.scrollVertical > 0)
                {
                    // Dragged above the top: spring back to 0. The logical offset jumps to the
                    // target at once, and no selection is made.
                    this.RealizarAnimacionElastica(this.scrollVertical, 0);
                    this.scrollVertical = 0;
                    this.currentVelocidad = 0;
                    this.gestureControl.MouseUp(e.GetPosition(this));
                }
                else if (Math.Abs(this.scrollVertical) > this.HeightScrollable)
                {
                    // Dragged past the last page: spring back to -HeightScrollable.
                    this.RealizarAnimacionElastica(this.scrollVertical, -this.HeightScrollable);
                    this.scrollVertical = -this.HeightScrollable;
                    this.currentVelocidad = 0;
                    this.gestureControl.MouseUp(e.GetPosition(this));
                }
                else
                {
                    long msEllapsed = HelperDateTime.GetMilliseconds(this.timeMouseDown, DateTime.Now);
                    bool novedad = this.gestureControl.MouseUp(e.GetPosition(this));
                    
                    // A release selects only when the gesture control reported no gesture for it,
                    // more than 15 ms passed since the press, and the press began inside a
                    // ListBoxItem that holds data.
                    var itemSelected = HelperArbolVisualizacion.GetParent(this.originalSourceMouseDown, typeof(ListBoxItem), true) as ListBoxItem;

                    //si el diferencial de tiempo entre Mouse Down y Mouse Up es mayor que el mínimo especificado, se selecciona el item que estaba pulsado.
                    if (!novedad && msEllapsed > MIN_INTERVALO_MOUSE_DOWN_MOUSE_UP
                        && itemSelected != null && itemSelected.DataContext != null)
                    {
                        this.SeleccionarItem(itemSelected.DataContext, e.GetPosition(this), this.originalSourceMouseDown);
                    }
                }
            }
            else //ambos casos realizan el mismo trabajo
            {
                // Scrolling off: the same click test without the gesture check.
                long msEllapsed = HelperDateTime.GetMilliseconds(this.timeMouseDown, DateTime.Now);
                var itemSelected = HelperArbolVisualizacion.GetParent(this.originalSourceMouseDown, typeof(ListBoxItem), true) as ListBoxItem;
                if (itemSelected != null && msEllapsed > MIN_INTERVALO_MOUSE_DOWN_MOUSE_UP
                    && itemSelected != null && itemSelected.DataContext != null)
                {
                    this.SeleccionarItem(itemSelected.DataContext, e.GetPosition(this), this.originalSourceMouseDown);
                }
            }

            base.OnPreviewMouseUp(e);
        }
        #endregion

        #region gestion de velocidad y animaciones
        #region gesturecontrol

        private void OnGestureCaptured(object sender, GestureCapturedEventArgs e)
        {
            switch (e.GestureType)
            {
                case GestureControl.GestureType.Move:

                    // A zero-velocity move is a plain drag. It is applied directly when no fling
                    // is running or the last animation has finished, and it drops any queued page
                    // advances.
                    if (e.Velocidad == 0 && (this.currentVelocidad ==0 || this.IsAnimationCompleted()))
                    {
                        this.RealizarScroll(e.IncrementoY);
                        this.currentVelocidad = 0;
                        this.avancesPaginaPendientes = 0;
                    }
                    else if (e.Velocidad > 0)
                    {
                        // A move with velocity is a fling worth one page: moving the pointer up
                        // (negative IncrementoY) pages down. While an animation runs, the request
                        // is queued instead and replayed when the animation completes.
                        this.currentVelocidad = 1;

                        if (this.IsAnimationCompleted())
                        {//fin de animfacion
                            this.AvanzarPagina(e.IncrementoY < 0);
                        }
                        else if (e.IncrementoY != 0)//acumulamos la peticiones de avance para que cuando finalice la animacion en curso avance de pagina
                        {
                            this.avancesPaginaPendientes += e.IncrementoY < 0 ? 1 : -1;
                        }
                    }

                    break;
                case GestureControl.GestureType.Stop:
                    // Stop freezes any running animation where it is and forgets queued advances.
                    this.CancelarAnimacionScrollActiva();
                    this.avancesPaginaPendientes = 0;
                    this.currentVelocidad = 0;
                    break;
                default:
                    break;
            }
           
        }

        private void RealizarScroll(double incrementoY)
        {
            if (this.HeightScrollable <= 0)
            {
                return;
            }

            double incremento = incrementoY;
            // Clamps the move so that scrollVertical stays within 30 above the top and within 30
            // past -HeightScrollable.
            if (this.scrollVertical + incrementoY > SCROLL_EXTRA_VERTICAL)
            {
                // Example: scrollVertical 20 with incrementoY 50 would reach 70, so only 10 is
                // applied, stopping at 30.
                incremento = SCROLL_EXTRA_VERTICAL - this.scrollVertical;
            }
            else if (Math.Abs(this.scrollVertical + incrementoY) > this.HeightScrollable + SCROLL_EXTRA_VERTICAL)
            {
                // Example: HeightScrollable 1200, scrollVertical -1220 and incrementoY -40 would
                // reach -1260, beyond -1230, so only -10 is applied.
                incremento = -Math.Abs(this.HeightScrollable + SCROLL_EXTRA_VERTICAL - Math.Abs(this.scrollVertical));
            }

            if (incremento != 0)
            {
                // A zero-duration animation puts the transform at the new offset at once.
                // PosicionarPaneles then moves panels and loads data if a page boundary was
                // crossed.
                this.DesplazarEjeY(incremento, this.scrollVertical + incremento, 0);
                this.scrollVertical += incremento;
                this.PosicionarPaneles(false);
            }
        }

        private void AvanzarPagina(bool abajo)
        {
            double posicionToleranciaSuperior = 0;
            double incremento = 0;
            double incrementoDesplazar = 0;
            double incrementoAplicar = 0;

            // Animates one page up or down, first stopping any running animation. When the offset
            // lies between page starts, it snaps to the next page start in the chosen direction
            // instead of moving a full page.
            if (this.HeightScrollable > 0)
            {
                this.CancelarAnimacionScrollActiva();

                //si no estamos entre la paginas vigentes avanzamos hasta la pagina anterior o siguiente en el orden que toque
                if (Math.Abs(this.scrollVertical) == this.paginaActual * this.Root.Height)
                {
                    // Exactly at the start of paginaActual: move a full page, negative going down
                    // because offsets grow more negative further down.
                    incremento = abajo ? -this.Root.Height : + this.Root.Height;
                }
                else
                {//no estamos en medio del scroll, cuadramos el desplazamiento al inicio de la pagina que toca                    
                    // Example with Root.Height 300 at scrollVertical -450 (paginaActual 1): going
                    // down gives 450 - 600 = -150 to reach page 2, and going up gives 450 - 300 =
                    // 150 back to the start of page 1.
                    incremento = abajo ? Math.Abs(this.scrollVertical) - (this.paginaActual + 1) * this.Root.Height : Math.Abs(this.scrollVertical) - this.paginaActual * this.Root.Height;
                }
                // Room left in the chosen direction: the distance to -HeightScrollable going down,
                // or to 0 going up. The move is clamped to it, and a clamped move also empties the
                // queue of pending advances.
                posicionToleranciaSuperior = abajo ? Math.Abs(Math.Abs(this.scrollVertical) - this.HeightScrollable) : Math.Abs(Math.Abs(this.scrollVertical));
                incrementoAplicar = abajo ? -Math.Min(Math.Abs(incremento), posicionToleranciaSuperior) : Math.Min(incremento, posicionToleranciaSuperior);
                //si se iban a afectar esas posiciones de corte entonces vaciamos el desplazamiento acumulado
                if (incrementoAplicar != incremento)
                {
                    this.avancesPaginaPendientes = 0;
                }
                // Duration in milliseconds. An unclamped move takes 2 ms per unit, so a 300-high
                // page takes 600 ms. A clamped move takes 2800 times the applied fraction, so -100
                // out of -300 takes about 933 ms.
                incrementoDesplazar = Math.Abs(incremento) <= Math.Abs(incrementoAplicar) ? incrementoAplicar / 0.5 : incrementoAplicar / (incremento / 2800.0);
                if (incrementoAplicar != 0)
                {
                    double toInicial = this.scrollVertical;
                    // The logical offset takes the target before the animation starts, so later
                    // calculations already see the destination.
                    this.scrollVertical += incrementoAplicar;
                    // Ease-out with power 6; this animation's Completed handler replays queued
                    // advances.
                    this.RealizarAnimacionAcelerada(toInicial, toInicial + incrementoAplicar, Math.Abs(incrementoDesplazar), 6);
                    this.PosicionarPaneles(false);
                    this.ActualizarEstadoIndicadoresScroll();
                }
            }
        }

        private void CancelarAnimacionScrollActiva()
        {
            //si alguna animacion estaba en ejecucion la finalizamos y actualizamos el scroll logico
            if (!IsAnimationCompleted())
            {
                var translate = this.Root.RenderTransform as TranslateTransform;
                if (translate != null)
                {
                    this.scrollVertical = translate.Y;
                    this.DesplazarEjeY(this.scrollVertical, this.scrollVertical, 0);
                    this.PosicionarPaneles(false);
                }
            }
        }

        private void PosicionarPaneles(bool forzar)
        {
            this.ActualizarEstadoIndicadoresScroll();

            // Example: scrollVertical -650 with Root.Height 300 gives page 2.
            int newPaginaActual = (int)(Math.Abs(this.scrollVertical) / this.Root.Height);
            
            //la pagina actual indica la pagina por la que está el scroll actualmente, en base
            //a este dato se reordenan los paneles circularmente para que cada vez que se pare el scroll
            //los paneles internos se muestren bien posicionados respecto a la pagina actual
            if ((!double.IsNaN(this.Root.Height)) && this.Root.Height != 0 && (forzar || newPaginaActual != this.paginaActual))
            {
                // Places pages p-1, p and p+1 at posPanel * Root.Height in panel |posPanel| % 3,
                // skipping pages past the end. For p = 0, the -1 step moves panel 1, which the p+1
                // step then places at page 1.
                for (int i = 0; i < 3; i++)
                {
                    int posPanel = newPaginaActual + i - 1;
                    if (posPanel <= this.paginas.Count - 1)
                    {
                        var panel = this.Root.Children[Math.Abs(posPanel) % 3] as Panel;
                        Canvas.SetTop(panel, posPanel * this.Root.Height);

                        //capturar si es necesario el bloque de datos si es la pagina actual
                        if (posPanel == newPaginaActual && posPanel >= 0)
                        {
                            // GetBloqueDatos fills the current page and both neighbours from the
                            // cache and requests the lowest missing one.
                            this.GetBloqueDatos(panel, newPaginaActual);
                        }
                    }
                }

                // paginaActual is updated before the paginator pages are selected, so
                // Pagina_SelectedChanged sees the selected page as current and does not scroll
                // again.
                this.paginaActual = newPaginaActual;
                //sincroniza el state seleccionado del paginador
                foreach (var item in this.paginas)
                {
                    item.IsSelected = item.NumeroPagina == this.paginaActual;
                }
            }
        }

        public void ScrollAbajo()
        {
            // A public one-page step down; while an animation runs, the step is queued and
            // replayed when the animation completes.
            if (this.IsAnimationCompleted())
            {
                this.AvanzarPagina(true);
            }
            else
            {
                avancesPaginaPendientes++;
            }            
        }

        public void ScrollArriba()
        {
            // A public one-page step up, queued as a negative advance while an animation runs.
            if (this.IsAnimationCompleted())
            {
                this.AvanzarPagina(false);
            }
            else
            {
                avancesPaginaPendientes--;
            }
        }
        #endregion

        #region gestion del scroll

        public void ResetScroll()
        {
            // Returns to the top without animation: a fresh transform at 0, queued advances and
            // fling state dropped, and paginaActual 0.
            this.Root.RenderTransform = null;
            this.DesplazarEjeY(this.scrollVertical, 0, 0);
            this.avancesPaginaPendientes = 0;
            this.currentVelocidad = 0;
            this.scrollVertical = 0;
            this.paginaActual = 0;

            //colocamos los paneles en su sitio
            for (int i = 0; i < this.Root.Children.Count; i++)
            {
                // Stacks the panels back at pages 0, 1 and 2; data around page 0 is then loaded if
                // any pages exist, and the paginator selection moves to page 0.
                Canvas.SetTop(this.Root.Children[i], i * this.Root.Height);
            }

            //recapturamos el bloque de datos correspondiente al primer panel
            if (this.paginas.Count > 0)
            {
                this.GetBloqueDatos(this.Root.Children[0] as Panel, 0);
            }
            //seleccionamos el paginador correspondiente
            foreach (var item in this.paginas)
            {
                item.IsSelected = item.NumeroPagina == this.paginaActual;
            }

            this.ActualizarEstadoIndicadoresScroll();
        } 
        #endregion
        #region gestion de selecciones

        private void SeleccionarItem(object itemSelected, Point positionItem, FrameworkElement source)
        {
            switch (this.SelectionMode)
            {
                case SelectionMode.Single:
                    // Single mode sets the selection, which also moves ItemsSource.Current, and
                    // raises ItemSelelected with the press position and the name of the nearest
                    // named panel around the source.
                    this.SelectedItem = itemSelected;
                    this.SendItemSelected(itemSelected, positionItem, source);
                    break;
                case SelectionMode.Multiple:
                // Multiple and Extended behave the same way: each click toggles the item.
                // seleccionados is updated before SelectedItem is set, so the getter already
                // returns the value just written to ItemsSource.Current.
                case SelectionMode.Extended:
                    if (itemSelected != null)
                    {
                        bool yaSeleccionado = this.seleccionados.Contains(itemSelected);
                        if (!yaSeleccionado)
                        {
                            this.seleccionados.Add(itemSelected);
                            // la propiedad selected se debe actualizar al seleccionar/deseleccionar
                            if (itemSelected is ISeleccionable)
                            {
                                (itemSelected as ISeleccionable).IsSelected = true;
                            }
                            this.SelectedItem = itemSelected;
                        }
                        else
                        {
                            this.seleccionados.Remove(itemSelected);
                            // el elemento seleccionado es el ultimo de la lista 
                            // o null si la lista de seleccionados esta vacia
                            this.SelectedItem = this.seleccionados.Count == 0 ? null : this.seleccionados[this.seleccionados.Count - 1];
                            if (itemSelected is ISeleccionable)
                            {
                                (itemSelected as ISeleccionable).IsSelected = false;
                            }
                        }

                        // Visible items re-read their state from seleccionados. SelectionChanged
                        // then reports just this one item as added or removed.
                        foreach (Panel pagina in this.Root.Children)
                        {
                            foreach (ListBoxItem child in pagina.Children)
                            {
                                child.IsSelected = this.seleccionados.Contains(child.DataContext);
                            }
                        }

                        this.SendSelectionChanged(itemSelected, !yaSeleccionado);
                    }
                    break;
            }
        }

        private void ItemsSource_CurrentChanged(object sender, EventArgs e)
        {
            //si se seleccionó un item
            if (this.ItemsSource != null && this.ItemsSource.Current != this.SelectedItem)
            {
                this.SelectedItem = this.ItemsSource.Current;

                // actualiza la seleccion
                if (this.SelectionMode == System.Windows.Controls.SelectionMode.Multiple ||
                    this.SelectionMode == System.Windows.Controls.SelectionMode.Extended)
                {
                    if (!this.seleccionados.Contains(this.ItemsSource.Current))
                    {
                        this.seleccionados.Add(this.ItemsSource.Current);
                    }
                    
                    // actualiza los objetos que se ven en la pantalla
                    foreach (Panel pagina in this.Root.Children)
                    {
                        foreach (ListBoxItem child in pagina.Children)
                        {
                            child.IsSelected = this.seleccionados.Contains(child.DataContext);

                            ISeleccionable seleccionable = child.DataContext as ISeleccionable;
                            if (seleccionable != null)
                            {
                                seleccionable.IsSelected = this.seleccionados.Contains(child.DataContext);
                            }
                        }
                    }
                }
            }
        }

        #endregion
        #region animacion elastica

        private void RealizarAnimacionAcelerada(double fromY, double toY, double duracion, double exponente)
        {
            // Every animation installs a new TranslateTransform on Root and stores its target in
            // Root.Tag, which IsAnimationCompleted compares with the transform's current Y.
            TranslateTransform translateTransform = new TranslateTransform();
            var doubleAnimation = new ExponentialDoubleAnimation();
            doubleAnimation.From = fromY;
            doubleAnimation.To = toY;
            doubleAnimation.Duration = TimeSpan.FromMilliseconds(duracion);
            doubleAnimation.EdgeBehavior = ExponentialDoubleAnimation.EdgeBehaviorEnum.EaseOut;
            doubleAnimation.Power = exponente;
            doubleAnimation.Completed += (object sender, EventArgs e) =>
            {
                // When the animation ends, one queued advance is replayed and the counter steps
                // toward zero; the page advance it starts can repeat this through its own handler.
                if (avancesPaginaPendientes < 0)
                {
                    this.AvanzarPagina(false);
                    avancesPaginaPendientes++;
                }
                else if (avancesPaginaPendientes > 0)
                {
                    this.AvanzarPagina(true);
                    avancesPaginaPendientes--;
                }
            };

            this.Root.Tag = toY;
            this.Root.RenderTransform = translateTransform;
            translateTransform.BeginAnimation(TranslateTransform.YProperty, doubleAnimation);
        }

        private void RealizarAnimacionElastica(double fromY, double toY)
        {
            // Spring-back used after overscroll: 1500 ms with 3.5 oscillations around the target.
            TranslateTransform translateTransform = new TranslateTransform();
            var doubleAnimation = new ElasticDoubleAnimation();
            doubleAnimation.From = fromY;
            doubleAnimation.To = toY;
            doubleAnimation.Duration = TimeSpan.FromMilliseconds(1500);
            doubleAnimation.EdgeBehavior = ElasticDoubleAnimation.EdgeBehaviorEnum.EaseOut;
            doubleAnimation.Oscillations = 3.5;
            this.Root.Tag = toY;
            this.Root.RenderTransform = translateTransform;
            translateTransform.BeginAnimation(TranslateTransform.YProperty, doubleAnimation);
            // The transform's hash code identifies this animation for IsExecutingAnimation until
            // another animation replaces the transform.
            this.idAnimacionElastica = translateTransform.GetHashCode();
        }

        private void DesplazarEjeY(double fromY, double toY, double duracion)
        {
            TranslateTransform translateTransform = new TranslateTransform();
            // A plain animation with 30 % acceleration and 70 % deceleration. Every caller in this
            // class passes a duration of 0, so it places Root at toY immediately.
            var da = new DoubleAnimation(fromY, toY, TimeSpan.FromMilliseconds(duracion));
            da.AccelerationRatio = 0.3;
            da.DecelerationRatio = 0.7;
            this.Root.RenderTransform = translateTransform;
            this.Root.Tag = toY;
            translateTransform.BeginAnimation(TranslateTransform.YProperty, da);
        }

        private bool IsAnimationCompleted()
        {
            var translateTransform = this.Root.RenderTransform as TranslateTransform;
            if (translateTransform != null)
            {
                // Finished means the transform's current Y equals the target in Root.Tag exactly;
                // with no TranslateTransform on Root the answer is false.
                double y = (double)translateTransform.GetValue(TranslateTransform.YProperty);
                return ((double)this.Root.Tag) == y;
            }

            return false;
        }

        private bool IsExecutingAnimation(int idAnimation)
        {
            bool ret = false;
            var translateTransform = this.Root.RenderTransform as TranslateTransform;
            if (translateTransform != null)
            {
                // Stays true after the elastic animation ends, until another animation replaces
                // the transform.
                ret = translateTransform.GetHashCode() == idAnimation;
            }

            return ret;
        }
        #endregion
        #region paginador

        private void Pagina_SelectedChanged(object sender, SelectedChangedEventArgs e)
        {
            Pagina pag = sender as Pagina;
            // A page selected from outside, for example by a bound paginator, that is not the
            // current page scrolls the viewer to it.
            if (pag != null && e.IsSelected && pag.NumeroPagina != this.paginaActual)
            {
                this.CancelarAnimacionScrollActiva();
                // Example: Root.Height 300, scrollVertical -300 and page 3 selected: 300 - 900 =
                // -600, and RealizarScroll moves to -900, the start of page 3, with its usual
                // clamping.
                double desplazamiento = Math.Abs(this.scrollVertical) - pag.NumeroPagina * this.Root.Height;
                if (!double.IsNaN(desplazamiento))
                {
                    this.RealizarScroll(desplazamiento);
                }
            }
        }

        private void ActualizarPaginasPaginador(int? oldRegistrosPagina)
        {
            // Rebuilds the page list for the current registrosPagina and refreshes the panels. A
            // null oldRegistrosPagina (new or reset source) discards the cache; the previous count
            // (after a resize) keeps the part of the cache that ReorganizarCache can reuse.
            if (this.registrosPagina == 0)
            {
                return;
            }

            List<Pagina> paginas = new List<Pagina>();

            if(this.Paginas != null)
            {
                foreach (var pagina in this.Paginas)
                {
                    // Old pages are unhooked so that their IsSelected changes no longer scroll the
                    // viewer.
                    pagina.SelectedChanged -= this.Pagina_SelectedChanged;
                }
            }

            if (this.ItemsSource != null)
            {
                for (int from = 0; from < this.ItemsSource.NumeroTotalRegistros; from += this.registrosPagina)
                {
                    int lastPagina = Math.Min(from + this.registrosPagina, this.ItemsSource.NumeroTotalRegistros);

                    // From and To are 1-based and inclusive. Example: 23 records at 10 per page
                    // give page 0 (1..10), page 1 (11..20) and page 2 (21..23).
                    var page = new Pagina(from / this.registrosPagina, from + 1, lastPagina);
                    page.SelectedChanged += this.Pagina_SelectedChanged;
                    paginas.Add(page);
                }
            }
            //si se ha redimensionado, reorganizamos la cache
            if (this.Paginas != null && this.Paginas.Count>0 && oldRegistrosPagina != null)
            {
                // Runs before Paginas is replaced, while the old pages still hold their cache
                // positions.
                this.ReorganizarCache(this.Paginas, (int)oldRegistrosPagina, paginas, this.registrosPagina);
            }

            this.Paginas = paginas;
            //actualizar las peticiones que puedan hacer interferencias con la actualizacion de paginas
            this.idPeticionesValidas = this.idPeticion + 1;
            this.peticiones.Clear(); //llenamos los paneles con items

            // Only a rebuild for a new or reset source throws the cached records away.
            if (oldRegistrosPagina == null)
            {
                this.cache.Clear();
            }

            // Recreates the ListBoxItems for the current item and page size; they all start
            // collapsed.
            this.RellenarPaginasListBoxItems();

            for (int i = 0; i < this.Root.Children.Count; i++)
            {
                var panel = this.Root.Children[i] as Panel;
                // Clearing the DataContext of a panel that held data switches its items to
                // EmptyTemplate through PanelPagina_DataContextChanged. Panels beyond the page
                // count are hidden, so a single page leaves only panel 0 visible.
                panel.DataContext = null;
                if (i <= paginas.Count - 1)
                {
                    panel.Visibility = Visibility.Visible;
                }
                else
                {
                    panel.Visibility = Visibility.Collapsed;
                }
            }

            //obtiene los datos necesarios en los paneles
            if (paginas.Count > 0)
            {
                // Data is requested around page 0 even when the viewer is scrolled; callers that
                // keep an offset reposition afterwards.
                this.GetBloqueDatos(this.Root.Children[0] as Panel, 0);
            }
        }

        private void GetBloqueDatos(Panel pagina, int paginaDatos)
        {
            // Fills the panels of page paginaDatos and its neighbours from the cache and records
            // in peticiones which page each panel waits for. Of the uncached pages, only the
            // lowest is requested here; the others are requested by later calls.
            int menorIndiceRegistroCache = Int32.MaxValue;

            for (int i = 0; i < 3; i++)
            {
                int ordenPagina = paginaDatos + i - 1;
                // For page 0, the slot before it is given to page 2, so pages 0, 1 and 2 are all
                // prepared.
                if (ordenPagina == -1)
                {
                    ordenPagina = 2;
                }
                if (ordenPagina <= this.paginas.Count - 1 && ordenPagina >=0)
                {
                    var panel = this.Root.Children[Math.Abs(ordenPagina) % 3] as Panel;                   

                    //que la cantidad de registros sea la de la pagina, debido a que el ultimo panel puede tener registros parciales
                    int registrosPagina = Math.Abs(this.paginas[ordenPagina].From - this.paginas[ordenPagina].To) + 1;

                    if (this.paginas[ordenPagina].PosicionCache != -1)
                    {
                        // Cached page: its records are taken from its PosicionCache offset,
                        // seleccionados is updated from their own flags, and the records are bound
                        // to the ListBoxItems.
                        List<object> items = cache.Skip(this.paginas[ordenPagina].PosicionCache).Take(registrosPagina).ToList();
                        pagina.DataContext = items;
                        this.AddItemsSeleccionados(items);
                        this.AsignarDataContextListBoxItem(panel, items);
                    }
                    else
                    {
                        // Uncached page: the panel is cleared and, on the last page, only as many
                        // items are shown as the page has records, for example 3 of 12.
                        panel.DataContext = null;

                        if (ordenPagina == this.paginas.Count-1)
                        {
                            //al ser la ultima pagina, se ocultan los items sobrantes
                            for (int o = 0; o < panel.Children.Count; o++)
                            {
                                if (o < registrosPagina)
                                {
                                    panel.Children[o].Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    panel.Children[o].Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                        if (ordenPagina < menorIndiceRegistroCache)
                        {
                            menorIndiceRegistroCache = ordenPagina;
                        }
                    }

                    // The panel is linked to this page whether or not its data was found, so a
                    // later OnBloqueDatosLoaded for the page fills it.
                    if (!this.peticiones.ContainsKey(panel))
                    {
                        this.peticiones.Add(panel, ordenPagina);
                    }
                    else
                    {
                        this.peticiones[panel] = ordenPagina;
                    }
                }
            }

            if (menorIndiceRegistroCache != Int32.MaxValue && this.ItemsSource != null)
            {
                // Requests the half-open range [start, end) of the lowest missing page: page 2 at
                // 10 per page with 23 records asks for 20..23. The incremented idPeticion tags the
                // request so that stale answers can be recognised.
                int registroInicialBloqueDatos = menorIndiceRegistroCache * this.registrosPagina;
                int registroFinalBloqueDatos = Math.Min((menorIndiceRegistroCache + 1) * this.registrosPagina, this.ItemsSource.NumeroTotalRegistros);

                this.idPeticion++;
                this.ItemsSource.GetBloqueDatos(registroInicialBloqueDatos, registroFinalBloqueDatos, this.idPeticion);
            }
        }

        private void OnBloqueDatosLoaded(object sender, BloqueDatosLoadedEventArgs e)
        {
            // Answers to requests made before the last rebuild or reset carry an id below
            // idPeticionesValidas.
            if (e.IdPeticion < this.idPeticionesValidas)
            {
                return; //la peticion no era valida con la estrucutura actual del viewer
            }

            // The block is cut into page-sized pieces at each page start: a block 20..23 at 10 per
            // page yields one piece for page 2 with 3 records. BloqueDatos is cast to
            // List<object>.
            for (int registro = e.RegistroInicial; registro < e.RegistroFinal; registro += this.registrosPagina)
            {                
                //realiza una copia del nuevo conjunto de objetos y lo agrega a la cache, en el indice correcto
                List<object> items= ((List<object>)e.BloqueDatos).Skip(registro - e.RegistroInicial).Take(this.registrosPagina).ToList();
                

                // A page is stored only once: its PosicionCache points at the current end of the
                // cache and its records are appended. Pieces outside the page list are not cached.
                if (paginas.Count > 0 && (registro / this.registrosPagina) < this.paginas.Count && this.paginas[registro / this.registrosPagina].PosicionCache == -1)
                {//fix, comprobar que la pagina tendrá el indice -1 para evitar guardar cache repetido
                    this.paginas[registro / this.registrosPagina].PosicionCache = cache.Count;
                    this.cache.AddRange(items);
                }

                // The first panel waiting for this page receives the records; if no panel waits,
                // they are only cached.
                foreach (var petPanel in this.peticiones.Keys)
                {
                    //si el panel tiene esta petición de datos, le asignamos el datacontext que es el conjunto de datos
                    if (this.peticiones[petPanel] == registro / this.registrosPagina)
                    {
                        petPanel.DataContext = items;
                        this.AddItemsSeleccionados(items);
                        this.AsignarDataContextListBoxItem(petPanel, items); //asigna el data context a cada LBI
                        break;
                    }
                }
            }
        }

        private void AddItemsSeleccionados(List<object> items)
        {
            // In Multiple and Extended mode, each record's own ISeleccionable.IsSelected decides
            // its membership: selected records join seleccionados and unselected ones leave it.
            if (this.SelectionMode == SelectionMode.Single)
            {
                return; // solo hay que actualizar la lista de seleccionados en modo multiple
            }

            foreach(var o in items)
            {
                var seleccionable = o as ISeleccionable; // todos los elementos de la lista deben ser seleccionables
                if (seleccionable != null)
                {
                    if (seleccionable.IsSelected && !this.seleccionados.Contains(seleccionable))
                    {
                        this.seleccionados.Add(seleccionable);
                    }
                    else if (!seleccionable.IsSelected && this.seleccionados.Contains(seleccionable))
                    {
                        this.seleccionados.Remove(seleccionable);
                    }
                }
            }
        }
	   
        private void AsignarDataContextListBoxItem(Panel panel, List<object> bloque)
        {
            // Binds records to a panel's ListBoxItems by position; records beyond the panel's item
            // count are not shown.
            if (bloque == null || panel == null)
            {
                return;
            }

            //1º asignamos el datacontext al LBI en donde corresponda & si es seleccionable lo seleccionamos
            int i = 0; //index del registro en el blqoque
            foreach (var registro in bloque)
            {
                if (i < panel.Children.Count)
                {
                    ListBoxItem lbi = panel.Children[i] as ListBoxItem;
                    lbi.Visibility = Visibility.Visible;
                    lbi.Template = this.ItemTemplate;
                    lbi.DataContext = registro; // IMPORTANTE. Antes se estaba espeficicando el binding en "lbi.DataContext = new Binding { Source = registro }", esto 
                    // no es necesario y además debilitaba el rendimiento innecesariamente. Tanto DataContextChanged en VLBVItem y DataContextChanged en VLBV
                    // no se disparaban adecuadamente

                    if (this.SelectionMode == SelectionMode.Single)
                    {
                        // se actualiza el elemento seleccionado acorde a la lista
                        lbi.IsSelected = registro == this.SelectedItem;
                        var seleccionable = registro as ISeleccionable;
                        if (seleccionable != null)
                        {
                            seleccionable.IsSelected = registro == this.SelectedItem;
                        }
                    }
                    else
                    {
                        // Outside Single mode, the selection is read from seleccionados and pushed
                        // back into ISeleccionable data.
                        lbi.IsSelected = this.seleccionados.Contains(registro);
                        var seleccionable = registro as ISeleccionable;
                        if (seleccionable != null)
                        {
                            seleccionable.IsSelected = this.seleccionados.Contains(registro);
                        }
                    }
                }
                i++;
            }

            //2º si i<panel.Children.Count eliminamos el DC en los LBI sobrantes (pues no se actualiza el DC
            //con valor NULL, para esto.... si usas un ispager el template tb podría contener data... NO QUEREMOS ESO!)
            for (int idx = i; idx < panel.Children.Count; idx++)
            {
                ListBoxItem lbi = panel.Children[idx] as ListBoxItem;
                lbi.DataContext = null;
                lbi.Visibility = Visibility.Collapsed;
                lbi.Template = this.EmptyTemplate;
                lbi.IsSelected = false;
            }
        }

        private void RellenarPaginasListBoxItems()
        {
            // Recreates every panel's ListBoxItems, laid out left to right and then top to bottom
            // at itemSize, until the position wraps back to the origin. It returns at the first
            // panel without a set Width or Height, which leaves that panel and the later ones
            // empty.
            foreach (Panel panel in this.Root.Children)
            {
                panel.Children.Clear(); //limpia todos los hijos para rellenarlos con ListBoxItem

                if (double.IsNaN(panel.Width) || double.IsNaN(panel.Height))
                {
                    return;
                }
                               
                double top = 0; //empezamos en el inicio del lbl
                double left = 0;

                // Example with a 330 x 240 panel and 110 x 60 items: rows of 3 at tops 0, 60, 120,
                // 180 and 240 before top wraps, so 15 items for a 12-record page; the extra items
                // stay collapsed because AsignarDataContextListBoxItem collapses items beyond the
                // block.
                for (bool first=true; first || !(top == 0 && left == 0);first=false)
                {
                    ListBoxItem lbi = new ListBoxItem();
                    lbi.Template = ItemTemplate;
                    // A top of 0 is placed at 1, so the first row sits one unit down.
                    Canvas.SetTop(lbi, top == 0 ? 1 : top);
                    Canvas.SetLeft(lbi, left);
                    lbi.Height = itemSize.Height;
                    lbi.Width = itemSize.Width;

                    //colocamos los items en izda a derecha y en hilera de arriba abajo
                    if (left + 2 * itemSize.Width > panel.Width)
                    {
                        left = 0;
                    }
                    else
                    {
                        left += itemSize.Width;
                    }

                    if (left == 0)
                    {
                        top = top + itemSize.Height > this.Root.Height ? 0 : top + itemSize.Height;
                    }
                    lbi.Visibility = Visibility.Collapsed;
                    panel.Children.Add(lbi);
                }
            }
        }

        private void PanelPagina_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Panel pagina = sender as Panel;
            if (pagina != null)
            {
                // A panel losing its data shows EmptyTemplate on all its items; a panel receiving
                // data switches them all back to ItemTemplate.
                foreach (ListBoxItem lbi in pagina.Children)
                {
                    if (e.NewValue == null)
                    {
                        lbi.Template = this.EmptyTemplate;
                    }
                    else
                    {
                        lbi.Template = this.ItemTemplate;
                    }
                }
            }
        }

        /// <summary>
        /// Reorganiza el cache cuando se producen modificaciones en Paginas (numero de paginas)
        /// </summary>
        private void ReorganizarCache(List<Pagina> oldPages, int oldItemsPage, List<Pagina> newPages,int newItemsPage)
        {
            //obtiene el indice que dejó de estar cacheado anteriormente
            int indiceNoCacheado =0;
            int i = 0;
            // Counts the records cached contiguously from the start in page order: the walk stops
            // at the first old page whose PosicionCache differs from the running total. Example:
            // old pages of 10 at positions 0, 10 and 30 stop at page 2 with 20 records.
            for (; i < oldPages.Count; i++)
            {
                if (oldPages[i].PosicionCache != indiceNoCacheado)
                {//ya no esta toda la secuencia cacheada lineal
                    break;
                }
                indiceNoCacheado += oldPages[i].To - oldPages[i].From + 1;

            }
            //anterior/nuevo itemspagina es igual al indice de la pagina que estaria para no estar cacheada
            int indicePaginaNoCacheada = (indiceNoCacheado) / newItemsPage;

            //verifica este cache con el que hay actualmente para purgar
            int ultimoIndice = 0;

            // Those records are regrouped into whole new pages: 20 records at 8 per page make
            // pages 0 and 1 cached at 0 and 8, 16 records in all.
            for (int j = 0; j < indicePaginaNoCacheada; j++)
            {
                if (j >= newPages.Count)
                {
                    break;//fix
                }
                newPages[j].PosicionCache = j*newItemsPage;
                ultimoIndice += newItemsPage;
            }
            // The cache is cut to the regrouped records, so in the example the remaining 4 are
            // dropped and fetched again when needed.
            this.cache.RemoveRange(ultimoIndice, Math.Abs(ultimoIndice - this.cache.Count));

        }

        private void VirtualListBoxViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.isInitialized)
            {
                // After a resize, the pages are resized and, if the record count per page changed,
                // rebuilt while keeping the cache. The page holding the record to keep visible is
                // then scrolled to the top, and the three panels are re-stacked at the new page
                // height.
                Size sizePagina = this.GetDimensionesPaginaAdaptada();
                this.RedimensionarPaginas(sizePagina);
                int registrosPagina = this.CalcularRegistrosPagina(sizePagina, this.itemSize);

                //maneja el scroll actual, prevalecer el offset actual y no la pagina por donde se queda partido en medio el viewer
                int registroActual = this.GetRegistroMantenerVisible();

                if (registrosPagina != this.registrosPagina)
                {
                    int oldRegistrosPagina = this.registrosPagina;
                    this.registrosPagina = registrosPagina;
                    this.ActualizarPaginasPaginador(oldRegistrosPagina);
                    this.CancelarAnimacionScrollActiva();
                }
                else
                {
                    this.registrosPagina = registrosPagina;
                }

                // Example: record 25 at 12 per page is on page 2; with Root.Height 240 the offset
                // becomes |scrollVertical| - 480, and RealizarScroll lands on -480. A count of 0
                // gives NaN and skips the scroll.
                double nuevoOffSet = registrosPagina > 0 ? Math.Abs(this.scrollVertical) - (registroActual / registrosPagina) * this.Root.Height : double.NaN;

                if (!double.IsNaN(nuevoOffSet))
                {
                    this.RealizarScroll(nuevoOffSet);
                }

                //posiciona los paneles para que sea alterado el espaciado entre ellos
                for (int i = 0; i < 3; i++)
                {
                    // The panels are re-stacked because Root.Height changed; the slot before page
                    // 0 is again given to page 2.
                    int posPanel = this.paginaActual + i - 1;
                    if (posPanel == -1)
                    {
                        posPanel = 2;
                    }
                    if (posPanel <= this.paginas.Count)
                    {
                        var panel = this.Root.Children[Math.Abs(posPanel) % 3] as Panel;
                        Canvas.SetTop(panel, posPanel * this.Root.Height);
                    }
                }
                this.ActualizarEstadoIndicadoresScroll();
            }
        }

        private void RedimensionarPaginas(Size sizePagina)
        {
            //diferencia del heigth del viewer respecto al root.height para todos lo child panels
            double diff = double.IsNaN(this.Height) || double.IsNaN(this.Root.Height) ? 0 : Math.Abs(this.Height - this.Root.Height) - Math.Abs(this.Height - sizePagina.Height);
            this.Root.Height = sizePagina.Height;
            this.PanelViewer.Height = sizePagina.Height;
            this.Root.Width = sizePagina.Width;
            this.PanelViewer.Width = sizePagina.Width;

            //redimensiona cada panel dentro del root y le asigna el height preferente
            foreach (Panel pagina in this.Root.Children)
            {
                pagina.Height = sizePagina.Height;
                pagina.Width = sizePagina.Width;
                if (Canvas.GetTop(pagina) > 0)
                {
                    Canvas.SetTop(pagina, Math.Max(Canvas.GetTop(pagina) + diff, 0));
                }
            }
            this.ActualizarEstadoIndicadoresScroll();
        }

        private Size GetDimensionesPaginaAdaptada()
        {
            Size sizePagina = new Size(0, 0);

            // Without an explicit Width or Height the page is 0 x 0.
            if (double.IsNaN(this.Height) || double.IsNaN(this.Width))
            {
                return sizePagina;
            }

            // Rounds the control size down to whole items, at least one per direction. Example:
            // 350 x 250 with 110 x 60 items gives 3 columns and 4 rows, a page of 330 x 240.
            int registrosHorizontales = Math.Max((int)(this.Width / this.itemSize.Width), 1);
            int registrosVerticales = Math.Max((int)(this.Height / this.itemSize.Height), 1);

            sizePagina.Width = registrosHorizontales * this.itemSize.Width;
            sizePagina.Height = registrosVerticales * this.itemSize.Height;

            return sizePagina;
        }

        private int CalcularRegistrosPagina(Size sizePagina, Size sizeItem)
        {
            // Counts the item slots on one page with the same walk as RellenarPaginasListBoxItems,
            // except that a new row starts only while another full row still fits. Example: a 330
            // x 240 page with 110 x 60 items gives 3 per row and rows at 0, 60, 120 and 180, so 12
            // records.
            int registros = 0;
            double top = 0; //empezamos en el inicio del lbl
            double left = 0;

            if (double.IsNaN(sizeItem.Width) || double.IsNaN(sizeItem.Height))
            {
                return registros;
            }

            for (bool first = true; first || !(top == 0 && left == 0); first = false)
            {
                //colocamos los items en izda a derecha y en hilera de arriba abajo
                if (left + 2 * sizeItem.Width > sizePagina.Width)
                {
                    left = 0;
                }
                else
                {
                    left += sizeItem.Width;
                }

                if (left == 0)
                {
                    top = top + 2 * sizeItem.Height > sizePagina.Height ? 0 : top + sizeItem.Height;
                }

                registros++;
            }

            return registros;
        }

        private int CalcularRegistrosHorizontales(double widthPagina, double widthItem)
        {
            // Number of item widths needed to reach widthPagina, rounded up: 330 / 110 gives 3 and
            // 350 / 110 gives 4.
            int registros = 0;
            double left = 0;

            while (left < widthPagina)
            {
                left += widthItem;
                registros++;
            }

            return registros;

        }

        /// <summary>
        /// Permite determinar el registro que se debe mantener visible a raiz de un redimensionamiento de los items que afecta al numero total de registros
        /// </summary>
        private int GetRegistroMantenerVisible()
        {
            // Default: the first record of the page before paginaActual. Example: page 3 at 12 per
            // page gives 24; page 0 gives 0.
            int registroActual = Math.Max(this.paginaActual - 1, 0) * this.registrosPagina;
            if (this.SelectedItem != null)
            {
                int posicionItemSeleccionado = 0;
                bool encontrado = false;

                // When the selected item is shown in page p-1, p or p+1, the items scanned before
                // it are added, at most registrosPagina per panel. Example: selected at index 4 of
                // page 3 after a full page 2 gives 24 + 12 + 4 = 40, its own record index.
                for (int i = 0; i < 3; i++)
                {
                    int posPanel = this.paginaActual + i - 1;
                    if (posPanel >= 0 && posPanel <= this.paginas.Count)
                    {
                        var panel = this.Root.Children[posPanel % 3] as Panel;

                        int indice = 0;
                        foreach (ListBoxItem item in panel.Children)
                        {
                            if (item.DataContext == this.SelectedItem)
                            {
                                encontrado = true;
                                break;
                            }
                            else if (indice < this.registrosPagina)
                            {
                                posicionItemSeleccionado++;
                            }

                            indice++;
                        }
                    }

                    if (encontrado)
                    {
                        registroActual += posicionItemSeleccionado;
                        break;
                    }
                }
            }
            return registroActual;
        }

        private void ActualizarEstadoIndicadoresScroll()
        {
            if (this.ShowScrolls)
            {
                // The top indicator is centred horizontally and straddles the top edge, and the
                // bottom one straddles the bottom edge. Both show only when there is something to
                // scroll: top is enabled once the content is scrolled down, bottom until
                // -HeightScrollable is reached. Left and right are changed only when ShowScrolls
                // is off.
                double size = double.IsNaN(this.btIndicadorScrollTop.Height) ? this.btIndicadorScrollTop.ActualHeight : this.btIndicadorScrollTop.Height;

                Canvas.SetTop(this.btIndicadorScrollTop, - size / 2);
                Canvas.SetLeft(this.btIndicadorScrollTop, double.IsNaN(this.Root.Width) ? 0 : this.Root.Width / 2);

                double topInferior = double.IsNaN(this.Root.Height) ? size / 2 : this.Root.Height - size / 2;
                Canvas.SetTop(this.btIndicadorScrollBottom, topInferior);
                Canvas.SetLeft(this.btIndicadorScrollBottom, double.IsNaN(this.Root.Width) ? 0 : this.Root.Width / 2);

                var visibility = this.HeightScrollable > 0 ? Visibility.Visible : Visibility.Collapsed;
                this.btIndicadorScrollTop.Visibility = visibility;
                this.btIndicadorScrollBottom.Visibility = visibility;

                this.btIndicadorScrollTop.IsEnabled = this.scrollVertical < 0;
                this.btIndicadorScrollBottom.IsEnabled = Math.Abs(this.scrollVertical) < this.HeightScrollable;
            }
            else
            {
                this.btIndicadorScrollTop.Visibility = Visibility.Collapsed;
                this.btIndicadorScrollLeft.Visibility = Visibility.Collapsed;
                this.btIndicadorScrollRight.Visibility = Visibility.Collapsed;
                this.btIndicadorScrollBottom.Visibility = Visibility.Collapsed;
            }
        }

        private void btIndicadorScrollBottom_Click(object sender, RoutedEventArgs e)
        {
            this.ScrollAbajo();
        }

        private void btIndicadorScrollTop_Click(object sender, RoutedEventArgs e)
        {
            this.ScrollArriba();
        }

        #region clase paginador
        /// <summary>
        /// Representa una pagina del paginador
        /// </summary>
        public class Pagina : ISeleccionable
        {
            /// <summary>
            /// A page starts uncached with PosicionCache -1, until OnBloqueDatosLoaded or
            /// ReorganizarCache gives it a cache offset.
            /// </summary>
            public Pagina(int numeroPagina, int from, int to)
            {
                this.NumeroPagina = numeroPagina;
                this.From = from;
                this.To = to;
                this.PosicionCache = -1;
            }

            public int NumeroPagina { get; private set; }

            /// <summary>
            /// From and To form a 1-based, inclusive record range; GetBloqueDatos derives the
            /// page's record count from them.
            /// </summary>
            public int From { get; private set; }

            public int To { get; private set; }
            /// <summary>
            /// Indica la posición en el cache en donde se encuentran los datos de la pagina correspondiente
            /// </summary>
            public int PosicionCache { get; set; }

            public override string ToString()
            {
                string ret = String.Format("Pagina #{0} ({1}...{2})", this.NumeroPagina, this.From, this.To);
                return ret;
            }

            private bool isSelected;
            public bool IsSelected
            {
                get
                {
                    return this.isSelected;
                }
                set
                {
                    // SelectedChanged is raised only on a real change. The viewer sets the flag
                    // from paginaActual, and a bound paginator that sets it scrolls the viewer
                    // through Pagina_SelectedChanged.
                    if (this.isSelected != value)
                    {
                        this.isSelected = value;
                        if (this.SelectedChanged != null)
                        {
                            this.SelectedChanged(this, new SelectedChangedEventArgs(value));
                        }
                    }
                }
            }

            public event EventHandler<SelectedChangedEventArgs> SelectedChanged;
        }
        #endregion

        #endregion
        #endregion

        #region gestion de eventoss
        #region propertychanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Envía que hubo un cambio en una propiedad concreta 
        /// </summary>
        private void SendPropertyChanged(string property)
        {
            // Copying the handler to a local before the null check keeps an unsubscription between
            // check and call from causing a null invocation.
            var changed = this.PropertyChanged;
            if (changed != null)
            {
                changed(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
        #endregion

        #region itemselected

        /// <summary>
        /// Raised only for clicks in Single mode, through SeleccionarItem.
        /// </summary>
        public event ItemSelectedEventHandler ItemSelelected;        

        private void SendItemSelected(object selectedItem, Point position, FrameworkElement source)
        {
            if (this.ItemSelelected != null)
            {
                var panel = HelperArbolVisualizacion.GetParent(source, typeof(Panel), true);
                // Walks up from the Panel around the source until a panel has a Name; that name,
                // or an empty string if none is found, is passed as panelID.
                while (panel != null && string.IsNullOrEmpty(panel.Name))
                {
                    panel = HelperArbolVisualizacion.GetParent(panel, typeof(Panel), false);
                }
                string panelID = panel != null ? panel.Name : "";
                this.ItemSelelected(this, new ItemSelectedEventArgs(selectedItem, position, panelID));
            }
        }

        #endregion

        #region selectionchanged

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Se invoca cuando se produce un cambio en la seleccion (en los
        /// elementos seleccionados)
        /// </summary>
        /// <param name="itemSelectionChanged">Item que ha cambiado (ya sea seleccionado o deseleccionado)</param>
        private void SendSelectionChanged(object itemSelectionChanged, bool selecionado)
        {
            if (this.SelectionChanged != null)
            {                
                // Builds ListBox-style arguments with exactly one item, in either the added list
                // or the removed list.
                List<object> deseleccionados = new List<object>();
                List<object> seleccionados = new List<object>();

                // el evento es implementado para que funcione igual que como lo hace el listbox de microsoft. Como en el resto de este control
                // no nos preocupamos de estos puntos (un item u otro de la lista de seleccionados, etc)
                if (selecionado)
                {
                    seleccionados.Add(itemSelectionChanged);
                }
                else
                {
                    deseleccionados.Add(itemSelectionChanged);
                }

                this.SelectionChanged(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent, deseleccionados, seleccionados));
            }
        }
        #endregion
        #endregion
    }
} 
