/*
 * Sorts SQL Server error numbers into TipoErrorSQL categories with one switch. Each listed number
 * maps to exactly one category, and any number not listed, including 0, gives ErrorNoDefinido.
 */
namespace DRADEVO.Entities
{
    public static class ErrorSQL
    {
        public static TipoErrorSQL GetTipoErrorByErrorNumber(int sqlErrorNumber)
        {
            // Before adding a number, check that it is not already in another case; C# rejects
            // duplicate case labels at compile time.
            switch (sqlErrorNumber)
            {
                // Every number from here down to 21670 falls through to the single ErrorConexion
                // return.
                case -1:
                case 2:
                case 40: //Could not open a connection to SQL Server
                case 53:
                case 64:
                case 109:
                case 1231:
                case 10054: //Se forzó el cierre de una conexión existente por el host remoto.
                case 17142: //SQL Server service has been paused. No new connections can be accepted at this time. Try again later.
                case 17829: //-2147217887
                case 17830: //-2147217888

                case 21670: //-2147467259
                    return TipoErrorSQL.ErrorConexion;

                case 1038:
                    return TipoErrorSQL.NombreBaseDatosNoValido;
                case 1801:
                    return TipoErrorSQL.LaBaseDatosYaExiste;
                case 2627:
                    return TipoErrorSQL.PrimaryKeyDuplicada;
                    

                // 4060 shares ErrorIdentificacionBaseDatos with 18452 and 18456 further down; both
                // groups return the same value.
                case 4060:
                    return TipoErrorSQL.ErrorIdentificacionBaseDatos;
                                        

                case 229:
                case 230:
                case 262:
                case 297:
                case 300:
                case 6004:
                case 7416:
                case 7610:
                case 7666:
                case 8189:
                case 10011:
                case 14126:
                case 18451:
                case 18461:
                    return TipoErrorSQL.NoHayPermisoCreacion;                
                case 5105:
                case 5111:
                case 5121:
                case 5133:
                    return TipoErrorSQL.NoExistePathFicheroDatos;
                case 5170:
                    return TipoErrorSQL.NombreFicheroDatosNoValido;
                case 1802:
                    return TipoErrorSQL.NombreFicheroDatosYaExiste;
                
                case 15240:
                case 21820:
                    return TipoErrorSQL.NoHayPermisoAccesoFicheroDatos;
                case 15063:
                    return TipoErrorSQL.LoginAsignadoOtroUsuario;
                case 18452:
                case 18456:
                    return TipoErrorSQL.ErrorIdentificacionBaseDatos;

                // Unknown numbers give ErrorNoDefinido rather than an exception, so a new error
                // needs its own case to be classified.
                default:
                    return TipoErrorSQL.ErrorNoDefinido;
            }
           
        }

        
    }
}
