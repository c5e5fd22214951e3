using System;
using System.Data.SqlClient;
using DRADEVO.Base;

namespace DRADEVO.DataService
{
    /// <summary>
    /// Base de los servicios de datos que trabajan contra la base de datos local.
    /// </summary>
    public class DataServiceLocal
    {
        /// <summary>
        /// Nueva conexión (sin abrir) a la base de datos local; el llamante la abre y la libera.
        /// </summary>
        protected SqlConnection GetConnection()
        {
            ILocalConnectionFactory factory = Container.Instance.Get<ILocalConnectionFactory>();
            return (factory.GetConnection() as SqlConnection);
        }

        /// <summary>
        /// Máximo Id de la tabla (0 si está vacía), leído dentro de la transacción dada.
        /// Los nombres se ponen tal cual en el SQL: sólo se pasan nombres fijos.
        /// </summary>
        protected int GetMaxId(String nombreTabla, String nombreColId, SqlTransaction transaction)
        {
            string sql = string.Format("SELECT ISNULL(MAX({0}),0) FROM {1}", nombreColId, nombreTabla);
            SqlCommand command = new SqlCommand(sql, transaction.Connection, transaction);
            return Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>
        /// Versión actual del seguimiento de cambios de la base de datos local.
        /// </summary>
        public long GetNewAnchor()
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                SqlCommand cmd = new SqlCommand("SELECT CHANGE_TRACKING_CURRENT_VERSION()", connection);
                return (long)cmd.ExecuteScalar();
            }
        }
    }
}
