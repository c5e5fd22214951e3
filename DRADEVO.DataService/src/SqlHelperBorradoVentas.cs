/*
 * Builds two aggregate queries over finalized documents dated up to a cutoff, leaving out training
 * and cancelled ones and grouping by scale and document type, plus the date parameter and builders
 * that map each result row to an AcumuladoVenta. The cutoff reaches the SQL only as @Fecha through
 * SetParameters. One builder fills amount and operation count, the other units and weight, so a
 * caller wanting both runs both queries and joins the rows by scale and type.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperBorradoVentas
    {
        #region Ventas
        /// <summary>
        /// Obtiene el sql que obtiene los totales de venta hasta una fecha dada, 
        /// </summary>
        /// <param name="fecha">fecha maxima</param>
        public static string GetSqlTotalesVenta(DateTime fecha)
        {
            StringBuilder result = new StringBuilder();
            result.AppendLine("SELECT d.IdBalanza,");
            result.AppendLine("       d.TipoDocumento,");
            // Column order here, scale, type, amount, count, is the order
            // BuildRegistroTotalesVenta reads by ordinal.
            result.AppendLine("       SUM(d.TotalNeto) as Importe,");
            result.AppendLine("COUNT(d.IdDocumento) as Operaciones");
            result.AppendLine("FROM Documento d");
            result.AppendLine("WHERE d.Fecha <= @Fecha AND d.IsFinalizado = 'True'");
            // IsNull makes documents with a NULL training or cancelled flag count as sales.
            result.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
            result.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
            result.AppendLine("GROUP BY d.IdBalanza, d.TipoDocumento");
            result.AppendLine("ORDER BY d.IdBalanza, d.TipoDocumento");
       
            return result.ToString();
        }


        /// <summary>
        /// Obtiene el sql que recupera las unidades y el peso vendido hasta una fecha dada
        /// </summary>
        /// <param name="fecha">fecha maxima</param>
        public static string GetSqlUnidadesAndPesoVenta(DateTime fecha)
        {
            var result = new StringBuilder();
            result.AppendLine("SELECT d.IdBalanza,");
            result.AppendLine("       d.TipoDocumento,");
            result.AppendLine("       SUM(ld.Unidades) as Unidades,");
            result.AppendLine("       SUM(ld.Peso) as Peso");
            result.AppendLine("FROM Documento d");
            // The inner join drops documents with no lines, so their scale and type may be missing
            // here while present in the totals query.
            result.AppendLine("INNER JOIN LineaDocumento ld ON ld.IdDocumento = d.IdDocumento");
            result.AppendLine("WHERE d.Fecha <= @Fecha AND d.IsFinalizado = 'True'");
            result.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
            result.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
            result.AppendLine("GROUP BY d.IdBalanza, d.TipoDocumento");
            return result.ToString();
        }

        public static void SetParameters(SqlCommand command, DateTime fecha)
        {
            command.Parameters.Add(new SqlParameter("@Fecha", SqlDbType.DateTime));
            // Index 0 assumes the command had no parameters before this one.
            command.Parameters[0].Value = ParamsHelper.GetDateOrDBNull(fecha);
        }

        public static AcumuladoVenta BuildRegistroTotalesVenta(IDataReader reader)
        {
            var registro = new AcumuladoVenta
            {
                Fecha = DateTime.Today,
                IdBalanza = DataReaderHelper.GetGuid(reader, 0),
                Tipo = (TipoDocumento)DataReaderHelper.GetInt(reader,1),
                Importe = DataReaderHelper.GetDecimal(reader, 2),
                Operaciones = DataReaderHelper.GetInt(reader, 3)
            };
            return registro;
        }

        public static AcumuladoVenta BuildRegistroUnidadesAndPesoVenta(IDataReader reader)
        {
            // Importe and Operaciones are left at their defaults; this row carries only units and
            // weight.
            var registro = new AcumuladoVenta
            {
                Fecha = DateTime.Today,
                IdBalanza = DataReaderHelper.GetGuid(reader, 0),
                Tipo = (TipoDocumento)DataReaderHelper.GetInt(reader, 1),
                Unidades = DataReaderHelper.GetDecimal(reader, 2),
                Peso = DataReaderHelper.GetDecimal(reader, 3)
            };
            return registro; ;
        }

        #endregion
    }
}
