/*
 * Builds two per-client sales queries over the same filter, plus their shared parameters and a row
 * builder for each. The totals query sums document net totals and counts documents per client. The
 * second query sums line units and weight per client. Both take finalized, non-cancelled documents
 * in the date range and training mode, optionally limited by document type. Both return IdCliente
 * first, so rows from the two can be matched by Id.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperVentasPorCliente
    {
        public static string GetSqlTotalVentasPorCliente(FiltroVentasPorEntidad filtro)
        {
            StringBuilder sb = new StringBuilder();

            // Aggregates over Documento alone, because joining lines here would repeat each
            // document once per line and inflate both SUM(d.TotalNeto) and COUNT.
            sb.AppendLine("SELECT c.IdCliente,");
            sb.AppendLine("       c.Codigo,");
            sb.AppendLine("       c.Nombre,");
            sb.AppendLine("       SUM(d.TotalNeto) as Importe,");
            sb.AppendLine("       COUNT(d.IdDocumento) as Operaciones");
            sb.AppendLine("FROM Documento d");
            // The LEFT JOIN keeps documents with no matching client, and these group into a single
            // row with a null id, code and name.
            sb.AppendLine("LEFT JOIN Cliente c ON c.IdCliente = d.IdContacto");
            sb.AppendLine("WHERE d.IsFinalizado = 'True'");
            sb.AppendLine("      AND IsNull(d.ModoTraining,'False') = @ModoTraining");
            sb.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
            sb.AppendLine("      AND d.Fecha >= @FechaInicio AND d.Fecha <= @FechaFin");
            // Types are inlined as integers: one to three add a filter, and other counts add none.
            switch (filtro.TiposDocumento.Count)
            {
                case 1:
                    sb.AppendLine(string.Format("AND D.TipoDocumento = {0}", (int)filtro.TiposDocumento[0])); 
                    break;
                case 2:
                    sb.AppendLine(string.Format("AND D.TipoDocumento IN ({0},{1})", (int)filtro.TiposDocumento[0], (int)filtro.TiposDocumento[1])); 
                    break;
                case 3:
                    sb.AppendLine(string.Format("AND D.TipoDocumento IN ({0},{1},{2})", (int)filtro.TiposDocumento[0], (int)filtro.TiposDocumento[1], (int)filtro.TiposDocumento[2])); 
                    break;
            }
            sb.AppendLine("GROUP BY c.IdCliente, c.Codigo, c.Nombre");
            // Orders by the Importe alias, highest client total first.
            sb.AppendLine("ORDER BY Importe DESC");

            return sb.ToString();
        }

        public static string GetSqlUnidadesAndPesoPorCliente(FiltroVentasPorEntidad filtro)
        {
            StringBuilder sb = new StringBuilder();

            // In this line-level query, Unidades and Peso sum across every line of the client's
            // documents, and no order is applied.
            sb.AppendLine("SELECT c.IdCliente,");
            sb.AppendLine("       SUM(ld.Unidades) as Unidades,");
            sb.AppendLine("       SUM(ld.Peso) as Peso");
            sb.AppendLine("FROM Documento d");
            sb.AppendLine("INNER JOIN LineaDocumento ld ON ld.IdDocumento = d.IdDocumento");
            sb.AppendLine("LEFT JOIN Cliente c ON c.IdCliente = d.IdContacto");
            sb.AppendLine("WHERE d.IsFinalizado='True'");
            sb.AppendLine("      AND IsNull(d.ModoTraining,'False') = @ModoTraining");
            sb.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
            sb.AppendLine("      AND d.Fecha >= @FechaInicio AND d.Fecha <= @FechaFin");
            switch (filtro.TiposDocumento.Count)
            {
                case 1:
                    sb.AppendLine(string.Format("AND D.TipoDocumento = {0}", (int)filtro.TiposDocumento[0])); 
                    break;
                case 2:
                    sb.AppendLine(string.Format("AND D.TipoDocumento IN ({0},{1})", (int)filtro.TiposDocumento[0], (int)filtro.TiposDocumento[1])); 
                    break;
                case 3:
                    sb.AppendLine(string.Format("AND D.TipoDocumento IN ({0},{1},{2})", (int)filtro.TiposDocumento[0], (int)filtro.TiposDocumento[1], (int)filtro.TiposDocumento[2])); 
                    break;
            }
            sb.AppendLine("GROUP BY c.IdCliente");

            return sb.ToString();
        }

        /// <summary>
        /// Serves both queries, which use the same three placeholders and no others.
        /// </summary>
        public static void SetParametrosVentasPorCliente(SqlCommand command, FiltroVentasPorEntidad filtro)
        {
            command.Parameters.AddWithValue("@FechaInicio", filtro.FechaInicio);
            command.Parameters.AddWithValue("@FechaFin", filtro.FechaFin);
            command.Parameters.AddWithValue("@ModoTraining", filtro.ModoTraining);
        }

        public static VentasPorEntidad BuildRegistroVentasPorCliente(IDataReader dr)
        {
            // Positions follow GetSqlTotalVentasPorCliente: IdCliente, Codigo, then Nombre stored
            // as Descripcion, Importe, Operaciones.
            return new VentasPorEntidad()
            {
                Id = DataReaderHelper.GetInt(dr, 0),
                Codigo = DataReaderHelper.GetString(dr, 1),
                Descripcion = DataReaderHelper.GetString(dr, 2),
                Importe = DataReaderHelper.GetDecimal(dr, 3),
                Operaciones = DataReaderHelper.GetInt(dr,4),
            };
        }

        public static VentasPorEntidad BuildRegistroUnidadesAndPesoPorCliente(IDataReader dr)
        {
            // Positions follow GetSqlUnidadesAndPesoPorCliente, and the other VentasPorEntidad
            // members keep their defaults.
            return new VentasPorEntidad()
            {
                Id = DataReaderHelper.GetInt(dr, 0),
                Unidades = DataReaderHelper.GetDecimal(dr, 1),
                Peso = DataReaderHelper.GetDecimal(dr,2),
            };
        }
    }
}
