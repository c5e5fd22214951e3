/*
 * Describes the article editing region, which is initialized with an editing model. It exposes its
 * controller and nested article-card and keyboard regions.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionEdicionArticulo : IRegion
    {
        IControllerEdicionArticulo Controller { get; }

        IRegionFichaArticulo RegionFichaArticulo { get; }
        IRegionTeclado RegionTeclado { get; }

        void Initialize(IModelEdicionArticulo model);

        event EventHandler<EventArgs> OnClosed;
    }
}
