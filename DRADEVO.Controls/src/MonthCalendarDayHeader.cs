using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Represents the days of the week displayed in a Calendar.
    /// </summary>
    public class MonthCalendarDayHeader : Control
    {
        /// <summary>
        /// Initializes the MonthCalendarDayHeader class.
        /// </summary>
        static MonthCalendarDayHeader()
        {
            // Points the default style lookup at this type, so the theme must define a style and
            // template for it.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(MonthCalendarDayHeader), new FrameworkPropertyMetadata(typeof(MonthCalendarDayHeader)));
        }
    }
}
