/*
 * Builds the SQL that counts Documento rows for each Fecha and TipoDocumento pair within a date
 * range, ordered by Fecha.
 */
using DRADEVO.Entities;
using System.Text;

namespace DRADEVO.DataService
{
    public static class SqlHelperConsultaDocumentos
    {
        #region informe ventas

        public static string GetSelectResumenVentasDia(FiltroDocumento filtro)
        {
            StringBuilder sql = new StringBuilder();

            sql.AppendLine("SELECT Fecha, TipoDocumento ,COUNT(IdDocumento) FROM Documento");
            // Both date bounds are inclusive. The caller must add @FechaInicio and @FechaFin.
            sql.AppendLine("WHERE Fecha>=@FechaInicio AND Fecha<=@FechaFin");
            sql.AppendLine("GROUP BY Fecha, TipoDocumento");
            sql.AppendLine("ORDER BY Fecha");

            return sql.ToString();
        }

        #endregion

    }
}
