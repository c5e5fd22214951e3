namespace DRADEVO.Utils
{
    /// <summary>
    /// Tipos de licencia que la pantalla de licencia pasa a RegistroTerminal: el tipo de
    /// terminal con que se valida el número de serie y el que va en la petición.
    /// </summary>
    public static class TipoLicencia
    {
        public const int Regitro = 0;
        public const int Multiservicio = 1;
    }
}
