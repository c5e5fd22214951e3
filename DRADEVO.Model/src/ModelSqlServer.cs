/*
 * Exposes the SQL server list model and the connection test model. Each is created on first
 * access, and later reads return the same instance, so any state it holds lasts as long as this
 * object.
 */
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public class ModelSqlServer : IModelSqlServer
    {
        private IModelServidoresSQL servidores;
        private IModelTestConexionSQL testConexion;

        public IModelServidoresSQL Servidores
        {
            get
            {
                if (servidores == null)
                {
                    servidores = new ModelServidoresSQL();
                }
                return servidores;
            }
        }

        public IModelTestConexionSQL TestConexion
        {
            get
            {
                if (testConexion == null)
                {
                    testConexion = new ModelTestConexionSQL();
                }
                return testConexion;
            }
        }
    }
}
