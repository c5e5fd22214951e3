/*
 * Builds the tax summary query, its parameters and its row mapping from a FiltroVentasPorEntidad.
 * Tax amounts and taxable bases from ImpuestoDocumento are summed per tax. Only finalized,
 * non-cancelled documents of the requested training mode count, optionally limited by date and
 * document type. GetSelect and SetParametrosResumenImpuestos apply the same date tests, so each
 * date placeholder in the SQL has a matching parameter.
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
    public static class SqlHelperResumenImpuestos
    {
        public static string GetSelect(FiltroVentasPorEntidad filtro)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("SELECT   i.IdImpuesto,");
            sb.AppendLine("         i.Descripcion,");
            sb.AppendLine("         SUM(id.Importe) as Importe,");
            sb.AppendLine("         SUM(id.BaseImponible) as BaseImponible");
            sb.AppendLine("FROM ImpuestoDocumento id");
            sb.AppendLine("INNER JOIN Documento d ON d.IdDocumento = id.IdDocumento");
            // The LEFT JOIN keeps tax lines whose type has no Impuesto row, and these group
            // together under a null id and description.
            sb.AppendLine("LEFT JOIN Impuesto i ON i.IdImpuesto=id.IdTipoImpuesto");
            // A NULL ModoTraining or IsCancelado counts as 'False', so documents without those
            // flags are treated as normal, non-cancelled ones.
            sb.AppendLine("WHERE d.IsFinalizado = 'True'");
            sb.AppendLine("      AND IsNull(d.ModoTraining,'False')=@ModoTraining");
            sb.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
            // DateTime.MinValue means no bound on that side, and both bounds are inclusive.
            if (filtro.FechaInicio != DateTime.MinValue)
            {
                sb.AppendLine("      AND d.Fecha >= @FechaInicio");
            }
            if (filtro.FechaFin != DateTime.MinValue)
            {
                sb.AppendLine("AND d.Fecha <= @FechaFin");
            }
            // Document types are written as their integer values straight into the SQL. One to
            // three types add a filter, while any other count, including zero, adds none.
            switch (filtro.TiposDocumento.Count)
            {
                case 1:
                    sb.AppendLine(string.Format("AND d.TipoDocumento = {0}", (int)filtro.TiposDocumento[0])); 
                    break;
                case 2:
                    sb.AppendLine(string.Format("AND d.TipoDocumento IN ({0},{1})", (int)filtro.TiposDocumento[0], (int)filtro.TiposDocumento[1])); 
                    break;
                case 3:
                    sb.AppendLine(string.Format("AND d.TipoDocumento IN ({0},{1},{2})", (int)filtro.TiposDocumento[0], (int)filtro.TiposDocumento[1], (int)filtro.TiposDocumento[2])); 
                    break;
            }
            sb.AppendLine("GROUP BY i.IdImpuesto, i.Descripcion");
            sb.AppendLine("ORDER BY i.Descripcion");

            return sb.ToString();
        }

        public static void SetParametrosResumenImpuestos(SqlCommand command, FiltroVentasPorEntidad filtro)
        {
            command.Parameters.AddWithValue("@ModoTraining", filtro.ModoTraining);
            if (filtro.FechaInicio != DateTime.MinValue)
            {
                command.Parameters.AddWithValue("@FechaInicio", filtro.FechaInicio);
            }
            if (filtro.FechaFin != DateTime.MinValue)
            {
                command.Parameters.AddWithValue("@FechaFin", filtro.FechaFin);
            }
        }

        public static VentasPorEntidad Build(IDataReader reader)
        {
            VentasPorEntidad entidad = new VentasPorEntidad();
            // Columns are read by position: IdImpuesto, Descripcion, summed Importe, summed
            // BaseImponible.
            entidad.Id = DataReaderHelper.GetInt(reader, 0);
            entidad.Descripcion = DataReaderHelper.GetString(reader, 1);
            entidad.Importe = DataReaderHelper.GetDecimal(reader, 2);
            entidad.BaseImponible = DataReaderHelper.GetDecimal(reader, 3);
            return entidad;
        }
    }
}
