using System;

namespace DRADEVO.Base.Dispositivos
{
    /// <summary>
    /// Textos del comprobante de cobro en la configuración XML del TEF; los mismos campos que
    /// TefParamInfoComprobante.
    /// </summary>
    public class XmlConfigTefComprobante
    {
        public XmlConfigTefComprobante()
        {
            this.MsgEnComercio = "";
            this.MostrarNum = "";
            this.TextoFirma = "";
            this.MensajeIni = "";
            this.MensajeFin = "";
            this.MensajeLegal = "";
        }

        public String MsgEnComercio { get; set; }
        public String MostrarNum { get; set; }
        public String TextoFirma { get; set; }
        public String MensajeIni { get; set; }
        public String MensajeFin { get; set; }
        public String MensajeLegal { get; set; }
    }
}
