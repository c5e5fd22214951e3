/*
 * Describes a customer search region. It offers searches by name, NIF and phone, plus an initial
 * list that uses a name search. It has flags that allow creating and editing customers, and it
 * raises events when a customer is chosen or the region closes.
 */
using System;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionBusquedaCliente
    {
        Boolean CanCreateCliente { get; set; }
        Boolean IsOpcionEditarClienteEnabled { get; set; }

        BusquedaClientePorNombre BusquedaClientePorNombre  { get; }

        BusquedaClientePorNIF BusquedaClientePorNIF { get; }

        BusquedaClientePorTelefono BusquedaClientePorTelefono { get; }

        /// <summary>
        /// This property has the same type as BusquedaClientePorNombre above.
        /// </summary>
        BusquedaClientePorNombre BusquedaClientesIniciales { get; }

        void Clear();
        void Reinicializar();
        void RefreshCliente(Cliente cliente);

        event EventHandler OnClosed;
        event EventHandler<ClienteSeleccionadoEventArgs> OnClienteSeleccionado;
    }
}
