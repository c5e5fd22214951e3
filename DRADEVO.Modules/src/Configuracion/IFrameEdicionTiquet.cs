/*
 * Describes a ticket-template editor that is initialized with one template. It exposes its
 * description and configuration tabs and raises an event when it closes.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    public interface IFrameEdicionTiquet
    {
        void Initialize(PlantillaTiquet plantillaTiquet);

        event EventHandler OnClosed;
        TabDescripcionPlantillaTiquet TabDescripcion { get; }
        TabConfiguracionPlantillaTiquet TabConfiguracion { get; }
    }
}
