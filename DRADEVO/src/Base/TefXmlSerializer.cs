/*
 * Reads and writes an ITef settings object as XML in TefSettings.xml under the application's base
 * directory, using HelperXmlSerializer.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using DRADEVO.Base;
using DRADEVO.Base.Dispositivos;

namespace DRADEVO.Base
{
    public class TefXmlSerializer
    {
        private HelperXmlSerializer helper;
        private String path;

        public TefXmlSerializer()
        {
            helper = new HelperXmlSerializer();
            path = AppDomain.CurrentDomain.BaseDirectory + "TefSettings.xml";
        }

        public ITef Load()
        {
            // Only the es-ES culture loads anything, as TefServired; any other culture returns
            // null, which callers must handle.
            switch (DRADEVO.Recursos.Strings.Cultura.Name)
            {
                case "es-ES":
                    return (TefServired)helper.Deserializar(typeof(TefServired), path);
                default:
                    return null;
            }
        }

        public void Save(ITef tef)
        {
            helper.Serializar(tef, path);
        }
    }
}
