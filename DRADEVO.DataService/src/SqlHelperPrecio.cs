/*
 * Holds the SQL text for the Precio table, the code that binds Precio values to commands, and the
 * code that reads them back. Every select lists the same seven price columns first, in the same
 * order, so BuildPrecio can read rows from any of them by position. Binding is split in two:
 * SetParametrosCommand declares typed parameters and, when given a price, fills them through
 * SetValuesCommand. With null it only declares them, which DataServiceTarifa uses to prepare one
 * command and refill it for each row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.DataService
{
    public static class SqlHelperPrecio
    {
        public static string GetSelectPreciosArticulo()
        {
            var sb = new StringBuilder();
            sb.AppendLine("SELECT IdPrecio, UnidadesMinimo, UnidadesMaximo, PrecioDefecto,");
            sb.AppendLine("       FechaInicioOferta, FechaFinOferta, PrecioOferta");
            // The caller supplies both @IdTarifa and @IdArticulo. Ordering by UnidadesMinimo
            // returns the tiers by ascending quantity, for example 1, 10, 100.
            sb.AppendLine("FROM Precio WHERE IdTarifa=@IdTarifa AND IdArticulo=@IdArticulo");
            sb.AppendLine("ORDER BY UnidadesMinimo");

            return sb.ToString();
        }

        public static string GetSelectPrecio(int idPrecio)
        {
            var sb = new StringBuilder();
            sb.AppendLine("SELECT IdPrecio, UnidadesMinimo, UnidadesMaximo, PrecioDefecto,");
            sb.AppendLine("       FechaInicioOferta, FechaFinOferta, PrecioOferta");
            sb.AppendLine("FROM Precio WHERE IdPrecio=@IdPrecio");

            return sb.ToString();
        }

        /// <summary>
        /// Every article (of the family with porFamilia) with its prices in @IdTarifa, or one row of
        /// NULL price columns when it has none; columns 7-10 are IdArticulo, Codigo, Descripcion
        /// and TipoVenta of the article.
        /// </summary>
        public static string GetSelectPreciosFamilia(bool porFamilia)
        {
            var sb = new StringBuilder();
            sb.AppendLine("SELECT P.IdPrecio, P.UnidadesMinimo, P.UnidadesMaximo, P.PrecioDefecto, P.FechaInicioOferta, P.FechaFinOferta, P.PrecioOferta,");
            sb.AppendLine("       A.IdArticulo, A.Codigo, A.Descripcion, A.TipoVenta");
            // The tariff test sits in the join condition rather than in WHERE, so articles without
            // a price in this tariff still appear. @IdFamilia is needed only when porFamilia is
            // true.
            sb.AppendLine("FROM Articulo A LEFT JOIN Precio P ON P.IdArticulo = A.IdArticulo AND P.IdTarifa = @IdTarifa");
            if (porFamilia)
                sb.AppendLine("WHERE A.IdArticulo IN (SELECT IdArticulo FROM ArticulosFamilia WHERE IdFamilia = @IdFamilia)");
            // Sorting by description and then by minimum units keeps each article's tiers together
            // and in ascending order.
            sb.AppendLine("ORDER BY A.Descripcion, P.UnidadesMinimo");

            return sb.ToString();
        }

        public static DRADEVO.Entities.Precio BuildPrecio(IDataReader dr)
        {
            // Only columns 0 to 6 are read, so IdTarifa and IdArticulo stay unset here. Any extra
            // columns, such as those from GetSelectPreciosFamilia, are ignored.
            return new Precio()
            {
                IdPrecio = DataReaderHelper.GetInt(dr, 0),
                UnidadesMinimo = DataReaderHelper.GetDecimal(dr, 1),
                UnidadesMaximo = DataReaderHelper.GetDecimal(dr, 2),
                PrecioDefecto = DataReaderHelper.GetDecimal(dr, 3),
                FechaInicioOferta = DataReaderHelper.GetDateTime(dr, 4),
                FechaFinOferta = DataReaderHelper.GetDateTime(dr, 5),
                PrecioOferta = DataReaderHelper.GetDecimal(dr, 6),
            };
        }

        public static string GetInsert()
        {
            var sb = new StringBuilder();
            sb.AppendLine("INSERT INTO Precio(IdPrecio,IdTarifa,IdArticulo, UnidadesMinimo,UnidadesMaximo,");
            sb.AppendLine("                   PrecioDefecto,FechaInicioOferta,FechaFinOferta,PrecioOferta)");
            // The placeholders match the names declared in SetParametrosCommand, so a command set
            // up that way can run this text as is.
            sb.AppendLine("       VALUES(@IdPrecio,@IdTarifa,@IdArticulo,@UnidadesMinimo,@UnidadesMaximo,");
            sb.AppendLine("              @PrecioDefecto,@FechaInicioOferta,@FechaFinOferta,@PrecioOferta)");

            return sb.ToString();
        }

        public static string GetUpdate()
        {
            var sb = new StringBuilder();
            // Only the tier, price and offer columns change. An update can't alter IdTarifa or
            // IdArticulo, even though SetValuesCommand sets them too.
            sb.AppendLine("UPDATE Precio");
            sb.AppendLine("SET UnidadesMinimo = @UnidadesMinimo,");
            sb.AppendLine("    UnidadesMaximo = @UnidadesMaximo,");
            sb.AppendLine("    PrecioDefecto = @PrecioDefecto,");
            sb.AppendLine("    FechaInicioOferta = @FechaInicioOferta,");
            sb.AppendLine("    FechaFinOferta = @FechaFinOferta,");
            sb.AppendLine("    PrecioOferta = @PrecioOferta");
            sb.AppendLine("WHERE IdPrecio=@IdPrecio");

            return sb.ToString();
        }

        public static void SetParametrosCommand(SqlCommand command, Precio precio)
        {
            command.Parameters.Add("IdPrecio", SqlDbType.Int);
            command.Parameters.Add("IdTarifa", SqlDbType.Int);
            command.Parameters.Add("IdArticulo", SqlDbType.Int);
            command.Parameters.Add("UnidadesMinimo", SqlDbType.Decimal);
            // The decimal parameters use precision 12 and scale 6, leaving 6 digits before the
            // point. The largest value is 999999.999999, so the 999999 units set by
            // CrearPreciosTarifa fit.
            command.Parameters["UnidadesMinimo"].Precision = 12;
            command.Parameters["UnidadesMinimo"].Scale = 6;
            command.Parameters.Add("UnidadesMaximo", SqlDbType.Decimal);
            command.Parameters["UnidadesMaximo"].Precision = 12;
            command.Parameters["UnidadesMaximo"].Scale = 6;
            command.Parameters.Add("PrecioDefecto", SqlDbType.Decimal);
            command.Parameters["PrecioDefecto"].Precision = 12;
            command.Parameters["PrecioDefecto"].Scale = 6;
            command.Parameters.Add("FechaInicioOferta", SqlDbType.DateTime);
            command.Parameters.Add("FechaFinOferta", SqlDbType.DateTime);
            command.Parameters.Add("PrecioOferta", SqlDbType.Decimal);
            command.Parameters["PrecioOferta"].Precision = 12;
            command.Parameters["PrecioOferta"].Scale = 6;

            // A null price leaves the parameters declared but without values.
            SetValuesCommand(command, precio);
        }

        public static void SetValuesCommand(SqlCommand command, Precio precio)
        {
            if (precio == null)
                return;

            command.Parameters["IdPrecio"].Value = precio.IdPrecio;
            command.Parameters["IdTarifa"].Value = precio.IdTarifa;
            command.Parameters["IdArticulo"].Value = precio.IdArticulo;
            command.Parameters["UnidadesMinimo"].Value = precio.UnidadesMinimo;
            command.Parameters["UnidadesMaximo"].Value = precio.UnidadesMaximo;
            command.Parameters["PrecioDefecto"].Value = precio.PrecioDefecto;
            // The two dates go through ParamsHelper.GetDateOrDBNull, while the ids and decimal
            // values are assigned directly.
            command.Parameters["FechaInicioOferta"].Value = ParamsHelper.GetDateOrDBNull(precio.FechaInicioOferta);
            command.Parameters["FechaFinOferta"].Value = ParamsHelper.GetDateOrDBNull(precio.FechaFinOferta);
            command.Parameters["PrecioOferta"].Value = precio.PrecioOferta;
        }
    }
}
