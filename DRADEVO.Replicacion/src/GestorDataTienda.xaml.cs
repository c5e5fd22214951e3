/*
 * Keeps the list of shops, each with a name, a database name and a server name, in the XML file
 * Data\Shops.xml under the application's base directory. Load rebuilds Tiendas from every Shop
 * element and numbers the entries 1, 2, 3 in file order. Save writes the current Tiendas back as
 * Shop elements with attributes inside a Shops root. Because only Load assigns Tiendas, Save does
 * nothing until Load has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class GestorDataTienda : IGestorDataTienda
    {
        private static string FILENAME_SHOPS = AppDomain.CurrentDomain.BaseDirectory + "\\Data\\Shops.xml";
        private readonly string TAG_SHOPS = "Shops";
        private readonly string TAG_SHOP = "Shop";
        private readonly string TAG_SHOP_NAME = "Name";
        private readonly string TAG_SHOP_DATABASE_NAME = "DatabaseName";
        private readonly string TAG_SHOP_SERVER_NAME = "ServerName";

        public GestorDataTienda()
        {
        }

        public List<Tienda> Tiendas { get; private set; }

        /// <summary>
        /// A missing file yields an empty list, not null. Ids are positions in the file rather than
        /// stored values, so they shift when shops are added or removed.
        /// </summary>
        public List<Tienda> Load()
        {
            this.Tiendas = new List<Tienda>();
            if (File.Exists(GestorDataTienda.FILENAME_SHOPS))
            {
                using (XmlReader reader = XmlReader.Create(GestorDataTienda.FILENAME_SHOPS))
                {
                    int count = 1;
                    while (reader.Read())
                    {
                        // IsStartElement moves to the next content node and tests its name, so
                        // Shop elements match at any depth; an absent attribute gives null.
                        if (reader.IsStartElement(TAG_SHOP))
                        {
                            Tienda tienda = new Tienda();
                            tienda.Nombre= reader.GetAttribute(TAG_SHOP_NAME);
                            tienda.DatabaseName = reader.GetAttribute(TAG_SHOP_DATABASE_NAME);
                            tienda.ServerName = reader.GetAttribute(TAG_SHOP_SERVER_NAME);
                            tienda.Id = count;
                            count++;
                            this.Tiendas.Add(tienda);
                        }
                    }
                }
            }
            return this.Tiendas;
        }

        public void Save()
        {
            if (this.Tiendas == null)
                return;

            if (!File.Exists(GestorDataTienda.FILENAME_SHOPS))
            {
                using (File.Create(GestorDataTienda.FILENAME_SHOPS))
                {
                }
            }

            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            // Encoding.Unicode writes UTF-16, and the XML declaration emitted by
            // WriteStartDocument names that encoding.
            xmlWriterSettings.Encoding = Encoding.Unicode;
            xmlWriterSettings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(GestorDataTienda.FILENAME_SHOPS, xmlWriterSettings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement(TAG_SHOPS);

                foreach (Tienda tienda in this.Tiendas)
                {
                    writer.WriteStartElement(this.TAG_SHOP);
                    // Null values are written as empty attributes, so after a save and reload they
                    // come back as empty strings rather than null.
                    writer.WriteAttributeString(TAG_SHOP_NAME, tienda.Nombre ?? string.Empty);
                    writer.WriteAttributeString(TAG_SHOP_DATABASE_NAME, tienda.DatabaseName ?? string.Empty);
                    writer.WriteAttributeString(TAG_SHOP_SERVER_NAME, tienda.ServerName ?? string.Empty);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();
            }
        }

        /// <summary>
        /// Static, so callers can check for the file without creating an instance or loading it.
        /// </summary>
        public static bool ExistsDataFile()
        {
            return File.Exists(GestorDataTienda.FILENAME_SHOPS);
        }
    }
}
