/*
 * Describes the family card region, which is initialized with the article editing model. It has a
 * visibility flag, a nested keyboard region and a close event.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionFichaFamilia : IRegion
    {
        IControllerEdicionArticulo Controller { get; }

        Boolean IsRegionVisible { get; set; }

        void Initialize(IModelEdicionArticulo model);

        IRegionTeclado RegionTeclado { get; }

        event EventHandler<EventArgs> OnClosed;
    }
}
