/*
 * Describes the full sales-screen region, which is initialized with a model, exposes a model
 * property and raises a close event.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionPantallaVentaCompleta : IRegion
    {
        IModelPantallaVentaCompleta Model { get; }

        void Initialize(IModelPantallaVentaCompleta model);

        event EventHandler<EventArgs> OnClosed;
    }
}
