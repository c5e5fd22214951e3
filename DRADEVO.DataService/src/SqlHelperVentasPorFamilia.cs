/*
 * Builds the per-family sales report. An inner query groups finalized, non-cancelled document
 * lines in the date range by family, counting lines and summing units, weight and amount net of
 * header discounts. The outer query joins Familia again to add the description and sorts the
 * families by amount, highest first. SetParametrosVentasPorFamilia adds the date and training-mode
 * parameters, which must be on the command before it runs. BuildRegistro then reads each row by
 * column position into a VentasPorEntidad.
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
    public static class SqlHelperVentasPorFamilia
    {
        public static string GetSqlVentasPorFamilia(FiltroVentasPorEntidad filtro)
        {
            StringBuilder sbSql = new StringBuilder();
            // BuildRegistro reads these columns by position, from 0 for IdFamilia through 6 for
            // Descripcion, so their order must not change.
            sbSql.AppendLine("SELECT T.IdFamilia, T.Codigo, T.Operaciones, T.Unidades, T.Peso, T.Importe, F.Descripcion");
            sbSql.AppendLine("FROM ");
            sbSql.AppendLine("( ");
            sbSql.AppendLine("   SELECT AF.IdFamilia,");
            sbSql.AppendLine("   F.Codigo,");
            sbSql.AppendLine("   COUNT(LD.IdLineaDocumento) AS Operaciones, ");
            // Each sum goes through IsNull before the subtraction, so a missing side counts as 0.
            // For example, line totals of 120 and no header discounts give 120 rather than null.
            sbSql.AppendLine("   IsNull(SUM(LD.ImporteConImpuestos),0) - IsNull(SUM(LD.DtosCabeceraConImpuestos),0) AS Importe, ");
            sbSql.AppendLine("   SUM(LD.Unidades) AS Unidades,");
            sbSql.AppendLine("   SUM(LD.Peso) AS Peso");
            sbSql.AppendLine("   FROM LineaDocumento LD ");
            sbSql.AppendLine("   INNER JOIN Documento D ON ( D.IdDocumento = LD.IdDocumento ) ");
            // The LEFT JOIN keeps lines whose article has no family, and those lines group
            // together under a null IdFamilia. An article linked to several families counts its
            // line once in each of them.
            sbSql.AppendLine("   LEFT JOIN ArticulosFamilia AF ON ( AF.IdArticulo = LD.IdArticulo ) ");
            sbSql.AppendLine("   LEFT JOIN Familia F ON AF.IdFamilia=F.IdFamilia");

			//--------------FILTROS--------------
			sbSql.AppendLine("   WHERE D.Fecha>= @FechaInicio AND D.Fecha<= @FECHAFIN ");
            sbSql.AppendLine("         AND D.IsFinalizado='True'");
            sbSql.AppendLine("         AND IsNull(D.ModoTraining,'False')=@ModoTraining"); 
            sbSql.AppendLine("         AND IsNull(D.IsCancelado,'False')='False'");
            // As in the per-terminal queries, only one, two or three document types add a
            // condition, and any other count leaves the type unrestricted.
            if (filtro.TiposDocumento.Count == 1)
            {
                sbSql.AppendLine(
                    string.Format("   AND D.TipoDocumento = {0}",
                        filtro.TiposDocumento[0]));
            }
            else if (filtro.TiposDocumento.Count == 2)
            {
                sbSql.AppendLine(
                string.Format("   AND D.TipoDocumento IN ({0},{1})",
                    filtro.TiposDocumento[0], filtro.TiposDocumento[1]));
            }
            else if (filtro.TiposDocumento.Count == 3)
            {
                sbSql.AppendLine(
                string.Format("   AND D.TipoDocumento IN ({0},{1},{2})",
                    filtro.TiposDocumento[0], filtro.TiposDocumento[1],
                    filtro.TiposDocumento[2]));
            }
            //--------------FIN FILTROS--------------
            sbSql.AppendLine("   GROUP BY AF.IdFamilia, F.Codigo");
            sbSql.AppendLine(") AS T ");
            sbSql.AppendLine("LEFT JOIN Familia F ON (F.IdFamilia = T.IdFamilia)");
            sbSql.AppendLine("ORDER BY T.Importe DESC");

            return sbSql.ToString();
        }
        public static void SetParametrosVentasPorFamilia(SqlCommand command, FiltroVentasPorEntidad filtro)
        {
            command.Parameters.AddWithValue("@FechaInicio", filtro.FechaInicio);
            command.Parameters.AddWithValue("@FechaFin", filtro.FechaFin);
            command.Parameters.AddWithValue("@ModoTraining", filtro.ModoTraining);
        }
        /// <summary>
        /// Column indexes follow the outer SELECT. Descripcion comes from the second Familia join,
        /// and Codigo from the grouped inner one.
        /// </summary>
        public static VentasPorEntidad BuildRegistro(IDataReader dr)
        {
            VentasPorEntidad ventasPorFamilia = new VentasPorEntidad();
            ventasPorFamilia.Id = DataReaderHelper.GetInt(dr, 0);
            ventasPorFamilia.Codigo = DataReaderHelper.GetString(dr, 1);
            ventasPorFamilia.Operaciones = DataReaderHelper.GetInt(dr, 2);
            ventasPorFamilia.Unidades = DataReaderHelper.GetDecimal(dr, 3);
            ventasPorFamilia.Peso = DataReaderHelper.GetDecimal(dr, 4);
            ventasPorFamilia.Importe = DataReaderHelper.GetDecimal(dr, 5);
            ventasPorFamilia.Descripcion = DataReaderHelper.GetString(dr, 6);
            return ventasPorFamilia;
        }
    }
}
