/*
 * User search contract exposing an IBusquedaUsuario search and a switch that allows creating
 * users, raising events for a selected user or for closing.
 */
using System;

using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules
{
    public interface IRegionBusquedaUsuario
    {
        IBusquedaUsuario BusquedaUsuario { get; }

        bool CanCreateUsuario { get; set; }

        event EventHandler<UsuarioSeleccionadoEventArgs> OnUsuarioSeleccionado;
        event EventHandler<EventArgs> OnClosed;
    }
}
