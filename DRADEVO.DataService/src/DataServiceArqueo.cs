/*
 * Creates, closes and queries till-count records (Arqueo rows) for a balanza, and counts documents
 * for a count's summary and for pending synchronisation. Every public method opens its own
 * connection from the shared base class and disposes it before returning. Private helpers take
 * that open connection, so work inside one call shares it: IniciarArqueo reads the current maximum
 * number and inserts on the same connection, and FinalizarArqueo loads the row before updating it.
 * GetInfoArqueo fills a single InfoArqueo from two separate count queries. Counts are handed back
 * as strings.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace DRADEVO.DataService
{
    /// <summary>
    /// Data access for Arqueo records, built on the connection factory inherited from
    /// DataServiceShared.
    /// </summary>
    public class DataServiceArqueo : DataServiceShared, IDataServiceArqueo
    {
        #region IDataServiceArqueo Members

        /// <summary>
        /// Builds the new Arqueo in memory first and then inserts it, so the returned object
        /// carries exactly the values written. FechaFin is not part of the insert.
        /// </summary>
        public Arqueo IniciarArqueo(Guid idBalanza)
        {
            var arqueo = new Arqueo();

            using (var connection = GetConnection(true))
            {
                connection.Open();

                arqueo.IdArqueo = Guid.NewGuid();
                arqueo.IdBalanza = idBalanza;
                // Numbers run in sequence per balanza. For example, if the highest stored Numero
                // for this balanza is 7, the new arqueo gets 8.
                arqueo.Numero = GetMaxNumeroArqueo(idBalanza, connection) + 1;
                arqueo.FechaInicio = DateTime.Now;

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("INSERT INTO Arqueo (IdArqueo, IdBalanza,Numero, FechaInicio, IsFinalizado, IsSincronizado)");
                sb.AppendLine("VALUES (@IdArqueo, @IdBalanza, @Numero, @FechaInicio, @IsFinalizado, @IsSincronizado )");

                var query = new SqlCommand(sb.ToString(), connection);

                query.Parameters.AddWithValue("@IdArqueo", arqueo.IdArqueo);
                query.Parameters.AddWithValue("@IdBalanza", arqueo.IdBalanza);
                query.Parameters.AddWithValue("@Numero", arqueo.Numero);
                query.Parameters.AddWithValue("@FechaInicio", arqueo.FechaInicio);
                // A new arqueo starts open and unsynchronised. FinalizarArqueo later sets
                // IsFinalizado to 1, while nothing in this class changes IsSincronizado.
                query.Parameters.AddWithValue("@IsFinalizado", false);
                query.Parameters.AddWithValue("@IsSincronizado", false);

                query.ExecuteNonQuery();
            }

            return arqueo;
        }

        /// <summary>
        /// Stamps the end time on an existing arqueo and marks it finished. The row is read first
        /// through the connection-sharing overload, so an unknown id skips the update entirely.
        /// </summary>
        public Arqueo FinalizarArqueo(Guid idArqueo)
        {
            using (var connection = GetConnection(true))
            {
                connection.Open();

                // Passes the already open connection, so the lookup does not open a second one.
                var arqueo = GetArqueoById(idArqueo, connection);
                if (arqueo != null)
                {
                    arqueo.FechaFin = DateTime.Now;
                    string sql = "UPDATE Arqueo SET FechaFin=@FechaFin, IsFinalizado=1 WHERE IdArqueo = @IdArqueo";
                    var cmd = new SqlCommand(sql, connection);
                    cmd.Parameters.AddWithValue("@FechaFin", arqueo.FechaFin);
                    cmd.Parameters.AddWithValue("@IdArqueo", idArqueo);
                    cmd.ExecuteNonQuery();
                }
                // Null means no Arqueo row has that id. Otherwise the object holds the FechaFin
                // that was just written.
                return arqueo;
            }
        }

        /// <summary>
        /// Starts from a new InfoArqueo and fills it in place. Each loader first writes "0" into
        /// its own fields, so any count that finds no rows reads as zero.
        /// </summary>
        public InfoArqueo GetInfoArqueo(Guid idArqueo)
        {
            var info = new InfoArqueo();

            using (var connection = GetConnection(true))
            {
                connection.Open();

                LoadDocumentosPorTipo(idArqueo, connection, info);
                // This count takes no idArqueo. It covers every unfinished document in the table.
                LoadDocumentosNoFinalizados(connection, info);
            }

            return info;
        }

        /// <summary>
        /// Convenience overload that opens and disposes its own connection around the private
        /// lookup. It returns null when the id is not found.
        /// </summary>
        public Arqueo GetArqueoById(Guid idArqueo)
        {
            using (var connection = GetConnection(true))
            {
                connection.Open();
                return GetArqueoById(idArqueo, connection);
            }
        }

        /// <summary>
        /// Lists at most the 100 highest-numbered finished arqueos of a balanza. IdBalanza is not
        /// read back into these objects.
        /// </summary>
        public List<Arqueo> GetArqueos(Guid idBalanza)
        {
            List<Arqueo> ret = new List<Arqueo>();

            using (var connection = GetConnection(true))
            {
                connection.Open();

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("SELECT TOP(100) IdArqueo,Numero,FechaInicio,FechaFin");
                sb.AppendLine("FROM Arqueo");
                // Open arqueos, which still have a NULL FechaFin, are left out, so one just
                // created by IniciarArqueo does not appear here until FinalizarArqueo runs.
                sb.AppendLine("WHERE IdBalanza=@IdBalanza AND NOT (FechaFin is null)");
                sb.AppendLine("ORDER BY Numero DESC");

                SqlCommand command = new SqlCommand(sb.ToString(), connection);
                command.Parameters.AddWithValue("@IdBalanza", idBalanza);

                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        Arqueo arqueo = new Arqueo();
                        arqueo.IdArqueo = DataReaderHelper.GetGuid(dr, 0);
                        arqueo.Numero = DataReaderHelper.GetInt(dr, 1);
                        arqueo.FechaInicio = DataReaderHelper.GetDateTime(dr, 2);
                        arqueo.FechaFin = DataReaderHelper.GetDateTime(dr, 3);

                        ret.Add(arqueo);
                    }
                }

                connection.Close();
            }

            return ret;
        }

        #endregion

        #region Metodos de Datos

        /// <summary>
        /// Returns MAX(Numero) for the balanza through ScalarHelper.GetInt. IniciarArqueo adds one
        /// to this result to get the next number.
        /// </summary>
        private int GetMaxNumeroArqueo(Guid idBalanza, SqlConnection connection)
        {
            string sql = "SELECT MAX(Numero) FROM Arqueo WHERE IdBalanza = @IdBalanza";

            using (var query = new SqlCommand(sql, connection))
            {
                query.Parameters.AddWithValue("@IdBalanza", idBalanza);
                return ScalarHelper.GetInt(query.ExecuteScalar());
            }
        }

        /// <summary>
        /// Reads the single row with this key into a new Arqueo, or returns null when there is
        /// none. IdArqueo comes from the argument, not from a column.
        /// </summary>
        private Arqueo GetArqueoById(Guid idArqueo, SqlConnection connection)
        {
            Arqueo arqueo = null;

            var sb = new StringBuilder();
            sb.AppendLine("SELECT IdBalanza, Numero, FechaInicio, FechaFin FROM Arqueo");
            sb.AppendLine("WHERE IdArqueo = @IdArqueo");

            var query = new SqlCommand(sb.ToString(), connection);
            query.Parameters.AddWithValue("@IdArqueo", idArqueo);

            using (IDataReader dr = query.ExecuteReader())
            {
                if (dr.Read())
                {
                    arqueo = new Arqueo();
                    arqueo.IdArqueo = idArqueo;
                    arqueo.IdBalanza = DataReaderHelper.GetGuid(dr, 0);
                    arqueo.Numero = DataReaderHelper.GetInt(dr, 1);
                    arqueo.FechaInicio = DataReaderHelper.GetDateTime(dr, 2);
                    arqueo.FechaFin = DataReaderHelper.GetDateTime(dr, 3);
                }
            }
            return arqueo;
        }

        /// <summary>
        /// Counts the finished, non-training documents of one arqueo, grouped by TipoDocumento, and
        /// writes each count as a string into the matching InfoArqueo field.
        /// </summary>
        private void LoadDocumentosPorTipo(Guid idArqueo, SqlConnection connection, InfoArqueo info)
        {
            info.AutoServicio = "0";
            info.Envasado = "0";
            info.Tiquets = "0";
            info.Facturas = "0";

            var sb = new StringBuilder();
            sb.AppendLine("SELECT TipoDocumento, COUNT(IdDocumento)");
            sb.AppendLine("FROM Documento");
            sb.AppendLine("WHERE IsFinalizado='True' AND IdArqueo=@IdArqueo");
            // A NULL ModoTraining is treated as 'False', so documents with no training flag are
            // counted.
            sb.AppendLine("      AND IsNull(ModoTraining,'False') = 'False'");
            sb.AppendLine("GROUP BY TipoDocumento");

            var query = new SqlCommand(sb.ToString(), connection);
            query.Parameters.AddWithValue("@IdArqueo", idArqueo);

            using (IDataReader dr = query.ExecuteReader())
            {
                while (dr.Read())
                {
                    TipoDocumento tipo = (TipoDocumento)DataReaderHelper.GetInt(dr, 0);
                    // There is one row per document type present. For example, rows (Tiquets, 5)
                    // and (Facturas, 2) leave Tiquets "5", Facturas "2" and the other two fields
                    // at "0". Types outside these four cases are ignored.
                    switch (tipo)
                    {
                        case TipoDocumento.AutoServicio:
                            info.AutoServicio = DataReaderHelper.GetInt(dr, 1).ToString();
                            break;
                        case TipoDocumento.Envasado:
                            info.Envasado = DataReaderHelper.GetInt(dr, 1).ToString();
                            break;
                        case TipoDocumento.Tiquets:
                            info.Tiquets = DataReaderHelper.GetInt(dr, 1).ToString();
                            break;
                        case TipoDocumento.Facturas:
                            info.Facturas = DataReaderHelper.GetInt(dr, 1).ToString();
                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Counts documents whose IsFinalizado is 0 and stores the count as a string in
        /// VentasAbiertas. A count of zero keeps the default "0".
        /// </summary>
        private void LoadDocumentosNoFinalizados(SqlConnection connection, InfoArqueo info)
        {
            info.VentasAbiertas = "0";

            var sb = new StringBuilder();
            sb.AppendLine("SELECT COUNT(IdDocumento) FROM Documento");
            sb.AppendLine("WHERE IsFinalizado=0");

            using (var query = new SqlCommand(sb.ToString(), connection))
            {
                int num = ScalarHelper.GetInt(query.ExecuteScalar());
                if (num != 0)
                {
                    info.VentasAbiertas = num.ToString();
                }
            }
        }

        /// <summary>
        /// Returns true when at least one finished, locally created document of the balanza is not
        /// yet synchronised. Unlike the other methods here, it passes false to GetConnection.
        /// </summary>
        public bool HayVentasSinSincronizar(Guid idBalanza)
        {
            using (var connection = GetConnection(false))
            {
                connection.Open();

                string sql = "SELECT COUNT(IdDocumento) FROM Documento WHERE IsLocal=1 AND IsSincronizado = 0 AND IsFinalizado = 1 AND IdBalanza=@IdBalanza";

                using (var query = new SqlCommand(sql, connection))
                {
                    query.Parameters.AddWithValue("@IdBalanza", idBalanza);
                    return ScalarHelper.GetInt(query.ExecuteScalar()) > 0;
                }
            }
        }

        #endregion
    }
}
