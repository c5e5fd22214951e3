/*
 * Describes the self-service configuration region. It holds its model and four nested regions:
 * article search, full sales screen, image selection and article editing. It raises events to
 * close or to switch to family or favourite configuration.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionConfiguracionAutoservicio : IRegion
    {
        IModelConfiguracionAutoservicio Model { get; }

        IRegionBusquedaArticulo RegionBusquedaArticulo { get; }
        IRegionPantallaVentaCompleta RegionPantallaVentaCompleta { get; }
        IRegionSelectorImagen RegionSelectorImagen { get; }
        IRegionEdicionArticulo RegionEdicionArticulo { get; }

        void Initialize();

        event EventHandler<EventArgs> OnClosed;
        event EventHandler<EventArgs> OnConfiguracionFamiliaSelected;
        event EventHandler<EventArgs> OnConfiguracionFavoritoSelected;


    }
}
