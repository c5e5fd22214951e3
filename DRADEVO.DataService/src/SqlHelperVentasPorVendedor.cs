/*
 * Builds a sales-by-user report. An inner query totals, per IdUsuario, the finalised non-cancelled
 * documents, amounts, units and weight in a date range and training mode, optionally for up to
 * three document types. The outer query attaches each user's name and code. Results are sorted by
 * amount, largest first, and BuildRegistro maps the seven columns by position.
 */
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperVentasPorVendedor
    {
        /// <summary>
        /// Lee las ventas del vendedor con unidades
        /// </summary>
        public static string GetSqlVentasPorVendedor(FiltroVentasPorEntidad filtro)
        {
            var sql = new StringBuilder();
            sql.AppendLine("SELECT  T.IdUsuario, T.Operaciones, T.Unidades, T.Peso, T.Importe, V.Nombre, V.Codigo");
            sql.AppendLine("FROM ");
            sql.AppendLine("( ");
            sql.AppendLine("   SELECT LD.IdUsuario,");
            // DISTINCT counts each document once per user even when it has several lines; one
            // ticket with three lines counts as 1.
            sql.AppendLine("   COUNT (DISTINCT D.IdDocumento) AS Operaciones,");
            sql.AppendLine("   SUM(IsNull(LD.ImporteConImpuestos,0)) - SUM(IsNull(LD.DtosCabeceraConImpuestos,0)) AS Importe,");
            sql.AppendLine("   SUM(LD.Unidades) AS Unidades,");
            sql.AppendLine("   SUM(LD.Peso) AS Peso");
            sql.AppendLine("   FROM LineaDocumento LD ");
            sql.AppendLine("   INNER JOIN Documento D ON (D.IdDocumento = LD.IdDocumento) ");
            sql.AppendLine("   WHERE D.IsFinalizado='True' AND D.Fecha>= @FechaInicio AND D.Fecha<= @FECHAFIN ");
            sql.AppendLine("             AND IsNull(D.ModoTraining,'False') = @ModoTraining");
            sql.AppendLine("             AND IsNull(D.IsCancelado,'False') = 'False'");
            // tipos de documento del filtro
            switch (filtro.TiposDocumento.Count)
            {
                // As in the per-day reports, 1 to 3 types give an equality or IN condition written
                // into the text, and any other count adds none.
                case 1:
                    sql.AppendLine(string.Format("   AND D.TipoDocumento = {0}", filtro.TiposDocumento[0]));
                    break;
                case 2:
                    sql.AppendLine(string.Format("   AND D.TipoDocumento IN ({0},{1})", filtro.TiposDocumento[0], filtro.TiposDocumento[1]));
                    break;
                case 3:
                    sql.AppendLine(string.Format("   AND D.TipoDocumento IN ({0},{1},{2})", filtro.TiposDocumento[0], filtro.TiposDocumento[1], filtro.TiposDocumento[2]));
                    break;
            }
            sql.AppendLine("   GROUP BY LD.IdUsuario");
            sql.AppendLine(") AS T ");
            // The LEFT JOIN keeps totals for ids with no Usuario row; their name and code come
            // back NULL.
            sql.AppendLine("LEFT JOIN Usuario V ON (V.IdUsuario = T.IdUsuario)");
            sql.AppendLine("ORDER BY T.Importe DESC");
            return sql.ToString();
        }

        public static void SetParametrosVentasPorVendedor(SqlCommand command, FiltroVentasPorEntidad filtro)
        {
            // No type parameters are needed because the type ids are already part of the SQL text.
            command.Parameters.AddWithValue("@FechaInicio", filtro.FechaInicio);
            command.Parameters.AddWithValue("@FechaFin", filtro.FechaFin);
            command.Parameters.AddWithValue("@ModoTraining", filtro.ModoTraining);
        }

        public static VentasPorEntidad BuildRegistro(IDataReader dr)
        {
            var registro = new VentasPorEntidad();
            
            registro.Id = DataReaderHelper.GetInt(dr, 0);
            registro.Operaciones = DataReaderHelper.GetInt(dr, 1);
            registro.Unidades = DataReaderHelper.GetDecimal(dr, 2);
            registro.Peso = DataReaderHelper.GetDecimal(dr, 3);
            registro.Importe = DataReaderHelper.GetDecimal(dr, 4);
            registro.Descripcion = DataReaderHelper.GetString(dr, 5);
            var codigoVendedor = DataReaderHelper.GetInt(dr, 6);
            // The numeric code is turned into text, with 0 shown as empty; 12 becomes "12".
            registro.Codigo = (codigoVendedor == 0) ? "" : codigoVendedor.ToString();

            return registro;
        }
    }
}
