/*
 * Builds the SQL text and maps the result rows for the per-terminal sales reports. One query
 * totals the net amount and counts documents per terminal, and the other sums units and weight of
 * document lines per terminal. Both share the same filters: date range, finalized, matching
 * training mode, not cancelled, and optional document types. Both expect the three parameters that
 * SetParametrosVentasPorBalanza adds, so those must be on the command before it runs. Each Build
 * method reads one row of its matching query by column position, so the SELECT column order and
 * the reader indexes must stay aligned.
 */
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    /// <summary>
    /// Helper que se encarga de crear los ADO.NET SQLCommand.
    /// </summary> 
    /// <remarks>
    /// En esta clase se centraliza el código sql a ejecutar 
    /// así como los parámetros correspondientes.
    /// </remarks>
    
    public static class SqlHelperVentasPorBalanza
    {
        /// <summary>
        /// Returns one row per terminal: terminal number, summed TotalNeto and document count,
        /// sorted by terminal number ascending.
        /// </summary>
        public static string GetSqlTotalesVentasPorBalanza(FiltroVentasPorEntidad filtro)
        {
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine("SELECT d.NumeroTerminal,");
            sbSql.AppendLine("       SUM(d.TotalNeto),");
            sbSql.AppendLine("       COUNT(d.IdDocumento)");
            sbSql.AppendLine("FROM Documento d");

            //--------------FILTROS--------------
            sbSql.AppendLine("WHERE d.Fecha >= @FechaInicio AND d.Fecha <= @FechaFin");
            sbSql.AppendLine("      AND d.IsFinalizado='True'");
            // IsNull counts a document with no ModoTraining value as 'False', so it is included
            // when @ModoTraining is false and left out when it is true.
            sbSql.AppendLine("      AND IsNull(d.ModoTraining,'False')=@ModoTraining");
            sbSql.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
            // Document types are written into the text as literal values. Only a count of one, two
            // or three adds a condition, so an empty list, or one with four or more entries,
            // leaves the document type unrestricted.
            if (filtro.TiposDocumento.Count == 1)
            {
                sbSql.AppendLine(
                    string.Format("AND D.TipoDocumento = {0}",
                        filtro.TiposDocumento[0]));
            }
            else if (filtro.TiposDocumento.Count == 2)
            {
                sbSql.AppendLine(
                string.Format("AND D.TipoDocumento IN ({0},{1})",
                    filtro.TiposDocumento[0], filtro.TiposDocumento[1]));
            }
            else if (filtro.TiposDocumento.Count == 3)
            {
                sbSql.AppendLine(
                string.Format("AND D.TipoDocumento IN ({0},{1},{2})",
                    filtro.TiposDocumento[0], filtro.TiposDocumento[1], 
                    filtro.TiposDocumento[2]));
            }
            //--------------FIN FILTROS--------------

            sbSql.AppendLine("GROUP BY d.NumeroTerminal");
            sbSql.AppendLine("ORDER BY d.NumeroTerminal");

            return sbSql.ToString();
        }
        /// <summary>
        /// Joining LineaDocumento repeats each document once per line, which is why these sums come
        /// from line columns; summing d.TotalNeto here would add it once for every line. A document
        /// with no lines drops out of this result.
        /// </summary>
        public static string GetSqlUnidadesAndPesoPorBalanza(FiltroVentasPorEntidad filtro)
        {
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine("SELECT d.NumeroTerminal,");
            sbSql.AppendLine("SUM(ld.Unidades) as Unidades,"); 
            sbSql.AppendLine("SUM(ld.Peso) as Peso");
            sbSql.AppendLine("FROM Documento d");
            sbSql.AppendLine("INNER JOIN LineaDocumento ld ON ld.IdDocumento = d.IdDocumento");

            //--------------FILTROS--------------
            sbSql.AppendLine("WHERE d.Fecha >= @FechaInicio AND d.Fecha <= @FechaFin");
            sbSql.AppendLine("      AND d.IsFinalizado='True'");
            sbSql.AppendLine("      AND IsNull(d.ModoTraining,'False')=@ModoTraining");
            sbSql.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
            if (filtro.TiposDocumento.Count == 1)
            {
                sbSql.AppendLine(
                    string.Format("AND D.TipoDocumento = {0}",
                        filtro.TiposDocumento[0]));
            }
            else if (filtro.TiposDocumento.Count == 2)
            {
                sbSql.AppendLine(
                string.Format("AND D.TipoDocumento IN ({0},{1})",
                    filtro.TiposDocumento[0], filtro.TiposDocumento[1]));
            }
            else if (filtro.TiposDocumento.Count == 3)
            {
                sbSql.AppendLine(
                string.Format("AND D.TipoDocumento IN ({0},{1},{2})",
                    filtro.TiposDocumento[0], filtro.TiposDocumento[1],
                    filtro.TiposDocumento[2]));
            }
            //--------------FIN FILTROS--------------

            sbSql.AppendLine("GROUP BY d.NumeroTerminal");
            sbSql.AppendLine("ORDER BY d.NumeroTerminal");
            
            return sbSql.ToString();
        }
        /// <summary>
        /// Parameter names must match those used in both queries; AddWithValue infers each SQL type
        /// from the .NET value passed.
        /// </summary>
        public static void SetParametrosVentasPorBalanza(SqlCommand command, FiltroVentasPorEntidad filtro)
        {
            command.Parameters.AddWithValue("@FechaInicio", filtro.FechaInicio);
            command.Parameters.AddWithValue("@FechaFin", filtro.FechaFin);
            command.Parameters.AddWithValue("@ModoTraining", filtro.ModoTraining);
        }
        /// <summary>
        /// Maps a row of GetSqlTotalesVentasPorBalanza. The terminal number fills Id and, as text,
        /// Codigo and Descripcion, so terminal 3 gives Id 3, Codigo "3" and Descripcion "3".
        /// </summary>
        public static VentasPorEntidad BuildRegistroTotalesVentasPorBalanza(IDataReader dr)
        {
            VentasPorEntidad ventasPorBalanza = new VentasPorEntidad();

            ventasPorBalanza.Id = DataReaderHelper.GetInt(dr, 0);
            ventasPorBalanza.Codigo = ventasPorBalanza.Id.ToString();
            ventasPorBalanza.Descripcion = ventasPorBalanza.Id.ToString();
            ventasPorBalanza.Importe = DataReaderHelper.GetDecimal(dr, 1);
            ventasPorBalanza.Operaciones = DataReaderHelper.GetInt(dr, 2);
            
            return ventasPorBalanza;
        }
        /// <summary>
        /// Maps a row of GetSqlUnidadesAndPesoPorBalanza. Only Id, Unidades and Peso are set, so
        /// the terminal number in Id is the only value this row shares with a totals row.
        /// </summary>
        public static VentasPorEntidad BuildRegistroUnidadesAndPesoPorBalanza(IDataReader dr)
        {
            VentasPorEntidad ventasPorBalanza = new VentasPorEntidad();
            ventasPorBalanza.Id = DataReaderHelper.GetInt(dr, 0);
            
            ventasPorBalanza.Unidades = DataReaderHelper.GetDecimal(dr, 1);
            ventasPorBalanza.Peso = DataReaderHelper.GetDecimal(dr, 2);

            return ventasPorBalanza;
        }
    }
}
