/*
 * Tests SQL Server reachability, for the server alone or for one database. Each test has one
 * overload with login and password and one without, all take a timeout, and all return a
 * TipoErrorSQL. IsBasedatosConfigurada checks a connection string.
 */
namespace DRADEVO.Model
{
    public interface IModelTestConexionSQL
    {
        Entities.TipoErrorSQL TestServerConnection(string server, string login, string password, int timeOut);
        Entities.TipoErrorSQL TestServerConnection(string server, int timeOut);

        Entities.TipoErrorSQL TestDatabaseConection(string server, string database, string login, string password, int timeOut);
        Entities.TipoErrorSQL TestDatabaseConection(string server, string database, int timeOut);

        bool IsBasedatosConfigurada(string connectionString);
    }
}
