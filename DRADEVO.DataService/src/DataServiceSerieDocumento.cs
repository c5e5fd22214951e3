using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    /// <summary>
    /// Series de numeración de tiquets; sólo una está activa.
    /// </summary>
    public class DataServiceSerieDocumento : DataServiceLocal, IDataServiceSerieDocumento
    {
        private const string SELECT_SERIE = "SELECT TOP(1) Serie, SiguienteNumero, IsActiva FROM SerieDocumento";

        public SerieDocumento GetSerie(string serie)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                SqlCommand command = new SqlCommand(SELECT_SERIE + " WHERE Serie = @Serie", connection);
                command.Parameters.AddWithValue("@Serie", serie);
                return Leer(command);
            }
        }

        public SerieDocumento GetSerieActiva()
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                return GetSerieActiva(connection, null);
            }
        }

        /// <summary>
        /// Deja activa la serie indicada (creándola si no existe) y desactiva las demás.
        /// </summary>
        public void SetSerieActiva(string serie)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("UPDATE SerieDocumento SET IsActiva = 0;");
            sql.AppendLine("IF EXISTS (SELECT Serie FROM SerieDocumento WHERE Serie = @Serie)");
            sql.AppendLine("  UPDATE SerieDocumento SET IsActiva = 1 WHERE Serie = @Serie");
            sql.AppendLine("ELSE");
            sql.AppendLine("  INSERT INTO SerieDocumento (Serie, SiguienteNumero, IsActiva) VALUES (@Serie, 1, 1)");

            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                SqlTransaction transaction = connection.BeginTransaction();
                SqlCommand command = new SqlCommand(sql.ToString(), connection, transaction);
                command.Parameters.AddWithValue("@Serie", serie);
                command.ExecuteNonQuery();
                transaction.Commit();
            }
        }

        internal static SerieDocumento GetSerieActiva(SqlConnection connection, SqlTransaction transaction)
        {
            SqlCommand command = new SqlCommand(SELECT_SERIE + " WHERE IsActiva = 1", connection, transaction);
            return Leer(command);
        }

        private static SerieDocumento Leer(SqlCommand command)
        {
            SerieDocumento serie = null;
            using (IDataReader dr = command.ExecuteReader())
            {
                if (dr.Read())
                {
                    serie = new SerieDocumento();
                    serie.Serie = DataReaderHelper.GetString(dr, 0);
                    serie.SiguienteNumero = DataReaderHelper.GetInt(dr, 1);
                    serie.IsActiva = DataReaderHelper.GetBoolean(dr, 2);
                    serie.ClearState();
                }
            }
            return serie;
        }
    }
}
