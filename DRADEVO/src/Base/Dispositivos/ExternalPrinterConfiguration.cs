/*
 * Reads and writes a printer name and a report-printer flag in an XML file under the application
 * base directory, and raises change notifications as they change. The setters raise IsChanged only
 * when a value really differs, and Load and Save reset it to false, so IsChanged shows edits made
 * since the last read or write of the file. The static IsDefaultReportPrinter loads a fresh
 * instance once and keeps its flag for the rest of the process. Setting IsReportPrinter on any
 * instance also overwrites that cached flag.
 */
namespace DRADEVO.Base.Dispositivos
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Text;

    public class ExternalPrinterConfiguration : NotifyPropertyClass
    {
        /// <summary>
        /// The path is the base directory joined to the name with a literal backslash, and each
        /// instance computes it again.
        /// </summary>
        private readonly string FILENAME_CONFIGURATION = AppDomain.CurrentDomain.BaseDirectory + "\\ExternalPrinter.xml";

        private bool isChanged;
        private string printerName;
        private bool isReportPrinter;

        public string PrinterName
        {
            get
            {
                return printerName;
            }
            set
            {
                if (printerName != value)
                {
                    printerName = value;
                    IsChanged = true;
                    SendPropertyChanged("PrinterName");
                }
            }
        }

        public bool IsReportPrinter
        {
            get
            {
                return isReportPrinter;
            }
            set
            {
                if (isReportPrinter != value)
                {
                    isReportPrinter = value;
                    // Writing the static cache here keeps IsDefaultReportPrinter equal to the last
                    // value set on any instance, including values set by Load.
                    isDefaultReportPrinter = value;
                    IsChanged = true;
                    SendPropertyChanged("IsReportPrinter");
                }
            }
        }

        public bool IsChanged
        {
            get
            {
                return isChanged;
            }
            set
            {
                if (isChanged != value)
                {
                    isChanged = value;
                    SendPropertyChanged("IsChanged");
                }
            }
        }

        private static bool? isDefaultReportPrinter = null;

        public static bool IsDefaultReportPrinter
        {
            get
            {
                // The flag is computed only once; if the file is missing, Load leaves
                // IsReportPrinter false and false is cached.
                if (!isDefaultReportPrinter.HasValue)
                {
                    try
                    {
                        ExternalPrinterConfiguration configuration = new ExternalPrinterConfiguration();
                        configuration.Load();
                        isDefaultReportPrinter = configuration.IsReportPrinter;
                    }
                    catch
                    {
                        // Any read or parse failure caches false, and the file is not read again
                        // later.
                        isDefaultReportPrinter = false;
                    }
                }

                return isDefaultReportPrinter.HasValue && isDefaultReportPrinter.Value;
            }
        }

        public void Load()
        {
            // If the file is missing, the current values and IsChanged stay as they are.
            if (!File.Exists(FILENAME_CONFIGURATION))
            {
                return;
            }

            using (XmlReader reader = XmlReader.Create(FILENAME_CONFIGURATION))
            {
                // ReadStartElement consumes the root element, so PrinterName and then
                // IsReportPrinter must follow in that order; otherwise XmlReader throws.
                reader.ReadStartElement();
                PrinterName = reader.ReadElementString("PrinterName");
                // Save writes bool.ToString, which gives "True" or "False", so the comparison
                // lowercases the text first.
                IsReportPrinter = reader.ReadElementString("IsReportPrinter").ToLower() == "true";
            }
            // The setters above mark the object as changed, so the flag is cleared once loading is
            // done.
            IsChanged = false;
        }

        public void Save()
        {
            // If the file does not exist, an empty one is created before the XmlWriter opens it.
            if (!File.Exists(FILENAME_CONFIGURATION))
            {
                using (FileStream stream = File.Create(FILENAME_CONFIGURATION))
                {
                }
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            // UTF-16 output; XmlReader in Load detects the encoding from the byte order mark.
            settings.Encoding = Encoding.Unicode;
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(FILENAME_CONFIGURATION, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Configuration");
                // A null name is written as an empty element, so after a reload PrinterName is ""
                // rather than null.
                writer.WriteElementString("PrinterName", this.PrinterName != null ? this.PrinterName : "");
                writer.WriteElementString("IsReportPrinter", this.IsReportPrinter.ToString());
                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();
            }
            IsChanged = false;
        }
    }
}
