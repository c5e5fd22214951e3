/*
 * Holds a device identifier as a plain string, which stays null until set.
 */
using System.Xml.Serialization;

namespace DRADEVO.Base.Dispositivos
{
    public class XmlConfigTefDispositivo 
    {
        public string IdDisp
        {
            get;
            set;
        }
    }
}
