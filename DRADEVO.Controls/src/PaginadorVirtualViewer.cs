/*
 * WPF page strip that mirrors an IVirtualViewer's pages as a scrollable row or column of
 * ListBoxItems, with a back button on one side and a forward button on the other. When the viewer
 * raises NumeroPaginasChanged, one Pagina is built per page, but only a first block of items is
 * created. Scrolling near the end of the created items appends another block. CurrentPagina is the
 * shared state: it is one-based, with 0 meaning none, and it is set by the viewer's
 * CurrentLineaChanged and by clicks on an item; its setter moves the selection, scrolls the item
 * into view and raises notifications. ResizeControl, run on layout and size changes, fits the
 * scroller to a whole number of item slots, using sizes measured from the three templates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Interaction logic for PaginadorVirtualViewer.xaml
    /// </summary>
    public partial class PaginadorVirtualViewer : UserControl, IPaginadorVirtualViewer, INotifyPropertyChanged
    {
        /// <summary>
        /// Number of page items created at once: the first load creates this many, and each
        /// scroll-triggered extension adds a block starting at the current item count.
        /// </summary>
        const int BLOQUE_PAGINAS_VIRTUALES = 20;
        
        /// <summary>
        /// Data context for one page item; NumeroPagina is zero-based and Caption shows it
        /// one-based, so page 0 displays "1".
        /// </summary>
        public class Pagina
        {
            bool isSelected;

            public Pagina(int numeroPagina)
            {
                NumeroPagina = numeroPagina;
            }
            public int NumeroPagina { get; private set; }
            public string Caption { get { return (NumeroPagina + 1).ToString(); } }
            /// <summary>
            /// Pagina does not implement INotifyPropertyChanged, so changes here are not announced
            /// to bindings; the owning ListBoxItem's IsSelected is set alongside it wherever the
            /// selection changes.
            /// </summary>
            public bool IsSelected
            {
                get { return isSelected; }
                set
                {
                    if (isSelected != value)
                    {
                        isSelected = value;
                    }
                }
            }
        }
        /// <summary>
        /// Wrapper around ScrollerPaginas through which all scrolling done by this control goes.
        /// </summary>
        ScrollerControl scroller;
        int totalPaginas;
        int currentPagina;
        /// <summary>
        /// Sizes measured from the item and button templates by HelperTemplate; ResizeControl and
        /// all scroll arithmetic divide by sizeItemPagina, so these are zero until the templates
        /// are assigned.
        /// </summary>
        Size sizeItemPagina;
        Size sizeBotonRetroceder;
        Size sizeBotonAvanzar;
        /// <summary>
        /// One Pagina per viewer page, in page order; the ListBoxItems in StackPanelPaginas hold
        /// the leading entries of this list in the same order.
        /// </summary>
        List<Pagina> paginas;
        /// <summary>
        /// Order matters here. InitializeComponent creates the named elements. The ScrollerControl
        /// must exist before ItemTemplate is assigned, because ItemTemplate_Changed calls
        /// scroller.ResetScroll. Assigning the three templates fires their changed callbacks, which
        /// measure sizes and resize.
        /// </summary>
        public PaginadorVirtualViewer()
        {
            paginas = new List<Pagina>();
            InitializeComponent();
            scroller = new ScrollerControl(this.ScrollerPaginas);
            this.sizeBotonRetroceder = new Size();
            this.sizeBotonAvanzar = new Size();
            this.sizeItemPagina = new Size();
            // FindResource throws when the key is not found, so these three template resources
            // must be reachable from this control.
            this.TemplateAvanzar = (ControlTemplate)this.FindResource("TemplateBotonAvanzar");
            this.TemplateRetroceder = (ControlTemplate)this.FindResource("TemplateBotonRetroceder");
            this.ItemTemplate = (ControlTemplate)this.FindResource("TemplateItem");
            this.ScrollerPaginas.ScrollChanged += ScrollerPaginas_ScrollChanged;
            this.ScrollerPaginas.PreviewMouseUp += ScrollerPaginas_PreviewMouseUp;
            // ResizeControl is rerun on every layout pass as well as on grid size changes; it only
            // assigns sizes and margins computed from current values.
            this.LayoutUpdated += (sender, e) => ResizeControl();
            this.GridPpal.SizeChanged +=(sender, e) => ResizeControl();
        }

        public ControlTemplate TemplateAvanzar
        {
            get { return (ControlTemplate)GetValue(TemplateAvanzarProperty); }
            set { SetValue(TemplateAvanzarProperty, value); }
        }

        public static readonly DependencyProperty TemplateAvanzarProperty =
            DependencyProperty.Register("TemplateAvanzar", typeof(ControlTemplate), typeof(PaginadorVirtualViewer), new PropertyMetadata(null, TemplateAvanzar_Changed));

        /// <summary>
        /// Measures the new forward-button template, applies it to btAvanzar, then resizes so the
        /// page strip is fitted to the space the buttons leave.
        /// </summary>
        private static void TemplateAvanzar_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (PaginadorVirtualViewer)d;
            var template = (ControlTemplate)e.NewValue;
            ctrl.sizeBotonAvanzar = new DRADEVO.Base.HelperTemplate().GetTemplateSize(template);
            ctrl.btAvanzar.Template = template;
            ctrl.ResizeControl();
        }

        public ControlTemplate TemplateRetroceder
        {
            get { return (ControlTemplate)GetValue(TemplateRetrocederProperty); }
            set { SetValue(TemplateRetrocederProperty, value); }
        }

        public static readonly DependencyProperty TemplateRetrocederProperty =
            DependencyProperty.Register("TemplateRetroceder", typeof(ControlTemplate), typeof(PaginadorVirtualViewer), new PropertyMetadata(null, TemplateRetroceder_Changed));

        /// <summary>
        /// Same steps as TemplateAvanzar_Changed, applied to the back button btRetroceder.
        /// </summary>
        private static void TemplateRetroceder_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (PaginadorVirtualViewer)d;
            var template = (ControlTemplate)e.NewValue;
            ctrl.sizeBotonRetroceder = new DRADEVO.Base.HelperTemplate().GetTemplateSize(template);
            ctrl.btRetroceder.Template = template;
            ctrl.ResizeControl();
        }

        public ControlTemplate ItemTemplate
        {
            get { return (ControlTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(ControlTemplate), typeof(PaginadorVirtualViewer), new PropertyMetadata(null, ItemTemplate_Changed));

        /// <summary>
        /// Reapplies the template to every item already created and remeasures the item size. It
        /// then scrolls back to the start and selects page 1, because every stored offset was
        /// computed from the old item size.
        /// </summary>
        private static void ItemTemplate_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (PaginadorVirtualViewer)d;
            var template = (ControlTemplate)e.NewValue;
            foreach (ListBoxItem listItem in ctrl.StackPanelPaginas.Children)
            {
                listItem.Template = (ControlTemplate)e.NewValue;
            }
            var size = new DRADEVO.Base.HelperTemplate().GetTemplateSize(template);
            ctrl.sizeItemPagina = new Size(size.Width, size.Height);
            ctrl.ResizeControl();
            ctrl.scroller.ResetScroll();
            // Goes through the CurrentPagina setter, so selection, scrolling and notifications
            // follow only if the page was not already 1.
            ctrl.CurrentPagina = 1;
        }

        public IVirtualViewer VirtualViewer
        {
            get { return (IVirtualViewer)GetValue(VirtualViewerProperty); }
            set { SetValue(VirtualViewerProperty, value); }
        }

        public static readonly DependencyProperty VirtualViewerProperty =
            DependencyProperty.Register("VirtualViewer", typeof(IVirtualViewer), typeof(PaginadorVirtualViewer), new PropertyMetadata(null, VirtualViewer_Changed));
        
        /// <summary>
        /// Moves the two event subscriptions from the old viewer to the new one, so only the
        /// current viewer drives this control. Items are not rebuilt here; that waits for the
        /// viewer's NumeroPaginasChanged. Button states are refreshed immediately.
        /// </summary>
        private static void VirtualViewer_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (PaginadorVirtualViewer)d;
            IVirtualViewer oldVirtualViewer = (IVirtualViewer)e.OldValue;
            IVirtualViewer newVirtualViewer = (IVirtualViewer)e.NewValue;
            if (oldVirtualViewer != null)
            {
                oldVirtualViewer.CurrentLineaChanged -= ctrl.VirtualViewer_CurrentLineaChanged;
                oldVirtualViewer.NumeroPaginasChanged -= ctrl.VirtualViewer_PaginasRefreshed;
            }
            if (newVirtualViewer != null)
            {
                newVirtualViewer.CurrentLineaChanged += ctrl.VirtualViewer_CurrentLineaChanged;
                newVirtualViewer.NumeroPaginasChanged += ctrl.VirtualViewer_PaginasRefreshed;
            }
            else
            {
                ctrl.paginas = new List<Pagina>();
            }
            ctrl.RefreshEstadoBotonesPaginacion();
        }

        /// <summary>
        /// Rebuilds the strip from scratch. It creates one Pagina per page but ListBoxItems only
        /// for the first BLOQUE_PAGINAS_VIRTUALES of them, with the first item selected. For
        /// example, 55 pages give 55 Pagina objects and 20 items. Without a viewer or ItemsSource,
        /// both counts drop to 0, which collapses GridPpal.
        /// </summary>
        private void VirtualViewer_PaginasRefreshed(object sender, EventArgs e)
        {
            this.StackPanelPaginas.Children.Clear();
            this.paginas.Clear();
            if (VirtualViewer != null && VirtualViewer.ItemsSource != null)
            {
                this.TotalPaginas = this.VirtualViewer.TotalPaginas;
                for (int i = 0; i < this.TotalPaginas; i++)
                {
                    paginas.Add(new Pagina(i));
                }
                int indice = 0;
                foreach (var page in paginas)
                {                    
                    if(indice<BLOQUE_PAGINAS_VIRTUALES)
                    {
                        var itempage = new ListBoxItem();
                        itempage.IsSelected = (indice == 0);
                        itempage.DataContext = page;
                        itempage.Template = this.ItemTemplate;
                        this.StackPanelPaginas.Children.Add(itempage);
                    }
                    indice++;
                }
                // If CurrentPagina was already 1, the setter skips scrolling and events and only
                // refreshes the buttons.
                this.CurrentPagina = 1;
            }
            else
            {
                this.CurrentPagina = 0;
                this.TotalPaginas = 0;
            }
            // The scroll reset and resize come after the items are in place, so offsets start
            // again from the first page.
            this.scroller.ResetScroll();
            this.ResizeControl();
        }

        /// <summary>
        /// The viewer's CurrentPagina is zero-based, hence the +1. Buttons are refreshed here and
        /// again inside the setter, which sees the updated page.
        /// </summary>
        private void VirtualViewer_CurrentLineaChanged(object sender, EventArgs e)
        {           
            RefreshEstadoBotonesPaginacion();
            CurrentPagina = VirtualViewer != null ? VirtualViewer.CurrentPagina + 1 : 0;
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(PaginadorVirtualViewer), new PropertyMetadata(Orientation.Horizontal, Orientation_Changed));

        /// <summary>
        /// Both panels take the same orientation so the buttons and the items run along one axis;
        /// ResizeControl then changes which dimension it constrains.
        /// </summary>
        private static void Orientation_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (PaginadorVirtualViewer)d;
            var newOrientation = (Orientation)e.NewValue;
            ctrl.StackPanelPpal.Orientation = newOrientation;
            ctrl.StackPanelPaginas.Orientation = newOrientation;
            ctrl.ResizeControl();
        }

        public bool IsPaginacionPorLineas
        {
            get { return (bool)GetValue(IsPaginacionPorLineasProperty); }
            set { SetValue(IsPaginacionPorLineasProperty, value); }
        }

        /// <summary>
        /// When true, the buttons step the viewer by line instead of by page, and the back button's
        /// state follows CurrentLinea. There is no change callback, so button states update on the
        /// next viewer event or page change.
        /// </summary>
        public static readonly DependencyProperty IsPaginacionPorLineasProperty =
            DependencyProperty.Register("IsPaginacionPorLineas", typeof(bool), typeof(PaginadorVirtualViewer), new PropertyMetadata(false));

        /// <summary>
        /// Set only from VirtualViewer_PaginasRefreshed. IsFirstPagina and IsLastPagina depend on
        /// it, so they are announced too. Zero pages collapses GridPpal, hiding both the buttons
        /// and the strip.
        /// </summary>
        public int TotalPaginas
        {
            get { return totalPaginas; }
            private set
            {
                if (totalPaginas != value)
                {
                    totalPaginas = value;
                    SendPropertyChanged("IsFirstPagina");
                    SendPropertyChanged("IsLastPagina");
                    SendPropertyChanged("TotalPaginas");
                    this.GridPpal.Visibility = totalPaginas > 0 ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// One-based selected page, 0 when there is none. On a change, the setter selects the item
        /// at position value - 1 (none if that item has not been created yet). It then scrolls that
        /// item into view, using the prior page to know the direction, and raises property and
        /// CurrentPaginaChanged notifications. The button refresh runs even when the value is
        /// unchanged.
        /// </summary>
        public int CurrentPagina
        {
            get { return currentPagina; }
            private set
            {
                if (currentPagina != value)
                {
                    var priorPagina = currentPagina;
                    currentPagina = value;
                    int index = 0;
                    foreach (ListBoxItem listItem in this.StackPanelPaginas.Children)
                    {
                        listItem.IsSelected = (index == value - 1);
                        if (listItem.DataContext is Pagina)
                        {
                            (listItem.DataContext as Pagina).IsSelected = (index == value - 1);
                        }
                        index++;
                    }
                    // The helpers compare the new page with priorPagina to choose between
                    // scrolling backward and forward; equal values scroll nothing.
                    switch (this.Orientation)
                    {
                        case Orientation.Vertical:
                            IrPaginaOrientacionVertical(currentPagina, priorPagina);
                            break;
                        case Orientation.Horizontal:
                            IrPaginaOrientacionHorizontal(currentPagina, priorPagina);
                            break;
                    }
                    SendPropertyChanged("IsFirstPagina");
                    SendPropertyChanged("IsLastPagina");
                    SendPropertyChanged("CurrentPagina");
                    SendCurrentPaginaChanged();
                }
                RefreshEstadoBotonesPaginacion();
            }
        }

        /// <summary>
        /// True both with no page (0) and on page 1.
        /// </summary>
        public bool IsFirstPagina
        {
            get { return currentPagina <= 1; }
        }

        /// <summary>
        /// With no pages, both values are 0 and this is true, so the forward button is disabled.
        /// </summary>
        public bool IsLastPagina
        {
            get { return TotalPaginas <= currentPagina; }
        }

        /// <summary>
        /// The second parameter hides the field and holds the prior page. Going backward to the
        /// first item at the top edge, or to the one after it, scrolls up just enough. Going
        /// forward to an item at the bottom edge scrolls down to reveal the item after it. Any
        /// other jump falls back to IrPagina.
        /// </summary>
        private void IrPaginaOrientacionVertical(int numPagina, int currentPagina)
        {
            if (currentPagina > numPagina)
            {
                // Example: item height 20 and offset 40 give 2.0, so numPaginaInicial is 3; moving
                // back to page 3 scrolls up 20 - |40 - 40| = 20.
                var numPaginaQueAparece = (ScrollerPaginas.VerticalOffset / sizeItemPagina.Height);
                var numPaginaInicial = Math.Ceiling(numPaginaQueAparece) + 1;
                if (numPaginaInicial == numPagina)
                {
                    var offset = sizeItemPagina.Height - Math.Abs(ScrollerPaginas.VerticalOffset - (sizeItemPagina.Height * (numPagina - 1)));
                    scroller.ScrollArriba(offset);
                }
                else if (numPaginaInicial == numPagina + 1 && numPaginaQueAparece != numPagina)
                {
                    // Example: height 20 and offset 45 give 2.25, so numPaginaInicial is 4; moving
                    // back to page 3 scrolls up 45 - 20 * 1 = 25.
                    var offset = ScrollerPaginas.VerticalOffset - (sizeItemPagina.Height * (numPagina - 2));
                    scroller.ScrollArriba(offset);
                }
                else
                {
                    IrPagina(numPagina);
                }
            }
            else if (currentPagina < numPagina)
            {
                // Example: offset 0, viewport 100 and height 20 give 5; moving to page 5 scrolls
                // down |20 * 6 - 100| = 20, which brings page 6 fully into view.
                var numPaginaQueAparece = ((ScrollerPaginas.VerticalOffset + ScrollerPaginas.ViewportHeight) / sizeItemPagina.Height);
                if (Math.Ceiling(numPaginaQueAparece) == numPagina || Math.Ceiling(numPaginaQueAparece) == numPagina + 1)
                {
                    var offset = Math.Abs(sizeItemPagina.Height * (numPagina + 1) - (ScrollerPaginas.VerticalOffset + ScrollerPaginas.ViewportHeight));
                    scroller.ScrollAbajo(offset);
                }
                else
                {
                    IrPagina(numPagina); ;
                }
            }
        }

        /// <summary>
        /// Horizontal counterpart of IrPaginaOrientacionVertical: it uses HorizontalOffset,
        /// ViewportWidth and item width, and scrolls left or right.
        /// </summary>
        private void IrPaginaOrientacionHorizontal(int numPagina, int currentPagina)
        {
            if (currentPagina > numPagina)
            {
                var numPaginaQueAparece = (ScrollerPaginas.HorizontalOffset / sizeItemPagina.Width);
                var numPaginaInicial = Math.Ceiling(numPaginaQueAparece) + 1;
                if (numPaginaInicial == numPagina)
                {
                    var offset = sizeItemPagina.Width - Math.Abs(ScrollerPaginas.HorizontalOffset - (sizeItemPagina.Width * (numPagina - 1)));
                    scroller.ScrollIzquierda(offset);
                }
                else if (numPaginaInicial == numPagina + 1 && numPaginaQueAparece != numPagina)
                {
                    var offset = ScrollerPaginas.HorizontalOffset - (sizeItemPagina.Width * (numPagina - 2));
                    scroller.ScrollIzquierda(offset);
                }
                else
                {
                    IrPagina(numPagina);
                }
            }
            else if (currentPagina < numPagina)
            {
                var numPaginaQueAparece = ((ScrollerPaginas.HorizontalOffset + ScrollerPaginas.ViewportWidth) / sizeItemPagina.Width);
                if (Math.Ceiling(numPaginaQueAparece) == numPagina || Math.Ceiling(numPaginaQueAparece) == numPagina + 1)
                {
                    var offset = Math.Abs(sizeItemPagina.Width * (numPagina + 1) - (ScrollerPaginas.HorizontalOffset + ScrollerPaginas.ViewportWidth));
                    scroller.ScrollDerecha(offset);
                }
                else
                {
                    IrPagina(numPagina); ;
                }
            }
        }

        /// <summary>
        /// Fallback for jumps away from the visible edge. It scrolls by the smallest amount that
        /// shows the whole item, and not at all if the item is already fully visible.
        /// </summary>
        private void IrPagina(int pagina)
        {
            switch (this.Orientation)
            {
                case Orientation.Horizontal:
                    {
                        // Example: width 30, so page 5 spans 120 to 150; with offset 0 and
                        // viewport 90, max is 90 < 150, so it scrolls to 0 + 60 = 60 and shows 60
                        // to 150.
                        var posicionPagina = ((pagina - 1) * sizeItemPagina.Width);
                        var posicionPag = posicionPagina + sizeItemPagina.Width;
                        var max = ScrollerPaginas.HorizontalOffset + ScrollerPaginas.ViewportWidth;
                        var min = ScrollerPaginas.HorizontalOffset;
                        if (posicionPagina < min)
                        {
                            var offset = Math.Abs(posicionPagina - min);
                            scroller.ScrollToHorizontalOffset(ScrollerPaginas.HorizontalOffset - offset);
                        }
                        else if (max < posicionPag)
                        {
                            var offset = Math.Abs(max - posicionPag);
                            scroller.ScrollToHorizontalOffset(ScrollerPaginas.HorizontalOffset + offset);
                        }
                        break;
                    }
                case Orientation.Vertical:
                    {
                        var posicionPagina = ((pagina - 1) * sizeItemPagina.Height);
                        var posicionPag = posicionPagina + sizeItemPagina.Height;
                        var max = ScrollerPaginas.VerticalOffset + ScrollerPaginas.ViewportHeight;
                        var min = ScrollerPaginas.VerticalOffset;
                        if (posicionPagina < min)
                        {
                            var offset = Math.Abs(posicionPagina - min);
                            scroller.ScrollToVerticalOffset(ScrollerPaginas.VerticalOffset - offset);
                        }
                        else if (max < posicionPag)
                        {
                            var offset = Math.Abs(max - posicionPag);
                            scroller.ScrollToVerticalOffset(ScrollerPaginas.VerticalOffset + offset);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Fits the scroller to a whole number of item slots in the space left by the two buttons
        /// and centres it with equal margins; sizes along the other axis are set to NaN
        /// (automatic).
        /// </summary>
        private void ResizeControl()
        {
            switch (this.Orientation)
            {
                case Orientation.Horizontal:
                    double newWidth = 0;
                    if (!double.IsNaN(this.Width))
                    {
                        // Example: Width 200, buttons 30 each, item 25: 140 is available, 140 / 25
                        // = 5.6 truncates to 5, so the scroller is 125 wide with 7.5 on each side.
                        double anchoDisponible = Math.Max(0, (this.Width - this.sizeBotonRetroceder.Width - this.sizeBotonAvanzar.Width));
                        newWidth = (int)(anchoDisponible / this.sizeItemPagina.Width) * this.sizeItemPagina.Width;
                        this.ScrollerPaginas.Margin = new Thickness(Math.Abs((newWidth - anchoDisponible) / 2), 0, Math.Abs((newWidth - anchoDisponible) / 2), 0);
                    }
                    else
                    {
                        // When Width is NaN (automatic), the margin is cleared and newWidth stays
                        // 0, which is the width assigned below.
                        this.ScrollerPaginas.Margin = new Thickness(0);
                    }
                    this.ScrollerPaginas.Width = newWidth;
                    this.ScrollerPaginas.Height = double.NaN;
                    this.StackPanelPpal.Height = double.NaN;
                    this.StackPanelPpal.Width = double.NaN;
                    this.StackPanelPaginas.Height = double.NaN;
                    break;
                case Orientation.Vertical:
                    double newHeight = 0;
                    double margin = 0;
                    // Vertical mode sets 1 extra unit aside and skips the division while the item
                    // height is 0; in that case the height and margins stay 0.
                    if (!double.IsNaN(this.Height) && sizeItemPagina.Height != 0)
                    {
                        double altoDisponible = Math.Max(0, (this.Height - this.sizeBotonRetroceder.Height - this.sizeBotonAvanzar.Height - 1));
                        newHeight = (int)(altoDisponible / this.sizeItemPagina.Height) * this.sizeItemPagina.Height;
                        margin = Math.Abs(newHeight - altoDisponible) / 2;
                    }
                    this.ScrollerPaginas.Margin = new Thickness(0, margin, 0, margin);
                    this.ScrollerPaginas.Height = newHeight;
                    this.ScrollerPaginas.Width = double.NaN;
                    this.StackPanelPpal.Width = double.NaN;
                    this.StackPanelPaginas.Width = double.NaN;
                    break;
            }

        }

        #region Visualizar Paginas

        private void ScrollerPaginas_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            CrearPaginasDinamicamente();
        }

        /// <summary>
        /// Creates more items as the strip scrolls. The local currentPagina is the zero-based index
        /// of the first visible item, the offset divided by the item size. Once it reaches the item
        /// count minus 10, pages from index count through count + BLOQUE_PAGINAS_VIRTUALES are
        /// appended, stopping at the end of paginas. Example: with 20 items and index 10, pages 20
        /// to 40 (21 items) are added.
        /// </summary>
        private void CrearPaginasDinamicamente()
        {
            int currentPagina = this.Orientation == Orientation.Horizontal ? (int)(ScrollerPaginas.HorizontalOffset / sizeItemPagina.Width) : (int)(ScrollerPaginas.VerticalOffset / sizeItemPagina.Height);
            if (paginas != null)
            {
                if (currentPagina >= StackPanelPaginas.Children.Count - 10)
                {
                    int indicePag = StackPanelPaginas.Children.Count;
                    int indice = 0;
                    foreach (var page in paginas)
                    {
                        if(indice>= indicePag && indice <= indicePag+BLOQUE_PAGINAS_VIRTUALES)
                        {
                            var itempage = new ListBoxItem();
                            itempage.DataContext = page;
                            itempage.Template = this.ItemTemplate;
                            StackPanelPaginas.Children.Add(itempage);
                            // A new item is marked selected if it is the current page, because the
                            // CurrentPagina setter could only mark items that existed when it ran.
                            if ((indice+1) == this.CurrentPagina)
                            {
                                itempage.IsSelected = true;
                                page.IsSelected = true;
                            }                        
                        }
                        indice++;
                    }
                }
            }
        }

        #endregion Visualizar Paginas

        #region Paginacion

        /// <summary>
        /// Only steps the viewer; CurrentPagina here follows later, through
        /// VirtualViewer_CurrentLineaChanged.
        /// </summary>
        private void btRetroceder_Click(object sender, RoutedEventArgs e)
        {
            if (VirtualViewer == null) return;
            if (this.IsPaginacionPorLineas)VirtualViewer.RetrocederLinea();
            else 
                VirtualViewer.RetrocederPagina();
        }

        /// <summary>
        /// Forward counterpart of btRetroceder_Click, stepping by line or by page in the same way.
        /// </summary>
        private void btAvanzar_Click(object sender, RoutedEventArgs e)
        {
            if (VirtualViewer == null) return;
            if (this.IsPaginacionPorLineas)VirtualViewer.AvanzarLinea();
            else VirtualViewer.AvanzarPagina();
        }

        #endregion Paginacion

        #region Seleccion de Linea

        /// <summary>
        /// Maps a click to a page. It takes the DataContext of the clicked element, finds the item
        /// holding that same object, and uses the item's one-based position as the page; this works
        /// because items are in page order from page 0. The viewer is then shown the zero-based
        /// page. If nothing matches, only the cursor is reset to Arrow.
        /// </summary>
        private void ScrollerPaginas_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var dato = (e.OriginalSource as FrameworkElement).DataContext;
            if (dato != null)
            {
                int i = 1;
                foreach (ListBoxItem listItem in this.StackPanelPaginas.Children)
                {
                    if (listItem.DataContext == dato)
                    {
                        this.CurrentPagina = i;
                        if (VirtualViewer != null)VirtualViewer.ShowPagina(this.CurrentPagina - 1);
                        break;
                    }
                    i++;
                }
            }
            this.Cursor = Cursors.Arrow;
        }
        #endregion Seleccion de Linea

        #region Metodos Auxiliares

        /// <summary>
        /// Without a viewer, both buttons are disabled. In line mode, back is enabled while
        /// CurrentLinea &gt; 0; in both modes, forward is disabled on the last page.
        /// </summary>
        private void RefreshEstadoBotonesPaginacion()
        {
            if (this.VirtualViewer == null)
            {
                btRetroceder.IsEnabled = false;
                btAvanzar.IsEnabled = false;
                return;
            }
            if (this.IsPaginacionPorLineas)
            {
                btRetroceder.IsEnabled = VirtualViewer.CurrentLinea > 0;
                btAvanzar.IsEnabled = !this.IsLastPagina;
            }
            else
            {
                this.btRetroceder.IsEnabled = !IsFirstPagina;
                this.btAvanzar.IsEnabled = !IsLastPagina;
            }
        }

        #endregion Metodos Auxiliares

        #region INotifyPropertyChnaged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name passed in must match the property name for bindings to pick up the change.
        /// </summary>
        private void SendPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Raised by the CurrentPagina setter only when the value actually changes; it carries no
        /// data, so handlers read CurrentPagina.
        /// </summary>
        public event EventHandler<EventArgs> CurrentPaginaChanged;
        private void SendCurrentPaginaChanged()
        {
            if (CurrentPaginaChanged != null)
            {
                CurrentPaginaChanged(this, new EventArgs());
            }
        }

        #endregion INotifyPropertyChnaged
    }
}
