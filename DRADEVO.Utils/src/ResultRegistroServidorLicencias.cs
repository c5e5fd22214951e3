namespace DRADEVO.Utils
{
    /// <summary>
    /// Resultado del registro en línea del terminal. Cada valor es el código que devuelve
    /// el servidor de licencias (ver RegistroTerminal.RegistrarEnLinea): 0 licencia obtenida,
    /// 1 ya existe una petición, 2 error en la petición, 4 servicio no disponible.
    /// </summary>
    public enum ResultRegistroServidorLicencias
    {
        RegistradoOk = 0,
        LicenciaYaAsignada = 1,
        LicenciaNoValida = 2,
        OrdenPreparacionNoValida = 3,
        ErrorConexionServicio = 4,
        MACNoValida = 5
    }
}
