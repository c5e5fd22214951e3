/*
 * Describes the family editing region, which contains family-card, section-card and section-tree
 * regions. Each Show method targets one of these regions, and only ShowFichaFamilia and Initialize
 * take the article editing model.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionEdicionFamilia : IRegion
    {
        IControllerEdicionArticulo Controller { get; }

        IRegionFichaFamilia RegionFichaFamilia { get; }
        IRegionFichaSeccion RegionFichaSeccion { get; }
        IRegionTreeSecciones RegionTreeSecciones { get; }

        void Initialize(IModelEdicionArticulo model);
        void ShowFichaFamilia(IModelEdicionArticulo model);
        void ShowFichaSeccion();
        void ShowTreeSecciones();

        event EventHandler<EventArgs> OnClosed;
    }
}
