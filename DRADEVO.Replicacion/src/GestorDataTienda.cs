/*
 * Keeps the list of shops in an XML file in the Data folder under the application base directory.
 * Load rebuilds Tiendas from that file by reading the attributes of each Shop element and
 * numbering the shops from 1 in file order. Save writes Tiendas back as a Shops root with one Shop
 * element per entry. Only Load sets Tiendas, so Save does nothing until Load has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text;

namespace DRADEVO.Replicacion
{
    public class GestorDataTienda
    {
        readonly string FILENAME_SHOPS = AppDomain.CurrentDomain.BaseDirectory + @"\Data\Shops.xml";

        readonly string TAG_SHOPS = "Shops";
        readonly string TAG_SHOP = "Shop";
        readonly string TAG_SHOP_NAME = "Name";
        readonly string TAG_SHOP_DATABASE_NAME = "DatabaseName";
        readonly string TAG_SHOT_SERVER_NAME = "ServerName";

        public List<Tienda> Tiendas { get; private set; }
        public GestorDataTienda()
        {

        }

        public List<Tienda> Load()
        {
            Tiendas = new List<Tienda>();
            // With no file, Tiendas becomes an empty list rather than null.
            if (File.Exists(FILENAME_SHOPS))
            {
                using (XmlReader reader = XmlReader.Create(FILENAME_SHOPS))
                {
                    // Ids come from position and are not stored in the file: the third Shop read
                    // gets Id 3, so ids shift if the file is reordered.
                    int idPC = 1;
                    //while loop
                    while (reader.Read())
                    {
                        // GetAttribute returns null for any attribute the element lacks.
                        if (reader.IsStartElement(TAG_SHOP))
                        {
                            var tienda = new Tienda();
                            tienda.Nombre = reader.GetAttribute(TAG_SHOP_NAME);
                            tienda.DatabaseName = reader.GetAttribute(TAG_SHOP_DATABASE_NAME);
                            tienda.ServerName = reader.GetAttribute(TAG_SHOT_SERVER_NAME);
                            tienda.Id = idPC;
                            idPC++;
                            Tiendas.Add(tienda);
                        }
                    }
                }
            }

            return Tiendas;
        }

        public void Save()
        {
            // Tiendas is only set by Load, so calling Save before Load writes nothing.
            if (Tiendas == null)
                return;

            if (!File.Exists(FILENAME_SHOPS))
            {
                using (FileStream fs = File.Create(FILENAME_SHOPS)) { }
            }
            XmlWriterSettings settings = new XmlWriterSettings();
            // Output is UTF-16, and XmlReader detects that encoding when Load reads the file.
            settings.Encoding = Encoding.Unicode;
            settings.Indent = true;

            using (XmlWriter w = XmlWriter.Create(FILENAME_SHOPS, settings))
            {
                w.WriteStartDocument();
                w.WriteStartElement(TAG_SHOPS);
                foreach (var tienda in Tiendas)
                {
                    w.WriteStartElement(TAG_SHOP);
                    // Null fields are written as empty attributes, so a later Load returns empty
                    // strings instead of null.
                    w.WriteAttributeString(TAG_SHOP_NAME, tienda.Nombre ?? "");
                    w.WriteAttributeString(TAG_SHOP_DATABASE_NAME, tienda.DatabaseName ?? "");
                    w.WriteAttributeString(TAG_SHOT_SERVER_NAME, tienda.ServerName ?? "");
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndDocument();
                w.Flush();
                w.Close();
            }
        }
    }
}
