/*
 * Holds the port number as a string, not a number, and stays null until set.
 */
using System.Xml.Serialization;

namespace DRADEVO.Base.Dispositivos
{
    public class XmlConfigTefPuerto 
    {

        public string NumPuerto
        {
            get;
            set;
        }
    }
}
