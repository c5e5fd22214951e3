/*
 * Builds two hourly sales queries over Documento, fills their shared parameters and maps their
 * rows into VentasPorEntidad. Both queries apply the same filter: date range, finalized documents,
 * a training-mode match, not cancelled, and optionally a terminal and document types. The first
 * counts documents and sums TotalNeto; the second joins document lines to sum units and weight.
 * SetParametros serves either query because both use the same parameter names, and each Build
 * method reads columns by position, so a SELECT and its Build method must change together.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    /// <summary>
    /// Hourly totals grouped by the Hora column across all days in the range, so hour 10 sums every
    /// day's 10:00 sales.
    /// </summary>
    public static class SqlHelperVentasPorHora
    {
        public static string GetSqlTotalVentasPorHora(FiltroVentasPorEntidad filtro)
        {
            var sql = new StringBuilder();
            sql.AppendLine("SELECT  d.Hora,");
            sql.AppendLine("        COUNT(d.IdDocumento) as Operaciones,");
            sql.AppendLine("        SUM(d.TotalNeto) as Importe");
            sql.AppendLine("FROM Documento d");
            // Both bounds inclusive and always required; SetParametros adds them unconditionally.
            sql.AppendLine("WHERE d.Fecha >= @FechaInicio AND d.Fecha <= @FechaFin");
            sql.AppendLine("      AND d.IsFinalizado = 'True'");
            // ISNULL makes a null ModoTraining count as 'False', so with @ModoTraining false,
            // documents with no value are included; a null IsCancelado likewise counts as not
            // cancelled.
            sql.AppendLine(    "      AND IsNull(d.ModoTraining,'False')=@ModoTraining");
            sql.AppendLine(    "      AND IsNull(d.IsCancelado,'False')='False'");
            // The SQL clause and the @NumeroBalanza parameter in SetParametros both depend on
            // Balanza being non-null, so the query only references that parameter when it is
            // supplied.
            if (filtro.Balanza != null)
            {
                sql.AppendLine("AND d.NumeroTerminal = @NumeroBalanza");
            }

            // tipos de documento del filtro
            switch (filtro.TiposDocumento.Count)
            {
                // Type values go straight into the SQL text rather than into parameters. With zero
                // types, or more than three, no type condition is written and every type is
                // included.
                case 1:
                    sql.AppendLine(string.Format("AND D.TipoDocumento = {0}", filtro.TiposDocumento[0]));
                    break;
                case 2:
                    sql.AppendLine(string.Format("AND D.TipoDocumento IN ({0},{1})", filtro.TiposDocumento[0], filtro.TiposDocumento[1]));
                    break;
                case 3:
                    sql.AppendLine(string.Format("AND D.TipoDocumento IN ({0},{1},{2})", filtro.TiposDocumento[0], filtro.TiposDocumento[1], filtro.TiposDocumento[2]));
                    break;
            }

            sql.AppendLine("GROUP BY d.Hora");
            sql.AppendLine("ORDER BY d.Hora ASC");
            return sql.ToString();
        }

        public static string GetSqlUnidadesAndPesoPorHora(FiltroVentasPorEntidad filtro)
        {
            var sql = new StringBuilder();
            sql.AppendLine("SELECT  d.Hora,");
            sql.AppendLine("        SUM(ld.Unidades) as Unidades,");
            sql.AppendLine("        SUM(ld.Peso) as Peso");
            sql.AppendLine("FROM Documento d");
            // The inner join leaves out documents that have no lines and yields one row per line.
            // The sums are therefore totals over lines; for example, a document with three lines
            // adds all three lines' units.
            sql.AppendLine("INNER JOIN LineaDocumento ld ON ld.IdDocumento = d.IdDocumento");
            sql.AppendLine("WHERE d.Fecha >= @FechaInicio AND d.Fecha <= @FechaFin");
            sql.AppendLine("      AND d.IsFinalizado = 'True'");
            sql.AppendLine(    "      AND IsNull(d.ModoTraining,'False')=@ModoTraining");
            sql.AppendLine(    "      AND IsNull(d.IsCancelado,'False')='False'");
            if (filtro.Balanza != null)
            {
                sql.AppendLine("AND d.NumeroTerminal = @NumeroBalanza");
            }
            
            // tipos de documento del filtro
            switch (filtro.TiposDocumento.Count)
            {
                // This is the same type filter as in the totals query, so both result sets cover
                // the same documents.
                case 1:
                    sql.AppendLine(string.Format("AND D.TipoDocumento = {0}", filtro.TiposDocumento[0]));
                    break;
                case 2:
                    sql.AppendLine(string.Format("AND D.TipoDocumento IN ({0},{1})", filtro.TiposDocumento[0], filtro.TiposDocumento[1]));
                    break;
                case 3:
                    sql.AppendLine(string.Format("AND D.TipoDocumento IN ({0},{1},{2})", filtro.TiposDocumento[0], filtro.TiposDocumento[1], filtro.TiposDocumento[2]));
                    break;
            }


            // Rows group by hour only, so a caller merging this with the totals query matches on
            // Hora.
            sql.AppendLine("GROUP BY d.Hora");
            sql.AppendLine("ORDER BY d.Hora ASC");
            return sql.ToString();
        }

        public static void SetParametros(SqlCommand command, FiltroVentasPorEntidad filtro)
        {
            // AddWithValue infers each SQL type from the .NET value, so the filter's property
            // types decide the parameter types.
            command.Parameters.AddWithValue("@FechaInicio", filtro.FechaInicio);
            command.Parameters.AddWithValue("@FechaFin", filtro.FechaFin);
            command.Parameters.AddWithValue("@ModoTraining", filtro.ModoTraining);
            if (filtro.Balanza != null)
            {
                command.Parameters.AddWithValue("@NumeroBalanza", filtro.Balanza.Numero);
            }
        }

        /// <summary>
        /// COUNT is read as an int and widened to decimal to fit Operaciones. Positions follow the
        /// SELECT order Hora, Operaciones, Importe.
        /// </summary>
        public static VentasPorEntidad BuildRegistroTotalVentasPorHora(IDataReader dr)
        {
            return new VentasPorEntidad
            {
                Hora = DataReaderHelper.GetInt(dr, 0),
                Operaciones = (decimal)DataReaderHelper.GetInt(dr, 1),
                Importe = DataReaderHelper.GetDecimal(dr, 2)
            };
        }

        /// <summary>
        /// Only Hora, Unidades and Peso are filled, so a full hourly record needs the matching row
        /// from BuildRegistroTotalVentasPorHora.
        /// </summary>
        public static VentasPorEntidad BuildRegistroUnidadesAndPesoPorHora(IDataReader dr)
        {
            return new VentasPorEntidad
            {
                Hora = DataReaderHelper.GetInt(dr, 0),
                Unidades = DataReaderHelper.GetDecimal(dr, 1),
                Peso = DataReaderHelper.GetDecimal(dr, 2)
            };
        }
    }
}
