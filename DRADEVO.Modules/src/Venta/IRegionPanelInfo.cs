/*
 * Info panel with visibility and lock flags and a click event.
 */
using System;

namespace DRADEVO.Modules.Venta
{
    public interface IRegionPanelInfo
    {
        bool IsRegionVisible { get; set; }
        bool IsUnLocked { get; set; }

        event EventHandler OnPanelInfoClick;
    }
}
