/*
 * Describes the Cotizacion editing region. Its Initialize returns a Boolean, and it exposes its
 * model and a close event.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionEdicionCotizacion
    {
        IModelEdicionCotizacion Model { get; }

        Boolean Initialize();

        event EventHandler<EventArgs> OnClosed;

    }
}
