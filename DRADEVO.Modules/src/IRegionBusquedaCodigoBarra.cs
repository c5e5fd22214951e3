/*
 * Barcode search contract made only of a closing event and a selection event.
 */
using System;

namespace DRADEVO.Modules
{
    public interface IRegionBusquedaCodigoBarra
    {
        event EventHandler OnClosed;
        event EventHandler<CodigoBarrasSeleccionadoEventArgs> OnCodigoBarrasSeleccionado;
    }
}
