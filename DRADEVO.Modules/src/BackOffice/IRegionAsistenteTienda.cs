/*
 * Store wizard region initialized with one store model, exposing three frames
 * (IFrameSeleccionPais, IFrameNuevaTienda, IFrameCreacionTienda) read-only and raising OnClosed.
 */
using System;

namespace DRADEVO.Modules.BackOffice
{
    public interface IRegionAsistenteTienda : Base.IRegion
    {
        void Initialize(Model.IModelTienda model);

        IFrameCreacionTienda FrameCreacionTienda { get; }
        IFrameSeleccionPais FrameSeleccionPais { get; }
        IFrameNuevaTienda FrameNuevaTienda { get; }

        event EventHandler<EventArgs> OnClosed;
    }
}
