/*
 * Keeps a backup of the XML configuration file that sits in the application's base directory.
 * Backup serializes a Configuration to a temporary file and reads it back. Only if the result
 * differs from the built-in defaults does it copy that file over the .bak file. Restore does the
 * reverse: it copies the .bak over the live file, again only when the backup parses and is not a
 * default configuration. Load and Save wrap XmlSerializer and report failure as null or false
 * instead of throwing.
 */
using EPELSA;
using System;
using System.IO;
using System.Xml.Serialization;

namespace DRADEVO.Model
{
    public class BackupConfiguration : IBackupConfiguration
    {
        #region File Management

        /// <summary>
        /// Both paths are built from AppDomain.CurrentDomain.BaseDirectory, so the live and backup
        /// files are found beside the executable whatever the current working directory is.
        /// </summary>
        private string GetConfigurationFilename()
        {
            string fileConfiguration = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CONFIGURATION_FILE);

            return fileConfiguration;
        }

        private string GetConfigurationBackup()
        {
            string configurationBackup = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CONFIGURATION_BACKUP);

            return configurationBackup;
        }

        /// <summary>
        /// Returns false when the path is empty; otherwise it gives the result of File.Exists,
        /// which is also false for a file that cannot be accessed.
        /// </summary>
        public bool ExistsConfiguration()
        {
            bool exists = false;
            string path = GetConfigurationFilename();
            if (!String.IsNullOrEmpty(path))
            {
                exists = File.Exists(path);
            }

            return exists;
        }

        public bool ExistsBackup()
        {
            bool exists = false;
            string path = GetConfigurationBackup();
            if (!String.IsNullOrEmpty(path))
            {
                exists = File.Exists(path);
            }

            return exists;
        }

        /// <summary>
        /// A null configuration counts as default. Any non-null configuration is default only if
        /// every clause matches: no server connection, empty local and network server names, Serie
        /// "001", Port "COM1", Bauds "115200", currency "€" placed after the amount, zero months of
        /// transactions and capacity 1.
        /// </summary>
        public bool IsDefaultConfiguration(Configuration configuration)
        {
            bool isDefault = true;

            if (configuration != null)
            {
                // Each string is tested for null or empty before Equals, so a null field makes the
                // clause false instead of throwing. Changing a single setting, for example Port to
                // "COM2", is enough to make the configuration non-default.
                isDefault = !configuration.IsConnectedToServer &&
                            String.IsNullOrEmpty(configuration.LocalServer) &&
                            String.IsNullOrEmpty(configuration.NetworkServer) &&
                            !String.IsNullOrEmpty(configuration.Serie) && configuration.Serie.Equals(SERIE_DEFAULT) &&
                            !String.IsNullOrEmpty(configuration.Port) && configuration.Port.Equals(PORT_DEFAULT) &&
                            !String.IsNullOrEmpty(configuration.Bauds) && configuration.Bauds.Equals(BAUDS_DEFAULT) &&
                            !String.IsNullOrEmpty(configuration.CurrencyInitials) && configuration.CurrencyInitials.Equals(CURRENYINITIALS_DEFAULT) &&
                            !configuration.CurrencyInitialsBefore &&
                            configuration.MaxMonthsTransactions == MONTHS_DEFAULT &&
                            configuration.Capacity == CAPACITY_DEFAULT;
            }

            return isDefault;
        }        

        /// <summary>
        /// Guarda la configuración actual con un nombre de fichero predefinido.
        /// </summary>
        /// <param name="configuration"></param>
        public void Backup(Configuration configuration)
        {
            if (configuration == null)
            {
                return;
            }

            try
            {                
                // The temporary path is the backup name plus ".tmp", giving
                // "Configuration.xml.bak.tmp" in the base directory, so the existing .bak is not
                // touched until the check below passes.
                string systemBackup = GetConfigurationBackup() + TEMPORAL_EXTENSION;

                //Guarda la configuración en un fichero temporal.
                if (Save(configuration, systemBackup))
                {
                    //Realiza backup si la configuraicón actual no es la por defecto.
                    Configuration temporalConfiguration = Load(systemBackup);
                    // The default test runs on what was read back from disk, not on the in-memory
                    // object. This means it judges exactly the content that File.Copy will place
                    // in the .bak file; if the written XML cannot be read back, no backup is made.
                    if (temporalConfiguration != null && !IsDefaultConfiguration(temporalConfiguration))
                    {
                        string fileConfigurationBackup = GetConfigurationBackup();

                        // Overwrite is true, so an existing backup is replaced by the newer
                        // non-default configuration.
                        File.Copy(systemBackup, fileConfigurationBackup, true);
                    }
                }

                //Elimina el fichero temporal
                if (File.Exists(systemBackup))
                {
                    // The temporary file is removed whether or not it was promoted to the backup.
                    // Any exception in the try block ends Backup silently through the empty catch.
                    File.Delete(systemBackup);
                }                
            }
            catch
            {
                //Sin código.
            }
        }
        
        /// <summary>
        /// Restaura la configuración con un nombre de fichero predefinido.
        /// </summary>
        /// <returns></returns>
        public Configuration Restore()
        {
            Configuration configuration = null;

            try
            {
                // Nothing happens unless a .bak file exists and deserializes into a non-default
                // configuration. A corrupt backup makes Load return null, so the live file is left
                // as it is.
                if (ExistsBackup())
                {
                    // Restaura la configuración si no es la por defecto.
                    string configurationBackup = GetConfigurationBackup();
                    Configuration savedConfiguration = Load(configurationBackup);
                    if (savedConfiguration != null && !IsDefaultConfiguration(savedConfiguration))
                    {
                        string configurationFilename = GetConfigurationFilename();

                        // Overwrite is true, so the live Configuration.xml is replaced by the
                        // backup contents.
                        File.Copy(configurationBackup, configurationFilename, true);  
                    }                  
                }             
            }
            catch
            {
                configuration = null;
            }

            return configuration;
        }       

        /// <summary>
        /// Returns null for a missing file or for any read or deserialization failure, so callers
        /// only need a null check.
        /// </summary>
        private Configuration Load(string path)
        {
            Configuration configuration = null;

            try
            {
                if (File.Exists(path))
                {
                    using (StreamReader reader = new StreamReader(path))
                    {
                        XmlSerializer ser = new XmlSerializer(typeof(Configuration));
                        configuration = (Configuration)ser.Deserialize(reader);
                        reader.Close();
                    }
                }
            }
            catch
            {
                configuration = null;
            }

            return configuration;
        }

        /// <summary>
        /// Returns true only when a non-null configuration was fully serialized and the writer
        /// closed without an exception. A null configuration or any I/O or serialization error
        /// yields false.
        /// </summary>
        private bool Save(Configuration configuration, string path)
        {
            bool save = false;

            try
            {
                if (configuration != null)
                {
                    // StreamWriter(path) creates the file or overwrites an existing one, so
                    // repeated saves to the same temporary path do not append.
                    using (StreamWriter writer = new StreamWriter(path))
                    {
                        XmlSerializer ser = new XmlSerializer(typeof(Configuration));
                        ser.Serialize(writer, configuration);
                        writer.Flush();
                        writer.Close();
                    }

                    save = true;
                }
            }
            catch
            {
                save = false;
            }

            return save;
        }

        #endregion        

        #region Constants

        /// <summary>
        /// The backup name is the live name plus ".bak", and the temporary name appends ".tmp" to
        /// the backup name.
        /// </summary>
        private const string CONFIGURATION_FILE = "Configuration.xml";
        private const string CONFIGURATION_BACKUP = "Configuration.xml.bak";
        private const string TEMPORAL_EXTENSION = ".tmp";
        /// <summary>
        /// These default values are what IsDefaultConfiguration compares against to decide whether
        /// a configuration is worth backing up or restoring.
        /// </summary>
        private const string SERIE_DEFAULT = "001";
        private const string PORT_DEFAULT = "COM1";
        private const string BAUDS_DEFAULT = "115200";
        private const string CURRENYINITIALS_DEFAULT = "€";
        private const int MONTHS_DEFAULT = 0;
        private const int CAPACITY_DEFAULT = 1;

        #endregion
    }    
}
