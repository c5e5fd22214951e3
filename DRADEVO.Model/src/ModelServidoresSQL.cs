/*
 * Gathers the SQL Server instances visible on the network and those installed on this machine into
 * a bindable list. LoadServidoresSQL clears AreServidoresLoaded and queues DoLoadServidores on the
 * thread pool. That method fills a private list from the network enumerator first and then from
 * the local registry. It then hands a copy to the UI thread through the Dispatcher, where
 * ServidoresSQL is replaced and AreServidoresLoaded is set back to true. Bindings can watch the
 * flag to know when the list is complete.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;
using System.Collections.Generic;
using System.Data.Sql;
using Microsoft.Win32;
using System.Threading;

namespace DRADEVO.Model
{
    public class ModelServidoresSQL : ModelBackground, IModelServidoresSQL
    {
        /// <summary>
        /// Replaced as a whole on the UI thread when a load finishes; it is never mutated in place,
        /// so each change raises one notification.
        /// </summary>
        private IList<ServidorSQL> servidoresSQL;
        /// <summary>
        /// False from the start of a load until its results have been published; true after that.
        /// </summary>
        private Boolean areServidoresLoaded;

        public IList<ServidorSQL> ServidoresSQL
        {
            get
            {
                return this.servidoresSQL;
            }
            set
            {
                this.servidoresSQL = value;
                this.SendPropertyChanged("ServidoresSQL");
            }
        }

        public Boolean AreServidoresLoaded
        {
            get
            {
                return this.areServidoresLoaded;
            }
            set
            {
                this.areServidoresLoaded = value;
                // The notification uses the property name so bindings see the change.
                this.SendPropertyChanged("AreServidoresLoaded");
            }
        }

        public void LoadServidoresSQL()
        {
            // Cleared before the work is queued so observers see the load start before any
            // background work runs; the method returns at once.
            this.AreServidoresLoaded = false;
            ThreadPool.QueueUserWorkItem(new WaitCallback(DoLoadServidores));
        }

        /// <summary>
        /// Runs on a thread-pool thread. Each source has its own try so a failure in the network
        /// scan still lets local instances be listed, and vice versa. Local entries are added after
        /// network ones.
        /// </summary>
        private void DoLoadServidores(Object state)
        {
            List<ServidorSQL> listaServidores = new List<ServidorSQL>();
            try
            {
                this.LoadServidoresRed(listaServidores);
            }
            catch { }
            try
            {
                this.LoadServidoresLocales(listaServidores);
            }
            catch { }
            // The list is built off the UI thread and published through the Dispatcher.
            // ServidoresSQL is assigned before the flag turns true, so anything reacting to
            // AreServidoresLoaded already finds the new list.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render,
                                (ThreadStart)delegate
                                {
                                    this.ServidoresSQL = new List<ServidorSQL>(listaServidores);
                                    this.AreServidoresLoaded = true;
                                });
        }

        /// <summary>
        /// Uses SqlDataSourceEnumerator, which queries the network for SQL Server instances and
        /// returns one DataRow each; rows without a ServerName are ignored.
        /// </summary>
        private void LoadServidoresRed(List<ServidorSQL> servidores)
        {
            // Retrieve the enumerator instance and then the data.
            SqlDataSourceEnumerator instance = SqlDataSourceEnumerator.Instance;
            System.Data.DataTable table = instance.GetDataSources();
            foreach (System.Data.DataRow row in table.Rows)
            {
                if (row["ServerName"] != DBNull.Value)
                {
                    ServidorSQL nombreServidor = new ServidorSQL();
                    String nombreServidorRed = (String)row["ServerName"];
                    String nombreInstancia = null;
                    if (row["InstanceName"] != DBNull.Value)
                    {
                        nombreInstancia = (String)row["InstanceName"];
                    }
                    // Builds the connectable name: ServerName "SRV1" with InstanceName
                    // "SQLEXPRESS" gives "SRV1\SQLEXPRESS", and without an instance it gives just
                    // "SRV1".
                    nombreServidor.NombreInstancia = (nombreInstancia == null)
                        ? nombreServidorRed : String.Format("{0}\\{1}", nombreServidorRed, nombreInstancia);
                    if (row["Version"] != DBNull.Value)
                    {
                        nombreServidor.Version = (String)row["Version"];
                    }
                    // Duplicates are skipped through List.Contains, which compares entries with
                    // ServidorSQL's Equals.
                    if (!servidores.Contains(nombreServidor))
                    {
                        servidores.Add(nombreServidor);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the instances registered under HKLM\SOFTWARE\Microsoft\Microsoft SQL Server. If
        /// the key is missing, or any registry access fails, nothing is added and no error escapes.
        /// </summary>
        private void LoadServidoresLocales(List<ServidorSQL> servidores)
        {
            try
            {
                using (RegistryKey sqlKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server"))
                {
                    if (sqlKey != null)
                    {
                        // host instances
                        String[] instanceKeys = sqlKey.GetSubKeyNames();
                        
                        if (instanceKeys.Length == 0)
                            return;
                        foreach (String instKey in instanceKeys)
                        {
                            // Only subkeys whose names begin with "MSSQL." are treated as instance
                            // entries; other subkeys under the same key are skipped.
                            if (instKey.StartsWith("MSSQL."))
                            {
                                // determine which instances are for SQL-Server
                                using (RegistryKey instanceKey = sqlKey.OpenSubKey(instKey.ToString(), false))
                                {
                                    if (instanceKey != null)
                                    {
                                        ServidorSQL servidor = new ServidorSQL();
                                        // Only entries found in the registry are flagged as local;
                                        // network entries keep the default value.
                                        servidor.IsLocal = true;
                                        // An empty name reads the subkey's default value, which
                                        // holds the instance name.
                                        String instanceName = (String)instanceKey.GetValue("");
                                        // MSSQLSERVER is the default instance and is addressed by
                                        // the machine name alone, e.g. "PC01". A named instance
                                        // "SQLEXPRESS" becomes "PC01\SQLEXPRESS".
                                        if (instanceName == @"MSSQLSERVER")
                                        {
                                            servidor.NombreInstancia = System.Environment.MachineName;
                                        }
                                        else
                                        {
                                            servidor.NombreInstancia = System.Environment.MachineName + @"\" + instanceName;
                                        }
                                        if (!servidores.Contains(servidor))
                                        {
                                            servidores.Add(servidor);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }
    }
}
