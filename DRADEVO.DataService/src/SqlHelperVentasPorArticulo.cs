/*
 * Builds the sales-by-article query, its parameters and the mapping of each result row. An inner
 * query aggregates document lines per article over finalized, non-cancelled documents in the date
 * range and training mode. It can be narrowed further by document type and by either section or
 * family. The outer query adds each article's description and code and orders by amount. The SQL
 * builder and SetParametrosVentasPorArticulo prefer section over family in the same way, so the
 * parameters they add match the placeholders.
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
    public static class SqlHelperVentasPorArticulo
    {
        public static string GetSqlVentasPorArticulo(FiltroVentasPorEntidad filtro)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("SELECT  T.IdArticulo, T.Operaciones, T.Unidades, T.Importe, A.Descripcion, A.Codigo, T.Peso");
            sb.AppendLine("FROM ");
            sb.AppendLine("( ");
            sb.AppendLine("   SELECT LD.IdArticulo,");
            sb.AppendLine("   COUNT(LD.IdLineaDocumento) AS Operaciones,");
            // The amount is the line total with taxes minus the header discounts with taxes, each
            // NULL sum taken as 0. For example, 100.00 in lines and 15.00 in discounts give 85.00.
            sb.AppendLine("   IsNull(SUM(LD.ImporteConImpuestos),0)- IsNull(SUM(LD.DtosCabeceraConImpuestos),0) AS Importe,");
            sb.AppendLine("   SUM(LD.Unidades) AS Unidades,");
            sb.AppendLine("   SUM(LD.Peso) AS Peso");
            sb.AppendLine("   FROM LineaDocumento LD ");
            sb.AppendLine("   INNER JOIN Documento D ON ( D.IdDocumento = LD.IdDocumento ) ");

            // The family link table is joined only when filtering by family without a section, the
            // same case in which the AF.IdFamilia condition below is written.
            if (filtro.Seccion == null && filtro.Familia != null)
            {
                sb.AppendLine("INNER JOIN ArticulosFamilia AF ON AF.IdArticulo = LD.IdArticulo ");
            }

            // Both dates are always applied here, so the filter needs real start and end values.
            sb.AppendLine("WHERE D.Fecha>= @FechaInicio AND D.Fecha<= @FechaFin");
            sb.AppendLine("      AND D.IsFinalizado='True'");
            sb.AppendLine("      AND IsNull(D.ModoTraining,'False')=@ModoTraining");
            sb.AppendLine("      AND IsNull(D.IsCancelado,'False')='False'");
            // One to three document types add an inline integer filter, and other counts add none.
            switch (filtro.TiposDocumento.Count)
            {
                case 1:
                    sb.AppendLine(string.Format("   AND D.TipoDocumento = {0}", (int)filtro.TiposDocumento[0])); 
                    break;
                case 2:
                    sb.AppendLine(string.Format("   AND D.TipoDocumento IN ({0},{1})", (int)filtro.TiposDocumento[0], (int)filtro.TiposDocumento[1])); 
                    break;
                case 3:
                    sb.AppendLine(string.Format("   AND D.TipoDocumento IN ({0},{1},{2})", (int)filtro.TiposDocumento[0], (int)filtro.TiposDocumento[1], (int)filtro.TiposDocumento[2])); 
                    break;
            }

            // Section wins when both section and family are set, and family is then ignored.
            if (filtro.Seccion != null)
            {
                sb.AppendLine("AND D.IdSeccion = @IdSeccion");
            }
            else if (filtro.Familia != null)
            {
                sb.AppendLine("AND AF.IdFamilia=@IdFamilia");
            }

            sb.AppendLine("   GROUP BY LD.IdArticulo ");
            sb.AppendLine(") AS T ");
            // The LEFT JOIN keeps aggregated articles missing from Articulo, with a null
            // description and code.
            sb.AppendLine("LEFT JOIN Articulo A ON (A.IdArticulo = T.IdArticulo)");
            sb.AppendLine("ORDER BY T.Importe DESC");

            return sb.ToString();
        }

        public static void SetParametrosVentasPorArticulo(SqlCommand command, FiltroVentasPorEntidad filtro)
        {
            command.Parameters.AddWithValue("@FechaInicio", filtro.FechaInicio);
            command.Parameters.AddWithValue("@FechaFin", filtro.FechaFin);
            command.Parameters.AddWithValue("@ModoTraining", filtro.ModoTraining);

            if (filtro.Seccion != null)
            {
                command.Parameters.AddWithValue("@IdSeccion", filtro.Seccion.IdSeccion);
            }
            else if (filtro.Familia != null)
            {
                command.Parameters.AddWithValue("@IdFamilia", filtro.Familia.IdFamilia);
            }
        }

        public static VentasPorEntidad BuildRegistro(IDataReader dr)
        {
            // Positions follow the outer SELECT: IdArticulo, Operaciones, Unidades, Importe,
            // Descripcion, Codigo, Peso.
            return new VentasPorEntidad()
            {
                Id = DataReaderHelper.GetInt(dr, 0),
                Operaciones = DataReaderHelper.GetInt(dr, 1),
                Unidades = DataReaderHelper.GetDecimal(dr, 2),
                Importe = DataReaderHelper.GetDecimal(dr, 3),
                Descripcion = DataReaderHelper.GetString(dr, 4),
                Codigo = DataReaderHelper.GetString(dr, 5),
                Peso = DataReaderHelper.GetDecimal(dr, 6),
            };
        }
    }
}
