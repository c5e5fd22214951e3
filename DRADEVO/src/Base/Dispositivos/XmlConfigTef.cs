/*
 * Holds a configuration tree: an outer object whose Info property groups seven configuration
 * sections, and the constructors create each section empty so that none starts as null.
 */
using DRADEVO.Entities;

namespace DRADEVO.Base.Dispositivos
{
    public class XmlConfigTef
    {
        public class XmlTefInfo
        {
            /// <summary>
            /// Every section is created up front, so callers can read or set nested values without
            /// null checks unless a section is later replaced with null.
            /// </summary>
            public XmlTefInfo()
            {
                General = new XmlConfigTefGeneral();
                Comercio = new XmlConfigTefComercio();
                Puerto = new XmlConfigTefPuerto();
                Impresora = new XmlConfigTefImpresora();
                Comprobante = new XmlConfigTefComprobante();
                Dispositivo = new XmlConfigTefDispositivo();
                Tarjetas = new XmlConfigTefTarjetas();
            }

            public XmlConfigTefGeneral General { get; set; }

            public XmlConfigTefComercio Comercio { get; set; }

            public XmlConfigTefPuerto Puerto { get; set; }

            public XmlConfigTefImpresora Impresora { get; set; }

            public XmlConfigTefComprobante Comprobante { get; set; }

            public XmlConfigTefDispositivo Dispositivo { get; set; }

            public XmlConfigTefTarjetas Tarjetas { get; set; }
        }

        public XmlConfigTef()
        {
            Info = new XmlTefInfo();            
        }

        public XmlTefInfo Info { get; set; }
    }
}
