/*
 * Provides four customer searches built on GenericBusquedaDescripcion<Cliente>, by tax number,
 * name, telephone or customer code, that differ only in which IDataServiceCliente query answers
 * GetValues. Each keeps the result cap given at construction and, on every search, passes the
 * typed text and that cap straight to the service and returns its list unchanged. The base class
 * is what calls GetValues.
 */
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class BusquedaClientePorNIF : GenericBusquedaDescripcion<Cliente>
    {
        /// <summary>
        /// Upper bound on rows asked of the service; no check is made here, so any value goes to
        /// the query as given.
        /// </summary>
        int maxResultadosBusqueda;

        public BusquedaClientePorNIF(int maxResultadosBusqueda)
        {
            this.maxResultadosBusqueda = maxResultadosBusqueda;
        }

        protected override IList<Cliente> GetValues(string textoABuscar)
        {
            // The service is fetched from the container on each call rather than kept in a field.
            IDataServiceCliente servicioClientes = Container.Instance.Get<IDataServiceCliente>();
            var clientes = servicioClientes.GetClienteByNIF(textoABuscar, maxResultadosBusqueda);

            return clientes;
        }
    }

    public class BusquedaClientePorNombre : GenericBusquedaDescripcion<Cliente>
    {
        int maxResultadosBusqueda;

        public BusquedaClientePorNombre(int maxResultadosBusqueda)
        {
            this.maxResultadosBusqueda = maxResultadosBusqueda;
        }


        protected override IList<Cliente> GetValues(string textoABuscar)
        {
            IDataServiceCliente servicioClientes = Container.Instance.Get<IDataServiceCliente>();
            var clientes = servicioClientes.GetClienteByNombre(textoABuscar, maxResultadosBusqueda);

            return clientes;
        }
    }

    public class BusquedaClientePorTelefono : GenericBusquedaDescripcion<Cliente>
    {
        int maxResultadosBusqueda;

        public BusquedaClientePorTelefono(int maxResultadosBusqueda)
        {
            this.maxResultadosBusqueda = maxResultadosBusqueda;
        }

        protected override IList<Cliente> GetValues(string textoABuscar)
        {
            IDataServiceCliente servicioClientes = Container.Instance.Get<IDataServiceCliente>();
            var clientes = servicioClientes.GetClienteByTelefono(textoABuscar, maxResultadosBusqueda);

            return clientes;
        }
    }

    public class BusquedaClientePorCodigo : GenericBusquedaDescripcion<Cliente>
    {
        int maxResultadosBusqueda;

        public BusquedaClientePorCodigo(int maxResultadosBusqueda)
        {
            this.maxResultadosBusqueda = maxResultadosBusqueda;
        }

        protected override IList<Cliente> GetValues(string textoABuscar)
        {
            IDataServiceCliente servicioClientes = Container.Instance.Get<IDataServiceCliente>();
            var clientes = servicioClientes.GetClienteByCodigo(textoABuscar, maxResultadosBusqueda);

            return clientes;
        }
    }
}
