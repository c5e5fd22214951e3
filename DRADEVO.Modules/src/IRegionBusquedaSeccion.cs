/*
 * Section search contract made only of a closing event and a selection event.
 */
using System;

namespace DRADEVO.Modules
{
    public interface IRegionBusquedaSeccion
    {
        event EventHandler OnClosed;
        event EventHandler<SeccionSeleccionadaEventArgs> OnSeccionSeleccionada;
    }
}
