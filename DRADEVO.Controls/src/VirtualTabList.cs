/*
 * Holds an ordered list of VirtualTab children, lays them out side by side and tracks which one is
 * selected. AddTab creates a tab, hooks its Click and adds it as a visual child. A click or
 * SetCurrentTab marks exactly that tab selected, clears the others and raises OnTabSelected with
 * its id. HorizontalAlignment, which VirtualTabControl sets, decides whether tabs stack from the
 * left or from the right edge.
 */
#region using

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;

#endregion

namespace DRADEVO.Controls
{
    public class VirtualTabList : FrameworkElement
    {
        #region Dependency Properties

        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate",
                                                                                typeof(ControlTemplate), typeof(VirtualTabList));

        public ControlTemplate ItemTemplate
        {
            get { return (ControlTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        #endregion

        #region Private data
        private List<VirtualTab> tabs = new List<VirtualTab>();
        private VirtualTab selectedTab;
        #endregion

        #region Visual tree objects
        protected override int VisualChildrenCount
        {
            get { return tabs.Count; }
        }

        /// <summary>
        /// The index follows the order in which tabs were added; an empty list yields null.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (tabs.Count > 0)
            {
                return tabs[index];
            }

            return null;
        }
        #endregion

        #region Measure and Arrange overrides
        protected override Size MeasureOverride(Size availableSize)
        {
            Size Constraint = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
            Double desiredWidth = 0, desiredHeight = 0;

            foreach (VirtualTab room in tabs)
            {
                room.Measure(Constraint);
                desiredWidth = room.DesiredSize.Width;
                desiredHeight = room.DesiredSize.Height;
            }
            // The width is the last measured tab's width times the count, so it matches the
            // arranged total only when all tabs are equally wide; three tabs 80 wide give 240.
            Double W = desiredWidth * tabs.Count;
            Double H = desiredHeight;
            return new Size(W, H);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Right alignment lays tabs out leftward from the arranged width.
            double offset = HorizontalAlignment == HorizontalAlignment.Left ? 0 : finalSize.Width;

            foreach (VirtualTab room in tabs)
            {
                Rect r = new Rect();

                r.Width = room.DesiredSize.Width;
                r.Height = room.DesiredSize.Height;

                r.Y = 0;

                // With Left, tabs advance rightward from 0. Otherwise each tab is placed just left
                // of the previous one, so the first tab added is rightmost; with width 240 and
                // tabs 80 wide, x is 160, 80, then 0.
                if (HorizontalAlignment == HorizontalAlignment.Left)
                {
                    r.X = offset;
                    offset += room.DesiredSize.Width;
                }
                else
                {
                    r.X = offset - room.DesiredSize.Width;
                    offset -= room.DesiredSize.Width;
                }

                room.Arrange(r);
            }

            return new Size(Width, Height);
        }
        #endregion

        #region AddTab method
        public void AddTab(short id, string caption)
        {
            VirtualTab tab = new VirtualTab();

            tab.Id = id;
            tab.Caption = caption;

            tab.Click += new RoutedEventHandler(TabClicked);

            // The template is read only at this point; changing ItemTemplate later does not
            // restyle tabs already added.
            if (ItemTemplate != null)
            {
                tab.Template = ItemTemplate;
            }

            
            tabs.Add(tab);

            this.AddVisualChild(tab);

            Refresh();
        }

        public void SetCurrentTab(short id)
        {
            foreach (VirtualTab tab in tabs)
            {
                // Ids are not checked for uniqueness on add, so the first matching tab wins; no
                // match leaves the selection unchanged and raises no event.
                if (tab.Id == id)
                {
                    TabClicked(tab, new RoutedEventArgs());
                    
                    return;
                }
            }
        }
        #endregion

        #region Tab selection
        public void Refresh()
        {
            this.InvalidateMeasure();
            this.InvalidateArrange();
            this.InvalidateVisual();
        }

        private void TabClicked(object sender, RoutedEventArgs e)
        {
            // Exactly the sender ends up with IsSelected true, since every tab is compared against
            // it.
            selectedTab = sender as VirtualTab;

            foreach (VirtualTab room in tabs)
                room.IsSelected = (selectedTab == room);

            SendTabSelected(selectedTab.Id);
        }

        protected void SendTabSelected(short tabId)
        {
            if (OnTabSelected != null)
            {
                OnTabSelected(this, new TabSelectedEventArgs(tabId));
            }
        }

        
        public event EventHandler<TabSelectedEventArgs> OnTabSelected;
        #endregion
    }

}
