/*
 * Describes a customer statistics frame that is initialized with a customer id. It exposes its
 * model and a close event.
 */
using System;
using DRADEVO.Model.Estadistica;

namespace DRADEVO.Modules.Estadistica
{
    public interface IFrameEstadisticaCliente
    {
        IModelEstadisticaCliente Model { get; }
        void Initialize(int idCliente);
        event EventHandler<EventArgs> OnClosed;
    }
}
