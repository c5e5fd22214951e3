/*
 * Writes any object to an XML file and reads it back using XmlSerializer built for the object's
 * runtime type or a given type. Both methods catch every exception: Serializar then returns
 * normally, and Deserializar returns null.
 */
using System.Xml.Serialization;
using System.IO;
using System;

namespace DRADEVO.Base
{
    public class HelperXmlSerializer
    {
        public void Serializar(object obj, string fullPath)
        {
            try
            {
                // The serializer is built from the runtime type rather than the declared one, so
                // derived instances keep their own members in the XML.
                XmlSerializer _serializer = new XmlSerializer(obj.GetType());
                // File.Create truncates an existing file, so a failed write can leave the target
                // empty or partial.
                using (FileStream fs = File.Create(fullPath))
                {
                    _serializer.Serialize(fs, obj);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Null here can mean the file was missing, unreadable or not valid for tipo; callers
        /// cannot tell these apart.
        /// </summary>
        public object Deserializar(Type tipo, string fullPath)
        {
            object obj = null;

            try
            {
                if (!File.Exists(fullPath))
                {
                    return null;
                }
                XmlSerializer _serializer = new XmlSerializer(tipo);
                using (FileStream fs = File.Open(fullPath, FileMode.Open))
                {
                    obj = _serializer.Deserialize(fs);
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                return null;
            }

            return obj;
        }
    }
}
