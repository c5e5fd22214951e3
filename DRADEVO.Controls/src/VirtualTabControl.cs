/*
 * Composes a tab strip, a content area with its border, and a separator line into one element that
 * it lays out by hand. AddTab forwards to the inner VirtualTabList and then re-lays out this
 * control, because its own sizes depend on the strip. The strip sits on top at the left or right
 * according to TabAlignment. The content and border fill the space below, and the line runs along
 * the top of the content area beside the strip. Selections from the strip are re-raised from this
 * control with the content host attached.
 */
#region using

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

#endregion

namespace DRADEVO.Controls
{
    public class VirtualTabControl : FrameworkElement
    {
        #region Fields

        private const double BORDER_THICKNESS = 0.3;
        private ContentControl content;
        private VirtualTabList tabList;
        private Border border;
        private Line linea;

        #endregion

        #region Initialization

        public VirtualTabControl()
        {
            content = new ContentControl();
            // The four children are added in the same order that GetVisualChild returns them by
            // index, and VisualChildrenCount must stay in step with this list.
            this.AddVisualChild(content);

            border = new Border();
            border.BorderThickness = new Thickness(0.5, 0, 0.5, 0.5);
            border.BorderBrush = Brushes.White;
            border.CornerRadius = new CornerRadius(0, 0, 2, 2);
            this.AddVisualChild(border);

            tabList = new VirtualTabList();
            tabList.OnTabSelected += new EventHandler<TabSelectedEventArgs>(tabList_OnTabSelected);
            this.AddVisualChild(tabList);

            linea = new Line();
            linea.StrokeThickness = 0.5;
            linea.Stroke = Brushes.White;
            this.AddVisualChild(linea);
        }

        /// <summary>
        /// Re-raises the strip's selection with this control as sender and the shared content
        /// control in the args, so a handler can fill the content area for the chosen tab id.
        /// </summary>
        private void tabList_OnTabSelected(object sender, TabSelectedEventArgs e)
        {
            if (OnTabSelected != null)
            {
                OnTabSelected(this, new TabSelectedEventArgs(e.TabId, content));
            }
        }

        public event EventHandler<TabSelectedEventArgs> OnTabSelected;
        #endregion

        #region Dependency Properties

        //ItemTemplate

        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate",
                                                                                typeof(ControlTemplate), typeof(VirtualTabControl),
                                                                                new PropertyMetadata(ItemTemplatePropertyChanged));

        public ControlTemplate ItemTemplate
        {
            get { return (ControlTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        private static void ItemTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualTabControl tc = (VirtualTabControl)d;
            // Only the strip's template changes; tabs it already holds keep theirs, because
            // VirtualTabList applies ItemTemplate only when a tab is created.
            tc.SetTemplate(e.NewValue as ControlTemplate);
        }

        //TabAlignment

        public static readonly DependencyProperty TabAlignmentProperty = DependencyProperty.Register("TabAlignment",
                                                                                typeof(HorizontalAlignment), typeof(VirtualTabList));
        public HorizontalAlignment TabAlignment
        {
            get { return (HorizontalAlignment)GetValue(TabAlignmentProperty); }
            set { SetValue(TabAlignmentProperty, value); }
        }
        #endregion

        internal void SetTemplate(ControlTemplate template)
        {
            tabList.ItemTemplate = template;
        }

        public void AddTab(short id, string caption)
        {
            tabList.AddTab(id, caption);
            // The strip refreshes itself, but this control must also re-measure, because the
            // strip's desired size feeds the content and line sizes.
            Refresh();
        }

        public void SetCurrentTab(short id)
        {
            // Goes through the strip's selection path, so OnTabSelected fires as if the tab were
            // clicked; an unknown id changes nothing.
            tabList.SetCurrentTab(id);
        }

        #region Visual tree objects
        protected override int VisualChildrenCount
        {
            get { return 4; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index == 0) return content;
            if (index == 1) return tabList;
            if (index == 2) return border;
            if (index == 3) return linea;
            return null;
        }
        #endregion

        #region Measure and Arrange overrides
        protected override Size MeasureOverride(Size availableSize)
        {
            // Clearing the fixed size lets the strip report its natural size under an unbounded
            // constraint. The next lines then pin that size so later passes use it.
            tabList.Width = Double.NaN;
            tabList.Height = Double.NaN;
            tabList.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            tabList.Width = tabList.DesiredSize.Width;
            tabList.Height = tabList.DesiredSize.Height;

            Size newSize = new Size(this.Width, this.Height - tabList.Height);

            content.Measure(newSize);
            border.Measure(newSize);

            double lineaWidth = Math.Max(0, this.Width - tabList.DesiredSize.Width);
            linea.Measure(new Size(lineaWidth, 1));
            linea.X1 = 0;
            linea.Y1 = 0;
            linea.X2 = lineaWidth;
            linea.Y2 = 0;
            linea.Width = lineaWidth;
            linea.Height = 1;

            return newSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Content and border share the area under the strip, starting at the strip's height.
            Rect contentRect = new Rect(0, tabList.DesiredSize.Height, this.Width, this.Height - tabList.DesiredSize.Height);

            content.Arrange(contentRect);
            border.Arrange(contentRect);
            double left;
            if (TabAlignment == HorizontalAlignment.Right)
            {
                // Setting the strip's HorizontalAlignment makes VirtualTabList stack its tabs from
                // the right edge inward; in the earlier example the strip starts at x 140.
                tabList.HorizontalAlignment = HorizontalAlignment.Right;
                left = this.Width - tabList.DesiredSize.Width;
            }
            else
            {
                tabList.HorizontalAlignment = HorizontalAlignment.Left;
                left = 0;
            }

            Rect tabListRect = new Rect(left, 0, tabList.DesiredSize.Width, tabList.DesiredSize.Height);
            tabList.Arrange(tabListRect);

            if (TabAlignment == HorizontalAlignment.Right)
            {
                Rect lineaRect;
                // With right-aligned tabs the line fills the gap to their left, from x 0 to the
                // strip's left edge, at the top of the content area.
                lineaRect = new Rect(0, tabList.DesiredSize.Height, linea.Width, linea.Height); 
                linea.Arrange(lineaRect);
            }
            else
            {
                Rect lineaRect;
                // With left-aligned tabs the line starts where the strip ends, for example from x
                // 160 to 300 in the earlier example.
                lineaRect = new Rect(tabList.DesiredSize.Width, tabList.DesiredSize.Height, linea.Width, linea.Height);
                linea.Arrange(lineaRect);
            }

            return new Size(Width, Height);
        }    
        #endregion

        public void Refresh()
        {
            this.InvalidateMeasure();
            this.InvalidateArrange();
            this.InvalidateVisual();
        }

    }
}
