/*
 * Region initialized with a store model that raises OnEdicionFinalizada when editing ends.
 */
using System;

namespace DRADEVO.Modules.BackOffice
{
    public interface IFrameNuevaTienda : Base.IRegion
    {
        void Initialize(Model.IModelTienda model);

        event EventHandler<EventArgs> OnEdicionFinalizada;
    }
}
