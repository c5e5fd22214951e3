/*
 * An XmlDocument that loads XML text at construction and adds lookups by element name anywhere
 * under the root, plus a static attribute reader.
 */
using System.Xml;

namespace DRADEVO.Base
{
    public class XmlParser : XmlDocument
    {
        public XmlParser()
        {
        }
        public XmlParser(string xml)
        {
            // Malformed XML makes LoadXml throw, so construction fails.
            this.LoadXml(xml);
        }

        public string GetValorNodo(string nombreNodo)
        {
            XmlElement root = DocumentElement;
            // GetElementsByTagName searches all descendants of the root, and only the first
            // match's text is returned; with two total elements, the first one's text comes back.
            XmlNodeList nodeList = root.GetElementsByTagName(nombreNodo);
            if (nodeList.Count > 0)
            {
                return nodeList[0].InnerText;
            }
            return "";
        }

        public XmlNodeList GetNodos(string nombreNodo)
        {
            XmlElement root = DocumentElement;
            XmlNodeList nodeList = root.GetElementsByTagName(nombreNodo);
            return nodeList;
        }

        public bool ExisteNodo(string nombreNodo)
        {
            XmlElement root = DocumentElement;
            XmlNodeList nodeList = root.GetElementsByTagName(nombreNodo);
            if (nodeList.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns an empty string for a null node and for a missing attribute alike, so these look
        /// the same as an empty attribute value.
        /// </summary>
        public static string GetValorAtributo(XmlNode nodo, string nombreAtributo)
        {
            if (nodo == null)
            {
                return "";
            }
            XmlNode nodoAtributo = nodo.Attributes.GetNamedItem(nombreAtributo);
            if (nodoAtributo == null)
            {
                return "";
            }
            return nodoAtributo.InnerText;
        }
    }
}
