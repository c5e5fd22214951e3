/*
 * Builds a per-article sales summary over finalised documents, optionally limited to lines tied to
 * one traceability record. GetSelect and SetParametrosCommando must get the same filter, since the
 * condition and its parameter are added under matching tests. Build maps each result row by column
 * position.
 */
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperVentasFichaTrazabilidad
    {
        public static string GetSelect(FiltroVentasPorEntidad filtro)
        {
            var sql = new StringBuilder();
            sql.AppendLine("SELECT ld.IdArticulo as Id,");
            sql.AppendLine("       a.Codigo as Codigo,");
            sql.AppendLine("       ld.Descripcion as Descripcion,");
            sql.AppendLine("       SUM(ld.Unidades) as Unidades,");
            sql.AppendLine("       SUM(ld.Peso) as Peso,");
            // The amount is the sum of tax-inclusive line amounts minus header discounts with
            // taxes, with NULLs counted as 0; lines of 10 and 5 with a 2 discount give 13.
            sql.AppendLine("       SUM(IsNull(ld.ImporteConImpuestos,0))-SUM(IsNull(ld.DtosCabeceraConImpuestos,0)) as Importe,");
            // Counts grouped lines that have an article id, one per line rather than one per
            // document.
            sql.AppendLine("       COUNT (ld.IdArticulo) as Operaciones ");
            sql.AppendLine("FROM LineaDocumento ld");
            sql.AppendLine("INNER JOIN Documento d ON ld.IdDocumento=d.IdDocumento");
            sql.AppendLine("LEFT JOIN Articulo a ON a.IdArticulo = ld.IdArticulo");
            sql.AppendLine("WHERE d.IsFinalizado='True'");
            // A null filter, or one without a traceability record, leaves every finalised line in.
            if (filtro != null && filtro.FichaTrazabilidad != null)
            {
                sql.AppendLine("AND ld.IdFichaTrazabilidad = @IdFichaTrazabilidad");
            }
            // Rows are split by article, description and code, so one article sold under two
            // descriptions gives two rows.
            sql.AppendLine("GROUP BY ld.IdArticulo, ld.Descripcion, a.Codigo");
            sql.AppendLine("ORDER BY ld.Descripcion");

            return sql.ToString();
        }

        public static void SetParametrosCommando(SqlCommand command, FiltroVentasPorEntidad filtro)
        {
            if (filtro.FichaTrazabilidad != null)
            {
                command.Parameters.AddWithValue("@IdFichaTrazabilidad", filtro.FichaTrazabilidad.IdFicha);
            }
        }

        public static VentasPorEntidad Build(IDataReader reader)
        {
            return new VentasPorEntidad
            {
                Id = DataReaderHelper.GetInt(reader, 0),
                Codigo = DataReaderHelper.GetString(reader, 1),
                Descripcion = DataReaderHelper.GetString(reader, 2),
                Unidades = DataReaderHelper.GetDecimal(reader, 3),
                Peso = DataReaderHelper.GetDecimal(reader, 4),
                Importe = DataReaderHelper.GetDecimal(reader, 5),
                Operaciones = DataReaderHelper.GetInt(reader, 6)
            };
        }

    }
}
