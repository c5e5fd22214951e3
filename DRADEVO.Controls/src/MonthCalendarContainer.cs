/*
 * A ListBox that wraps each item in a new MonthCalendarItem container, while items that already
 * are MonthCalendarItem instances serve as their own containers.
 */
using System.Windows.Controls;
using System.Windows;

namespace DRADEVO.Controls
{
    public class MonthCalendarContainer : ListBox
    {
        #region Protected Methods

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is MonthCalendarItem);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MonthCalendarItem();
        }

        #endregion
    }
}
