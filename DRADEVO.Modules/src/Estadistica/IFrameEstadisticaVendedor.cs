/*
 * Describes a seller statistics frame that is initialized with a seller id. It exposes its model
 * and a close event.
 */
using System;
using DRADEVO.Model.Estadistica;

namespace DRADEVO.Modules.Estadistica
{
    public interface IFrameEstadisticaVendedor
    {
        IModelEstadisticaVendedor Model { get; }

        void Initialize(Int32 idVendedor);

        event EventHandler<EventArgs> OnClosed;
    }
}
