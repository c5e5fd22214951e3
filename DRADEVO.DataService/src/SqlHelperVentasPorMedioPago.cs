/*
 * Builds payment-method sales figures from MedioPagoDocumento rows of finalised, non-cancelled
 * documents in the requested training mode. One query sums amounts per payment method; the other
 * sums overpayment across all methods. Both use the same optional date bounds and currency filter,
 * and SetCommandParameters adds exactly the parameters those optional conditions reference. Rows
 * are mapped by position, and the overpayment total becomes a record with Id 0.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperVentasPorMedioPago
    {
        public static string GetSqlVentasPorMedioPago(FiltroVentasPorEntidad filtro)
        {
            var sql = new StringBuilder();
            sql.AppendLine("SELECT mp.IdMedioPago," );
            sql.AppendLine("       mp.Descripcion," );
            sql.AppendLine("       SUM(mpd.Importe) as Importe" );
            sql.AppendLine("FROM MedioPagoDocumento mpd" );
            // The LEFT JOIN keeps payments whose method has no MedioPago row; they fall into one
            // group with a NULL id and description.
            sql.AppendLine("LEFT JOIN MedioPago mp ON mpd.IdMedioPago = mp.IdMedioPago" );
            sql.AppendLine("INNER JOIN Documento d ON mpd.IdDocumento = d.IdDocumento");
            sql.AppendLine("WHERE d.IsFinalizado = 'True'");
            sql.AppendLine(    "      AND IsNull(d.ModoTraining,'False')=@ModoTraining");
            sql.AppendLine(    "      AND IsNull(d.IsCancelado,'False')='False'");
            // DateTime.MinValue means no bound, so an unset start or end date leaves that side of
            // the range open.
            if (filtro.FechaInicio != DateTime.MinValue)
            {
                sql.AppendLine("AND d.Fecha >= @FechaInicio");
            }
            if (filtro.FechaFin != DateTime.MinValue)
            {
                sql.AppendLine("AND d.Fecha <= @FechaFin"); 
            }
            if (filtro.Moneda != null)
            {
                sql.AppendLine("AND mpd.IdMoneda = @IdMoneda");
            }
            sql.AppendLine("GROUP BY mp.IdMedioPago, mp.Descripcion" );
            sql.AppendLine("ORDER BY mp.Descripcion ");
            return sql.ToString();
        }

        public static string GetSqlSobrePago(FiltroVentasPorEntidad filtro)
        {
            var sql = new StringBuilder();
            sql.AppendLine("SELECT SUM(IsNull(mpd.SobrePago,0))");
            sql.AppendLine("FROM MedioPagoDocumento mpd");
            sql.AppendLine("INNER JOIN Documento d ON mpd.IdDocumento = d.IdDocumento");
            sql.AppendLine("WHERE d.IsFinalizado = 'True'");
            sql.AppendLine(    "      AND IsNull(d.ModoTraining,'False')=@ModoTraining");
            sql.AppendLine(    "      AND IsNull(d.IsCancelado,'False')='False'");
            if (filtro.FechaInicio != DateTime.MinValue)
            {
                sql.AppendLine(" AND d.Fecha >= @FechaInicio");
            }
            if (filtro.FechaFin != DateTime.MinValue)
            {
                sql.AppendLine(" AND d.Fecha <= @FechaFin"); 
            }
            if (filtro.Moneda != null)
            {
                // Overpayment is filtered on its own currency column, IdMonedaSobrePago, not on
                // the IdMoneda used by the per-method query.
                sql.AppendLine(" AND mpd.IdMonedaSobrePago = @IdMoneda");
            }
            return sql.ToString();
        }

        public static void SetCommandParameters(SqlCommand command, FiltroVentasPorEntidad filtro)
        {
            // Each test mirrors one in the two SQL builders, so every placeholder gets a parameter
            // and none is left over.
            if (filtro.FechaInicio != DateTime.MinValue)
            {
                command.Parameters.AddWithValue("@FechaInicio", filtro.FechaInicio);
            }
            if (filtro.FechaFin != DateTime.MinValue)
            {
                command.Parameters.AddWithValue("@FechaFin", filtro.FechaFin);
            }
            if (filtro.Moneda != null)
            {
                command.Parameters.AddWithValue("@IdMoneda", filtro.Moneda.IdMoneda);
            }
            command.Parameters.AddWithValue("@ModoTraining", filtro.ModoTraining);
        }

        public static VentasPorEntidad BuildRegistroVentaMedioPago(IDataReader reader)
        {
            return new VentasPorEntidad
            {
                Id = DataReaderHelper.GetInt(reader, 0),
                Descripcion = DataReaderHelper.GetString(reader, 1),
                Importe = DataReaderHelper.GetDecimal(reader, 2)
            };
        }

        /// <summary>
        /// The overpayment query returns one unnamed sum with no id column, so Id is set to 0.
        /// </summary>
        public static VentasPorEntidad BuildRegistroSobrePago(IDataReader reader)
        {
            return new VentasPorEntidad
            {
                Id = 0,
                Importe = DataReaderHelper.GetDecimal(reader, 0)
            };
        }
    }
}
