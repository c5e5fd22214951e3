using System.Data.SqlClient;

namespace DRADEVO.Replicacion
{
    /// <summary>
    /// Elimina todos los registros de una tabla de la base de datos indicada en ConnectionString.
    /// </summary>
    public class TruncateTable
    {
        public string ConnectionString { get; set; }

        public void TruncarTabla(string tableName)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                // DELETE y no TRUNCATE: las tablas tienen claves foráneas y seguimiento de cambios.
                SqlCommand command = new SqlCommand(string.Format("DELETE FROM [{0}]", tableName.Replace("]", "]]")), connection);
                command.ExecuteNonQuery();
            }
        }
    }
}
