/*
 * Describes the section card region. It has the same members as IRegionFichaFamilia but does not
 * extend IRegion.
 */
using System;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionFichaSeccion
    {
        IControllerEdicionArticulo Controller { get; }

        Boolean IsRegionVisible { get; set; }

        void Initialize(IModelEdicionArticulo model);

        IRegionTeclado RegionTeclado { get; }

        event EventHandler<EventArgs> OnClosed;
    }
}
