using System.Xml.Serialization;

namespace DRADEVO.Base.Dispositivos
{
    /// <summary>
    /// Definición de los tipos de tarjetas del banco.
    /// </summary>
    public class XmlConfigTefTarjetas
    {
        /// <summary>
        /// Obtiene o establece el valor de la tarjeta de credito.
        /// </summary>
        public string Credito { get; set; }
        /// <summary>
        /// Obtiene o establece el valor de la tarjeta de debito.
        /// </summary>
        public string Debito { get; set; }
        /// <summary>
        /// Obtiene o establece el valor de la tarjeta EBT.
        /// </summary>
        public string EBT { get; set; }
        /// <summary>
        /// Obtiene o establece el valor de la tarjeta LoyaltyCard.
        /// </summary>
        public string LoyaltyCard { get; set; }
        /// <summary>
        /// Obtiene o establece el valor de la tarjeta GiftCard.
        /// </summary>
        public string GiftCard { get; set; }
    }
}
