/*
 * Lays out and draws a tree as a WPF panel, pulling data level by level from an ITreeSource and
 * wrapping each item in a TreeControlNode visual child. Setting ItemsSource, Refresh and ExpandAll
 * rebuild the node lists; clicks routed through SimularNodeClick load the next level on demand,
 * mark the selected branch and optionally collapse other branches. Adding or clearing nodes ends
 * in Update, after which ArrangeOverride positions nodes recursively with per-level cursors and
 * OnRender draws dotted connectors from the stored Bounds. Changing any style property reapplies
 * styles to all loaded nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using DRADEVO.Base;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace DRADEVO.Controls
{
    public class TreeControl : Panel
    {

        #region campos
        /// <summary>
        /// Top-level nodes only, in the order ArrangeOverride lays them out.
        /// </summary>
        List<TreeControlNode> rootNodes = new List<TreeControlNode>();
        /// <summary>
        /// Every node at every level, in creation order. This list is also the visual child
        /// collection, so an entry belongs here exactly while it is attached with AddVisualChild. A
        /// node is always appended after its parent, so descendants sit at higher indexes than
        /// their ancestors.
        /// </summary>
        List<TreeControlNode> nodes = new List<TreeControlNode>();

        /// <summary>
        /// Gaps between neighbouring nodes, incX along X and incY along Y; Orientation resets both
        /// and Separacion overrides the one between levels.
        /// </summary>
        double incX = 10,
            incY = 50;

        /// <summary>
        /// Layout cursors used only during ArrangeOverride, keyed by depth: one holds the next free
        /// coordinate for siblings, the other the position of the level itself, which is which
        /// depending on Orientation.
        /// </summary>
        Dictionary<int, double> posxLevel = new Dictionary<int, double>();
        Dictionary<int, double> posyLevel = new Dictionary<int, double>();
        /// <summary>
        /// Depth of the node GetNodePosition is placing; raised on entering a parent and lowered
        /// before it returns.
        /// </summary>
        int level;

        /// <summary>
        /// True after ExpandAll loaded the whole tree; SimularNodeClick then treats a click as a
        /// final selection instead of loading a level.
        /// </summary>
        bool isExpanded;

        /// <summary>
        /// Backing delegates for the public events below, raised only through the Send methods,
        /// which skip them when no handler is attached.
        /// </summary>
        EventHandler evItemsSourceChanged;
        ItemSelectedEventHandler evLastNodeSelected,
            evNodeSelected;
        NewTreeItemEventHandler evOnNewItem;
        #endregion

        #region construcor

        public TreeControl()
        {
            // A non-null brush makes the whole panel area respond to hit testing, not only the
            // nodes.
            Background = Brushes.Transparent;
        }

        #endregion

        #region propiedades
        #region ItemsSource

        #region Itemssource Dependency
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(ITreeSource), typeof(TreeControl), new PropertyMetadata(new PropertyChangedCallback(ItemsSource_changed)));

        public ITreeSource ItemsSource
        {
            get
            {
                return (ITreeSource)this.GetValue(ItemsSourceProperty);
            }
            set
            {
                this.SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Rebuilds from scratch: old nodes are detached, the expanded state is reset, only the
        /// root level is loaded, and ItemsSourceChanged is raised even when the new source is null.
        /// </summary>
        static void ItemsSource_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeControl control = (TreeControl)d;
            ITreeSource source = (ITreeSource)e.NewValue;
            control.ClearNodes();
            control.isExpanded = false;
            if (source != null)
            {
                control.AddNodes(null, source.GetRootLevel());
            }
            control.SendItemsSourceChanged();
        }
        #endregion

        #endregion

        #region itemstyle
        #region ItemStyle Dependency
        public static readonly DependencyProperty ItemStyleProperty =
            DependencyProperty.Register("ItemStyle", typeof(Style), typeof(TreeControl), new PropertyMetadata(new PropertyChangedCallback(ItemStyle_changed)));

        public Style ItemStyle
        {
            get
            {
                return (Style)this.GetValue(ItemStyleProperty);
            }
            set
            {
                this.SetValue(ItemStyleProperty, value);
            }
        }

        /// <summary>
        /// Restyles every loaded node so the new style takes effect without rebuilding the tree;
        /// the other style callbacks do the same.
        /// </summary>
        static void ItemStyle_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeControl control = (TreeControl)d;
            foreach (TreeControlNode node in control.nodes)
            {
                control.AplicarEstilo(node);
            }
        }
        #endregion

        #endregion

        #region NewItemStyle
        #region ItemStyle Dependency
        public static readonly DependencyProperty NewItemStyleProperty =
            DependencyProperty.Register("NewItemStyle", typeof(Style), typeof(TreeControl), new PropertyMetadata(new PropertyChangedCallback(NewItemStyle_changed)));

        public Style NewItemStyle
        {
            get
            {
                return (Style)this.GetValue(NewItemStyleProperty);
            }
            set
            {
                this.SetValue(NewItemStyleProperty, value);
            }
        }

        static void NewItemStyle_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeControl control = (TreeControl)d;
            foreach (TreeControlNode node in control.nodes)
            {
                control.AplicarEstilo(node);
            }
        }
        #endregion

        #endregion
        #region newitemstyleselector
        #region NewItemStyleSelector Dependency
        public static readonly DependencyProperty NewItemStyleSelectorProperty =
            DependencyProperty.Register("NewItemStyleSelector", typeof(StyleSelector), typeof(TreeControl), new PropertyMetadata(new PropertyChangedCallback(NewItemStyleSelector_changed)));

        public StyleSelector NewItemStyleSelector
        {
            get
            {
                return (StyleSelector)this.GetValue(NewItemStyleSelectorProperty);
            }
            set
            {
                this.SetValue(NewItemStyleSelectorProperty, value);
            }
        }

        static void NewItemStyleSelector_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeControl control = (TreeControl)d;
            foreach (TreeControlNode node in control.nodes)
            {
                control.AplicarEstilo(node);
            }
        }
        #endregion

        #endregion
        #region itemstyleselector
        #region ItemStyleSelector Dependency
        public static readonly DependencyProperty ItemStyleSelectorProperty =
            DependencyProperty.Register("ItemStyleSelector", typeof(StyleSelector), typeof(TreeControl), new PropertyMetadata(new PropertyChangedCallback(ItemStyleSelector_changed)));

        public StyleSelector ItemStyleSelector
        {
            get
            {
                return (StyleSelector)this.GetValue(ItemStyleSelectorProperty);
            }
            set
            {
                this.SetValue(ItemStyleSelectorProperty, value);
            }
        }

        static void ItemStyleSelector_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeControl control = (TreeControl)d;
            StyleSelector ss = (StyleSelector)e.NewValue;
            foreach (TreeControlNode node in control.nodes)
            {
                control.AplicarEstilo(node);
            }
        }
        #endregion

        #endregion

        #region Orientation
        #region ItemStyle Dependency
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(TreeControl), new PropertyMetadata(Orientation.Horizontal, new PropertyChangedCallback(Orientation_changed)));

        public Orientation Orientation
        {
            get
            {
                return (Orientation)this.GetValue(OrientationProperty);
            }
            set
            {
                this.SetValue(OrientationProperty, value);
            }
        }

        /// <summary>
        /// Horizontal stacks levels downward with siblings side by side 10 apart and levels 50
        /// apart; Vertical stacks levels to the right, levels 80 apart and siblings 5 apart. These
        /// fixed values replace a gap set through Separacion, so Separacion has to be set after
        /// Orientation to last.
        /// </summary>
        static void Orientation_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeControl control = (TreeControl)d;
            Orientation value = (Orientation)e.NewValue;
            if(value == Orientation.Horizontal)
            {
                control.incX = 10;
                control.incY = 50;
            }
            else
            {
                control.incX = 80;
                control.incY = 5;
            }
            control.Update();
        }
        #endregion

        #endregion
        #region AutoClose
        #region AutoClose Dependency
        /// <summary>
        /// When true, selecting a node collapses every branch not on the path from the root to that
        /// node.
        /// </summary>
        public static readonly DependencyProperty AutoCloseProperty =
            DependencyProperty.Register("AutoClose", typeof(bool), typeof(TreeControl), new PropertyMetadata(true));

        public bool AutoClose
        {
            get
            {
                return (bool)this.GetValue(AutoCloseProperty);
            }
            set
            {
                this.SetValue(AutoCloseProperty, value);
            }
        }
        #endregion

        #endregion
        #region CanCreateItems
        #region CanCreateItems Dependency
        /// <summary>
        /// When true, AddNodes appends a placeholder node after each loaded level; clicking it
        /// raises OnNewItem. Having no callback, a change affects only levels loaded afterwards.
        /// </summary>
        public static readonly DependencyProperty CanCreateItemsProperty =
            DependencyProperty.Register("CanCreateItems", typeof(bool), typeof(TreeControl), new PropertyMetadata(false));

        public bool CanCreateItems
        {
            get
            {
                return (bool)this.GetValue(CanCreateItemsProperty);
            }
            set
            {
                this.SetValue(CanCreateItemsProperty, value);
            }
        }
        #endregion

        #endregion
        #region Separacion
        public static readonly DependencyProperty SeparacionProperty =
            DependencyProperty.Register("Separacion", typeof(double), typeof(TreeControl), new PropertyMetadata(new PropertyChangedCallback(SeparacionChanged)));

        /// <summary>
        /// Gap between levels: incY when Horizontal, incX when Vertical.
        /// </summary>
        public double Separacion
        {
            get
            {
                return (double)GetValue(SeparacionProperty);
            }
            set
            {
                SetValue(SeparacionProperty, value);
            }
        }

        /// <summary>
        /// Runs only when the value changes, so with the default of 0 the Orientation gaps stay in
        /// use until another value is set.
        /// </summary>
        private static void SeparacionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeControl t = (TreeControl)d;
            if (t.Orientation == Orientation.Horizontal)
                t.incY = (double)e.NewValue;
            else
                t.incX = (double)e.NewValue;
            t.Update();
        }
        #endregion
        #endregion

        #region Metodos
        #region Nodes

        /// <summary>
        /// Creates a node for each item under parentNode (null means the root level), then a
        /// placeholder when CanCreateItems is on, and requests a new layout. A null list returns at
        /// once, with no placeholder and no Update; an empty list still gets the placeholder.
        /// </summary>
        protected void AddNodes(TreeControlNode parentNode, List<object> newNodes)
        {
            if (newNodes == null) return;

            foreach (object o in newNodes)
            {
                CreateNode(parentNode, o, false);
            }

            if (CanCreateItems)
            {
                CreateNode(parentNode, null, true);
            }

            Update();
        }

        /// <summary>
        /// Builds one node, styles it, links it into the parent's Children or the root list, and
        /// registers it in nodes and as a visual child, two steps that must stay paired because
        /// GetVisualChild indexes nodes. An ITreeNode item under a parent gets its ParentNode set
        /// to the parent's DataContext, or null when that is not an ITreeNode.
        /// </summary>
        void CreateNode(TreeControlNode parentNode, object data, bool isNodeNuevoItem)
        {
            TreeControlNode node = new TreeControlNode(parentNode, data);
            node.IsNodeNuevoItem = isNodeNuevoItem;
            AplicarEstilo(node);
            if (data is ITreeNode && parentNode != null)
            {
                (data as ITreeNode).ParentNode = parentNode.DataContext as ITreeNode;
            }
            if (parentNode != null)
            {
                parentNode.Children.Add(node);
            }
            else
            {
                rootNodes.Add(node);
            }
            nodes.Add(node);
            AddVisualChild(node);
        }

        /// <summary>
        /// Detaches every node from the visual tree and empties both lists; the Children lists of
        /// the removed nodes are not touched.
        /// </summary>
        void ClearNodes()
        {
            foreach (TreeControlNode node in nodes)
            {
                RemoveVisualChild(node);
            }
            rootNodes.Clear();
            nodes.Clear();
            Update();
        }

        /// <summary>
        /// Recursively drops every descendant of node from nodes and the visual tree, then empties
        /// its Children and clears ChildrenLoaded so the next click fetches the level again. The
        /// node itself stays, and no Update is requested here; SimularNodeClick follows with one.
        /// </summary>
        public void RemoveChildren(TreeControlNode node)
        {
            foreach (TreeControlNode child in node.Children)
            {
                if (nodes.Contains(child))
                    nodes.Remove(child);
                RemoveVisualChild(child);
                RemoveChildren(child);
            }
            node.Children.Clear();
            node.ChildrenLoaded = false;
        }

        /// <summary>
        /// Marks node and all its ancestors selected and every other node unselected; the reset
        /// loop runs first so the ancestors set afterwards are not cleared.
        /// </summary>
        void SeleccionarRama(TreeControlNode node)
        {
            node.IsSelected = true;
            foreach (TreeControlNode nodeLoop in nodes)
            {
                if (nodeLoop != node)
                    nodeLoop.IsSelected = false;
            }
            while (node.ParentNode != null)
            {
                node = node.ParentNode;
                node.IsSelected = true;
            }
        }

        /// <summary>
        /// Collapses every node with IsLoaded true that is not on the path from node to its root;
        /// siblings along the path stay visible but lose their own children. Iterating backwards is
        /// needed because RemoveChildren deletes descendants from nodes during the loop, and those
        /// always sit at higher indexes, so entries at or below i never shift.
        /// </summary>
        void CerrarTodoExceptoRamaSeleccionada(TreeControlNode node)
        {
            List<TreeControlNode> nodesNotToRemove = new List<TreeControlNode>();
            nodesNotToRemove.Add(node);
            while (node.ParentNode != null)
            {
                node = node.ParentNode;
                nodesNotToRemove.Add(node);
            }
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                if (!nodesNotToRemove.Contains(nodes[i]))
                {
                    if (nodes[i].IsLoaded)
                    {
                        RemoveChildren(nodes[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Retorna el mayor nivel de los nodos cargados, o -1 si no hay nodos.
        /// Es util para moverse entre los nodos con canvas
        /// </summary>
        /// <returns></returns>
        public int GetMaxLevelLoaded()
        {
            if (nodes != null && nodes.Count > 0)
                return nodes.Max(node => node.Level);
            else
                return -1;
        }
        #endregion

        #region Cosas varias

        /// <summary>
        /// The panel's visual children are exactly the entries of nodes, in the same order.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return nodes.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return nodes[index];
        }

        /// <summary>
        /// Measures each node with unlimited space so DesiredSize is its natural size, which layout
        /// relies on; the panel reports zero because its own Width and Height are assigned in
        /// ArrangeOverride.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size rootSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (TreeControlNode node in nodes)
            {
                node.Measure(rootSize);
            }
            return new Size(0, 0);
        }

        /// <summary>
        /// Places the roots one after another along the sibling axis, each through GetNodePosition,
        /// which arranges its subtree first, then sizes the panel from the cursors. Cursors are
        /// reset on every pass so positions are recomputed from depth 0, and each node's rectangle
        /// is stored in Bounds for OnRender and GetNodeIntersectWith.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            posxLevel.Clear();
            posyLevel.Clear();
            level = 0;
            posxLevel.Add(level, 0);
            posyLevel.Add(level, 0);
            Size lastSize = new Size();
            foreach (TreeControlNode node in rootNodes)
            {
                Rect rootRect = new Rect();
                rootRect.Width = node.DesiredSize.Width;
                rootRect.Height = node.DesiredSize.Height;
                Point p = GetNodePosition(node);
                rootRect.Y = p.Y;
                rootRect.X = p.X;
                node.Bounds = rootRect;
                node.Arrange(rootRect);
                // Move the root-level cursor past this root plus one gap.
                if (Orientation == Orientation.Horizontal)
                {
                    posxLevel[level] = p.X + (node.DesiredSize.Width + incX);
                }
                else
                {
                    posyLevel[level] = p.Y + (node.DesiredSize.Height + incY);
                }
                lastSize = node.DesiredSize;
            }

            // The furthest sibling cursor carries one trailing gap, hence the subtraction; the
            // other extent is the deepest level's position plus the last root's size. Example,
            // Horizontal with two 40-wide childless roots: the cursor ends at 100, so Width = 90.
            if (Orientation == Orientation.Horizontal)
            {
                Width = Math.Max(posxLevel.Values.Max() - incX, 0);
                Height = posyLevel.Values.Max() + lastSize.Height;
            }
            else
            {
                Width = posxLevel.Values.Max() + lastSize.Width;
                Height = Math.Max(posyLevel.Values.Max() - incY, 0);
            }

            return new Size(Width, Height);
        }

        /// <summary>
        /// Returns the top-left corner for node, arranging all its descendants on the way. A leaf
        /// takes its level's current cursors. A parent reserves a row one level deeper, centred
        /// under the parent's next free slot but never before that level's cursor, places its
        /// children there, then centres itself over their span.
        /// </summary>
        Point GetNodePosition(TreeControlNode node)
        {
            if (node.Children.Count > 0)
            {
                level++;
                double actualsize;
                double desp;
                if (Orientation == Orientation.Horizontal)
                {

                    if (!posyLevel.ContainsKey(level))
                    {
                        // A level's Y is fixed the first time it is reached, from the size of the
                        // parent reaching it: height 30 and incY 50 put level 2 at (30 + 50) * 2 =
                        // 160.
                        posyLevel.Add(level, (node.DesiredSize.Height + incY) * level);
                    }
                    if (!posxLevel.ContainsKey(level))
                    {
                        posxLevel.Add(level, 0);
                    }
                    // Row length is estimated from the parent's size: 3 children, parent width 40
                    // and incX 10 give 3 * 50 - 10 = 140; with posxLevel[level - 1] = 0 the centre
                    // is 20, so the row would start at -50 and is clamped to the level cursor 0.
                    actualsize = node.Children.Count * (node.DesiredSize.Width + incX) - incX; //resto para sobrar el ultimo
                    desp = posxLevel[level - 1] + node.DesiredSize.Width / 2;
                    double ini = Math.Max(desp - actualsize / 2, posxLevel[level]);
                    posxLevel[level] = ini;
                }
                else if (Orientation == Orientation.Vertical)
                {
                    if (!posxLevel.ContainsKey(level))
                    {
                        posxLevel.Add(level, (node.DesiredSize.Width + incX) * level);
                    }
                    if (!posyLevel.ContainsKey(level))
                    {
                        posyLevel.Add(level, 0);
                    }
                    actualsize = node.Children.Count * (node.DesiredSize.Height + incY) - incY; //resto para sobrar el ultimo
                    desp = posyLevel[level - 1] + node.DesiredSize.Height / 2;
                    double ini = Math.Max(desp - actualsize / 2, posyLevel[level]);
                    posyLevel[level] = ini;
                }

                // Span of the placed children along the sibling axis, used to centre the parent.
                double minLvl = double.MaxValue;
                double maxLvl = double.MinValue;
                foreach (TreeControlNode childNode in node.Children)
                {
                    Rect childRect = new Rect();
                    childRect.Width = childNode.DesiredSize.Width;
                    childRect.Height = childNode.DesiredSize.Height;
                    Point p = GetNodePosition(childNode);
                    childRect.Y = p.Y;
                    childRect.X = p.X;
                    childNode.Bounds = childRect;
                    childNode.Arrange(childRect);
                    if (Orientation == Orientation.Horizontal)
                    {
                        // Move this level's cursor past the child plus one gap so the next sibling
                        // starts there.
                        posxLevel[level] = p.X + (childNode.DesiredSize.Width + incX);
                        minLvl = Math.Min(minLvl, p.X);
                        maxLvl = Math.Max(maxLvl, p.X + childRect.Width);
                    }
                    else
                    {
                        posyLevel[level] = p.Y + (childNode.DesiredSize.Height + incY);
                        minLvl = Math.Min(minLvl, p.Y);
                        maxLvl = Math.Max(maxLvl, p.Y + childRect.Height);
                    }
                }
                // Back at the parent's depth before computing the parent's own position.
                level--;
                {
                    double x = 0;
                    double y = 0;
                    if (Orientation == Orientation.Horizontal)
                    {
                        // Centre of the children's span minus half the parent's width: children at
                        // 0, 50 and 100, each 40 wide, span 0 to 140, so x = 70 - 20 = 50.
                        x = minLvl + (maxLvl - minLvl) / 2 - node.DesiredSize.Width / 2;
                        y = posyLevel[level];
                    }
                    else
                    {
                        x = posxLevel[level];
                        y = minLvl + (maxLvl - minLvl) / 2 - node.DesiredSize.Height / 2;
                    }
                    return new Point(x, y);
                }
            }
            // Leaf: the caller moves the cursor on after arranging it.
            return new Point(posxLevel[level], posyLevel[level]);
        }

        /// <summary>
        /// Changes to the node lists or gaps show only after this, since positions and connectors
        /// are recomputed only in the layout and render overrides.
        /// </summary>
        public void Update()
        {
            InvalidateMeasure();
            InvalidateArrange();
            InvalidateVisual();
        }

        /// <summary>
        /// Draws dotted connectors from the Bounds stored during arrange. Horizontal: a stub down
        /// from the parent's bottom centre and a stub up from each child's top centre, each half a
        /// level gap long, and with more than one child a bar across the children's centres half a
        /// gap below the parent. Vertical mirrors this to the right of the parent.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            SnapsToDevicePixels = true;
            Pen pen = new Pen(Brushes.WhiteSmoke, 1);
            pen.DashStyle = DashStyles.Dot;

            foreach (TreeControlNode node in nodes)
            {
                if (node.Children.Count > 0)
                {
                    if (Orientation == Orientation.Horizontal)
                    {
                        double xfather = node.Bounds.Left + node.Bounds.Width / 2;
                        double yfather = node.Bounds.Top + node.Bounds.Height;
                        double ydesp = yfather + incY / 2;
                        drawingContext.DrawLine(pen, new Point(xfather, yfather), new Point(xfather, ydesp));

                        double minEje = double.MaxValue;
                        double maxEje = double.MinValue;
                        foreach (TreeControlNode child in node.Children)
                        {
                            double xchild = child.Bounds.Left + child.Bounds.Width / 2;
                            double ychild = child.Bounds.Top;
                            double ydespchild = ychild - incY / 2;
                            drawingContext.DrawLine(pen, new Point(xchild, ychild), new Point(xchild, ydespchild));
                            minEje = Math.Min(minEje, xchild);
                            maxEje = Math.Max(maxEje, xchild);
                        }
                        if (node.Children.Count > 1)
                        {
                            double ydespHermanos = node.Bounds.Bottom + incY / 2;
                            drawingContext.DrawLine(pen, new Point(minEje, ydespHermanos), new Point(maxEje, ydespHermanos));
                        }
                    }
                    else
                    {
                        double ypadre = node.Bounds.Top + node.Bounds.Height / 2;
                        double xpadre = node.Bounds.Left + node.Bounds.Width;
                        double xdesp = xpadre + incX / 2;
                        drawingContext.DrawLine(pen, new Point(xpadre, ypadre), new Point(xdesp, ypadre));

                        double minEje = double.MaxValue;
                        double maxEje = double.MinValue;
                        foreach (TreeControlNode child in node.Children)
                        {
                            double ychild = child.Bounds.Top + child.Bounds.Height / 2;
                            double xchild = child.Bounds.Left;
                            double xdespchild = xchild - incX / 2;
                            drawingContext.DrawLine(pen, new Point(xchild, ychild), new Point(xdespchild, ychild));
                            minEje = Math.Min(minEje, ychild);
                            maxEje = Math.Max(maxEje, ychild);
                        }
                        if (node.Children.Count > 1)
                        {
                            double xdespHermanos = node.Bounds.Right + incX / 2;
                            drawingContext.DrawLine(pen, new Point(xdespHermanos, minEje), new Point(xdespHermanos, maxEje));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the whole subtree under node depth first, skipping placeholders, which have no
        /// data to expand. ChildrenLoaded is set even when the source returns nothing, so a later
        /// click does not ask again.
        /// </summary>
        void AddChildrenNodes(TreeControlNode node)
        {
            if (node.IsNodeNuevoItem) return;
            List<object> resNodes = ItemsSource.GetNextLevel(node.DataContext);
            node.ChildrenLoaded = true;
            if (resNodes != null && resNodes.Count > 0)
            {
                AddNodes(node, resNodes);
                // Loading a child appends to that child's Children, not to the list being
                // iterated.
                foreach (TreeControlNode newNode in node.Children)
                {
                    AddChildrenNodes(newNode);
                }
            }
        }

        /// <summary>
        /// Rebuilds the tree and loads every level, then sets isExpanded so the next click is taken
        /// as a final selection. Does nothing without ItemsSource.
        /// </summary>
        public void ExpandAll()
        {
            if (ItemsSource == null) return;
            ClearNodes();
            AddNodes(null, ItemsSource.GetRootLevel());
            // Safe to iterate: AddNodes with a parent appends only to that parent's Children and
            // to nodes, never to rootNodes.
            foreach (TreeControlNode node in rootNodes)
            {
                if (node.IsNodeNuevoItem) continue;
                node.ChildrenLoaded = true;
                List<object> resNodes = ItemsSource.GetNextLevel(node.DataContext);
                if (resNodes != null && resNodes.Count > 0)
                {
                    AddNodes(node, resNodes);
                    foreach (TreeControlNode newNode in node.Children)
                    {
                        AddChildrenNodes(newNode);
                    }
                }
            }
            isExpanded = true;
        }

        /// <summary>
        /// Acts on a node as if clicked. A placeholder raises OnNewItem with the parent's data,
        /// null at root level, and the placeholder's top-left corner. For other nodes the outcome
        /// depends on isExpanded and on whether the node's children are loaded; nameSelectedPanel
        /// reaches only NodeSelected.
        /// </summary>
        public void SimularNodeClick(TreeControlNode node, string nameSelectedPanel)
        {
            if (node == null) return;
            if (node.IsNodeNuevoItem)
            {
                object parent = null;
                if (node.ParentNode != null && node.ParentNode.DataContext != null)
                    parent = node.ParentNode.DataContext;
                SendOnNewItem(parent, new Point(node.Bounds.X, node.Bounds.Y));
            }
            else
            {
                // After ExpandAll every level is present, so the click only selects; with
                // AutoClose the node's own children and all branches off its path are removed and
                // the expanded state ends. LastNodeSelected is raised either way.
                if (isExpanded)
                {
                    if (AutoClose)
                    {
                        RemoveChildren(node);
                        CerrarTodoExceptoRamaSeleccionada(node);
                        isExpanded = false;
                        Update();
                    }
                    SeleccionarRama(node);
                    SendLastNodeSelected(node);
                }
                else
                {
                    // First click on this node: fetch its level, select the branch, optionally
                    // collapse other branches. A null or empty result marks a leaf, reported as
                    // LastNodeSelected instead of NodeSelected; an empty, not null, result still
                    // gets a placeholder child when CanCreateItems is on.
                    if (!node.ChildrenLoaded)
                    {
                        List<object> resNodes = ItemsSource.GetNextLevel(node.DataContext);
                        {
                            AddNodes(node, resNodes);
                            node.ChildrenLoaded = true;
                            SeleccionarRama(node);
                            if (AutoClose)
                            {
                                CerrarTodoExceptoRamaSeleccionada(node);
                                Update();
                            }
                            if (resNodes == null || resNodes.Count == 0)
                            {
                                SendLastNodeSelected(node);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Already loaded: only the selection changes, and other branches are not
                        // collapsed on this path.
                        SeleccionarRama(node);
                    }
                    SendNodeSelected(node, nameSelectedPanel);
                }
            }
        }

        /// <summary>
        /// Rebuilds the root level and replays a click on the first root whose data is an
        /// ISeleccionable with IsSelected true; only roots are checked, since only they are loaded
        /// at that point. The loop stops right after the click because the click can add nodes to
        /// the list being enumerated.
        /// </summary>
        public void Refresh()
        {
            ClearNodes();
            isExpanded = false;
            if (ItemsSource != null)
            {
                AddNodes(null, ItemsSource.GetRootLevel());
                ISeleccionable sel;
                foreach (TreeControlNode node in nodes)
                {
                    sel = node.DataContext as ISeleccionable;
                    if (sel != null && sel.IsSelected)
                    {
                        SimularNodeClick(node, "");
                        break;
                    }
                }
            }
            Update();
        }

        public void RefreshStyles()
        {
            foreach (TreeControlNode node in nodes)
            {
                AplicarEstilo(node);
            }
        }

        /// <summary>
        /// Placeholders get NewItemStyleSelector, which receives the node's Level as its item, or
        /// else NewItemStyle; data nodes get ItemStyleSelector for their data, or else ItemStyle. A
        /// selector wins over the plain style, and a data node with null DataContext keeps its
        /// current style.
        /// </summary>
        void AplicarEstilo(TreeControlNode node)
        {
            if (node == null) return;
            if (node.IsNodeNuevoItem)
            {
                if (NewItemStyleSelector != null)
                {
                    node.Style = NewItemStyleSelector.SelectStyle(node.Level, node);
                }
                else
                    node.Style = NewItemStyle;
            }
            else
            {
                if (node.DataContext != null)
                {
                    if (ItemStyleSelector != null)
                    {
                        node.Style = ItemStyleSelector.SelectStyle(node.DataContext, node);
                    }
                    else
                        node.Style = ItemStyle;
                }
            }
        }

        /// <summary>
        /// Returns the non-placeholder node whose Bounds overlap rect and whose centre is closest
        /// to rect's centre, or null when none overlaps; on equal distances the earlier node in
        /// nodes wins. Bounds are those of the last arrange.
        /// </summary>
        public TreeControlNode GetNodeIntersectWith(Rect rect)
        {
            TreeControlNode res = null;
            double dist = double.MaxValue;
            double aux;
            foreach (TreeControlNode node in nodes)
            {
                if (!node.IsNodeNuevoItem)
                    if (node.Bounds.IntersectsWith(rect))
                    {
                        aux = GetDistanciaCentro(rect, node.Bounds);
                        if (aux < dist)
                        {
                            dist = aux;
                            res = node;
                        }
                    }
            }
            return res;
        }

        /// <summary>
        /// Euclidean distance between the rectangle centres: (0,0,10,10) and (6,4,4,4) have centres
        /// (5,5) and (8,6), giving sqrt(9 + 1), about 3.16.
        /// </summary>
        double GetDistanciaCentro(Rect rect1, Rect rect2)
        {
            double dist = 0;
            Point center1 = new Point(rect1.X + rect1.Width / 2, rect1.Y + rect1.Height / 2);
            Point center2 = new Point(rect2.X + rect2.Width / 2, rect2.Y + rect2.Height / 2);
            dist = Math.Sqrt(Math.Pow(center1.X - center2.X, 2) + Math.Pow(center1.Y - center2.Y, 2));
            return dist;
        }
        #endregion

        #region eventos
        public event EventHandler ItemsSourceChanged
        {
            add { evItemsSourceChanged += value; }
            remove { evItemsSourceChanged -= value; }
        }

        public event ItemSelectedEventHandler LastNodeSelected
        {
            add { evLastNodeSelected += value; }
            remove { evLastNodeSelected -= value; }
        }

        public event ItemSelectedEventHandler NodeSelected
        {
            add { evNodeSelected += value; }
            remove { evNodeSelected -= value; }
        }

        public event NewTreeItemEventHandler OnNewItem
        {
            add { evOnNewItem += value; }
            remove { evOnNewItem -= value; }
        }

        public void SendItemsSourceChanged()
        {
            if (evItemsSourceChanged != null)
            {
                evItemsSourceChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Both selection events carry an empty Point; only NodeSelected also carries the panel
        /// name.
        /// </summary>
        void SendLastNodeSelected(TreeControlNode node)
        {
            if (evLastNodeSelected != null)
            {
                evLastNodeSelected(this, new ItemSelectedEventArgs(node, new Point()));
            }
        }

        void SendNodeSelected(TreeControlNode node, string nameSelectedPanel)
        {
            if (evNodeSelected != null)
            {
                evNodeSelected(this, new ItemSelectedEventArgs(node, new Point(), nameSelectedPanel));
            }
        }

        void SendOnNewItem(object parent, Point position)
        {
            if (evOnNewItem != null)
            {
                evOnNewItem(this, new NewTreeItemEventArgs(parent, position));
            }
        }
        #endregion
        #endregion
    }

}
