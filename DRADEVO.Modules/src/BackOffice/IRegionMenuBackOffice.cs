/*
 * Menu region whose only member is an event carrying the chosen back-office option.
 */
using System;

namespace DRADEVO.Modules.BackOffice
{
    public interface IRegionMenuBackOffice : Base.IRegion
    {
        event EventHandler<OpcionMenuBackOfficeSeleccionadaEventArgs> OnOpcionSeleccionada;
    }
}
