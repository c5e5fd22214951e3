/*
 * Reads an article's stock units and writes them back to the Stock table. The four columns from
 * GetSelectStock become a Stock through BuildStock, either as a new object or copied into an
 * article's own Stock. Saving uses GetInsertOrUpdate with two parameters that SetParametrosCommand
 * declares and SetValuesCommand fills by position.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperStock
    {
        public static string GetSelectStock(int idArticulo)
        {
	        var sb = new StringBuilder();
	        sb.AppendLine("SELECT a.IdArticulo, a.Descripcion, a.TipoVenta, s.Unidades");
	        sb.AppendLine("FROM Articulo a");
	        sb.AppendLine("LEFT JOIN ArticuloImagen ai ON ai.IdArticulo = a.IdArticulo");
	        // Stock is joined with LEFT JOIN, so an article that has no Stock row still returns a
	        // row, with Unidades null.
	        sb.AppendLine("LEFT JOIN Stock s ON a.IdArticulo = s.IdArticulo");
	        sb.AppendLine("WHERE a.IdArticulo = @IdArticulo");

	        return sb.ToString();
        }

        public static Stock BuildStock(IDataReader dr)
        {
            return new Stock
            {
                IdArticulo = DataReaderHelper.GetInt(dr, 0),
                DescripcionArticulo = DataReaderHelper.GetString(dr, 1),
                IsPorPeso = DataReaderHelper.GetSmallInt(dr, 2) != 1,
                Unidades = DataReaderHelper.GetDecimal(dr, 3)
            };
        }

        /// <summary>
        /// The article editor's stock: the article's own Stock takes the row read with
        /// GetSelectStock and is left unmodified, so only a typed change saves it again.
        /// </summary>
        public static void BuildStock(IDataReader dr, Articulo articulo)
        {
            Stock stock = BuildStock(dr);
            articulo.Stock.IdArticulo = stock.IdArticulo;
            articulo.Stock.DescripcionArticulo = stock.DescripcionArticulo;
            articulo.Stock.IsPorPeso = stock.IsPorPeso;
            articulo.Stock.Unidades = stock.Unidades;
            articulo.Stock.ClearState();
        }

        public static string GetInsertOrUpdate()
        {
            var sb = new StringBuilder();          
            // Checking for the row first lets one command save the units whether or not the
            // article already has a Stock row; the INSERT sets only IdArticulo and Unidades.
            sb.AppendLine("IF NOT EXISTS (SELECT IdArticulo FROM Stock WHERE IdArticulo=@IdArticulo)");
            sb.AppendLine(" BEGIN");

            sb.AppendLine("     INSERT INTO Stock(IdArticulo,Unidades)");
            sb.AppendLine("            VALUES(@IdArticulo,@Unidades)");
            sb.AppendLine(" END");

            sb.AppendLine("ELSE");

            sb.AppendLine(" BEGIN");
            sb.AppendLine("     UPDATE Stock");
            sb.AppendLine("     SET Unidades=@Unidades");
            sb.AppendLine("     WHERE IdArticulo=@IdArticulo");
            sb.AppendLine(" END");

            return sb.ToString();
        }

        public static void SetParametrosCommand(SqlCommand command, Stock stock)
        {
            command.Parameters.Add("IdArticulo", SqlDbType.Int);
            command.Parameters.Add("Unidades", SqlDbType.Decimal);
            // Precision 14 with scale 4 allows up to 10 digits before the decimal point and 4
            // after, for example 1234567890.1234.
            command.Parameters[1].Precision = 14;
            command.Parameters[1].Scale = 4;
            
            SetValuesCommand(command, stock);
        }

        /// <summary>
        /// The article editor's stock goes to the article's row, also for a new article that only
        /// now has its id.
        /// </summary>
        public static void SetParametrosCommand(SqlCommand command, Articulo articulo)
        {
            articulo.Stock.IdArticulo = articulo.IdArticulo;
            SetParametrosCommand(command, articulo.Stock);
        }

        public static void SetValuesCommand(SqlCommand command, Stock stock)
        {
            // A null stock leaves the declared parameters without values.
            if (stock == null)
                return;

            command.Parameters[0].Value = stock.IdArticulo;
            command.Parameters[1].Value = stock.Unidades;
        }
    }
}
