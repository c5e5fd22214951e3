/*
 * Describes the inventory editing region, with its model, an initializer and a close event.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionInventario : IRegion
    {
        IModelEdicionInventario Model { get; }

        void Inicializar();

        event EventHandler<EventArgs> OnClosed;
    }
}
