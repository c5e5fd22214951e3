/*
 * Horizontal page strip: each ItemsSource item becomes a page, a ListBoxItem in StackPanelPaginas
 * inside ScrollerPaginas, which a ScrollerControl scrolls by drag or by the back and forward
 * buttons. Containers are made lazily: 20 when the source is set, more as scrolling nears the last
 * one, or up to a target page before jumping to it. One page's width, read from the ItemTemplate
 * root, drives every offset calculation and caps the viewer at PaginasVisibles pages. Clicks and
 * external ISeleccionable selection both go through DesplazarPaginasNuevaSeleccion and then
 * CurrentPagina, whose setter syncs selection and raises PaginaSelected.
 */
using DRADEVO.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRADEVO.Controls
{
    public partial class PaginadorViewer : UserControl, IPaginador, INotifyPropertyChanged
    {
        /// <summary>
        /// Indica el número de paginas visibles.
        /// </summary>
        public static readonly DependencyProperty PaginasVisiblesProperty =
            DependencyProperty.Register("PaginasVisibles", typeof(int), typeof(PaginadorViewer),
                new PropertyMetadata(4, new PropertyChangedCallback(PaginasVisibles_Changed)));

        /// <summary>
        /// Establece el template que identifica el avance del paginador.
        /// </summary>
        public static readonly DependencyProperty TemplateAvanzarProperty =
            DependencyProperty.Register("TemplateAvanzar", typeof(ControlTemplate), typeof(PaginadorViewer),
                new PropertyMetadata(null, new PropertyChangedCallback(TemplateAvanzar_Changed)));

        /// <summary>
        /// Establece el template que identifica el retroceder del paginador.
        /// </summary>
        public static readonly DependencyProperty TemplateRetrocederProperty =
            DependencyProperty.Register("TemplateRetroceder", typeof(ControlTemplate), typeof(PaginadorViewer),
                new PropertyMetadata(null, new PropertyChangedCallback(TemplateRetroceder_Changed)));

        /// <summary>
        /// Establece el template utilizado para cada uno de los items.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(ControlTemplate), typeof(PaginadorViewer),
                new PropertyMetadata(null, new PropertyChangedCallback(ItemTemplate_Changed)));

        /// <summary>
        /// Establece la lista de items.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(PaginadorViewer),
                new PropertyMetadata(null, new PropertyChangedCallback(ItemsSource_Changed)));

        /// <summary>
        /// Establece el template utilizado para mostrar la información de paginación actual.
        /// </summary>
        public static readonly DependencyProperty TemplateInfoCurrentPaginaProperty =
            DependencyProperty.Register("TemplateInfoCurrentPagina", typeof(ControlTemplate), typeof(PaginadorViewer),
                new PropertyMetadata(null, new PropertyChangedCallback(TemplateInfoCurrentPagina_Changed)));
        
        /// <summary>
        /// Containers created when ItemsSource is set; CrearPaginasDinamicamente uses an inclusive
        /// upper bound, so each later block covers this many indices plus one.
        /// </summary>
        private const int BLOQUE_PAGINAS_VIRTUALES = 20;
        private ScrollerControl scroller;
        /// <summary>
        /// Time of the last press, reset to MinValue on release; PreviewMouseUp measures how long
        /// the button was held from it.
        /// </summary>
        private DateTime timeMouseDown = DateTime.MinValue;

        /// <summary>
        /// A non-drag release must follow the press by more than this, as measured by
        /// HelperDateTime.GetMilliseconds, before it selects a page.
        /// </summary>
        private double MIN_INTERVALO_MOUSE_DOWN_MOUSE_UP = 15;

        /// <summary>
        /// Data item under the pointer at press, or null when the press began while the scroller
        /// was already scrolling; matched by reference against container DataContexts on release.
        /// </summary>
        private object itemMouseDown = null;

        public PaginadorViewer()
        {
            InitializeComponent();

            InfoPaginacion.DataContext = this;
            // Created before the default templates are assigned below, because
            // ItemTemplate_Changed calls scroller.ResetScroll.
            this.scroller = new ScrollerControl(this.ScrollerPaginas);
            this.scroller.IsHorizontalScrollEnabled = true;
            this.scroller.IsEfectoTopeHorizontalEnabled = true;
            this.scroller.IsEfectoTopeVerticalEnabled = false;
            this.scroller.IsVerticalScrollEnabled = false;
            this.ScrollerPaginas.PreviewMouseDown += new MouseButtonEventHandler(ScrollerPaginas_PreviewMouseDown);
            this.ScrollerPaginas.PreviewMouseUp += new MouseButtonEventHandler(ScrollerPaginas_PreviewMouseUp);
            this.ScrollerPaginas.PreviewMouseMove += new MouseEventHandler(ScrollerPaginas_PreviewMouseMove);
            this.ScrollerPaginas.ScrollChanged += new ScrollChangedEventHandler(ScrollerPaginas_ScrollChanged);
            this.LayoutUpdated += new EventHandler(PaginadorViewer_LayoutUpdated);

            // Each assignment runs its changed callback; the ItemTemplate one also measures the
            // page width and selects page 1.
            this.TemplateAvanzar = (ControlTemplate)this.FindResource("TemplateBotonAvanzar");
            this.TemplateRetroceder = (ControlTemplate)this.FindResource("TemplateBotonRetroceder");
            this.ItemTemplate = (ControlTemplate)this.FindResource("TemplateItem");
            this.TemplateInfoCurrentPagina = (ControlTemplate)this.FindResource("TemplateInfoCurrentPagina");
        }

        #region Propiedades...
        public int PaginasVisibles
        {
            get { return (int)GetValue(PaginasVisiblesProperty); }
            set { SetValue(PaginasVisiblesProperty, value); }
        }
        /// <summary>
        /// Values of zero or less are stored back as 1, re-entering this callback with the clamped
        /// value. The viewer then shows at most PaginasVisibles pages: 10 pages of width 50 with 4
        /// visible give min(500, 200) = 200; 3 pages give 150.
        /// </summary>
        private static void PaginasVisibles_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PaginadorViewer paginador = (PaginadorViewer)d;
            paginador.PaginasVisibles = (int)e.NewValue <= 0 ? 1 : (int)e.NewValue;
            paginador.ScrollerPaginas.Width = Math.Min(paginador.TotalPaginas * paginador.widhtItemPagina, paginador.widhtItemPagina * paginador.PaginasVisibles);
        }

        public ControlTemplate TemplateAvanzar
        {
            get { return (ControlTemplate)GetValue(TemplateAvanzarProperty); }
            set { SetValue(TemplateAvanzarProperty, value); }
        }
        private static void TemplateAvanzar_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PaginadorViewer paginador = (PaginadorViewer)d;
            paginador.btAvanzar.Template = (ControlTemplate)e.NewValue;
        }

        public ControlTemplate TemplateRetroceder
        {
            get { return (ControlTemplate)GetValue(TemplateRetrocederProperty); }
            set { SetValue(TemplateRetrocederProperty, value); }
        }
        private static void TemplateRetroceder_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PaginadorViewer paginador = (PaginadorViewer)d;
            paginador.btRetroceder.Template = (ControlTemplate)e.NewValue;
        }
        
        public ControlTemplate ItemTemplate
        {
            get { return (ControlTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }
        /// <summary>
        /// Reapplies the template to every existing container, then instantiates it once to measure
        /// a page as root Width plus left and right margins, or 0 when the root is not a
        /// FrameworkElement. Scroll then returns to the start and page 1 is selected.
        /// </summary>
        private static void ItemTemplate_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PaginadorViewer paginador = (PaginadorViewer)d;
            ControlTemplate template = (ControlTemplate)e.NewValue;

            foreach (ListBoxItem listboxItem in paginador.StackPanelPaginas.Children)
            {
                listboxItem.Template = (ControlTemplate)e.NewValue;
            }

            // Only the declared Width and Margin of this copy are read, so a root without an
            // explicit Width yields NaN.
            FrameworkElement item = template.LoadContent() as FrameworkElement;
            paginador.widhtItemPagina = item != null ? 
                item.Width + item.Margin.Left + item.Margin.Right : 
                0;
            paginador.ScrollerPaginas.Width = Math.Min(paginador.TotalPaginas * paginador.widhtItemPagina, paginador.widhtItemPagina * paginador.PaginasVisibles);
            paginador.scroller.ResetScroll();
            paginador.CurrentPagina = 1;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        /// <summary>
        /// Rebuilds the strip: clears containers, detaches the handler from old ISeleccionable
        /// items, then walks the whole new source once, creating containers only for the first
        /// BLOQUE_PAGINAS_VIRTUALES items but subscribing every ISeleccionable item and counting
        /// all of them into TotalPaginas.
        /// </summary>
        private static void ItemsSource_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PaginadorViewer paginador = (PaginadorViewer)d;
            IEnumerable iens = (IEnumerable)e.NewValue;
            paginador.StackPanelPaginas.Children.Clear();

            if (e.OldValue is IEnumerable)
            {
                foreach (Object item in e.OldValue as IEnumerable)
                {
                    if (item is ISeleccionable)
                    {
                        (item as ISeleccionable).SelectedChanged -= new EventHandler<SelectedChangedEventArgs>(paginador.Item_SelectedChanged);
                    }
                }
            }

            int i = 0;

            if (iens != null)
            {
                foreach (Object o in iens)
                {
                    if (i < BLOQUE_PAGINAS_VIRTUALES)
                    {
                        ListBoxItem item = new ListBoxItem();
                        item.IsSelected = i == 0;
                        item.DataContext = o;
                        item.Template = paginador.ItemTemplate;
                        paginador.StackPanelPaginas.Children.Add(item);
                    }

                    if (o is ISeleccionable)
                    {
                        (o as ISeleccionable).SelectedChanged += new EventHandler<SelectedChangedEventArgs>(paginador.Item_SelectedChanged);
                    }
                    
                    i++;
                }
            }
            
            paginador.TotalPaginas = i;
            // Forcing the field to 0 makes the CurrentPagina setter see a change even when the
            // previous source was also on page 1, so selection re-syncs and PaginaSelected fires
            // for the new source. An empty or null source ends on page 0 with no event.
            if (i > 0)
            {
                paginador.currentPagina = 0;
            }
            paginador.CurrentPagina = i > 0 ? 1 : 0;
            paginador.scroller.ResetScroll();
            paginador.ScrollerPaginas.Width = Math.Min(paginador.TotalPaginas * paginador.widhtItemPagina, paginador.widhtItemPagina * paginador.PaginasVisibles);
        }

        public ControlTemplate TemplateInfoCurrentPagina
        {
            get { return (ControlTemplate)GetValue(TemplateInfoCurrentPaginaProperty); }
            set { SetValue(TemplateInfoCurrentPaginaProperty, value); }
        }
        private static void TemplateInfoCurrentPagina_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PaginadorViewer paginador = (PaginadorViewer)d;
            paginador.InfoPaginacion.Template = (ControlTemplate)e.NewValue;
        }

        public int TotalPaginas
        {
            get
            {
                return totalPaginas;
            }
            // Besides notifying, collapses GridPpal when there are no pages and shows it
            // otherwise.
            private set
            {
                if (totalPaginas != value)
                {
                    totalPaginas = value;
                    SendPropertyChanged("TotalPaginas");
                    GridPpal.Visibility = this.totalPaginas > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// 1-based page number, 0 meaning none. The setter acts only on a change: it selects the
        /// container at index value - 1 and deselects the rest, mirrors that onto ISeleccionable
        /// items, notifies, and raises PaginaSelected with the zero-based index when value is at
        /// least 1. Containers created later are selected by CrearPaginasDinamicamente.
        /// </summary>
        public int CurrentPagina
        {
            get
            {
                return currentPagina;
            }
            private set
            {
                if (currentPagina != value)
                {
                    // Stored before the items are updated, so a SelectedChanged raised during
                    // syncing finds CurrentPagina already equal and Item_SelectedChanged stops.
                    currentPagina = value;
                    int i = 0;
                    foreach (ListBoxItem item in StackPanelPaginas.Children)
                    {
                        item.IsSelected = i == value - 1;
                        if (item.DataContext is ISeleccionable)
                        {
                            (item.DataContext as ISeleccionable).IsSelected = i == value - 1;
                        }
                        i++;
                    }
                    SendPropertyChanged("CurrentPagina");
                    if (value - 1 >= 0)
                    {
                        SendPaginaSelected(value - 1);
                    }
                }
            }
        }
        #endregion

        #region Eventos privados...
        /// <summary>
        /// Recomputes the capped viewer width after each layout pass and assigns it only when it
        /// differs.
        /// </summary>
        private void PaginadorViewer_LayoutUpdated(object sender, EventArgs e)
        {
            double size = Math.Min(TotalPaginas * widhtItemPagina, widhtItemPagina * PaginasVisibles);
            if (size != ScrollerPaginas.Width)
            {
                ScrollerPaginas.Width = size;
            }
        }
        /// <summary>
        /// Scrolls before CurrentPagina moves from currentPagina to the 1-based numPagina. When the
        /// target sits at the viewport edge, a small scroll also reveals its neighbour in the
        /// direction of travel; otherwise IrPagina brings the target into view. Equal numbers do
        /// nothing.
        /// </summary>
        private void DesplazarPaginasNuevaSeleccion(int numPagina, int currentPagina)
        {
            if (currentPagina > numPagina)
            {
                // valor is the left edge in page widths and d the first fully visible page: width
                // 50 and offset 120 give valor 2.4 and d 4, with page 3 (100 to 150) cut at the
                // left.
                double valor = ScrollerPaginas.HorizontalOffset / widhtItemPagina;
                double d = Math.Ceiling(valor) + 1;

                // Target is the first whole page: offset 120, page 4 gives 50 - |120 - 150| = 20,
                // landing at 100 so page 3 is whole.
                if (d == numPagina)
                {
                    double desp = widhtItemPagina - Math.Abs((ScrollerPaginas.HorizontalOffset - (widhtItemPagina * (numPagina - 1))));
                    scroller.ScrollIzquierda(desp);
                }
                else if (d == numPagina + 1 && valor != numPagina)
                {
                    // Target is the page cut at the left: offset 120, page 3 gives 120 - 50 = 70,
                    // landing at the start of page 2. valor != numPagina excludes an offset
                    // exactly at the target's end, where it is fully hidden.
                    double desp = ScrollerPaginas.HorizontalOffset - (widhtItemPagina * (numPagina - 2));
                    scroller.ScrollIzquierda(desp);
                }
                else
                {
                    IrPagina(numPagina);
                }
            }
            else if (currentPagina < numPagina)
            {
                // valor is the right edge in page widths; its ceiling is the page cut at the
                // right, or the last visible page when the edge falls on a boundary.
                double valor = (ScrollerPaginas.HorizontalOffset + ScrollerPaginas.ViewportWidth) / widhtItemPagina;

                if (Math.Ceiling(valor) == numPagina || Math.Ceiling(valor) == numPagina + 1)
                {
                    // Scrolls right until the page after the target ends at the right edge: offset
                    // 120, viewport 200 (ceiling 7), target 7 gives |400 - 320| = 80; target 6
                    // gives 30.
                    double desp = Math.Abs((widhtItemPagina * (numPagina + 1)) - (ScrollerPaginas.HorizontalOffset + ScrollerPaginas.ViewportWidth));
                    scroller.ScrollDerecha(desp);
                }
                else
                {
                    IrPagina(numPagina);
                }
            }
        }
        /// <summary>
        /// Ensures containers exist up to pagina, then scrolls the minimum to show it whole: a page
        /// starting left of the view is aligned to the left edge, one ending past the right edge to
        /// the right edge, otherwise nothing moves.
        /// </summary>
        private void IrPagina(int pagina)
        {
            CrearPaginasHasta(pagina);
            double paginaStart = (pagina - 1) * widhtItemPagina;
            double paginaEnd = paginaStart + widhtItemPagina;

            // startView holds the right edge and endView the left edge. Width 50, offset 120,
            // viewport 200: page 2 scrolls to 50, page 9 (400 to 450) to 250.
            double startView = ScrollerPaginas.HorizontalOffset + ScrollerPaginas.ViewportWidth;
            double endView = ScrollerPaginas.HorizontalOffset;

            if (paginaStart < endView)
            {
                double desp = Math.Abs(paginaStart - endView);
                scroller.ScrollToHorizontalOffset(ScrollerPaginas.HorizontalOffset - desp);
            }
            else if (startView < paginaEnd)
            {
                double desp = Math.Abs(startView - paginaEnd);
                scroller.ScrollToHorizontalOffset(ScrollerPaginas.HorizontalOffset + desp);
            }
        }
        /// <summary>
        /// When an ISeleccionable item becomes selected from outside, finds its 1-based position by
        /// reference in ItemsSource and, unless already current, scrolls and moves CurrentPagina
        /// there. Deselection is ignored; ItemsSource is enumerated again and must yield the same
        /// items.
        /// </summary>
        private void Item_SelectedChanged(object sender, SelectedChangedEventArgs e)
        {
            ISeleccionable item = sender as ISeleccionable;
            if (item != null)
            {
                if (item.IsSelected == true)
                {
                    int i = 1;
                    foreach (Object o in ItemsSource)
                    {
                        if (sender == o)
                        {
                            if (CurrentPagina == i)
                            {
                                break;
                            }
                            DesplazarPaginasNuevaSeleccion(i, this.CurrentPagina);
                            this.CurrentPagina = i;
                            break;
                        }
                        i++;
                    }
                }
            }
        }
        /// <summary>
        /// Back is disabled at offset 0, forward at the scrollable end, both when nothing can
        /// scroll; every change also lets CrearPaginasDinamicamente add containers.
        /// </summary>
        private void ScrollerPaginas_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (ScrollerPaginas.HorizontalOffset == 0 || ScrollerPaginas.ScrollableWidth <= 0)
            {
                btRetroceder.IsEnabled = false;
            }
            else
            {
                btRetroceder.IsEnabled = true;
            }
            if (ScrollerPaginas.HorizontalOffset == ScrollerPaginas.ScrollableWidth || ScrollerPaginas.ScrollableWidth <= 0)
            {
                btAvanzar.IsEnabled = false;
            }
            else
            {
                btAvanzar.IsEnabled = true;
            }
            CrearPaginasDinamicamente();
        }
        /// <summary>
        /// Appends containers from the current child count up to index pagina - 1, unselected;
        /// returns early with no source or enough children.
        /// </summary>
        private void CrearPaginasHasta(int pagina)
        {
            int inicio = StackPanelPaginas.Children.Count;
            if (ItemsSource == null || inicio >= pagina)
            {
                return;
            }
            int i = 0;
            foreach (Object item in ItemsSource)
            {
                if (i >= pagina)
                {
                    break;
                }
                if (i >= inicio)
                {
                    ListBoxItem litem = new ListBoxItem();
                    litem.DataContext = item;
                    litem.Template = ItemTemplate;
                    StackPanelPaginas.Children.Add(litem);
                }
                i++;
            }
            // Forces layout so the extent includes the new containers before IrPagina reads and
            // sets offsets.
            ScrollerPaginas.UpdateLayout();
        }
        /// <summary>
        /// pPaginaFin is the zero-based page at the left edge. Within 10 of the created count,
        /// indices count through count + 20 are appended as far as the source reaches: width 50, 20
        /// containers, offset 500 gives index 10 and adds indices 20 to 40.
        /// </summary>
        private void CrearPaginasDinamicamente()
        {
            int pPaginaFin = (int)(ScrollerPaginas.HorizontalOffset / widhtItemPagina);

            if (pPaginaFin >= StackPanelPaginas.Children.Count - 10) // Crear nuevas páginas tocando el límite del contenedor...
            {
                int inicio = this.StackPanelPaginas.Children.Count;
                int i = 0;

                if (ItemsSource != null)
                {
                    foreach (Object item in ItemsSource)
                    {
                        if (i >= inicio && i <= inicio + BLOQUE_PAGINAS_VIRTUALES)
                        {
                            ListBoxItem litem = new ListBoxItem();
                            litem.DataContext = item;
                            litem.Template = ItemTemplate;
                            StackPanelPaginas.Children.Add(litem);

                            // The CurrentPagina setter only touched existing containers, so a new
                            // container holding the current page is selected here with its item.
                            if (i + 1 == CurrentPagina)
                            {
                                litem.IsSelected = true;
                                if (item is ISeleccionable)
                                {
                                    (item as ISeleccionable).IsSelected = true;
                                }
                            }
                        }
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Scrolls back PaginasVisibles - 1 pages (at least one), less the hidden part of the page
        /// cut at the left, landing on a page boundary. Width 50, 4 visible, offset 120: aux 20,
        /// desp 150 - 30 = 120, landing at 0.
        /// </summary>
        private void btRetroceder_Click(object sender, RoutedEventArgs e)
        {
            double desp = Math.Max(PaginasVisibles - 1, 1) * widhtItemPagina;
            double pagina = Math.Floor(ScrollerPaginas.HorizontalOffset / widhtItemPagina);
            double aux = Math.Abs(pagina * widhtItemPagina - ScrollerPaginas.HorizontalOffset);

            if (aux > 0)
            {
                desp += (aux - widhtItemPagina);
            }

            scroller.ScrollIzquierda(desp);
        }
        /// <summary>
        /// Scrolls forward PaginasVisibles - 1 pages (at least one), less the part of the left page
        /// already passed, landing on a boundary: offset 120 gives 150 - 20 = 130, landing at 250.
        /// </summary>
        private void btAvanzar_Click(object sender, RoutedEventArgs e)
        {
            double desp = Math.Max(PaginasVisibles - 1, 1) * widhtItemPagina;
            double pagina = Math.Floor(ScrollerPaginas.HorizontalOffset / widhtItemPagina);
            desp -= Math.Abs(pagina * widhtItemPagina - ScrollerPaginas.HorizontalOffset);

            scroller.ScrollDerecha(desp);
        }

        /// <summary>
        /// Starts drag tracking and captures the mouse so move and release keep arriving off the
        /// strip; the press time is recorded even when the pointer is not over it.
        /// </summary>
        private void ScrollerPaginas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ScrollerPaginas.IsMouseOver)
            {
                itemMouseDown = this.scroller.IsScrolling ? null : (e.OriginalSource as FrameworkElement).DataContext;
                this.scroller.MouseDown(e.GetPosition(ScrollerPaginas));
                if (!ScrollerPaginas.IsMouseCaptured)
                {
                    ScrollerPaginas.CaptureMouse();
                }
            }
            this.timeMouseDown = DateTime.Now;
        }
        private void ScrollerPaginas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (ScrollerPaginas.IsMouseCaptured)
            {
                bool scrolling = this.scroller.MouseMove(e.GetPosition(ScrollerPaginas));
                this.Cursor = scrolling ? Cursors.ScrollAll : Cursors.Arrow;
            }
            else
            {
                this.Cursor = Cursors.Arrow;
            }
        }
        /// <summary>
        /// A release selects a page only when the scroller reports no drag, an item was remembered
        /// at press and the press lasted past the minimum; the item is sought by reference among
        /// created containers only.
        /// </summary>
        private void ScrollerPaginas_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (ScrollerPaginas.IsMouseCaptured)
            {
                ScrollerPaginas.ReleaseMouseCapture();
            }

            long msMouseDown = HelperDateTime.GetMilliseconds(this.timeMouseDown, DateTime.Now);
            bool scrolling = this.scroller.MouseUp(e.GetPosition(ScrollerPaginas));
            if (!scrolling && this.itemMouseDown != null && msMouseDown > MIN_INTERVALO_MOUSE_DOWN_MOUSE_UP)
            {
                int i = 1;
                foreach (ListBoxItem item in StackPanelPaginas.Children)
                {
                    if (item.DataContext == itemMouseDown)
                    {
                        DesplazarPaginasNuevaSeleccion(i, this.CurrentPagina);
                        this.CurrentPagina = i;
                        break;
                    }
                    i++;
                }
            }
            this.timeMouseDown = DateTime.MinValue;
            this.Cursor = Cursors.Arrow;
        }
        #endregion

        #region IPaginador
        private int totalPaginas;
        private int currentPagina;
        /// <summary>
        /// Width of one page including horizontal margins, set in ItemTemplate_Changed.
        /// </summary>
        private double widhtItemPagina;

        public event EventHandler<PaginaSelectedEventArgs> PaginaSelected;
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Métodos privados...
        private void SendPaginaSelected(int pagina)
        {
            if (this.PaginaSelected != null)
            {
                this.PaginaSelected(this, new PaginaSelectedEventArgs(pagina));
            }
        }
        private void SendPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }
}
