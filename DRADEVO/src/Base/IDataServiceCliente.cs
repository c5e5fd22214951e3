/*
 * Client data access: get a client by id, search by tax id, name, phone or code with a top limit
 * on results, save, delete, and create or check client codes.
 */
using DRADEVO.Entities;
using System.Collections.Generic;

namespace DRADEVO.Base
{
    public interface IDataServiceCliente
    {
        Cliente GetCliente(int idCliente);
        List<Cliente> GetClienteByNIF(string nif, int top);
        List<Cliente> GetClienteByNombre(string nombre, int top);
        List<Cliente> GetClienteByTelefono(string telefono, int top);
        List<Cliente> GetClienteByCodigo(string codigo,int top);
        void Save(Cliente cliente);
        void DeleteCliente(int idCliente);

        string GetNextCodigoCliente();
        bool ExisteCodigoCliente(Cliente cliente, string codigo);
    }
}
