using System.Windows;
using System.Windows.Media;

namespace DRADEVO.Controls
{
    /// <summary>
    /// A collection of utility methods.
    /// </summary>
    internal static class DatePickerHelper
    {
        /// <summary>
        /// Determine whether or not a reference Visual is an ancestor of
        /// the specified node.
        /// </summary>
        internal static bool IsDescendant(Visual reference, Visual node)
        {
            // The result is also true when node is reference itself. A null node gives false.
            bool isDescendant = false;

            Visual current = node as Visual;
            while (current != null)
            {
                if (current == reference)
                {
                    isDescendant = true;
                    break;
                }

                // The logical Parent takes precedence. The visual parent is used only when Parent
                // is null or not a Visual.
                FrameworkElement fe = current as FrameworkElement;
                Visual parent = null;
                if (fe != null)
                {
                    // In the case that the Parent is null,
                    // try the VisualTreeHelper.
                    parent = fe.Parent as Visual;
                }
                if (parent != null)
                {
                    current = parent;
                }
                else
                {
                    current = VisualTreeHelper.GetParent(current) as Visual;
                }
            }

            return isDescendant;
        }
    }
}
