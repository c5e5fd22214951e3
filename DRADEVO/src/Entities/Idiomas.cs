/*
 * Loads the list of available languages from an XML file when constructed, adding one Idioma per
 * Language element with its Culture and Description attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace DRADEVO.Entities
{
    public class Idiomas: List<Idioma>
    {
        //------------------------------------------------------------//
        // Atributos
        //------------------------------------------------------------//
        public static string PATH_IDIOMAS = AppDomain.CurrentDomain.BaseDirectory + "\\Data\\Languages.xml";

        //------------------------------------------------------------//
        // Constructor
        //------------------------------------------------------------//

        public Idiomas()
        {
            foreach (Idioma lang in ReadIdiomasFromXML())
            {
                Add(lang);
            }
        }
        //------------------------------------------------------------//
        // Métodos Privados
        //------------------------------------------------------------//
        private List<Idioma> ReadIdiomasFromXML()
        {
            List<Idioma> listIdiomas = new List<Idioma>();

            XmlReader reader = XmlReader.Create(PATH_IDIOMAS);

            while (reader.Read())
            {
                // Language elements are matched at any depth, and a missing attribute becomes an
                // empty string rather than null.
                if (reader.IsStartElement("Language"))
                {
                    Idioma lang = new Idioma();

                    lang.Cultura = reader.GetAttribute("Culture") ?? "";
                    lang.Descripcion = reader.GetAttribute("Description") ?? "";

                    listIdiomas.Add(lang);
                }
            }

            return listIdiomas;
        }
    }
}
