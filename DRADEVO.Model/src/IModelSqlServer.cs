/*
 * Groups the SQL server list model with the connection test model.
 */
namespace DRADEVO.Model
{
    public interface IModelSqlServer
    {
        IModelServidoresSQL Servidores { get; }
        IModelTestConexionSQL TestConexion { get; }
    }
}
