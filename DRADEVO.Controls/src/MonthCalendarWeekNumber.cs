using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Represents the week numbers displayed in a Calendar.
    /// </summary>
    public class MonthCalendarWeekNumber : Control
    {
        /// <summary>
        /// Initializes the MonthCalendarWeekNumber class.
        /// </summary>
        static MonthCalendarWeekNumber()
        {
            // Points the default style lookup at this type, so a theme style with a template is
            // required to render.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(MonthCalendarWeekNumber), new FrameworkPropertyMetadata(typeof(MonthCalendarWeekNumber)));
        }
    }
}
