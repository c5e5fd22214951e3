/*
 * Describes a ticket-template search frame that can be refreshed. It raises events when a template
 * is chosen, when a new one is requested and when it closes.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    public interface IFrameBusquedaTiquets
    {
        Boolean IsNuevoEnabled { get; set; }

        event EventHandler<PlantillaTiquetSeleccionadaEventArgs> OnPlantillaTiquetSeleccionada;
        event EventHandler OnNuevaPlantillaTiquet;
        event EventHandler OnClosed;

        void Refresh();
    }
}
