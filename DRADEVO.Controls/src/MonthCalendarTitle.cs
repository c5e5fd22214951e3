using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Represents the title portion of a month displayed in a calendar
    /// control.
    /// </summary>
    public class MonthCalendarTitle : Control
    {
        /// <summary>
        /// Initializes the MonthCalendarTitle class.
        /// </summary>
        static MonthCalendarTitle()
        {
            // Makes the theme style keyed to this type apply instead of the plain Control style.
            // Without a template the control draws nothing.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(MonthCalendarTitle), new FrameworkPropertyMetadata(typeof(MonthCalendarTitle)));
        }
    }
}
