/*
 * A paging grid viewer that lays out fixed-size ItemVirtualViewer cells on a Canvas and rebinds
 * them to blocks of records fetched from an IVirtualSource. Layout runs in a fixed order: fit the
 * page to whole cells, count cells per page, rebuild the cells, recount pages, invalidate pending
 * requests, then show a page. Showing a page or line sends GetBloqueDatos with a fresh request id,
 * and OnBloqueDatosLoaded drops replies whose id is older than idPeticionesValidas. Selection is
 * kept in the source's Current, and keys from item editors or a virtual keyboard go through
 * FieldNavigator to move focus or the selected record.
 */
using DRADEVO.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DRADEVO.Controls
{
    public partial class VirtualViewer : UserControl, IVirtualViewer, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Set once the first Loaded pass has run. Until then, the ItemsSource and ItemSize
        /// callbacks skip the layout rebuild and leave it to the Loaded handler.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Cell whose DataContext is the source's Current, or null when no shown cell holds it. It
        /// is recomputed by the SelectedItem setter and by OnBloqueDatosLoaded.
        /// </summary>
        private ItemVirtualViewer itemSelected;
        /// <summary>
        /// True when the last request moved the view by exactly one line. OnBloqueDatosLoaded then
        /// keeps the cells whose record is still in range instead of rebinding every cell in panel
        /// order.
        /// </summary>
        private bool isBloqueDatosUnaSolaLinea;
        private Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        /// <summary>
        /// Cells per page. GetNumeroItemsPagina never returns less than 1, so the divisions by this
        /// value in SourceChanged and the size handler never divide by zero.
        /// </summary>
        private int itemsPagina = 1;
        /// <summary>
        /// Id of the most recent GetBloqueDatos request. It is incremented just before each
        /// request.
        /// </summary>
        private long idPeticion = -1;
        /// <summary>
        /// Lowest request id whose reply is still accepted. Setting it to idPeticion + 1 rejects
        /// every request already sent, for example idPeticion 5 makes it 6, so a late reply for
        /// request 5 is dropped and the next request, 6, is accepted.
        /// </summary>
        private long idPeticionesValidas = -1;

        #region Constructor

        /// <summary>
        /// FieldNavigator is created before any cell exists because CrearItemsPagina passes it to
        /// each new cell.
        /// </summary>
        public VirtualViewer()
        {
            InitializeComponent();

            FieldNavigator = new FieldNavigator();
            Loaded += VirtualPageViewer_Loaded;
        }

        void VirtualPageViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded more than once, for example when the control is re-added to the
            // visual tree, so the first layout is guarded to run only once.
            if (!isInitialized)
            {
                try
                {
                    this.SizeChanged += VirtualListBoxViewer_SizeChanged;
                    Size sizePagina = GetDimensionesPaginaAdaptada();
                    RedimensionarPagina(sizePagina);
                    this.itemsPagina = GetNumeroItemsPagina();
                    CrearItemsPagina();
                    CalcularTotalPaginas();

                    // Rejects replies to any request sent before this layout, since those blocks
                    // were sized for a different cell count.
                    idPeticionesValidas = idPeticion + 1;

                    ShowPagina(0);
                }

                finally
                {
                    // Set in finally, so even if the layout throws, later Loaded events do not
                    // retry it and the property callbacks start rebuilding.
                    isInitialized = true;
                }
            }
        }

        /// <summary>
        /// The finalizer runs on the finalizer thread, so the cleanup that touches WPF objects is
        /// queued to the control's own dispatcher at ApplicationIdle priority.
        /// </summary>
        ~VirtualViewer()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (ThreadStart)delegate
            {
                this.SizeChanged -= VirtualListBoxViewer_SizeChanged;
                this.Loaded -= VirtualPageViewer_Loaded;
                FieldNavigator = null;
                VirtualKeyboard = null;
                BorrarItemsPagina();
                this.DataContext = null;
            });
        }

        #endregion

        #region Propiedades

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IVirtualSource), typeof(VirtualViewer),
            new PropertyMetadata(ItemsSource_changed));

        public IVirtualSource ItemsSource
        {
            get { return (IVirtualSource)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Moves the three event subscriptions from the old source to the new one. If the control
        /// is already laid out, it redoes the full layout sequence and shows page 0. A null source
        /// invalidates pending requests and removes every cell.
        /// </summary>
        private static void ItemsSource_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewer virtualViewer = (VirtualViewer)d;
            IVirtualSource virtualSource = (IVirtualSource)e.NewValue;

            // Unsubscribing the old source stops its late BloqueDatosLoaded, CurrentChanged and
            // SourceChanged events from reaching this viewer.
            if (e.OldValue is IVirtualSource)
            {
                // Quitamos eventos de la fuente vieja
                (e.OldValue as IVirtualSource).BloqueDatosLoaded -= virtualViewer.OnBloqueDatosLoaded;
                (e.OldValue as IVirtualSource).CurrentChanged -= virtualViewer.ItemsSource_currentChanged;
                (e.OldValue as IVirtualSource).SourceChanged -= virtualViewer.SourceChanged;
            }

            if (virtualSource != null)
            {
                // Marks the cells holding the new source's Current before any block is loaded.
                // itemSelected is updated the same way.
                virtualViewer.SelectedItem = virtualSource.Current;
                // Añadimos eventos a la fuente nueva
                virtualSource.BloqueDatosLoaded += virtualViewer.OnBloqueDatosLoaded;
                virtualSource.CurrentChanged += virtualViewer.ItemsSource_currentChanged;
                virtualSource.SourceChanged += virtualViewer.SourceChanged;

                // Before the first Loaded, the layout is left to VirtualPageViewer_Loaded, which
                // runs the same sequence.
                if (virtualViewer.isInitialized)
                {
                    Size sizePagina = virtualViewer.GetDimensionesPaginaAdaptada();
                    virtualViewer.RedimensionarPagina(sizePagina);
                    virtualViewer.itemsPagina = virtualViewer.GetNumeroItemsPagina();
                    virtualViewer.CrearItemsPagina();
                    virtualViewer.CalcularTotalPaginas();

                    virtualViewer.idPeticionesValidas = virtualViewer.idPeticion + 1;

                    virtualViewer.ShowPagina(0);
                }
            }
            else
            {
                // With no source, replies to earlier requests are discarded and the page index is
                // set to -1. No cells remain, so later blocks have nothing to fill.
                virtualViewer.idPeticionesValidas = virtualViewer.idPeticion + 1;
                virtualViewer.CurrentPagina = -1;
                virtualViewer.Panel.Children.Clear();
            }
        }

        /// <summary>
        /// Invalidates pending requests, recounts pages and moves to the page that matches the kind
        /// of change. It then reselects Current and focuses the first editable field of the
        /// selected cell.
        /// </summary>
        private void SourceChanged(object sender, DRADEVO.Base.SourceChangedEventArgs e)
        {
            // Problemas con cambios de origen de datos mientras se cargan los datos.
            idPeticionesValidas = idPeticion + 1;

            CalcularTotalPaginas();

            // A position of 0 or a negative one, such as a record not found, falls back to page 0.
            int pagina = 0;

            if (ItemsSource != null)
            {
                switch (e.Action)
                {
                    case SourceChangedAction.ItemRemoved:
                        // After a removal, the view returns to the first line.
                        ShowPaginaAtLine(0);
                        break;
                    // Esta es para cuando añades
                    case SourceChangedAction.ItemAdded:
                        // The page holding the added record is found by integer division, for
                        // example record 20 with 9 cells per page gives page 2.
                        int posAction = ItemsSource.GetNumeroRegistro(e.ItemAction);

                        if (posAction > 0)
                            pagina = posAction / itemsPagina;

                        ShowPagina(pagina);
                        break;
                    case SourceChangedAction.SourceChanged:
                        int posActual = ItemsSource.GetNumeroRegistro(ItemsSource.Current);

                        if (posActual > 0)
                            pagina = posActual / itemsPagina;

                        ShowPagina(pagina);
                        break;
                }
            }

            // Runs after the page request so that the cells currently shown get their selection
            // flags and styles updated. itemSelected is found among them.
            SelectedItem = ItemsSource != null ? ItemsSource.Current : null;

            // Focus is only requested when the selected record is in a shown cell and the
            // navigator has fields.
            if (itemSelected != null && FieldNavigator != null && FieldNavigator.FieldsName.Count > 0)
            {
                string controlToFocus = FieldNavigator.GetFirstEditableField();
                itemSelected.SetFocusWhenTemplateChanged(controlToFocus);
            }
        }

        public static readonly DependencyProperty ItemStyleSelectorProperty =
            DependencyProperty.Register("ItemStyleSelector", typeof(StyleSelector), typeof(VirtualViewer),
            new PropertyMetadata(ItemStyleSelector_changed));

        public StyleSelector ItemStyleSelector
        {
            get { return (StyleSelector)GetValue(ItemStyleSelectorProperty); }
            set { SetValue(ItemStyleSelectorProperty, value); }
        }

        /// <summary>
        /// Applies the selector's style to every existing cell directly, without the ItemEmptyStyle
        /// and ItemStyle order used by GetEstiloFromDataContext. A null selector clears every
        /// cell's style.
        /// </summary>
        private static void ItemStyleSelector_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewer virtualViewer = (VirtualViewer)d;
            StyleSelector styleSelector = (StyleSelector)e.NewValue;

            foreach (ItemVirtualViewer item in virtualViewer.Panel.Children)
            {
                if (styleSelector != null)
                {
                    item.Style = styleSelector.SelectStyle(item.DataContext, item);
                }
                else
                {
                    item.Style = null;
                }
            }
        }

        public static readonly DependencyProperty ItemStyleProperty =
            DependencyProperty.Register("ItemStyle", typeof(Style), typeof(VirtualViewer),
            new PropertyMetadata(ItemStyle_changed));

        public Style ItemStyle
        {
            get { return (Style)GetValue(ItemStyleProperty); }
            set { SetValue(ItemStyleProperty, value); }
        }

        /// <summary>
        /// Restyles every cell through AplicarEstiloItem, so a cell with data gets the new style
        /// unless the empty-style or selector rules choose another.
        /// </summary>
        private static void ItemStyle_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewer virtualViewer = (VirtualViewer)d;
            foreach (ItemVirtualViewer item in virtualViewer.Panel.Children)
            {
                virtualViewer.AplicarEstiloItem(item);
            }
        }

        public static readonly DependencyProperty ItemEmptyStyleProperty =
            DependencyProperty.Register("ItemEmptyStyle", typeof(Style), typeof(VirtualViewer),
            new PropertyMetadata(null, ItemEmptyStyle_changed));

        public Style ItemEmptyStyle
        {
            get { return (Style)GetValue(ItemEmptyStyleProperty); }
            set { SetValue(ItemEmptyStyleProperty, value); }
        }

        private static void ItemEmptyStyle_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewer virtualViewer = (VirtualViewer)d;
            foreach (ItemVirtualViewer item in virtualViewer.Panel.Children)
            {
                virtualViewer.AplicarEstiloItem(item);
            }
        }

        public static readonly DependencyProperty ItemSizeProperty =
            DependencyProperty.Register("ItemSize", typeof(Size), typeof(VirtualViewer),
            new PropertyMetadata(new Size(0, 0), ItemSize_changed));

        public Size ItemSize
        {
            get { return (Size)GetValue(ItemSizeProperty); }
            set { SetValue(ItemSizeProperty, value); }
        }

        /// <summary>
        /// A new cell size changes how many cells fit, so once laid out the whole layout sequence
        /// runs again and the view returns to page 0.
        /// </summary>
        private static void ItemSize_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewer virtualViewer = d as VirtualViewer;
            Size size = (Size)e.NewValue;

            if (virtualViewer.isInitialized)
            {
                Size sizePagina = virtualViewer.GetDimensionesPaginaAdaptada();
                virtualViewer.RedimensionarPagina(sizePagina);
                virtualViewer.itemsPagina = virtualViewer.GetNumeroItemsPagina();
                virtualViewer.CrearItemsPagina();
                virtualViewer.CalcularTotalPaginas();

                virtualViewer.idPeticionesValidas = virtualViewer.idPeticion + 1;

                virtualViewer.ShowPagina(0);
            }
        }

        public static readonly DependencyProperty ItemsOrientationProperty =
            DependencyProperty.Register("ItemsOrientation", typeof(Orientation), typeof(VirtualViewer),
            new PropertyMetadata(Orientation.Horizontal, ItemsOrientation_changed));

        public Orientation ItemsOrientation
        {
            get { return (Orientation)GetValue(ItemsOrientationProperty); }
            set { SetValue(ItemsOrientationProperty, value); }
        }

        /// <summary>
        /// Reshows the current line, which counts as a page jump because the line does not change,
        /// then recomputes which cells are collapsed for the new orientation.
        /// </summary>
        private static void ItemsOrientation_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewer virtualViewer = (VirtualViewer)d;

            virtualViewer.ShowPaginaAtLine(virtualViewer.CurrentLinea);

            List<ItemVirtualViewer> items = virtualViewer.GetItemsOrdenados();
            virtualViewer.ActualizarVisibilidadItems(items);
        }

        public static readonly DependencyProperty VirtualKeyboardProperty =
            DependencyProperty.Register("VirtualKeyboard", typeof(IVirtualKeyboard), typeof(VirtualViewer),
            new PropertyMetadata(VirtualKeyboard_changed));

        public IVirtualKeyboard VirtualKeyboard
        {
            get { return (IVirtualKeyboard)GetValue(VirtualKeyboardProperty); }
            set { SetValue(VirtualKeyboardProperty, value); }
        }

        private static void VirtualKeyboard_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewer virtualViewer = (VirtualViewer)d;
            IVirtualKeyboard oldValue = (IVirtualKeyboard)e.OldValue;
            IVirtualKeyboard newValue = (IVirtualKeyboard)e.NewValue;

            if (oldValue != null)
            {
                oldValue.OnTeclaPulsada -= virtualViewer.VirtualKeyboard_OnTeclaPulsada;
            }

            if (newValue != null)
            {
                newValue.OnTeclaPulsada += virtualViewer.VirtualKeyboard_OnTeclaPulsada;
            }
        }

        /// <summary>
        /// Keys from the shared virtual keyboard are only handled when this viewer is visible and
        /// the focused element is named and lies inside it. Viewers that do not hold focus ignore
        /// the key.
        /// </summary>
        void VirtualKeyboard_OnTeclaPulsada(object sender, TeclaPulsadaEventArgs e)
        {
            if (IsVisible)
            {
                FrameworkElement focusedControl = Keyboard.FocusedElement as FrameworkElement;
                // The name check matters because TratarKey matches control names against
                // FieldNavigator.FieldsName.
                if (focusedControl != null && !string.IsNullOrEmpty(focusedControl.Name) && this.IsAncestorOf(focusedControl))
                {
                    SendOnKeyPressed(e.Key);
                    if (FieldNavigator != null && FieldNavigator.IsNavigationKey(e.Key))
                    {
                        TratarKey(e.Key, focusedControl);
                    }
                }
            }
        }

        /// <summary>
        /// Reads and writes the source's Current. With no source the getter returns null and the
        /// setter does nothing.
        /// </summary>
        public object SelectedItem
        {
            get
            {
                object selectedItem = null;
                if (ItemsSource != null)
                {
                    selectedItem = ItemsSource.Current;
                }
                return selectedItem;
            }

            set
            {
                // Current is only written when it differs. ItemsSource_currentChanged calls back
                // into this setter, and the check stops that call from writing Current again.
                if (ItemsSource != null && ItemsSource.Current != value)
                {
                    ItemsSource.Current = value;
                }

                // itemSelected is cleared first and set again only if a shown cell holds Current,
                // so it is null whenever the selected record is off-page.
                itemSelected = null;

                if (ItemsSource != null)
                {
                    foreach (ItemVirtualViewer item in Panel.Children)
                    {
                        ISeleccionable itSeleccionable = item.DataContext as ISeleccionable;

                        // Reference equality with Current decides selection. The flag is mirrored
                        // onto the data object when it implements ISeleccionable, and every cell
                        // is restyled because the selector may depend on the flag.
                        if (item.DataContext != null && item.DataContext == ItemsSource.Current)
                        {
                            item.IsSelected = true;

                            if (itSeleccionable != null)
                                itSeleccionable.IsSelected = true;

                            itemSelected = item;
                        }
                        else
                        {
                            item.IsSelected = false;

                            if (itSeleccionable != null)
                                itSeleccionable.IsSelected = false;
                        }

                        AplicarEstiloItem(item);
                    }
                }
            }
        }

        private Size sizePagina = new Size(0, 0);

        public Size SizePagina
        {
            get { return sizePagina; }
            private set
            {
                if (sizePagina != value)
                {
                    sizePagina = value;
                    SendPropertyChanged("SizePagina");
                }
            }
        }

        private int currentPagina;
        private int currentLinea;
        private int totalPaginas;

        /// <summary>
        /// Index of the first line shown, counted over all records. Every change raises
        /// CurrentLineaChanged as well as PropertyChanged.
        /// </summary>
        public int CurrentLinea
        {
            get { return currentLinea; }
            set
            {
                if (currentLinea != value)
                {
                    currentLinea = value;
                    SendCurrentLineaChanged();
                    SendPropertyChanged("CurrentLinea");
                }
            }
        }

        /// <summary>
        /// Page index derived from CurrentLinea in ShowPaginaAtLine. It also raises
        /// CurrentLineaChanged, so listeners hear about page moves even when the line event is not
        /// raised.
        /// </summary>
        public int CurrentPagina
        {
            get { return currentPagina; }
            set
            {
                if (currentPagina != value)
                {
                    currentPagina = value;
                    SendCurrentLineaChanged();
                    SendPropertyChanged("CurrentPagina");
                }
            }
        }

        // Numero total de paginas
        public int TotalPaginas
        {
            get { return totalPaginas; }
            // Raises NumeroPaginasChanged on every change.
            set
            {
                if (totalPaginas != value)
                {
                    totalPaginas = value;
                    SendPaginasRefreshed();
                }
            }
        }

        public IFieldNavigator FieldNavigator { get; set; }

        #endregion

        #region Metodos de Estilos

        private void AplicarEstiloItem(ItemVirtualViewer item)
        {
            if (item != null)
            {
                Style newSyle = GetEstiloFromDataContext(item.DataContext, item);
                if (item.Style != newSyle)
                {
                    item.Style = newSyle;
                }
            }
        }

        /// <summary>
        /// Chooses a style in this order: ItemEmptyStyle for a null data context, then ItemStyle
        /// for a non-null one, then the selector. For example, null data with no empty style falls
        /// through to the selector even when ItemStyle is set. If none applies, the result is null.
        /// </summary>
        private Style GetEstiloFromDataContext(object dataContext, ItemVirtualViewer item)
        {
            Style newSyle = null;
            if (dataContext == null && ItemEmptyStyle != null)
            {
                newSyle = ItemEmptyStyle;
            }
            else if (dataContext != null && ItemStyle != null)
            {
                newSyle = ItemStyle;
            }
            else if (ItemStyleSelector != null)
            {
                newSyle = ItemStyleSelector.SelectStyle(dataContext, item);
            }
            return newSyle;
        }
        #endregion

        #region Métodos privados
        /// <summary>
        /// Disposes the old cells and builds one cell per grid slot, with rows as lines and columns
        /// as cells per line, positioned at multiples of ItemSize. A zero page or cell size leaves
        /// the panel empty.
        /// </summary>
        private void CrearItemsPagina()
        {
            BorrarItemsPagina();

            // The page size is 0×0 when Width or Height is NaN, so an auto-sized control gets no
            // cells.
            if (SizePagina.Height == 0 || SizePagina.Width == 0
                || ItemSize.Width == 0 || ItemSize.Height == 0)
            {
                return;
            }

            for (int i = 0; i < GetNumeroLineasPagina(); i++)
            {
                for (int j = 0; j < GetNumeroItemsLinea(); j++)
                {
                    ItemVirtualViewer item = new ItemVirtualViewer(FieldNavigator);
                    item.Height = ItemSize.Height;
                    item.Width = ItemSize.Width;

                    AplicarEstiloItem(item);

                    item.MouseUp += Item_MouseUp;
                    item.GotFocus += Item_GotFocus;
                    item.OnEdicionKeyDown += Item_OnEdicionKeyDown;
                    item.OnButtonClick += Item_OnButtonClick;

                    // Row i and column j give the initial Canvas position. OnBloqueDatosLoaded
                    // repositions each cell again according to ItemsOrientation.
                    Canvas.SetTop(item, i * ItemSize.Height);
                    Canvas.SetLeft(item, j * ItemSize.Width);

                    this.Panel.Children.Add(item);
                }
            }
        }

        /// <summary>
        /// Unhooks the four handlers that CrearItemsPagina attached and disposes each cell before
        /// clearing the panel.
        /// </summary>
        private void BorrarItemsPagina()
        {
            foreach (ItemVirtualViewer item in this.Panel.Children)
            {
                item.MouseUp -= Item_MouseUp;
                item.GotFocus -= Item_GotFocus;
                item.OnEdicionKeyDown -= Item_OnEdicionKeyDown;
                item.OnButtonClick -= Item_OnButtonClick;

                item.Dispose();
            }
            this.Panel.Children.Clear();
        }

        /// <summary>
        /// Rebuilds the cells for the new size and tries to stay near the same record. That record
        /// is the selected cell's record if one is shown, otherwise the first record of the current
        /// page.
        /// </summary>
        private void VirtualListBoxViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (isInitialized)
            {
                // Example: page 2 with 9 cells and no selection gives record 18. After a resize to
                // 6 cells per page it shows page 18 / 6 = 3.
                int numRegistro = itemSelected != null ? itemSelected.NumeroRegistro : CurrentPagina * itemsPagina;

                Size dimensionPagina = GetDimensionesPaginaAdaptada();
                RedimensionarPagina(dimensionPagina);

                int newNumeroItemsPagina = GetNumeroItemsPagina();
                // Pages are only recounted when the number of cells per page changes, since the
                // page count depends only on that and the record count.
                if (newNumeroItemsPagina != itemsPagina)
                {
                    itemsPagina = newNumeroItemsPagina;
                    CalcularTotalPaginas();
                }
                else
                {
                    itemsPagina = newNumeroItemsPagina;
                }

                CrearItemsPagina();

                idPeticionesValidas = idPeticion + 1;

                // The record index is divided by the new cells-per-page value, so the page
                // containing the record is shown.
                ShowPagina(numRegistro / itemsPagina);
            }
        }

        private void RedimensionarPagina(Size sizePagina)
        {
            this.CanvasRoot.Height = sizePagina.Height;
            this.Panel.Height = sizePagina.Height;
            this.CanvasRoot.Width = sizePagina.Width;
            this.Panel.Width = sizePagina.Width;
            SizePagina = sizePagina;
        }

        /// <summary>
        /// Shrinks the control size to a whole number of cells, with at least one in each
        /// direction. For example, 350×250 with 100×80 cells gives 3×3 cells and a 300×240 page. A
        /// NaN Width or Height gives 0×0.
        /// </summary>
        private Size GetDimensionesPaginaAdaptada()
        {
            Size sizePagina = new Size(0, 0);

            if (Double.IsNaN(Height) || Double.IsNaN(Width))
                return sizePagina;

            int itemsAncho = Math.Max((int)(Width / ItemSize.Width), 1);
            int itemsAlto = Math.Max((int)(Height / ItemSize.Height), 1);

            sizePagina.Width = itemsAncho * ItemSize.Width;
            sizePagina.Height = itemsAlto * ItemSize.Height;

            return sizePagina;
        }

        //Devuelve el numero máximo de items que pueden caber en la pagina.
        private int GetNumeroItemsPagina()
        {
            int itemsAncho = (int)(SizePagina.Width / ItemSize.Width);
            int itemsAlto = (int)(SizePagina.Height / ItemSize.Height);

            // With a 300×240 page and 100×80 cells this is 3 × 3 = 9. It is never below 1, even
            // when the page is empty.
            int itemsPagina = Math.Max(1, itemsAncho * itemsAlto);
            return itemsPagina;
        }

        //Devuelve el numero máximo de items por linea que pueden caber en la pagina.
        private int GetNumeroItemsLinea()
        {
            // Cells across the page width, at least 1. For a 300 wide page with 100 wide cells, it
            // is 3.
            int itemsPagina = Math.Max(1, (int)(SizePagina.Width / ItemSize.Width));
            return itemsPagina;
        }

        //Devuelve el numero máximo de lineas que pueden caber en la pagina.
        private int GetNumeroLineasPagina()
        {
            // Lines down the page height, at least 1. For a 240 high page with 80 high cells, it
            // is 3.
            int itemsPagina = Math.Max(1, (int)(SizePagina.Height / ItemSize.Height));
            return itemsPagina;
        }

        // Devuelve el numero total de lineas
        private int GetTotalLineas()
        {
            int totalLineas = 0;

            if (ItemsSource != null)
            {
                int itemsPorLinea = GetNumeroItemsLinea();
                int resto = 0;
                // Lines needed for all records, rounded up. For example, 10 records at 3 per line
                // give 3 remainder 1, so 4 lines. With no source the result is 0.
                int parteEntera = Math.DivRem(ItemsSource.NumeroTotalRegistros, itemsPorLinea, out resto);
                totalLineas = resto > 0 ? parteEntera + 1 : parteEntera;
            }

            return totalLineas;
        }

        // Calcular el número total de páginas. En función de los registros y los items por página hay que decidir
        // si el último quiere ocupar una página propia o por el contrario entra en la última
        private void CalcularTotalPaginas()
        {
            // Page count is records divided by cells per page, rounded up. For example, 10 records
            // at 9 per page give 2 pages. With no source it is 0.
            int totalPaginaAnterior = totalPaginas;

            if (ItemsSource != null)
            {
                int resto = 0;
                int parteEntera = Math.DivRem(ItemsSource.NumeroTotalRegistros, itemsPagina, out resto);

                TotalPaginas = resto > 0 ? parteEntera + 1 : parteEntera;
            }
            else
            {
                TotalPaginas = 0;
            }

            if (totalPaginas != totalPaginaAnterior)
            {
                SendPaginasRefreshed();
            }
        }

        public void ShowPagina(int pagina)
        {
            int posPrimeraLinea = GetNumeroLineasPagina() * pagina;

            int totalLineas = GetTotalLineas();

            posPrimeraLinea = Math.Min(Math.Max(0, posPrimeraLinea), totalLineas);

            ShowPaginaAtLine(posPrimeraLinea);
        }

        /// <summary>
        /// Requests the block that starts at the given line and sets CurrentLinea and CurrentPagina
        /// before the data arrives. A line outside 0..totalLineas-1 does nothing, unless there are
        /// no lines, in which case every cell is emptied.
        /// </summary>
        private void ShowPaginaAtLine(int numeroLinea)
        {
            int totalLineas = GetTotalLineas();

            if (totalLineas > 0 && numeroLinea >= 0 && numeroLinea < totalLineas)
            {
                // A move of exactly one line from the current one is flagged, so the reply reuses
                // the cells that still hold records in range.
                bool movimientoLinea = Math.Abs(CurrentLinea - numeroLinea) == 1;

                int numeroLineasPagina = GetNumeroLineasPagina();
                int numeroItemsLinea = GetNumeroItemsLinea();

                CurrentPagina = numeroLinea / numeroLineasPagina;
                CurrentLinea = numeroLinea;

                isBloqueDatosUnaSolaLinea = movimientoLinea;
                int primerRegistro = CurrentLinea * numeroItemsLinea;
                int ultimoRegistro = Math.Min((CurrentLinea + numeroLineasPagina) * numeroItemsLinea,
                    ItemsSource.NumeroTotalRegistros);
                // ItemsSource is non-null here because totalLineas is only above zero when a
                // source is set.
                idPeticion++;
                ItemsSource.GetBloqueDatos(primerRegistro, ultimoRegistro, idPeticion);
            }
            else if (totalLineas == 0)
            {
                // With no records, nothing is requested. The cells are emptied, deselected and
                // restyled right away.
                foreach (ItemVirtualViewer item in Panel.Children)
                {
                    item.DataContext = null;
                    item.IsSelected = false;
                    AplicarEstiloItem(item);
                }
            }
        }

        /// <summary>
        /// Fills the cells from a loaded block, then places them on the canvas in order: left to
        /// right by line when horizontal, top to bottom by column when vertical. Selection flags
        /// are then reapplied and empty trailing columns collapsed.
        /// </summary>
        void OnBloqueDatosLoaded(object sender, BloqueDatosLoadedEventArgs e)
        {
            // Replies to requests sent before the last invalidation are dropped, so a slow block
            // cannot overwrite a newer page.
            if (e.IdPeticion < idPeticionesValidas)
            {
                // Respuesta a una petición anterior a un cambio de página, de línea o de origen de datos.
                return;
            }

            if (isBloqueDatosUnaSolaLinea)
            {
                AsignarBloqueDatosSaltoLinea(e);
            }
            else
            {
                AsignarBloqueDatosSaltoPagina(e);
            }
            int numeroItemsLinea = GetNumeroItemsLinea();
            int numeroLineasPagina = GetNumeroLineasPagina();

            int i = 0;
            itemSelected = null;

            // After a line move, cells are ordered by record number because reused cells keep
            // their position in Panel.Children. After a page jump, panel order already matches
            // record order.
            List<ItemVirtualViewer> items = isBloqueDatosUnaSolaLinea ? GetItemsOrdenados() : Panel.Children.OfType<ItemVirtualViewer>().ToList();

            foreach (ItemVirtualViewer item in items)
            {
                switch (ItemsOrientation)
                {
                    case Orientation.Horizontal:
                        // Horizontal placement with 3 cells per line: i = 5 goes to column 2, row
                        // 1.
                        Canvas.SetLeft(item, (i % numeroItemsLinea) * ItemSize.Width);
                        Canvas.SetTop(item, (i / numeroItemsLinea) * ItemSize.Height);
                        item.Visibility = Visibility.Visible;
                        break;
                    case Orientation.Vertical:
                        // Vertical placement fills columns first. With 3 lines per page, i = 5
                        // goes to column 1, row 2.
                        Canvas.SetLeft(item, (i / numeroLineasPagina) * ItemSize.Width);
                        Canvas.SetTop(item, (i % numeroLineasPagina) * ItemSize.Height);

                        // On page 0 in vertical mode, visibility is left to
                        // ActualizarVisibilidadItems, which may collapse empty columns.
                        if (CurrentPagina != 0)
                        {
                            item.Visibility = Visibility.Visible;
                        }

                        break;
                }

                ISeleccionable itSeleccionable = item.DataContext as ISeleccionable;

                if (item.DataContext != null && item.DataContext == this.SelectedItem)
                {
                    item.IsSelected = true;

                    if (itSeleccionable != null)
                        itSeleccionable.IsSelected = true;

                    itemSelected = item;
                }
                else
                {
                    item.IsSelected = false;

                    if (itSeleccionable != null)
                        itSeleccionable.IsSelected = false;
                }

                // Only the line path restyles here. The page path already set each cell's style
                // while assigning its data.
                if (isBloqueDatosUnaSolaLinea)
                {
                    AplicarEstiloItem(item);
                }

                i++;
            }

            ActualizarVisibilidadItems(items);
        }

        /// <summary>
        /// Binds block entry i to the i-th cell in panel order and numbers it RegistroInicial + i.
        /// Cells past the end of the block are emptied and numbered int.MaxValue, which marks them
        /// as free.
        /// </summary>
        private void AsignarBloqueDatosSaltoPagina(DRADEVO.Base.BloqueDatosLoadedEventArgs e)
        {
            int i = 0;
            foreach (ItemVirtualViewer item in Panel.Children)
            {
                object newDataContext = i < e.BloqueDatos.Count ? e.BloqueDatos[i] : null;
                Style newStyle = GetEstiloFromDataContext(newDataContext, item);

                // The style is cleared before the DataContext changes and the new one is applied
                // afterwards, so the old style is never applied to the new data.
                if(item.Style != newStyle)
                {
                    item.Style = null;
                }

                if (newDataContext != null)
                {
                    item.DataContext = newDataContext;
                    item.NumeroRegistro = e.RegistroInicial + i;
                }
                else
                {
                    item.DataContext = null;

                    // int.MaxValue marks a free cell for GetItemSinRegistroAsignado and sorts it
                    // last in GetItemsOrdenados.
                    item.NumeroRegistro = int.MaxValue;
                }

                if (item.Style != newStyle)
                {
                    item.Style = newStyle;
                }
                i++;
            }
        }

        /// <summary>
        /// Rebinds after a one-line move in two passes. First, cells whose data is still in the
        /// block are renumbered and the rest are freed. Then each record in
        /// RegistroInicial..RegistroFinal-1 that no cell holds is given to a free cell.
        /// </summary>
        private void AsignarBloqueDatosSaltoLinea(DRADEVO.Base.BloqueDatosLoadedEventArgs e)
        {
            // Desasignamos los registros que no estén en el bloque recibido
            foreach (ItemVirtualViewer item in Panel.Children)
            {
                if (item.DataContext != null)
                {
                    int posDataContext = e.BloqueDatos.IndexOf(item.DataContext);

                    // Hay que vaciar el item, porque en el nuevo bloque no está
                    if (posDataContext == -1)
                    {
                        item.NumeroRegistro = int.MaxValue;
                        item.DataContext = null;
                    }
                    else
                    {
                        item.NumeroRegistro = e.RegistroInicial + posDataContext;
                    }
                }
                else
                {
                    item.NumeroRegistro = int.MaxValue;
                    item.DataContext = null;
                }
            }

            // Recorremos el bloque de datos recibido, y miramos si está en algún item asociado
            for (int i = e.RegistroInicial; i < e.RegistroFinal; i++)
            {
                // The block index is the record number minus RegistroInicial. When no free cell is
                // left, the record stays unshown.
                if (!ExisteItemAsociadoRegistro(i))
                {
                    ItemVirtualViewer itemSinRegistroAsociado = GetItemSinRegistroAsignado();

                    if (itemSinRegistroAsociado != null)
                    {
                        itemSinRegistroAsociado.NumeroRegistro = i;
                        itemSinRegistroAsociado.DataContext = e.BloqueDatos[i - e.RegistroInicial];
                    }
                }
            }
        }

        /// <summary>
        /// Realiza la lista de items ordenados según el registro que tienen asociados
        /// </summary>
        private List<ItemVirtualViewer> GetItemsOrdenados()
        {
            // Free cells, numbered int.MaxValue, come last, so the first positions follow record
            // order.
            List<ItemVirtualViewer> listaOrdenada = Panel.Children.Cast<ItemVirtualViewer>().OrderBy(i => i.NumeroRegistro).ToList();

            return listaOrdenada;
        }

        private bool ExisteItemAsociadoRegistro(int numeroRegistro)
        {
            foreach (ItemVirtualViewer item in Panel.Children)
            {
                if (item.NumeroRegistro == numeroRegistro)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first free cell in panel order, or null when every cell holds a record.
        /// </summary>
        private ItemVirtualViewer GetItemSinRegistroAsignado()
        {
            foreach (ItemVirtualViewer item in Panel.Children)
            {
                if (item.NumeroRegistro == int.MaxValue)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// On page 0 in vertical mode, this collapses empty cells in columns past the last column
        /// with data. For example, 4 records with 3 lines per page fill ceil(4/3) = 2 columns, and
        /// empty cells at index 6 and above are collapsed.
        /// </summary>
        private void ActualizarVisibilidadItems(List<ItemVirtualViewer> items)
        {
            // No tiene sentido comprobarlo si estamos en modo horizontal
            if (ItemsOrientation == Orientation.Vertical)
            {
                // La comprobación solo se hace si estamos en la primera página
                if (CurrentPagina == 0)
                {
                    // Contamos los items que tienen datos
                    int numeroItemsValidos = items.Where(item => item.DataContext != null).Count();

                    // Computed from the page and cell sizes directly, without the minimum of 1
                    // used by GetNumeroItemsLinea and GetNumeroLineasPagina.
                    int numeroItemsLinea = (int)(SizePagina.Width / ItemSize.Width);
                    int numeroLineasPagina = (int)(SizePagina.Height / ItemSize.Height);

                    int numeroItemsOrientacion = ItemsOrientation == Orientation.Horizontal ?
                        (int)Math.Ceiling(((double)numeroItemsValidos) / numeroItemsLinea) : (int)Math.Ceiling(((double)numeroItemsValidos) / numeroLineasPagina);

                    int i = 0;

                    foreach (ItemVirtualViewer item in items)
                    {
                        int numeroItemOrientacion = ItemsOrientation == Orientation.Horizontal ? i / numeroItemsLinea : i / numeroLineasPagina;

                        // An empty cell inside a column that has data stays visible.
                        item.Visibility = item.DataContext == null && numeroItemOrientacion >= numeroItemsOrientacion ?
                            Visibility.Collapsed : Visibility.Visible;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the source's Current into the selection flags of the shown cells.
        /// </summary>
        private void ItemsSource_currentChanged(object sender, EventArgs e)
        {
            if (ItemsSource != null)
            {
                SelectedItem = ItemsSource.Current;
            }
        }

        /// <summary>
        /// Returns the page's first record index plus the selected cell's position in record order,
        /// or null when the selection is not shown.
        /// </summary>
        private int? GetIndiceItemSeleccionado()
        {
            if (SelectedItem != null)
            {
                int indiceItem = CurrentPagina * itemsPagina;

                foreach (ItemVirtualViewer item in GetItemsOrdenados())
                {
                    if (item.DataContext == SelectedItem)
                        return indiceItem;

                    indiceItem++;
                }
            }

            return null;
        }

        /// <summary>
        /// Handles a navigation key typed in a named field that FieldNavigator knows. The navigator
        /// maps the key to an action: focus another field, confirm the edit, or move the selection
        /// to the last, next or previous record, scrolling by a line when the selection is at the
        /// page edge.
        /// </summary>
        private void TratarKey(Key key, FrameworkElement control)
        {
            if (FieldNavigator == null || ItemsSource == null || control == null ||
                !FieldNavigator.IsNavigationKey(key) ||
                string.IsNullOrEmpty(control.Name) || !FieldNavigator.FieldsName.Contains(control.Name))
            {
                return;
            }

            // This is CurrentLinea plus the selected cell's position in record order. It matches
            // the record number when each line holds one cell.
            int numLineaItem = GetNumberLineItemSeleccionado();
            if (numLineaItem == -1)
                return;

            // Tells the navigator whether the selection is on the final record, so it can choose a
            // different action there.
            bool IsLastLine = numLineaItem == ItemsSource.NumeroTotalRegistros - 1;

            FieldNavigationAction navigationAction =
                FieldNavigator.GetActionFromKey(SelectedItem, control.Name, key, IsLastLine);

            int numeroLineasPagina = GetNumeroLineasPagina();
            // Kept so that focus is only moved into the new cell when the selection actually
            // changed.
            object oldSelectedItem = this.SelectedItem;

            switch (navigationAction.Action)
            {
                case FieldNavigationAction.TypeAction.EditField:
                    DRADEVO.Base.HelperView.SetFocus(this, ItemsSource.Current, navigationAction.Field);
                    break;

                case FieldNavigationAction.TypeAction.ConfirmEdition:
                    IInputElement ctrl = DRADEVO.Base.HelperView.SetFocus(this, ItemsSource.Current, navigationAction.Field);
                    if (ctrl != null)
                    {
                        if (ctrl is IInputTeclado)
                        {
                            ((ctrl as IInputTeclado)).FormatText();
                        }

                        HelperView.SetFocus(ctrl, true);
                    }
                    break;

                case FieldNavigationAction.TypeAction.EditLastRegister:
                    // Rounds the last record index down to a multiple of the lines per page. If that
                    // lands at or beyond totalLineas, ShowPaginaAtLine ignores it.
                    int posicionLinea = ((ItemsSource.NumeroTotalRegistros - 1) / numeroLineasPagina) * numeroLineasPagina;

                    // Nos vamos al final de los datos
                    ShowPaginaAtLine(posicionLinea);
                    SeleccionarItemLinea(ItemsSource.NumeroTotalRegistros - 1);

                    if (SelectedItem != oldSelectedItem && itemSelected != null)
                    {
                        itemSelected.SetFocusWhenTemplateChanged(navigationAction.Field);
                    }
                    break;
                case FieldNavigationAction.TypeAction.EditNextRegister:

                    // When the selection is the last shown cell, the view first moves down one
                    // line. CurrentLinea then grows by one, and numLineaItem + 1 maps to the same
                    // position in the reordered list.
                    if (IsSelectedItemLastLinePage())
                    {
                        AvanzarLinea();
                    }
                    SeleccionarItemLinea(numLineaItem + 1);

                    if (oldSelectedItem != SelectedItem && itemSelected != null)
                    {
                        itemSelected.SetFocusWhenTemplateChanged(navigationAction.Field);
                    }
                    break;
                case FieldNavigationAction.TypeAction.EditPreviousRegister:

                    // When the selection is the first shown cell, the view first moves up one
                    // line, so numLineaItem - 1 maps to position 0.
                    if (IsSelectedItemFirstLinePage())
                    {
                        RetrocederLinea();
                    }

                    SeleccionarItemLinea(numLineaItem - 1);

                    if (oldSelectedItem != SelectedItem && itemSelected != null)
                    {
                        itemSelected.SetFocusWhenTemplateChanged(navigationAction.Field);
                    }
                    break;
            }
        }

        /// <summary>
        /// True when the selection is in the last cell in record order. Free cells sort last, so on
        /// a part-filled page this cell may be empty.
        /// </summary>
        private bool IsSelectedItemLastLinePage()
        {
            bool IsLastLine = false;

            if (SelectedItem != null)
            {
                List<ItemVirtualViewer> listaOrdenada = GetItemsOrdenados();

                IsLastLine = listaOrdenada.Count > 0 && listaOrdenada[listaOrdenada.Count - 1].DataContext == SelectedItem;
            }

            return IsLastLine;
        }

        /// <summary>
        /// True when the selection is in the first cell in record order.
        /// </summary>
        private bool IsSelectedItemFirstLinePage()
        {
            bool IsFirstLine = false;

            if (SelectedItem != null)
            {
                List<ItemVirtualViewer> listaOrdenada = GetItemsOrdenados();

                IsFirstLine = listaOrdenada.Count > 0 && listaOrdenada[0].DataContext == SelectedItem;
            }

            return IsFirstLine;
        }

        /// <summary>
        /// Checks by reference whether the data object is in any shown cell.
        /// </summary>
        private bool IsItemInCurrentPage(object dataContext)
        {
            if (dataContext != null)
            {
                foreach (ItemVirtualViewer item in GetItemsOrdenados())
                {
                    if (item.DataContext == dataContext)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns -1 when nothing is selected or the selection is not shown. TratarKey stops in
        /// that case.
        /// </summary>
        private int GetNumberLineItemSeleccionado()
        {
            int numeroLinea = -1;

            if (SelectedItem != null)
            {
                int offset = 0;
                List<ItemVirtualViewer> listaOrdenada = GetItemsOrdenados();

                foreach (ItemVirtualViewer item in listaOrdenada)
                {
                    if (item.DataContext == SelectedItem)
                    {
                        numeroLinea = this.currentLinea + offset;
                        break;
                    }

                    offset++;
                }
            }

            return numeroLinea;
        }

        /// <summary>
        /// Selects the cell at position linea - currentLinea in record order, if the position is
        /// below the cell count.
        /// </summary>
        private void SeleccionarItemLinea(int linea)
        {
            List<ItemVirtualViewer> listaOrdenada = GetItemsOrdenados();

            if (linea >= 0 && linea - currentLinea < listaOrdenada.Count)
            {
                SelectedItem = listaOrdenada[linea - currentLinea].DataContext;
            }
        }
        #endregion

        #region Eventos
        /// <summary>
        /// Raised by a cell's editor. The key is reported to OnKeyPressed listeners before any
        /// navigation.
        /// </summary>
        void Item_OnEdicionKeyDown(object sender, KeyEventArgs e)
        {
            SendOnKeyPressed(e.Key);
            if (FieldNavigator != null && FieldNavigator.IsNavigationKey(e.Key))
            {
                TratarKey(e.Key, sender as FrameworkElement);
            }
        }

        /// <summary>
        /// A button inside a cell selects that cell's record and moves focus to the button's
        /// control if the selection changed. It then reports the selection and tells the navigator
        /// when the button is a known field.
        /// </summary>
        void Item_OnButtonClick(object sender, RoutedEventArgs e)
        {
            ItemVirtualViewer item = sender as ItemVirtualViewer;

            if (item == null || item.Visibility != Visibility.Visible)
                return;

            // The name of the control that raised the click identifies the field to focus and to
            // report to FieldNavigator.
            string controlToFocus = (e.Source as FrameworkElement).Name;

            FrameworkElement itemFocus = sender as FrameworkElement;
            if (itemFocus != null && itemFocus.DataContext != null)
            {
                object oldItem = SelectedItem;
                SelectedItem = itemFocus.DataContext;

                if (SelectedItem != oldItem && itemSelected != null)
                    itemSelected.SetFocusWhenTemplateChanged(controlToFocus);

                if (itemFocus.DataContext != null)
                    SendItemSelected(itemFocus.DataContext, new Point(), e.OriginalSource as FrameworkElement);

                if (FieldNavigator != null && FieldNavigator.FieldsName.Contains(controlToFocus))
                    FieldNavigator.NotificarButtonClicked(controlToFocus, itemFocus.DataContext);
            }
        }

        /// <summary>
        /// A mouse-up selects the clicked cell's record and reports the selection with the position
        /// relative to that cell. Hidden or collapsed cells are ignored.
        /// </summary>
        private void Item_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ItemVirtualViewer item = e.Source as ItemVirtualViewer;

            if (item == null || item.Visibility != Visibility.Visible)
                return;

            string controlToFocus = item.GetControlToFocus(e.OriginalSource as FrameworkElement);
            FrameworkElement itemFocus = sender as FrameworkElement;

            if (itemFocus != null && itemFocus.DataContext != null)
            {
                object oldItem = SelectedItem;
                SelectedItem = itemFocus.DataContext;

                if (SelectedItem != oldItem && itemSelected != null)
                    itemSelected.SetFocusWhenTemplateChanged(controlToFocus);

                if (itemFocus.DataContext != null)
                    SendItemSelected(itemFocus.DataContext, e.GetPosition(itemFocus), e.OriginalSource as FrameworkElement);
            }
        }

        /// <summary>
        /// Focus entering a cell selects its record. Unlike the mouse handler, it reports
        /// ItemSelelected only when the selection changed.
        /// </summary>
        private void Item_GotFocus(object sender, RoutedEventArgs e)
        {
            ItemVirtualViewer item = e.Source as ItemVirtualViewer;

            if (item == null || item.Visibility != Visibility.Visible)
                return;

            FrameworkElement itemFocus = sender as FrameworkElement;

            if (itemFocus != null && itemFocus.DataContext != null)
            {
                object oldItem = SelectedItem;
                SelectedItem = itemFocus.DataContext;

                if (SelectedItem != oldItem && itemFocus.DataContext != null)
                    SendItemSelected(itemFocus.DataContext, new Point(), e.OriginalSource as FrameworkElement);
            }
        }
        #endregion

        #region Métodos públicos
        /// <summary>
        /// Does nothing on the last page. For example, with 2 pages only page 0 can advance.
        /// </summary>
        public void AvanzarPagina()
        {
            if (CurrentPagina + 1 < totalPaginas)
            {
                ShowPagina(CurrentPagina + 1);
            }
        }

        public void RetrocederPagina()
        {
            if (CurrentPagina > 0)
            {
                ShowPagina(CurrentPagina - 1);
            }
        }

        public void AvanzarLinea()
        {
            if (CurrentLinea < GetNumeroLineasPagina() * (totalPaginas - 1))
            {
                ShowPaginaAtLine(CurrentLinea + 1);
            }
        }

        public void RetrocederLinea()
        {
            if (CurrentLinea > 0)
            {
                ShowPaginaAtLine(CurrentLinea - 1);
            }
        }


        /// <summary>
        /// Does nothing when the item is already bound to a shown cell. Otherwise it shows the page
        /// that contains the item's record, for example record 20 with 9 cells per page gives page
        /// 2.
        /// </summary>
        public void ScrollIntoView(object item)
        {
            if (item == null || ItemsSource == null)
                return;

            if (!ExisteItemConDataContext(item))
            {
                int numRegistro = ItemsSource.GetNumeroRegistro(item);
                if (numRegistro >= 0)
                {
                    int numPagina = numRegistro / GetNumeroItemsPagina();

                    ShowPagina(numPagina);
                }
            }
        }

        private bool ExisteItemConDataContext(object dataContext)
        {
            if (dataContext != null)
            {
                foreach (ItemVirtualViewer item in Panel.Children)
                {
                    if (item.DataContext == dataContext)
                        return true;
                }
            }

            return false;
        }

        public void SetFocusToField(string fieldName)
        {
            // Queued at Background priority on the calling thread's dispatcher, so it runs after
            // higher-priority work such as layout and rendering. itemSelected is read only when
            // the callback runs.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, (ThreadStart)delegate
            {
                if (FieldNavigator == null || itemSelected == null || string.IsNullOrEmpty(fieldName))
                    return;

                itemSelected.SetFocusWhenTemplateChanged(fieldName);
            });
        }
        #endregion

        #region Eventos públicos
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by the mouse, button and focus handlers with the selected record, a position and
        /// the name of the nearest named panel around the source.
        /// </summary>
        public event ItemSelectedEventHandler ItemSelelected;
        public event EventHandler<EventArgs> CurrentLineaChanged;
        public event EventHandler<EventArgs> NumeroPaginasChanged;
        public event EventHandler<TeclaPulsadaEventArgs> OnKeyPressed;

        private void SendPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Walks up from the source element to the closest Panel ancestor with a non-empty Name and
        /// passes that name, or an empty string when there is none.
        /// </summary>
        private void SendItemSelected(object selectedItem, Point position, FrameworkElement source)
        {
            if (ItemSelelected != null)
            {
                // Recupero el panel al que pertenece el elemento pulsado
                FrameworkElement grid = HelperArbolVisualizacion.GetParent(source, typeof(System.Windows.Controls.Panel), true);

                // Gestión especial cuando no tiene identificador
                while (grid != null && string.IsNullOrEmpty(grid.Name))
                    grid = HelperArbolVisualizacion.GetParent(grid, typeof(System.Windows.Controls.Panel), false);

                string controlItemSelected = grid != null ? grid.Name : "";

                ItemSelelected(this, new ItemSelectedEventArgs(selectedItem, position, controlItemSelected));
            }
        }

        private void SendCurrentLineaChanged()
        {
            if (CurrentLineaChanged != null)
            {
                CurrentLineaChanged(this, new EventArgs());
            }
        }

        private void SendPaginasRefreshed()
        {
            if (NumeroPaginasChanged != null)
            {
                NumeroPaginasChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Key reports carry an empty text value. Only the key itself is passed on.
        /// </summary>
        private void SendOnKeyPressed(Key key)
        {
            if (OnKeyPressed != null)
            {
                OnKeyPressed(this, new TeclaPulsadaEventArgs(key, ""));
            }
        }
        #endregion
    }
}
