using System;
using System.Data.SqlClient;
using System.ServiceModel;

namespace DRADEVO.Replicacion
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Detecta errores provocados por no poder conectar a la base de datos remota.
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static bool IsConnectionException(Exception ex)
        {
            if (ex is SqlException)
            {
                switch ((ex as SqlException).Number)
                {
                    // The server was not found or was not accessible.
                    case 53:
                    case -1:
                    // Login failed for user '{0}'. 
                    case 18456:
                    case 1231:
                    case 64:
                    case 4060:
                    case 17829:
                    case 17830:
                    case 21670:
                    case 17142:
                        return true;
                }
            }
            
            if (ex is InvalidOperationException)
            {
                return true;
            }

            return false;
        }

        public static bool IsWCFException(Exception ex)
        {
            // EndpointNotFoundException derives from CommunicationException, so the second test
            // alone would cover both.
            if (ex is EndpointNotFoundException || ex is CommunicationException)
            {
                return true;
            }

            return false;            
        }

        /// <summary>
        /// Error 547 is a constraint conflict, such as a row whose parent has not arrived yet.
        /// </summary>
        public static bool IsForeignKeyException(SqlException ex)
        {
            if ((ex as SqlException).Number == 547) // Llaves Foraneas
            {
                return true;
            }

            return false;
        }
    }
}
