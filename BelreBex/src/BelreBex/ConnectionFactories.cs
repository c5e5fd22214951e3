/*
 * Builds SQL Server connections from the application's config file. LocalConnectionFactory always
 * uses the LocalConnection string. SharedConnectionFactory chooses SharedConnection or
 * LocalConnection from an online flag, and can report the shared string without throwing. Each
 * call creates a new SqlConnection that is not opened, and the caller is left to open and dispose
 * it.
 */
using System.Data;
using System.Data.SqlClient;
using DRADEVO.Base;
using System.Configuration;

namespace BelreBex
{
    /// <summary>
    /// ILocalConnectionFactory
    /// </summary>    
    public class LocalConnectionFactory : ILocalConnectionFactory
    {
        public IDbConnection GetConnection()
        {
            var connectionString = ConfigurationManager.ConnectionStrings["LocalConnection"].ConnectionString;

            return new SqlConnection(connectionString);
        }
    }

    /// <summary>
    /// ISharedConnectionFactory
    /// </summary>
    public class SharedConnectionFactory : NotifyPropertyClass, ISharedConnectionFactory
    {
        /// <summary>
        /// true selects the SharedConnection entry and false selects LocalConnection, so the same
        /// caller code can target either database.
        /// </summary>
        public IDbConnection GetConnection(bool isOnLine)
        {
            if (isOnLine == true)
                return this.GetSharedConnection();
            else
                return this.GetLocalConnection();
        }

        /// <summary>
        /// Returns "" when the SharedConnection entry is absent or reading the configuration
        /// throws, so callers can test for an empty result instead of catching.
        /// </summary>
        public string GetSharedConnectionString()
        {
            string constring = "";

            try
            {
                if (ConfigurationManager.ConnectionStrings["SharedConnection"] != null)
                    constring = ConfigurationManager.ConnectionStrings["SharedConnection"].ConnectionString;
            }
            catch
            {
                constring = "";
            }

            return constring;
        }

        private IDbConnection GetSharedConnection()
        {
            // The entry is indexed without a null check here, so a missing SharedConnection makes
            // the .ConnectionString access throw NullReferenceException.
            var connectionString = ConfigurationManager.ConnectionStrings["SharedConnection"].ConnectionString;

            SqlConnection conn = new SqlConnection(connectionString);

            return conn;
        }

        private IDbConnection GetLocalConnection()
        {
            var connectionString = ConfigurationManager.ConnectionStrings["LocalConnection"].ConnectionString;

            SqlConnection conn = new SqlConnection(connectionString);

            return conn;
        }
    }
}
