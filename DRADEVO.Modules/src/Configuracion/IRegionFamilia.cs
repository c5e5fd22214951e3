/*
 * Describes the family region, which is initialized with the article editing model. It exposes its
 * controller and nested regions for article editing, family editing and sales-screen editing.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionFamilia : IRegion
    {
        IControllerEdicionArticulo Controller { get; }

        IRegionEdicionArticulo RegionEdicionArticulo { get; }
        IRegionEdicionFamilia RegionEdicionFamilia { get; }
        IRegionEdicionPantallaVenta RegionEdicionPantallaVenta { get; }

        void Initialize(IModelEdicionArticulo model);

        event EventHandler OnClosed;
    }
}
