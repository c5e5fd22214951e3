/*
 * Describes the section tree region, which is initialized with the article editing model and can
 * be refreshed. It has a visibility flag and raises events that request section editing, request
 * family editing or signal closing.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionTreeSecciones : IRegion
    {
        IControllerEdicionArticulo Controller { get; }

        Boolean IsRegionVisible { get; set; }

        void Initialize(IModelEdicionArticulo model);

        void Refresh();

        event EventHandler<EventArgs> OnEdicionSeccionRequiered;

        event EventHandler<EventArgs> OnEdicionFamiliaRequiered;

        event EventHandler<EventArgs> OnClosed;
    }
}
