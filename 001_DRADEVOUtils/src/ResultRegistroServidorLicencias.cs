namespace DRADEVO.Utils
{
    /// <summary>
    /// Resultado del registro en línea del terminal. Cada valor es el código que devuelve
    /// el servidor de licencias (ver RegistroTerminal.RegistrarEnLinea): 0 licencia obtenida,
    /// 1 ya existe una petición, 2 error en la petición, 3 no se puede recibir la petición,
    /// 4 servicio no disponible, 5 error al acceder al fichero de petición.
    /// </summary>
    public enum ResultRegistroServidorLicencias
    {
        RegistradoOk = 0,
        LicenciaYaAsignada = 1,
        LicenciaNoValida = 2,
        NoSePuedeRecibirPeticion = 3,
        ErrorConexionServicio = 4,
        ErrorAccesoFicheroPeticion = 5
    }
}
