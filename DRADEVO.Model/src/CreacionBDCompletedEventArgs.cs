using System;

namespace DRADEVO.Model
{
	/// <summary>
	/// Carries the outcome of a database creation together with the server and database that were
	/// targeted.
	/// </summary>
	public class CreacionBDCompletedEventArgs : EventArgs
	{
        public CreacionBDCompletedEventArgs(bool ok, string serverName, string databaseName)
        {
            this.Ok = ok;
            this.ServerName = serverName;
            this.DatabaseName = databaseName;
        }

        /// <summary>
        /// If ok return true else return false
        /// </summary>
        public bool Ok { get; set; }

        /// <summary>
        /// Name or IP direction of server.
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// Name of database
        /// </summary>
        public string DatabaseName { get; set; }
	}
}
