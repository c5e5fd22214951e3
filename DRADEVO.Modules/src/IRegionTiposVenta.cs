/*
 * Sale-type region contract made only of a closing event.
 */
using System;

namespace DRADEVO.Modules
{
    public interface IRegionTiposVenta
    {
        event EventHandler OnClosed;
    }
}
