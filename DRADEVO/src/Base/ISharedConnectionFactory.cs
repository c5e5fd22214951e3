using System.Data;

namespace DRADEVO.Base
{
    /// <summary>
    /// Fábrica para generar una conexión a la base de datos compartida.
    /// </summary>
	public interface ISharedConnectionFactory
    {
        /// <summary>
        /// Genera una nueva conexión a la base de datos compartida.
        /// </summary>
        IDbConnection GetConnection(bool isOnLine);
		/// <summary>
		/// Connection string for the shared database, as opposed to a live connection.
		/// </summary>
		string GetSharedConnectionString();
    }
}
