/*
 * Builds the SQL text and command parameters for the Moneda table, and turns reader rows back into
 * Moneda entities. The column list is defined once in GetDataMapMoneda and reused by every
 * statement. BuildMoneda and SetValuesCommand work by position, so the field order added to the
 * map, the reader ordinals and the parameter indexes all have to stay aligned. Parameters are
 * declared once by SetParametrosCommand, and SetValuesCommand can then refill them for each
 * currency.
 */
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperMoneda
    {
        #region Datamap

        /// <summary>
        /// Each call builds a new map. The key is added first, followed by the other six fields in
        /// the order BuildMoneda reads them.
        /// </summary>
        public static DataMap GetDataMapMoneda()
        {
            DataMap map = new DataMap();
            map.TableName = "Moneda";
            map.AddKeyField("IdMoneda", "IdMoneda", false);
            map.AddField("Descripcion");
            map.AddField("Decimales");
            map.AddField("Iniciales");
            map.AddField("MostrarInicialesDelante");
            map.AddField("Imagen");
            map.AddField("IsDescatalogada");

            return map;
        }

        #endregion

        #region Select

        public static string GetSelectMonedas()
        {
            // By default, discontinued currencies are left out.
            return GetSelectMonedas(false);
        }

        public static string GetSelectMonedas(bool cargarDescatalogadas)
        {
            DataMap map = GetDataMapMoneda();
            StringBuilder sql = new StringBuilder();

            sql.AppendLine(string.Format("SELECT {0} FROM Moneda M", map.GetSelectFields("M")));
            
            if (!cargarDescatalogadas)
                sql.AppendLine("WHERE IsNull(M.IsDescatalogada, 'False') = 'False'");

            // Results are sorted by Descripcion whether or not discontinued rows are included.
            sql.AppendLine("ORDER BY Descripcion");
            
            return sql.ToString();
        }
            
        /// <summary>
        /// Obtiene una sentencia comparativa para el parmetro @IdMoneda
        /// </summary>
        public static string GetSelectMoneda()
        {
            DataMap map = GetDataMapMoneda();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("SELECT {0} FROM Moneda M", map.GetSelectFields("M")));
            // The caller must add @IdMoneda before running this text.
            sql.AppendLine("WHERE IdMoneda = @IdMoneda");
            return sql.ToString();
        }

        /// <summary>
        /// Obtiene un Select filtrado por descripcin
        /// </summary>
        /// <param name="filtroDescripcion">Descripcion de la moneda a filtrar</param>
        public static string GetSelectMoneda(string filtroDescripcion)
        {
            DataMap map = GetDataMapMoneda();
            StringBuilder sql = new StringBuilder();

            sql.AppendLine(string.Format("SELECT {0} FROM Moneda M", map.GetSelectFields("M")));
            // Unlike GetSelectMonedas, this variant always hides discontinued currencies, even
            // when no filter is given.
            sql.AppendLine("WHERE IsNull(M.IsDescatalogada, 'False') = 'False'");
            
            if (!string.IsNullOrEmpty(filtroDescripcion))
                sql.AppendLine(" AND M.Descripcion LIKE '%'+@Descripcion+'%'");

            return sql.ToString();
        }

        public static string GetSelectMonedaDefecto()
        {
            DataMap map = GetDataMapMoneda();
            StringBuilder sql = new StringBuilder();
            // Returns the currency referenced by Sistema.IdMonedaPrincipal, limited to one row; no
            // row comes back when no Sistema row points to an existing currency.
            sql.AppendLine(string.Format("SELECT TOP(1) {0} FROM Moneda M", map.GetSelectFields("M")));
            sql.AppendLine("INNER JOIN Sistema S ON (S.IdMonedaPrincipal = M.IdMoneda)");
            return sql.ToString();
        }

        public static string GetSelectPrimeraMoneda()
        {
            DataMap map = GetDataMapMoneda();
            StringBuilder sql = new StringBuilder();
            // TOP(1) with no ORDER BY and no discontinued filter.
            sql.AppendLine(string.Format("SELECT TOP(1) {0} FROM Moneda M", map.GetSelectFields("M")));
            return sql.ToString();
        }
               
        #endregion

        #region Converts

        public static DRADEVO.Entities.Moneda BuildMoneda(IDataReader dr)
        {
            DRADEVO.Entities.Moneda moneda = new DRADEVO.Entities.Moneda();
            moneda.IdMoneda = DataReaderHelper.GetInt(dr, 0);
            moneda.Descripcion = DataReaderHelper.GetString(dr, 1);
            moneda.Decimales = (int)DataReaderHelper.GetSmallInt(dr, 2);
            moneda.Iniciales = DataReaderHelper.GetString(dr, 3);
            moneda.MostrarInicialesDelante = DataReaderHelper.GetBoolean(dr, 4);
            moneda.Imagen = DataReaderHelper.GetBytes(dr, 5);
            moneda.IsDescatalogada = DataReaderHelper.GetBoolean(dr, 6);
            moneda.ClearState();
            
            return moneda;
        }

        #endregion

        #region INSERT

        /// <summary>
        /// Metodo que devuelve la instruccion SQL utilizada para 
        /// aadir una moneda a nuestro sistema.
        /// </summary>
        public static string GetInsert()
        {
            DataMap map = GetDataMapMoneda();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format(" INSERT INTO {0} ", map.TableName));
            // The column and value lists come entirely from the map's InsertFields.
            sql.AppendLine(map.InsertFields);

            return sql.ToString();
        }

        #endregion

        #region UPDATE

        /// <summary>
        /// Metodo que devuelve la instruccion SQL utilizada para 
        /// actualizar la informacion de una moneda en nuestro sistema.
        /// </summary>
        public static string GetUpdate()
        {
            DataMap map = GetDataMapMoneda();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format(" UPDATE {0} SET", map.TableName));
            sql.AppendLine(map.UpdateFields);
            // The key is matched through @IdMoneda, the same parameter SetParametrosCommand
            // declares first.
            sql.AppendLine("WHERE IdMoneda = @IdMoneda");

            return sql.ToString();
        }

        #endregion

        #region Set Parametros

        /// <summary>
        /// Establece los parametros de un comando y si la moneda no es nula
        /// le asigna los valores tambien.
        /// Va ser ejecutado o nos un numero elevado de veces por eso
        /// inicializamos el tamao de la imagen a int.MaxValue 
        /// </summary>
        public static void SetParametrosCommand(SqlCommand command, DRADEVO.Entities.Moneda moneda)
        {
            // The order of Add calls fixes indexes 0 to 6, which SetValuesCommand uses.
            // Descripcion is capped at 40 characters and Iniciales at 10.
            command.Parameters.Add(new SqlParameter("@IdMoneda", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Descripcion", SqlDbType.NVarChar, 40));
            command.Parameters.Add(new SqlParameter("@Decimales", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@Iniciales", SqlDbType.NVarChar, 10));
            command.Parameters.Add(new SqlParameter("@MostrarInicialesDelante", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@Imagen", SqlDbType.Image, int.MaxValue));
            command.Parameters.Add(new SqlParameter("@IsDescatalogada", SqlDbType.Bit));

            // With a null currency the parameters are only declared and left without values, ready
            // to be reused.
            SetValuesCommand(command, moneda);
        }

        public static void SetValuesCommand(SqlCommand command, DRADEVO.Entities.Moneda moneda)
        {
            // A null currency leaves the previous values in place.
            if (moneda != null)
            {
                command.Parameters[0].Value = moneda.IdMoneda;
                command.Parameters[1].Value = ParamsHelper.GetStringOrDBNull(moneda.Descripcion);
                // Decimales is an int on the entity and is sent through the SmallInt parameter
                // declared at index 2.
                command.Parameters[2].Value = moneda.Decimales;
                command.Parameters[3].Value = ParamsHelper.GetStringOrDBNull(moneda.Iniciales);
                command.Parameters[4].Value = moneda.MostrarInicialesDelante;
                command.Parameters[5].Value = ParamsHelper.GetImageOrDBNull(moneda.Imagen);
                command.Parameters[6].Value = moneda.IsDescatalogada;
            }
        }
                
        #endregion
    }
}
