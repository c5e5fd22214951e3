/*
 * Describes an article statistics frame that is initialized with an article id and raises a close
 * event.
 */
using System;

namespace DRADEVO.Modules.Estadistica
{
    public interface IFrameEstadisticaArticulo
    {
        void Initialize(Int32 idArticulo);

        event EventHandler<EventArgs> OnClosed;
    }
}
