namespace DRADEVO.Base.Dispositivos
{
    /// <summary>
    /// Clase para la información de impresión
    /// </summary>
    public class InfoImpresion
    {
        /// <summary>
        /// Identificador de plantilla impresa
        /// </summary>
        public static int IdUltimaPlantillaImpresa = 0;
        /// <summary>
        /// Si el backward feed está habilitado durante la impresión térmica o fiscal
        /// </summary>
        public static bool IsBackwardFeedEnabled = false;
        /// <summary>
        /// Se puede saber si la impresora ha realizado el ForwardFeed necesario
        /// </summary>
        public static int ForwardFeed = 0;
    }
}
