/*
 * Describes the sales-screen editing region, which is initialized with the article editing model
 * and exposes its controller.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionEdicionPantallaVenta
    {
        IControllerEdicionArticulo Controller { get; }

        void Initialize(IModelEdicionArticulo model);

        event EventHandler<EventArgs> OnClosed;
    }
}
