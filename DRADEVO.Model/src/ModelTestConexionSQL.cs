/*
 * Checks whether a SQL Server instance, or a given database on it, accepts a connection within a
 * number of seconds, and reports the outcome as a TipoErrorSQL value instead of throwing. Each
 * public test method builds a connection string, using either a SQL login or integrated security,
 * and hands it to a private loop. That loop opens and closes one SqlConnection repeatedly,
 * sleeping between attempts while the SQL error is of a retryable kind. Any other SqlException
 * ends the loop and is mapped through ErrorSQL. A separate method reads a flag from the Terminal
 * table to tell whether the database has been set up.
 */
using System;
using System.Data.SqlClient;
using System.Threading;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public class ModelTestConexionSQL : IModelTestConexionSQL
    {
        #region Test Server Connection

        /// <summary>
        /// Uses SQL authentication; IntegratedSecurity is set false explicitly so the login and
        /// password are the credentials sent.
        /// </summary>
        public TipoErrorSQL TestServerConnection(String server, String login, String password, int timeOut)
        {
            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();
            sqlBuilder.DataSource = server;
            sqlBuilder.UserID = login;
            sqlBuilder.Password = password;
            sqlBuilder.IntegratedSecurity = false;
            TipoErrorSQL tipoError = DoTestServerConnection(sqlBuilder.ConnectionString, timeOut);
            return tipoError;
        }

        /// <summary>
        /// Uses the Windows identity of the running process, so no login or password goes into the
        /// connection string.
        /// </summary>
        public TipoErrorSQL TestServerConnection(String server, int timeOut)
        {
            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();
            sqlBuilder.DataSource = server;
            sqlBuilder.IntegratedSecurity = true;
            TipoErrorSQL tipoError = DoTestServerConnection(sqlBuilder.ConnectionString, timeOut);
            return tipoError;
        }

        /// <summary>
        /// Retries until an open succeeds or the elapsed seconds reach timeout, so a timeout of 0
        /// or less skips the loop entirely and returns ErrorIdentificacionBaseDatos without any
        /// attempt.
        /// </summary>
        private TipoErrorSQL DoTestServerConnection(String connectionString, int timeout)
        {
            TipoErrorSQL tipoError = TipoErrorSQL.SinError;

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                bool conected = false;

                try
                {
                    DateTime start = DateTime.Now;

                    while ((conected == false) && (HelperDateTime.GetSeconds(start, DateTime.Now) < timeout))
                    {
                        try
                        {
                            conn.Open();
                            conn.Close();
                            conected = true;
                        }
                        catch (SqlException ex)
                        {
                            // Only two outcomes retry after a one second pause:
                            // ErrorIdentificacionBaseDatos, and SQLisStartingUp when the raw
                            // number is exactly 4060. Any other error is rethrown to the outer
                            // catch, which maps the number again and ends the test.
                            TipoErrorSQL error = ErrorSQL.GetTipoErrorByErrorNumber(ex.Number);
                            
                            switch (error)
                            {
                                case TipoErrorSQL.ErrorIdentificacionBaseDatos:
                                    Thread.Sleep(1000);
                                    break;

                                case TipoErrorSQL.SQLisStartingUp:
                                    if (ex.Number == 4060)
                                    {
                                        Thread.Sleep(1000);
                                        break;
                                    }
                                    else
                                        throw ex;

                                default:
                                    throw ex;
                            }
                        }
                    }

                    // Reached when the loop exits normally: either an open succeeded, or time ran
                    // out while every failure was retryable.
                    tipoError = (conected == true ? TipoErrorSQL.SinError : TipoErrorSQL.ErrorIdentificacionBaseDatos);
                }
                catch (SqlException ex)
                {
                    tipoError = ErrorSQL.GetTipoErrorByErrorNumber(ex.Number);
                }
                catch (Exception ex)
                {
                    // An InvalidOperationException, which Open can raise for a connection in the
                    // wrong state, is reported as ConnectionBusy; every other non-SQL exception
                    // becomes UnknownError.
                    tipoError = (ex is InvalidOperationException ? TipoErrorSQL.ConnectionBusy : TipoErrorSQL.UnknownError);
                }
            }


            return tipoError;
        }

        #endregion

        #region Test Database Connection

        /// <summary>
        /// Works like the server test but also sets InitialCatalog, so a successful open shows that
        /// the named database is reachable with these credentials.
        /// </summary>
        public TipoErrorSQL TestDatabaseConection(String server, String database, String login, String password, int timeOut)
        {
            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();
            sqlBuilder.DataSource = server;
            sqlBuilder.InitialCatalog = database;
            sqlBuilder.UserID = login;
            sqlBuilder.Password = password;
            sqlBuilder.IntegratedSecurity = false;
            
            TipoErrorSQL tipoError = DoTestDatabaseConection(sqlBuilder.ConnectionString, timeOut);
            return tipoError;
        }

        public TipoErrorSQL TestDatabaseConection(String server, String database, int timeOut)
        {
            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();
            sqlBuilder.DataSource = server;
            sqlBuilder.InitialCatalog = database;
            sqlBuilder.IntegratedSecurity = true;
            TipoErrorSQL tipoError = DoTestDatabaseConection(sqlBuilder.ConnectionString, timeOut);
            return tipoError;
        }

        /// <summary>
        /// Differs from DoTestServerConnection only in its retry rule: it waits 800 ms and retries
        /// on ErrorIdentificacionBaseDatos or ErrorConexion, with no check on the raw error number.
        /// </summary>
        private TipoErrorSQL DoTestDatabaseConection(String connectionString, int timeout)
        {
            TipoErrorSQL tipoError = TipoErrorSQL.SinError;

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                bool conected = false;

                try
                {
                    DateTime start = DateTime.Now;

                    while ((conected == false) && (HelperDateTime.GetSeconds(start, DateTime.Now) < timeout))
                    {
                        try
                        {
                            conn.Open();
                            conn.Close();
                            conected = true;
                        }
                        catch (SqlException ex)
                        {
                            TipoErrorSQL error = ErrorSQL.GetTipoErrorByErrorNumber(ex.Number);
                            
                            if (error == TipoErrorSQL.ErrorIdentificacionBaseDatos ||
                                error == TipoErrorSQL.ErrorConexion)
                            {
                                Thread.Sleep(800);
                            }
                            else
                                throw ex;
                        }
                    }

                    // Timing out after only retryable failures yields
                    // ErrorIdentificacionBaseDatos, the same value the server test returns in that
                    // case.
                    tipoError = (conected == true ? TipoErrorSQL.SinError : TipoErrorSQL.ErrorIdentificacionBaseDatos);
                }
                catch (SqlException ex)
                {
                    tipoError = ErrorSQL.GetTipoErrorByErrorNumber(ex.Number);
                }
                catch (Exception ex)
                {
                    tipoError = (ex is InvalidOperationException ? TipoErrorSQL.ConnectionBusy : TipoErrorSQL.UnknownError);
                }
            }

            return tipoError;
        }

        #endregion


        /// <summary>
        /// Unlike the test methods, this does not catch exceptions from opening or querying, so
        /// they reach the caller.
        /// </summary>
        public bool IsBasedatosConfigurada(String connectionString)
        {
            bool isConfig = false;

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();

                String sql = "SELECT TOP(1) IsDatabaseInicializada FROM Terminal";

                SqlCommand command = new SqlCommand(sql, conn);

                object valor = command.ExecuteScalar();
                // No rows gives null and a NULL column gives DBNull; both leave the result false.
                if(valor != null && valor != DBNull.Value)
                {
                    // Compared as lowercased text, so a bit column's True or a string such as TRUE
                    // gives true, while 1 from an integer column gives false.
                    isConfig = valor.ToString().ToLower().Equals("true");
                }
            }

            return isConfig;
        }


    }
}
