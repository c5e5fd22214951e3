/*
 * Describes the favourites configuration region, which is initialized with a section id. It
 * exposes its model and raises events when a section is chosen, when it closes, and when it
 * switches to family or self-service configuration.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionConfiguracionFavorito : IRegion
    {
        void Initialize(Int32 idSeccion);

        IModelConfiguracionFavorito Model { get; }

        event EventHandler<EventArgs> OnConfiguracionFamiliaSelected;

        event EventHandler<EventArgs> OnConfiguracionAutoservicioSelected;

        event EventHandler<SeccionSeleccionadaEventArgs> OnSeccionSeleccionada;

        event EventHandler<EventArgs> OnClosed;
    }
}
