// Stand-in for the scale's device library (EPELSA): the settings of the scale program, kept in
// Configuration.xml beside the executable (BackupConfiguration copies and restores that file).
using System;
using System.IO;
using System.Xml.Serialization;

namespace EPELSA
{
    public interface IConfiguration
    {
    }

    /// <summary>
    /// Settings of the scale program: connection, serial port, currency, capacity and printers.
    /// A new object holds the factory settings; Load reads the file over them and Save writes them.
    /// </summary>
    public class Configuration : IConfiguration
    {
        private const string CONFIGURATION_FILE = "Configuration.xml";

        public Configuration()
        {
            this.Serie = "001";
            this.Port = "COM1";
            this.Bauds = "115200";
            this.CurrencyInitials = "€";
            this.MaxMonthsTransactions = 0;
            this.Capacity = 1;
        }

        public bool IsConnectedToServer { get; set; }
        public string LocalServer { get; set; }
        public string NetworkServer { get; set; }
        public string Serie { get; set; }
        public string Port { get; set; }
        public string Bauds { get; set; }
        public string CurrencyInitials { get; set; }
        public bool CurrencyInitialsBefore { get; set; }
        public int MaxMonthsTransactions { get; set; }
        /// <summary>
        /// Capacity code, see TypeCapacity.
        /// </summary>
        public int Capacity { get; set; }
        public string ReceiptPrinter { get; set; }
        public string PackingPrinter { get; set; }

        private static string GetFileName()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CONFIGURATION_FILE);
        }

        /// <summary>
        /// Reads the settings file; without one the settings stay as they are.
        /// </summary>
        public void Load()
        {
            string path = GetFileName();
            if (!File.Exists(path))
                return;
            Configuration leida;
            using (StreamReader reader = new StreamReader(path))
            {
                leida = (Configuration)new XmlSerializer(typeof(Configuration)).Deserialize(reader);
            }
            foreach (var propiedad in typeof(Configuration).GetProperties())
                propiedad.SetValue(this, propiedad.GetValue(leida, null), null);
        }

        public void Save()
        {
            using (StreamWriter writer = new StreamWriter(GetFileName()))
            {
                new XmlSerializer(typeof(Configuration)).Serialize(writer, this);
            }
        }
    }
}
