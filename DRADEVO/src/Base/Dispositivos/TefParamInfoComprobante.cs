namespace DRADEVO.Base.Dispositivos
{
    /// <summary>
    /// Clase que hace referencia a la información de la configuración del comprobante
    /// </summary>
    public class TefParamInfoComprobante
    {
        /// <summary>
        /// All six parameters start as their own non-null TefParam instances, so callers can read
        /// or fill any receipt setting right after construction without checking for null first.
        /// </summary>
        public TefParamInfoComprobante()
        {
            MsgEnComercio = new TefParam();
            MostrarNum = new TefParam();
            TextoFirma = new TefParam();
            MensajeIni = new TefParam();
            MensajeFin = new TefParam();
            MensajeLegal = new TefParam();
        }
        /// <summary>
        /// Si el mensaje se imprime en comercio
        /// </summary>
        public TefParam MsgEnComercio { get; set; }
        /// <summary>
        /// Si el mensaje se muestra al imprimir
        /// </summary>
        public TefParam MostrarNum { get; set; }
        /// <summary>
        /// Texto que será impreso al imprimir
        /// </summary>
        public TefParam TextoFirma { get; set; }
        /// <summary>
        /// Mensaje inicial
        /// </summary>
        public TefParam MensajeIni { get; set; }
        /// <summary>
        /// Mensaje final
        /// </summary>
        public TefParam MensajeFin { get; set; }
        /// <summary>
        /// Mensaje legal
        /// </summary>
        public TefParam MensajeLegal { get; set; }
    }
}
