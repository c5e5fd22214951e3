/*
 * Lays out a row of buttons, one per command from ItemsSource, over a background ContentControl
 * that fills the whole toolbar. When ItemsSource changes, the old buttons are detached and new
 * ones are built in Id order. If the source raises collection changes, Add, Remove and Reset
 * events add, remove or clear buttons. Each button keeps its command as DataContext, so the layout
 * passes read IsVisible and Margin from it, and command property changes trigger a relayout or
 * deselect other commands in the same selection group. Clicks and DoClick both go through
 * SelectCommand, which updates the selection and raises ComandoSelected; VerticalToolBar reuses
 * all of this but stacks the buttons top to bottom.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections;
using DRADEVO.Base;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Hosts its buttons directly as visual children rather than through a panel, so it measures
    /// and arranges them itself.
    /// </summary>
    public class ToolBar : FrameworkElement, IToolBar, IRegion
    {
        #region atributos
        /// <summary>
        /// One button per non-null command, in creation order; this order is both the visual child
        /// order after the background and the layout order.
        /// </summary>
        protected List<Button> items;
        /// <summary>
        /// Incremented for each button created and decremented for each button removed; it is reset
        /// to zero only when ItemsSource changes.
        /// </summary>
        protected int count;
        /// <summary>
        /// A single flag for whichever collection is the current ItemsSource;
        /// SubscribeToCollectionChanges checks it so the handler is attached at most once and
        /// detached only when attached.
        /// </summary>
        private bool isSubscribedToCollectionChanges;
        /// <summary>
        /// Background control drawn behind the buttons and stretched over the whole toolbar by
        /// ArrangeFondo.
        /// </summary>
        protected ContentControl fondo;

        public ToolBar()
            :
            base()
        {
            items = new List<Button>();
            HorizontalAlignment = HorizontalAlignment.Left;
            Focusable = false;
            #region fondo
            fondo = new ContentControl();
            // Template still holds its null default here; Template_changed later copies each new
            // value to the background.
            fondo.Template = this.Template;
            fondo.Focusable = false;
            // Registered as a visual child so WPF renders it; GetVisualChild returns it at index
            // 0.
            this.AddVisualChild(this.fondo);
            #endregion
        }

        #endregion

        #region dependecy properties

        #region ItemsSource

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ToolBar),
            new PropertyMetadata(ItemsSource_changed));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Unhooks the old collection, discards all buttons and rebuilds them from the new source;
        /// a null new value leaves the toolbar empty.
        /// </summary>
        protected static void ItemsSource_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBar itbar = (ToolBar)d;
            // antes de assignar, desasignamos eventos si los hubiere
            if (e.OldValue is INotifyCollectionChanged)
            {
                itbar.SubscribeToCollectionChanges(e.OldValue as INotifyCollectionChanged, false);
            }
            // nuevos
            itbar.ClearItems();
            // count restarts with the new source, while ClearItems itself leaves it untouched.
            itbar.count = 0;
            if (e.NewValue != null)
            {
                itbar.CreateItems(e.NewValue as IEnumerable);
                if (e.NewValue is INotifyCollectionChanged)
                {
                    itbar.SubscribeToCollectionChanges(e.NewValue as INotifyCollectionChanged, true);
                }
            }
        }

        /// <summary>
        /// With value true, attaches HandleCollectionChanged unless the flag says it is already
        /// attached; with false, detaches only when attached. Example: switching from collection A
        /// to B detaches from A (flag becomes false), then attaches to B (flag becomes true).
        /// </summary>
        private void SubscribeToCollectionChanges(INotifyCollectionChanged collection, bool value)
        {
            if (value)
            {
                if (!isSubscribedToCollectionChanges)
                {
                    collection.CollectionChanged += this.HandleCollectionChanged;
                }
                this.isSubscribedToCollectionChanges = true;
            }
            else
            {
                if (isSubscribedToCollectionChanges)
                {
                    collection.CollectionChanged -= this.HandleCollectionChanged;
                }
                this.isSubscribedToCollectionChanges = false;
            }
        }

        /// <summary>
        /// Keeps the buttons in step with an observable ItemsSource; actions other than Add, Reset
        /// and Remove leave the buttons as they are.
        /// </summary>
        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // New items are appended after the existing buttons and sorted by Id only
                    // among themselves, so they do not interleave with earlier buttons.
                    CreateItems(e.NewItems);
                    Invalidate();
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Reset removes the buttons but does not create new ones from the collection,
                    // and it leaves count in place.
                    ClearItems();
                    Invalidate();
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // A Remove event without old items still triggers a relayout but drops no
                    // buttons.
                    if (e.OldItems != null && e.OldItems.Count > 0)
                    {
                        // Each removed element is cast to IComando, and RemoveItem matches it to
                        // its button by reference.
                        foreach (IComando obj in e.OldItems)
                        {
                            RemoveItem(obj);
                        }
                    }
                    Invalidate();
                    break;
            }
        }

        // remueve los items sin recorrer la ItemSource
        public void ClearItems()
        {
            // Detaches the buttons from the visual tree without reading ItemsSource, together with
            // the handlers on the buttons and commands.
            if (items != null)
            {
                foreach (Button button in items)
                {
                    // Handlers are removed with new delegate instances, which works because
                    // delegate removal compares target and method, not the delegate instance.
                    button.Click -= new RoutedEventHandler(item_Click);
                    button.MouseEnter -= new System.Windows.Input.MouseEventHandler(Comando_MouseEnter);
                    button.MouseLeave -= new System.Windows.Input.MouseEventHandler(Comando_MouseLeave);
                    IComando comando = button.DataContext as IComando;
                    if (comando != null)
                    {
                        comando.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(command_PropertyChanged);
                    }
                    // Each button leaves the visual tree before items.Clear, because
                    // VisualChildrenCount is computed from the items list.
                    RemoveVisualChild(button);
                }
                items.Clear();
            }
        }

        #endregion

        #region ItemAlignment

        /// <summary>
        /// Right lays the buttons out from the right edge and any other value from the left edge;
        /// only the horizontal ToolBar reads it.
        /// </summary>
        public static readonly DependencyProperty ItemAlignmentProperty =
            DependencyProperty.Register("ItemAlignment", typeof(HorizontalAlignment), typeof(ToolBar),
            new PropertyMetadata(ItemAlignment_changed));

        public HorizontalAlignment ItemAlignment
        {
            get { return (HorizontalAlignment)GetValue(ItemAlignmentProperty); }
            set { SetValue(ItemAlignmentProperty, value); }
        }

        private static void ItemAlignment_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBar ctrl = (ToolBar)d;
            ctrl.Invalidate();
        }

        #endregion

        #region ItemTemplate

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(ControlTemplate), typeof(ToolBar),
            new PropertyMetadata(ItemTemplate_changed));

        public ControlTemplate ItemTemplate
        {
            get { return (ControlTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Existing buttons get the new template at once; buttons created later read ItemTemplate
        /// in CreateItems.
        /// </summary>
        private static void ItemTemplate_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBar tbar = (ToolBar)d;
            ControlTemplate newD = (ControlTemplate)e.NewValue;
            foreach (Button b in tbar.items)
            {
                b.Template = newD;
            }
            tbar.Invalidate();
        }

        #endregion

        #region TemplateFondo

        //fondo para los botones
        public static readonly DependencyProperty TemplateProperty =
            DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(ToolBar),
            new PropertyMetadata(null, Template_changed));

        public ControlTemplate Template
        {
            get { return (ControlTemplate)GetValue(TemplateProperty); }
            set { SetValue(TemplateProperty, value); }
        }

        private static void Template_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBar tbar = (ToolBar)d;
            tbar.fondo.Template = (ControlTemplate)e.NewValue;
            tbar.Invalidate();
        }

        #endregion

        #region SwitchSelection

        /// <summary>
        /// When true, clicking a selectable command toggles IsSelected; when false, the default, a
        /// click only ever sets it to true.
        /// </summary>
        public static readonly DependencyProperty SwitchSelectionProperty =
            DependencyProperty.Register("SwitchSelection", typeof(bool), typeof(ToolBar));

        public bool SwitchSelection
        {
            get { return (bool)GetValue(SwitchSelectionProperty); }
            set { SetValue(SwitchSelectionProperty, value); }
        }

        #endregion

        #region ScaleOnMouseOver

        /// <summary>
        /// Factor applied to a button while the mouse is over it; the default of 1 turns the effect
        /// off.
        /// </summary>
        public static readonly DependencyProperty ScaleOnMouseOverProperty =
            DependencyProperty.Register("ScaleOnMouseOver", typeof(double), typeof(ToolBar),
            new PropertyMetadata(double.Parse("1")));

        public double ScaleOnMouseOver
        {
            get { return (double)GetValue(ScaleOnMouseOverProperty); }
            set { SetValue(ScaleOnMouseOverProperty, value); }
        }
        #endregion

        #endregion

        #region visual overrides

        /// <summary>
        /// The background plus one child per button; this must stay consistent with GetVisualChild
        /// and with the items list.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return items.Count + 1; }
        }

        /// <summary>
        /// Index 0 is the background and index i is items[i - 1]; later children render on top, so
        /// the buttons draw over the background.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index == 0)
            {
                return fondo;
            }
            return items[index - 1];
        }

        /// <summary>
        /// Measures every button and the background with unbounded space, then sizes the toolbar to
        /// the visible buttons only: width is the sum of each width plus its command's Margin,
        /// height is the tallest. Example: visible buttons 40 and 60 wide, 20 and 30 high, with
        /// margins of 5 give 110 by 30. The background's desired size is not added, so it never
        /// enlarges the toolbar.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size requiredSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (Button button in items)
            {
                button.Measure(requiredSize);
            }
            fondo.Measure(requiredSize);

            // despues de medir todos los elementos visibles, calculamos el ancho y en alto necesario para el toolbar
            double ancho = 0, alto = 0, margin;
            foreach (Button button in items)
            {
                if ((button.DataContext as IComando).IsVisible)
                {
                    margin = (button.DataContext as IComando).Margin;
                    alto = Math.Max(button.DesiredSize.Height, alto);
                    ancho += button.DesiredSize.Width + margin;
                }
            }
            return new Size(ancho, alto);
        }

        /// <summary>
        /// Places visible buttons in list order along the top and collapses hidden ones, then
        /// stretches the background over the full final size.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Rect finalRect = new Rect();
            double x;
            double margin;
            // acomodamos los elementos visibles
            if (this.ItemAlignment == HorizontalAlignment.Right)
            {
                // Right alignment walks leftward from the right edge, so the first button sits
                // rightmost and each margin lies to the right of its button. Example: width 200,
                // buttons 50 wide, margin 5: the first lands at X 145 and the second at 90.
                x = finalSize.Width;
                foreach (Button button in items)
                {
                    // Visibility is set during arrange, so a change to IsVisible shows only after
                    // Invalidate triggers a new layout pass.
                    button.Visibility = (button.DataContext as IComando).IsVisible ? Visibility.Visible : Visibility.Collapsed;
                    if ((button.DataContext as IComando).IsVisible)
                    {
                        margin = (button.DataContext as IComando).Margin;
                        finalRect.Y = 0;
                        finalRect.X = x - button.DesiredSize.Width - margin;
                        finalRect.Width = button.DesiredSize.Width;
                        finalRect.Height = button.DesiredSize.Height;
                        button.Arrange(finalRect);
                        x -= button.DesiredSize.Width + margin;
                    }
                }
            }
            else
            {
                // Left alignment walks rightward from zero, with each margin placed before its
                // button. Example: buttons 50 wide with margin 5 land at X 5, then 60.
                x = 0;
                foreach (Button button in items)
                {
                    button.Visibility = (button.DataContext as IComando).IsVisible ? Visibility.Visible : Visibility.Collapsed;
                    if ((button.DataContext as IComando).IsVisible)
                    {
                        margin = (button.DataContext as IComando).Margin;
                        finalRect.Y = 0;
                        finalRect.X = x + margin;
                        finalRect.Width = button.DesiredSize.Width;
                        finalRect.Height = button.DesiredSize.Height;
                        button.Arrange(finalRect);
                        x += button.DesiredSize.Width + margin;
                    }
                }
            }
            // ocupamos todo el lugar del toolbar
            this.ArrangeFondo(finalSize);
            return finalSize;
        }

        /// <summary>
        /// Gives the background the whole area from the origin; both orientations call it last in
        /// ArrangeOverride.
        /// </summary>
        protected void ArrangeFondo(Size size)
        {
            Rect finalRect = new Rect();
            finalRect.X = finalRect.Y = 0;
            finalRect.Width = size.Width;
            finalRect.Height = size.Height;
            fondo.Arrange(finalRect);
        }

        /// <summary>
        /// Requests a new measure, arrange and render; it is called after any change to buttons,
        /// alignment, templates or command visibility.
        /// </summary>
        public void Invalidate()
        {
            this.InvalidateMeasure();
            this.InvalidateArrange();
            this.InvalidateVisual();
        }

        #endregion

        #region metodos privados
        
        // recibe una lista de comandos para agregar
        private void CreateItems(IEnumerable collection)
        {
            // The ascending Id sort goes on the collection's default view, so buttons are created
            // in Id order whatever the source order; WPF shares that view with any other binding
            // to the same collection.
            System.ComponentModel.ICollectionView obj = System.Windows.Data.CollectionViewSource.GetDefaultView(collection);
            obj.SortDescriptions.Add(new System.ComponentModel.SortDescription("Id",  System.ComponentModel.ListSortDirection.Ascending));
            // Each element is cast to IComando, so a non-null element of another type throws
            // InvalidCastException; null elements are skipped.
            foreach (IComando comando in obj)
            {
                if (comando != null)
                {
                    Button newButton = new Button();
                    newButton.Focusable = false;
                    newButton.Cursor = System.Windows.Input.Cursors.Hand;
                    newButton.DataContext = comando;
                    newButton.Template = this.ItemTemplate;
                    // bindings
                    newButton.Click += new RoutedEventHandler(item_Click);
                    // The command holds a reference back to this toolbar until RemoveItem or
                    // ClearItems detaches the handler.
                    comando.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(command_PropertyChanged);
                    newButton.MouseEnter += new System.Windows.Input.MouseEventHandler(Comando_MouseEnter);
                    newButton.MouseLeave += new System.Windows.Input.MouseEventHandler(Comando_MouseLeave);
                    // Binds IsEnabled to the command's IsEnabled through the DataContext, so a
                    // disabled command greys out its button.
                    newButton.SetBinding(UIElement.IsEnabledProperty, new System.Windows.Data.Binding("IsEnabled"));
                    items.Add(newButton);
                    // Must accompany items.Add, because VisualChildrenCount and GetVisualChild
                    // read from items.
                    this.AddVisualChild(newButton);
                    count++;
                }
            }
            Invalidate();
        }

        /// <summary>
        /// Removes only the first button whose DataContext is this exact command instance; an
        /// unknown or null command leaves the buttons unchanged.
        /// </summary>
        private void RemoveItem(IComando comando)
        {
            if (items == null || comando == null)
            {
                return;
            }
            foreach (Button button in items)
            {
                if (button.DataContext == comando)
                {
                    button.Click -= new RoutedEventHandler(item_Click);
                    button.MouseEnter -= new System.Windows.Input.MouseEventHandler(Comando_MouseEnter);
                    button.MouseLeave -= new System.Windows.Input.MouseEventHandler(Comando_MouseLeave);
                    comando.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(command_PropertyChanged);
                    items.Remove(button);
                    RemoveVisualChild(button);
                    count--;
                    // The break is required: items was modified inside the foreach, and continuing
                    // the enumeration would throw.
                    break;
                }
            }
            Invalidate();
        }

        /// <summary>
        /// Clears the hover transform on the button when scaling is enabled.
        /// </summary>
        private void Comando_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.ScaleOnMouseOver != 1)
            {
                ScaleTransform t = new ScaleTransform(1, 1);
                t.CenterX = 0;
                t.CenterY = 0;
                (sender as Button).RenderTransform = null;
            }
        }

        /// <summary>
        /// Scales the hovered button by ScaleOnMouseOver about a center offset by half its growth.
        /// Example: a button 40 wide with factor 1.5 gets CenterX (60 - 40) / 2 = 10. As a render
        /// transform, it does not change layout.
        /// </summary>
        private void Comando_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.ScaleOnMouseOver != 1)
            {
                Button b = sender as Button;
                ScaleTransform t = new ScaleTransform(this.ScaleOnMouseOver, this.ScaleOnMouseOver);
                t.CenterX = (b.ActualWidth * this.ScaleOnMouseOver - b.ActualWidth) / 2;
                t.CenterY = (b.ActualHeight * this.ScaleOnMouseOver - b.ActualHeight) / 2;
                b.RenderTransform = t;
            }
        }

        /// <summary>
        /// Me dispara el evento cuando el item cambia alguna de sus propiedades
        /// me interesan visible y seleccionado.
        /// </summary>
        private void command_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Visibility or position changes need a new layout pass, since measure and arrange
            // read IsVisible.
            if (e.PropertyName == "IsVisible" || e.PropertyName == "Position")
            {
                Invalidate();
            }
            if (e.PropertyName == "IsSelected")
            {
                // When a command becomes selected, every other command with the same
                // SelectionGroup is deselected, like a radio group. Setting them to false raises
                // IsSelected again but skips this branch, so the change does not cascade.
                IComando maestro = sender as IComando;
                if (maestro.IsSelected)
                {
                    foreach (Button b in items)
                    {
                        IComando esclavo = b.DataContext as IComando;
                        if (esclavo != maestro && esclavo.SelectionGroup == maestro.SelectionGroup)
                        {
                            esclavo.IsSelected = false;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Selects the first command in ItemsSource with the given Id, as if its button were
        /// clicked. It reads ItemsSource rather than the buttons, so ItemsSource must not be null;
        /// an unmatched Id does nothing.
        /// </summary>
        public void DoClick(int idCommand)
        {
            foreach (IComando comando in ItemsSource)
            {
                if (comando != null && comando.Id == idCommand)
                {
                    SelectCommand(comando);
                    return;
                }
            }
        }

        private void item_Click(object sender, RoutedEventArgs e)
        {
            IComando comando = (IComando)(sender as Button).DataContext;
            SelectCommand(comando);
        }

        /// <summary>
        /// Me permite seleccionar el comando mediante otro evento ademas de por el click del mouse.
        /// </summary>
        /// <param name="command"></param>
        private void SelectCommand(IComando command)
        {
            // Selection changes only for commands that are both enabled and selectable. Example
            // with SwitchSelection on: clicking a selected command sets IsSelected to false and
            // still raises the event.
            if (command.IsEnabled && command.CanSelectItem)
            {
                if (this.SwitchSelection)
                {
                    command.IsSelected = !command.IsSelected;
                }
                else
                {
                    command.IsSelected = true;
                }
            }
            // ComandoSelected is raised for every enabled command, including ones whose
            // CanSelectItem is false; disabled commands get neither a selection change nor the
            // event.
            if (command.IsEnabled)
            {
                SendMenuItemSelected(command);
            }
        }

        /// <summary>
        /// Retorna un comando por su id, si no lo encuentra retorna null.
        /// </summary>
        public IComando GetCommandById(int id)
        {
            // Searches the buttons, so only commands that currently have a button are found; the
            // first match wins.
            foreach (Button b in items)
            {
                if (b.DataContext is IComando && (b.DataContext as IComando).Id == id)
                {
                    return (IComando)b.DataContext;
                }
            }
            return null;
        }

        #endregion

        #region evento

        public event ComandoSelectedEventHandler ComandoSelected;
        /// <summary>
        /// Hace que se dispare el evento de que el comando fue seleccionado.
        /// </summary>
        /// <param name="command"></param>
        protected void SendMenuItemSelected(IComando command)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list, even if a handler unsubscribes in between.
            ComandoSelectedEventHandler t = ComandoSelected;
            if (t != null)
            {
                t(this, new ComandoSelectedEventArgs(command));
            }
        }

        #endregion

        /// <summary>
        /// Explicit IRegion member that forwards to the element's own DataContext.
        /// </summary>
        object IRegion.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }
    }

    /// <summary>
    /// Stacks the visible buttons top to bottom at the left edge; unlike the base class, it ignores
    /// each command's Margin and ItemAlignment.
    /// </summary>
    public class VerticalToolBar : ToolBar
    {
        /// <summary>
        /// Width is the widest visible button and height the sum of the visible heights. Example:
        /// heights 20 and 30 with widths 40 and 60 give 60 by 50.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size requiredSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (Button button in items)
            {
                button.Measure(requiredSize);
            }
            fondo.Measure(requiredSize);

            // despues de medir todos los elementos visibles, calculamos el ancho y en alto necesario para el toolbar
            double ancho = 0, alto = 0;
            foreach (Button button in items)
            {
                if ((button.DataContext as IComando).IsVisible)
                {
                    ancho = Math.Max(button.DesiredSize.Width, ancho);
                    alto += button.DesiredSize.Height;
                }
            }
            return new Size(ancho, alto);
        }

        /// <summary>
        /// Each visible button starts where the previous one ended. Example: heights 20 and 30 put
        /// the buttons at Y 0 and 20.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Rect finalRect = new Rect();
            double y = 0;

            // acomodamos los elementos visibles
            foreach (Button button in items)
            {
                button.Visibility = (button.DataContext as IComando).IsVisible ? Visibility.Visible : Visibility.Collapsed;
                if ((button.DataContext as IComando).IsVisible)
                {
                    finalRect.X = 0;
                    finalRect.Y = y;
                    finalRect.Width = button.DesiredSize.Width;
                    finalRect.Height = button.DesiredSize.Height;
                    button.Arrange(finalRect);
                    y += button.DesiredSize.Height;
                }
            }
            // ocupamos todo el lugar del toolbar
            this.ArrangeFondo(finalSize);
            return finalSize;
        }
    }
}
