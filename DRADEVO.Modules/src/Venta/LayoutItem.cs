/*
 * Plain data holder for an element's id, size, position and popup, visibility and enabled flags,
 * with no logic of its own.
 */
using System;

namespace DRADEVO.Modules.Venta
{
    public class LayoutItem
    {
        public int Id { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public Boolean IsPopup { get; set; }
        public Boolean IsVisible { get; set; }

        public Boolean IsEnabled { get; set; }
    }
}
