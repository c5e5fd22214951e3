/*
 * Holds the merchant TEF settings as plain strings, under the same seven names that
 * TefParamInfoComercio uses as TefParam objects. There is no constructor and there are no
 * defaults, so every value stays null until assigned.
 */
using System.Xml.Serialization;

namespace DRADEVO.Base.Dispositivos
{
    public class XmlConfigTefComercio 
    {
        public string IdComercio
        {
            get;
            set;
        }

        public string IdUsuario
        {
            get;
            set;
        }

        public string IdTerminal
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }

        public string URLServer
        {
            get;
            set;
        }

        public string URLServer2
        {
            get;
            set;
        }

        public string DirFicheros
        {
            get;
            set;
        }

    }
}
