namespace DRADEVO.Entities
{
    /// <summary>
    /// Values are explicit and run from 0 to 17 without gaps, and SinError = 0 is the default, so
    /// an unset result reads as no error.
    /// </summary>
    public enum TipoErrorSQL : int
    {
        SinError = 0,

        // ERRORES COMUNES - NO COMUNES  
		ErrorConexion = 1,
		NombreBaseDatosNoValido = 2,

        // ERRORES COMUNES           
		LaBaseDatosYaExiste = 3,
		NoHayPermisoCreacion = 4,
		NoExistePathFicheroDatos = 5,
		NombreFicheroDatosYaExiste = 6,
		NombreFicheroDatosNoValido = 7,

        // ERRORES CAMBIO BASEDATOS
        ErrorIdentificacionBaseDatos = 8,
        /// <summary>
        /// Each code has a fixed number, so members can be moved without renumbering.
        /// </summary>
        NoHayPermisoAccesoFicheroDatos = 9, 

        // ERROR INSERT DUPLICADO
        PrimaryKeyDuplicada = 10,

        // Sobraron conexiones a la base de datos.
        PoolConexionesSobrepasado = 11,

        // NO COMUNES 
        BaseDatosNoExiste = 12,

        // NO COMUNES  
        LoginAsignadoOtroUsuario = 13,

        // NO COMUNES 
        ServidorIncompatible = 14,

        // NO COMUNES
        ServidorLocalNoEncontrado = 15,

        // NO COMUNES
        NoSeHaPodidoBorrarBasedatos = 16,

        // ERROR NO DEFINIDO  
        ErrorNoDefinido = 17,

        // Names the other parts use for the same values.
        UnknownError = ErrorNoDefinido,
        ErrorServidorInaccesible = ErrorConexion,
        ErrorServicioInstanciaSQLServerCerrado = ErrorConexion,
        ConnectionBusy = ErrorConexion,
        ErrorBaseDatosIncorrecta = BaseDatosNoExiste,
        ErrorIdentificacionUsuario = ErrorIdentificacionBaseDatos,
        SQLisStartingUp = ErrorConexion,
        ErrorPermisosInsuficientesUsuario = NoHayPermisoCreacion
    }
}
