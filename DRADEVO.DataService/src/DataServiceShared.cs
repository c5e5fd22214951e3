/*
 * Hands out SQL Server connections, turns data-access exceptions into typed service exceptions,
 * reads the database's change-tracking version and checks that the online server can be reached.
 * Each method obtains a connection through GetConnection, which resolves the connection factory
 * from the shared Container on every call. The isOnLine flag is passed straight to the factory to
 * pick the connection.
 */
using System;
using System.Data.SqlClient;
using DRADEVO.Base;
using System.Data;

namespace DRADEVO.DataService
{
    public class DataServiceShared
    {
        protected SqlConnection GetConnection(bool isOnLine)
        {
            ISharedConnectionFactory factory = Container.Instance.Get<ISharedConnectionFactory>();
            // The factory result is cast with "as", so a connection that is not a SqlConnection
            // comes back as null.
            return (factory.GetConnection(isOnLine) as SqlConnection);
        }

        protected DataServiceException GetDataServiceException(Exception ex)
        {
            var exception = new DataServiceException(ex);
            // Checks run in order: any InvalidOperationException, or a SqlException the helper
            // classifies as a connection failure, becomes ServidorNoDisponible; everything else
            // becomes Generico.
            if (ex is InvalidOperationException)
            {
                exception.Tipo = TipoDataServiceException.ServidorNoDisponible;
            }
            else if (ex is SqlException && SqlExceptionHelper.IsConnectionException((ex as SqlException)))
            {
                exception.Tipo = TipoDataServiceException.ServidorNoDisponible;
            }
            else
            {
                exception.Tipo = TipoDataServiceException.Generico;
            }
            return exception;
        }

        public long GetNewAnchor(bool isOnLine)
        {
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                // CHANGE_TRACKING_CURRENT_VERSION returns a bigint, or NULL when change tracking
                // is not enabled on the database, in which case the cast below throws.
                string sql = "SELECT CHANGE_TRACKING_CURRENT_VERSION()";
                SqlCommand cmd = new SqlCommand(sql, connection);
                Object result = cmd.ExecuteScalar();
                return (long)result;
            }
        }

        public bool TestSharedConnection()
        {
            try
            {
                // Always tests the online connection, and any exception, including one from the
                // factory, is reported as false.
                bool test = false;
                //Connexió amb el servidor
                using (SqlConnection connection = GetConnection(true))
                {
                    connection.Open();
                    test = (connection.State == System.Data.ConnectionState.Open);
                    if (test)
                        connection.Close();
                }

                return test;
            }
            catch
            {
                return false;
            }
        }
    }
}
