using System;
using System.Xml.Serialization;

namespace DRADEVO.Base.Dispositivos
{
    /// <summary>
    /// Definición de la impresora del banco.
    /// </summary>
    public class XmlConfigTefImpresora
    {
        /// <summary>
        /// Every field starts as an empty string, so it is not null unless null is assigned.
        /// </summary>
        public XmlConfigTefImpresora()
        {
            this.NomImpresora = "";
            this.SecInicio = "";
            this.SecFinal = "";
            this.SecResaltado = "";
            this.SecNormal = "";
        }

        /// <summary>
        /// Obtiene o establece el identificador de la impresora.
        /// </summary>
        public String NomImpresora { get; set; }
        /// <summary>
        /// Obtiene o establece el valor de SecInicio.
        /// </summary>
        public String SecInicio { get; set; }
        /// <summary>
        /// Obtiene o establece el valor de SecFinal.
        /// </summary>
        public String SecFinal { get; set; }
        /// <summary>
        /// Obtiene o establece el valor de SecResaltado.
        /// </summary>
        public String SecResaltado { get; set; }
        /// <summary>
        /// Obtiene o establece el valor de SecNormal.
        /// </summary>
        public String SecNormal { get; set; }
    }
}
