/*
 * Describes a region for deleting sales, with its model, an initializer and a close event.
 */
using System;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionBorradoVentas
    {
        IModelBorradoVentas Model { get; }

        void Inicializar();

        event EventHandler<EventArgs> OnClosed;
    }
}
