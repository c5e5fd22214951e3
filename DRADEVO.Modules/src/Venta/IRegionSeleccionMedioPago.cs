/*
 * Payment-method region with a visibility flag and an event raised when a method is selected.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System.Windows.Controls;
using DRADEVO.Controls;

namespace DRADEVO.Modules.Venta
{
    public interface IRegionSeleccionMedioPago
    {
        bool IsRegionVisible { get; set; }

        event ItemSelectedEventHandler OnMedioPagoSeleccionado;
    }
    
}
