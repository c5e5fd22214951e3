/*
 * Wraps a TreeControl in a ScrollViewer and turns each mouse press, move and release into
 * scrolling through ScrollerControl, a node selection, or dragging one node onto another. Most
 * dependency properties forward their new values to the inner TreeControl or to the scroller
 * through change callbacks. OnPreviewMouseDown captures the mouse and picks the mode: drag when
 * the pressed node may be dragged and no OnDragDropStarting handler cancels, scroll otherwise.
 * OnPreviewMouseMove then drives the scroller or moves a semi-transparent copy of the node.
 * OnPreviewMouseUp decides between a click (NodeSelected, then SimularNodeClick) and a drop
 * (OnDragDropItem). The press fields are state shared by these three handlers, and
 * DisposeMouseControl clears them at the start of every press and the end of every release.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRADEVO.Base;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Interaction logic for TreeControlViewer.xaml
    /// </summary>
    public partial class TreeControlViewer : UserControl
    {
        #region Properties

        /// <summary>
        /// Replacing the source resets the scroller, so a new tree starts from the scroller's reset
        /// position rather than keeping the previous tree's offset.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(ITreeSource), typeof(TreeControlViewer), new PropertyMetadata(null, ItemsSourceChanged));

        /// <summary>
        /// ItemStyle has no change callback; here it is read when building the floating drag copy,
        /// as the fallback when no ItemStyleSelector is set.
        /// </summary>
        public static readonly DependencyProperty ItemStyleProperty =
            DependencyProperty.Register("ItemStyle", typeof(Style), typeof(TreeControlViewer));

        public static readonly DependencyProperty NewItemStyleProperty =
            DependencyProperty.Register("NewItemStyle", typeof(Style), typeof(TreeControlViewer), new PropertyMetadata(null, NewItemStyle_changed));

        public static readonly DependencyProperty ItemStyleSelectorProperty =
            DependencyProperty.Register("ItemStyleSelector", typeof(StyleSelector), typeof(TreeControlViewer), new PropertyMetadata(null, ItemStyleSelector_changed));

        public static readonly DependencyProperty NewItemStyleSelectorProperty =
            DependencyProperty.Register("NewItemStyleSelector", typeof(StyleSelector), typeof(TreeControlViewer), new PropertyMetadata(null, NewItemStyleSelector_changed));
        
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(TreeControlViewer), new PropertyMetadata(Orientation.Vertical));

        public static readonly DependencyProperty SeparacionProperty =
            DependencyProperty.Register("Separacion", typeof(double), typeof(TreeControlViewer));

        public static readonly DependencyProperty AutoCloseProperty =
            DependencyProperty.Register("AutoClose", typeof(bool), typeof(TreeControlViewer), new PropertyMetadata(true));

        /// <summary>
        /// Defaults to true, and horizontal defaults to false; the constructor copies both into the
        /// scroller because change callbacks do not fire for default values.
        /// </summary>
        public static readonly DependencyProperty IsVerticalScrollEnabledProperty =
            DependencyProperty.Register("IsVerticalScrollEnabled", typeof(bool), typeof(TreeControlViewer), new PropertyMetadata(true, IsVerticalScrollEnabled_Changed));

        public static readonly DependencyProperty IsHorizontalScrollEnabledProperty =
            DependencyProperty.Register("IsHorizontalScrollEnabled", typeof(bool), typeof(TreeControlViewer), new PropertyMetadata(false, IsHorizontalScrollEnabled_Changed));


        /// <summary>
        /// Forwarded to the inner TreeControl by its callback; the default of false is not pushed
        /// there.
        /// </summary>
        public static readonly DependencyProperty CanCreateItemsProperty =
            DependencyProperty.Register("CanCreateItems", typeof(bool), typeof(TreeControlViewer), new PropertyMetadata(false, CanCreateItems_changed));

        /// <summary>
        /// Read on every press: when false, every gesture goes to scroll mode.
        /// </summary>
        public static readonly DependencyProperty IsDragDropEnabledProperty =
            DependencyProperty.Register("IsDragDropEnabled", typeof(bool), typeof(TreeControlViewer), new PropertyMetadata(false));





        public ITreeSource ItemsSource
        {
            get { return (ITreeSource)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Only the scroll position is touched here; the new source itself is not passed on by this
        /// callback.
        /// </summary>
        static void ItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeControlViewer owner = (TreeControlViewer)d;

            owner.scroller.ResetScroll();
        }

        public Style ItemStyle
        {
            get { return (Style)GetValue(ItemStyleProperty); }
            set { SetValue(ItemStyleProperty, value); }
        }

        public Style NewItemStyle
        {
            get { return (Style)GetValue(NewItemStyleProperty); }
            set { SetValue(NewItemStyleProperty, value); }
        }

        private static void NewItemStyle_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeControlViewer owner = (TreeControlViewer)d;

            owner.InternalTreeControl.NewItemStyle = (Style)e.NewValue;
        }

        public StyleSelector ItemStyleSelector
        {
            get { return (StyleSelector)GetValue(ItemStyleSelectorProperty); }
            set { SetValue(ItemStyleSelectorProperty, value); }
        }

        static void ItemStyleSelector_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeControlViewer owner = (TreeControlViewer)d;

            owner.InternalTreeControl.ItemStyleSelector = (StyleSelector)e.NewValue;
        }

        public StyleSelector NewItemStyleSelector
        {
            get { return (StyleSelector)GetValue(NewItemStyleSelectorProperty); }
            set { SetValue(NewItemStyleSelectorProperty, value); }
        }

        static void NewItemStyleSelector_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeControlViewer owner = (TreeControlViewer)d;

            owner.InternalTreeControl.NewItemStyleSelector = (StyleSelector)e.NewValue;
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public double Separacion
        {
            get { return (double)GetValue(SeparacionProperty); }
            set { SetValue(SeparacionProperty, value); }
        }

        public bool AutoClose
        {
            get { return (bool)GetValue(AutoCloseProperty); }
            set { SetValue(AutoCloseProperty, value); }
        }

        public bool IsVerticalScrollEnabled
        {
            get { return (bool)GetValue(IsVerticalScrollEnabledProperty); }
            set { SetValue(IsVerticalScrollEnabledProperty, value); }
        }

        /// <summary>
        /// The scroller's IsEfectoTopeVerticalEnabled flag follows the same value, so turning
        /// vertical scrolling off turns both off together.
        /// </summary>
        static void IsVerticalScrollEnabled_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeControlViewer owner = (TreeControlViewer)d;

            owner.scroller.IsVerticalScrollEnabled = (bool)e.NewValue;
            owner.scroller.IsEfectoTopeVerticalEnabled = (bool)e.NewValue;
        }

        public bool IsHorizontalScrollEnabled
        {
            get { return (bool)GetValue(IsHorizontalScrollEnabledProperty); }
            set { SetValue(IsHorizontalScrollEnabledProperty, value); }
        }

        /// <summary>
        /// Same pairing as vertical: both horizontal flags on the scroller take the new value.
        /// </summary>
        static void IsHorizontalScrollEnabled_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeControlViewer owner = (TreeControlViewer)d;

            owner.scroller.IsHorizontalScrollEnabled = (bool)e.NewValue;
            owner.scroller.IsEfectoTopeHorizontalEnabled = (bool)e.NewValue;
        }

        public bool CanCreateItems
        {
            get { return (bool)GetValue(CanCreateItemsProperty); }
            set { SetValue(CanCreateItemsProperty, value); }
        }

        static void CanCreateItems_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeControlViewer owner = (TreeControlViewer)d;

            owner.InternalTreeControl.CanCreateItems = (bool)e.NewValue;
        }

        public bool IsDragDropEnabled
        {
            get { return (bool)GetValue(IsDragDropEnabledProperty); }
            set { SetValue(IsDragDropEnabledProperty, value); }
        }

        public TreeControl InternalTreeControl
        {
            get { return internalTreeControl; }
        }

        /// <summary>
        /// Read through to the ScrollViewer; these are the offsets GetRectFromControlNode adds to
        /// canvas positions.
        /// </summary>
        public double VerticalOffset
        {
            get { return ScrollViewer.VerticalOffset; }
        }

        public double HorizontalOffset
        {
            get { return ScrollViewer.HorizontalOffset; }
        }
        #endregion

        /// <summary>
        /// A press and release must be more than 15 ms apart to count as a click in scroll mode, or
        /// as a click or drop in drag mode.
        /// </summary>
        private const double MIN_INTERVALO_MOUSE_DOWN_MOUSE_UP = 15;//mseg
        private ScrollerControl scroller;
        
        /// <summary>
        /// Nothing in this class reads or fills this list.
        /// </summary>
        private List<TreeControlNode> parentNodes = new List<TreeControlNode>();
                        
        private DateTime timeMouseDown;
        /// <summary>
        /// Name of the nearest Panel above the pressed element, passed on with NodeSelected and
        /// SimularNodeClick; null when no Panel ancestor exists.
        /// </summary>
        private String panelNameMouseDown = "";

        /// <summary>
        /// At most one of these is true during a gesture: the press sets exactly one of them and
        /// DisposeMouseControl clears both.
        /// </summary>
        private bool isModoScroll;
        private bool isModoDrag;

        /// <summary>
        /// Floating copy of the pressed node that follows the pointer during a drag; it is added to
        /// Root only while dragging.
        /// </summary>
        private TreeControlNode nodeDrag;
        private TreeControlNode nodeMouseDown;
        /// <summary>
        /// Where inside the pressed node the pointer grabbed it, kept so that the copy stays under
        /// the pointer at the same spot.
        /// </summary>
        private Point offsetNodeDrag;
        private Point posMouseDown;

        

        public TreeControlViewer()
        {
            InitializeComponent();

            // Makes this viewer the inner tree's DataContext, so bindings inside it resolve
            // against this viewer's properties.
            internalTreeControl.DataContext = this;
            // Re-raises the inner tree's new-item event with this viewer as sender.
            internalTreeControl.OnNewItem += ((object sender, NewTreeItemEventArgs e) => { SendOnNewItem(e); });
                    
            //Scroll
            scroller = new ScrollerControl(ScrollViewer);
            // The scroller is created after InitializeComponent because it needs the named
            // ScrollViewer element; initial values are copied by hand since the change callbacks
            // only run on later changes.
            scroller.IsVerticalScrollEnabled = IsVerticalScrollEnabled;
            scroller.IsEfectoTopeVerticalEnabled = IsVerticalScrollEnabled;

            scroller.IsHorizontalScrollEnabled = IsHorizontalScrollEnabled;
            scroller.IsEfectoTopeHorizontalEnabled = IsHorizontalScrollEnabled;
        }

        #region Methods
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Capturing keeps move and release events coming here even if the pointer leaves the
            // control; the move and release handlers do nothing unless the capture is held.
            if (!IsMouseCaptured)
            {
                CaptureMouse();
            }

            timeMouseDown = DateTime.Now;
            posMouseDown = e.GetPosition(this);

            // Clears any state left from an earlier gesture, for example a release that never
            // arrived while captured, before the new press is recorded.
            DisposeMouseControl();

            //Intentar obtener de primeras el padre del control que ha generado el mouse
            nodeMouseDown = HelperView.GetParent<TreeControlNode>(e.OriginalSource as FrameworkElement, true);

            Panel panel = HelperArbolVisualizacion.GetParent(e.OriginalSource as FrameworkElement, typeof(Panel), true) as Panel;
            panelNameMouseDown = panel != null ? panel.Name : null;


            bool sendOnDragDropStarting = false;
            // Placeholder new-item nodes are never dragged; presses on them, on empty space or
            // with drag disabled all fall through to scroll mode.
            if (nodeMouseDown != null && IsDragDropEnabled && !nodeMouseDown.IsNodeNuevoItem)
            {
                // SendOnDragDropStarting returns Cancel, so this flag is true when no handler
                // vetoed the drag; with no handlers at all the drag proceeds.
                sendOnDragDropStarting= !SendOnDragDropStarting(nodeMouseDown);
            }

            if (sendOnDragDropStarting)
            {
                isModoDrag = true;

                //Crear capa "Flotante" para el efecto Drag and Drop
                nodeDrag = new TreeControlNode(null, nodeMouseDown.DataContext);               
                // Styled the same way as a regular item, so the floating copy looks like the node
                // being dragged.
                nodeDrag.Style = ItemStyleSelector != null ? ItemStyleSelector.SelectStyle(nodeDrag.DataContext, nodeDrag) : ItemStyle;
                                
                if (!Root.Children.Contains(nodeDrag))
                {
                    Root.Children.Add(nodeDrag);
                }

                //Obtener el offset entre la posición del mouse y el inicio del objeto
                offsetNodeDrag = e.GetPosition(nodeMouseDown);

                //Hacer transparente la capa flotante y ponerla al frente de todas las demás
                nodeDrag.Opacity = .5f;
                // Hidden until the pointer has moved far enough, so a plain press-and-release
                // still counts as a click in OnPreviewMouseUp.
                nodeDrag.Visibility = Visibility.Collapsed;
                // Puts the copy in front of the other children of Root.
                Panel.SetZIndex(nodeDrag, int.MaxValue - 2);
            }
            else
            {
                isModoScroll = true;
                scroller.MouseDown(e.GetPosition(this));
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (IsMouseCaptured)
            {
                Point posMouse = e.GetPosition(this);

                //Calcular diferencia entra la pos del mouse y el inicio del control de inicio del Drag and Drop
                if (isModoScroll)
                {
                    // The result says whether the scroller treated this movement as scrolling; the
                    // ScrollAll cursor shows only when it did and scrolling is possible.
                    bool isScrolling = scroller.MouseMove(posMouse);

                    this.Cursor = isScrolling && IsMouseCaptured && scroller.CanScroll ? Cursors.ScrollAll : Cursors.Arrow;
                }
                else if (isModoDrag)
                {
                    // Subtracting the grab offset keeps the grabbed point under the pointer:
                    // grabbed 10,5 into the node with the mouse at 200,150 gives Left 190 and Top
                    // 145.
                    double xDif = posMouse.X - offsetNodeDrag.X;
                    double yDif = posMouse.Y - offsetNodeDrag.Y;

                    Canvas.SetLeft(nodeDrag, xDif);
                    // Top is capped at the viewport height, so the copy cannot be pushed below the
                    // visible area.
                    Canvas.SetTop(nodeDrag, Math.Min(yDif, ScrollViewer.ViewportHeight));

                    // The copy appears once the pointer is more than 25 pixels from the press
                    // point on either axis: from 100,100 to 110,130 the Y change is 30, so it
                    // shows.
                    if (Math.Abs(posMouse.X - posMouseDown.X) > 25 || Math.Abs(posMouse.Y - posMouseDown.Y) > 25)
                    {
                        //Hacer visible la capa flotante del Drag and Drop
                        nodeDrag.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();

                // Elapsed time since the press, compared against the 15 ms minimum in both modes
                // below.
                long milisegsInterval = HelperDateTime.GetMilliseconds(timeMouseDown, DateTime.Now);

                if (isModoScroll)
                {
                    bool isScrolling = scroller.MouseUp(e.GetPosition(this));

                    //Si no se está haciendo Scroll y el intervalo entre MouseDown y MouseUp supera el mínimo, 
                    //ha sido click y habria que lanzar el evento NodeSelected
                    if (!isScrolling && milisegsInterval > MIN_INTERVALO_MOUSE_DOWN_MOUSE_UP && nodeMouseDown!=null)
                    {
                        // NodeSelected is raised first; a handler that sets IsCancelled stops the
                        // simulated click on the inner tree.
                        ItemSelectedEventArgs args= SendNodeSelected(nodeMouseDown, panelNameMouseDown);

                        if (!args.IsCancelled)
                        {
                            internalTreeControl.SimularNodeClick(nodeMouseDown, panelNameMouseDown);
                        }
                    }
                }
                else if (isModoDrag)
                {
                    if (milisegsInterval > MIN_INTERVALO_MOUSE_DOWN_MOUSE_UP && nodeDrag != null && nodeMouseDown != null)
                    {
                        // The copy never became visible, so the pointer stayed within 25 pixels:
                        // treated as a click, like in scroll mode.
                        if (nodeDrag.Visibility != Visibility.Visible)
                        {
                            ItemSelectedEventArgs args = SendNodeSelected(nodeMouseDown, panelNameMouseDown);

                            if (!args.IsCancelled)
                            {
                                internalTreeControl.SimularNodeClick(nodeMouseDown, panelNameMouseDown);
                            }
                        }
                        else
                        {
                            Rect rectDragObject = GetRectFromControlNode(nodeDrag);
                            // The drop target is whichever tree node the inner control reports as
                            // intersecting the copy's rectangle in content coordinates.
                            TreeControlNode nodeIntersecting = internalTreeControl.GetNodeIntersectWith(rectDragObject);

                            // Nothing happens when no node is hit, or when the hit node is the
                            // dragged node's current parent.
                            if (nodeIntersecting != null && nodeMouseDown != null && nodeIntersecting != nodeMouseDown.ParentNode)
                            {
                                SendOnDragDropItem(nodeMouseDown, nodeIntersecting);
                            }
                        }
                    }
                }
             
                // Runs after either mode so the floating copy is removed and the cursor restored
                // before the next press.
                DisposeMouseControl();
            }
        }

        /// <summary>
        /// Resets the gesture state: clears both modes, takes the drag copy out of Root, forgets
        /// the pressed node and restores the arrow cursor.
        /// </summary>
        private void DisposeMouseControl()
        {
            isModoScroll = false;
            isModoDrag = false;

            if (nodeDrag != null)
            {
                if (Root.Children.Contains(nodeDrag))
                {
                    Root.Children.Remove(nodeDrag);
                }
                nodeDrag = null;
            }

            nodeMouseDown = null;

            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Converts the copy's canvas position, which is relative to the viewport, to content
        /// coordinates by adding the scroll offsets: Top 100 with a vertical offset of 300 gives Y
        /// 400. Width and height come from the node's template size. A null node gives an empty
        /// Rect at 0,0.
        /// </summary>
        private Rect GetRectFromControlNode(TreeControlNode node)
        {
            Rect rect = new Rect();

            if (node != null)
            {
                rect.X = Canvas.GetLeft(node) + ScrollViewer.HorizontalOffset;
                rect.Y = Canvas.GetTop(node) + ScrollViewer.VerticalOffset;

                Size size=new HelperTemplate().GetTemplateSize(node.Template);
                rect.Width=size.Width;
                rect.Height=size.Height;
            }
            
            return rect;
        }

        /// <summary>
        /// Both scroll helpers pass the amount to the scroller and do nothing when the scroller
        /// does not exist.
        /// </summary>
        public void ScrollArriba(double scroll)
        {
            if (scroller != null)
            {
                scroller.ScrollArriba(scroll);
            }
        }

        public void ScrollAbajo(double scroll)
        {
            if (scroller != null)
            {
                scroller.ScrollAbajo(scroll);
            }
        }
        #endregion

        #region Events
        public event ItemSelectedEventHandler NodeSelected;

        /// <summary>
        /// No code in this class calls SendTreeOpened or SendTreeClosed.
        /// </summary>
        public event EventHandler TreeOpened;

        public event EventHandler TreeClosed;

        public event NewTreeItemEventHandler OnNewItem;

        public event TreeNodeDragDropEventHandler OnDragDropItem;

        public event TreeNodeDragDropStartingEventHandler OnDragDropStarting;


        /// <summary>
        /// The reported position is the top-left corner of the node's Bounds; the same args object
        /// is returned so the caller can read IsCancelled after the handlers run.
        /// </summary>
        private ItemSelectedEventArgs SendNodeSelected(TreeControlNode nodeMouseDown, String panelNameSelected)
        {
            Point finalPos = new Point(nodeMouseDown.Bounds.X, nodeMouseDown.Bounds.Y);
            ItemSelectedEventArgs args = new ItemSelectedEventArgs(nodeMouseDown.DataContext, finalPos, panelNameSelected);

            if (NodeSelected != null)
            {
                NodeSelected(this, args);
            }

            return args;
        }

        /// <summary>
        /// Raised only from OnPreviewMouseUp, after the target has been checked to be a node other
        /// than the source's parent.
        /// </summary>
        private void SendOnDragDropItem(TreeControlNode sourceNode, TreeControlNode destinyNode)
        {
            if (OnDragDropItem != null)
            {
                OnDragDropItem(this, new TreeNodeDragDropEventArgs(sourceNode, destinyNode));
            }
        }
        #endregion

        #region Send
        private void SendTreeOpened()
        {
            if (TreeOpened != null)
            {
                TreeOpened(this, new EventArgs());
            }
        }

        private void SendTreeClosed()
        {
            if (TreeClosed != null)
            {
                TreeClosed(this, new EventArgs());
            }
        }

        private void SendOnNewItem(NewTreeItemEventArgs eventArgs)
        {
            if (OnNewItem != null)
            {
                OnNewItem(this, eventArgs);
            }
        }

        /// <summary>
        /// True means a handler set Cancel and the press falls back to scroll mode; the node is
        /// passed so handlers can decide per item.
        /// </summary>
        private bool SendOnDragDropStarting(TreeControlNode node)
        {
            TreeNodeDragDropStartingEventArgs args = new TreeNodeDragDropStartingEventArgs(node);

            if (OnDragDropStarting != null)
            {
                OnDragDropStarting(this, args);
            }

            return args.Cancel;
        }

        /// <summary>
        /// The named ScrollViewer from the XAML; the scroller drives it, and the drag code reads
        /// its offsets and viewport height.
        /// </summary>
        public ScrollViewer ScrollViewer
        {
            get { return scrollViewer; }
        }
        #endregion
    }
}
