using System.Data;

namespace DRADEVO.Base
{
    /// <summary>
    /// Fábrica para generar una conexión a las bases de datos locales.
    /// </summary>
	public interface ILocalConnectionFactory
    {
        /// <summary>
        /// Genera una nueva conexión a la base de dades local.
        /// </summary>
        IDbConnection GetConnection();
    }
}
