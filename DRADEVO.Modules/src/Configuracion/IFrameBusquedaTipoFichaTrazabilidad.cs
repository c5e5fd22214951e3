/*
 * Describes a search frame for traceability record types. It exposes its search, a virtual item
 * source and a flag that allows creating a type, and it raises selection and close events.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IFrameBusquedaTipoFichaTrazabilidad
    {
        BusquedaTipoFichaTrazabilidad Busqueda { get; }
        Boolean CanCreateTipoFicha { get; set; }
        GenericVirtualSource<TipoFichaTrazabilidad> VirtualSource { get; }

        event EventHandler<TipoFichaTrazabilidadSeleccionadaEventArgs> OnTipoFichaSeleccionada;
        event EventHandler OnClosed;
    }
}
