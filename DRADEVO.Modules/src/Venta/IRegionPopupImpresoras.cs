/*
 * Printer popup with a visibility flag, a close event and a setter for its vertical position.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Venta
{
    public interface IRegionPopupImpresoras
    {
        bool IsRegionVisible { get; set; }

        event EventHandler OnClosed;

        void SetPositionYPopup(int value);
    }
}
