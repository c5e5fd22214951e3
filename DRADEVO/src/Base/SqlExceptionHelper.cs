/*
 * Sorts exceptions from data access so that callers can tell a lost or unavailable connection, or
 * the SQL error number 547 checked by IsForeignKeyException, from other errors.
 */
using System;
using System.Data.SqlClient;

namespace DRADEVO.Base
{
    public static class SqlExceptionHelper
    {
        /// <summary>
        /// Comprueba si la excepcion es debido a un error en la conexión, la base de datos no se encuentra
        /// no soportada... etc
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static bool IsConnectionException(Exception ex)
        {
            // For a SqlException only Number is checked against the fixed list below; any other
            // number counts as not a connection problem.
            if (ex is SqlException)
            {                
                int errorCode = (ex as SqlException).Number;
                switch (errorCode)
                {
                    case -1 :
                    case -2 :                
                    case 4060 :                
                    case 1231 :                
                    case 10054 :               
                    case 64 :               
                    case 53 :
                    case 17142 :
                    case 17829 :
                    case 17830 :
                    case 18456 :
                    case 21670:
                        return true;
                    default :
                        return false;
                }                
            }
            else if(ex is InvalidOperationException )
            {
                // Every InvalidOperationException counts as a connection problem, whatever its
                // cause.
                return true;
            }
            else if (ex is DataServiceException)
            {
                // A DataServiceException counts only when its Tipo is ServidorNoDisponible.
                if ((ex as DataServiceException).Tipo == TipoDataServiceException.ServidorNoDisponible)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Reads ex.Number directly, so a null argument throws instead of returning false.
        /// </summary>
        public static bool IsForeignKeyException(SqlException ex)
        {
            // Ver: https://social.msdn.microsoft.com/Forums/vstudio/es-ES/82ce6417-2f83-4ec6-9f1c-228005f2e52c/posibles-mensajes-de-error-sql
            if (ex.Number == 547)
            {
                return true;
            }

            return false;
        }
    }
}
