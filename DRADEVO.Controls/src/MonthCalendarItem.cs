using System.Windows.Controls;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Contenedor de cada día de MonthCalendarContainer.
    /// </summary>
    public class MonthCalendarItem : ListBoxItem
    {
    }
}
