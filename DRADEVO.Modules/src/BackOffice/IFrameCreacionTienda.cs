/*
 * Region that creates a store from a model and a region entity, reporting the outcome through
 * OnCreacionTiendaCompleted.
 */
using System;

namespace DRADEVO.Modules.BackOffice
{
    public interface IFrameCreacionTienda : Base.IRegion
    {
        void CrearTienda(Model.IModelTienda model, Entities.Region region);
        event EventHandler<Model.CreacionTiendaCompletedEventArgs> OnCreacionTiendaCompleted;
    }
}
