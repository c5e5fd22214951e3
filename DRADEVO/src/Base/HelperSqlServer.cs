using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Microsoft.Win32;

namespace DRADEVO.Base
{
    /// <summary>
    /// Helper con utilidades para trabajar con el motor de base de datos SQL Server
    /// </summary>
    public static class HelperSqlServer
    {
        #region Variables Miembro
        /// <summary>
        /// Filled on the first call and kept for the life of the process. Instances installed later
        /// are not seen until restart.
        /// </summary>
        static List<string> localSQLServers;

        #endregion

        #region Metodos Publicos

        /// <summary>
        /// Busca en el registro de Windows si en el equipo local existe algún motor de Sql Server instalado
        /// </summary>
        /// <returns>Lista de servidores locales encontrados</returns>
        public static List<string> GetLocalSQLServers()
        {
            // The list is cached before the lookup runs. If the lookup fails, an empty or partial
            // list stays cached and is never retried.
            if (localSQLServers == null)
            {
                localSQLServers = new List<string>();
                try
                {
                    // If the key or the InstalledInstances value is missing, the resulting
                    // exception is swallowed by the empty catch, leaving an empty list.
                    RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server");
                    string[] instanceNames = (string[])regKey.GetValue("InstalledInstances");
                    if (instanceNames.Length > 0)
                    {
                        foreach (string name in instanceNames)
                        {
                            switch (name)
                            {
                                // The default instance is addressed by machine name alone, and
                                // named instances as MACHINE\NAME.
                                case "MSSQLSERVER":
                                    localSQLServers.Add(Environment.MachineName);
                                    break;
                                default:
                                    localSQLServers.Add(Environment.MachineName + "\\" + name);
                                    break;
                            }

                        }
                    }
                }
                catch
                { 
                }
            }
            return localSQLServers;
        }


        /// <summary>
        /// Indica si el servidor pasado en parámetros es un servidor Sql Server instalado localmente            
        /// </summary>
        /// <param name="serverName">Nombre del servidor a verificar</param>
        /// <returns>Si el servidor es local</returns>
        public static bool ExistsLocalSQLServer(string serverName)
        {
            // A null or empty name always returns false.
            if (!string.IsNullOrEmpty(serverName))
            {
                foreach (string server in GetLocalSQLServers())
                {
                    // The comparison ignores case, so "pc01\sqlexpress" matches "PC01\SQLEXPRESS".
                    // Aliases such as "." or "localhost" never match, because only machine-name
                    // forms are listed.
                    if (server.ToLower().Equals(serverName.ToLower()))
                    {
                        return true;
                    }
                }                
            }
            return false;
        }

        #endregion
    }
}
