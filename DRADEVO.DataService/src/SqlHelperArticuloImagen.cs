using System;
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
    internal class SqlHelperArticuloImagen
    {
        /// <summary>
        /// Retorna el DataMap de la entidad.
        /// </summary>
        /// <returns>DataMap</returns>
        public static DataMap GetDataMap()
        {
            // Field order here sets the column order that GetSelectFields emits. Build reads the
            // key at ordinal 0 and Imagen at ordinal 1, so adding or reordering fields means
            // updating Build too.
            DataMap map = new DataMap();
            map.TableName = "ArticuloImagen";
            map.AddKeyField("IdArticulo", "IdArticulo", false);
            map.AddField("Imagen");
            return map;
        }
        /// <summary>
        /// Retorna el select correspondiente dependiendo del filtro actual.
        /// </summary> 
        /// <param name="filtro">Filtro</param>
        /// <returns>string select</returns>
        public static string GetSelect(FiltroArticulo filtro)
        {
            DataMap map = GetDataMap();
            StringBuilder stbSql = new StringBuilder();
            stbSql.AppendLine(
                string.Format("SELECT {0} FROM ArticuloImagen AI", map.GetSelectFields("AI")));
            stbSql.AppendLine(
                "INNER JOIN Articulo A ON (AI.IdArticulo = A.IdArticulo)");
            // The family join and the ordering by AF.Posicion are added only when a family is
            // given. Without a family, no ORDER BY is emitted, so row order is whatever the server
            // returns.
            if (filtro.IdFamilia != null)
            {
                stbSql.AppendLine(
                    "INNER JOIN ArticulosFamilia AF ON (A.IdArticulo = AF.IdArticulo)");
                stbSql.AppendLine(
                    string.Format("WHERE AF.IdFamilia = {0}", filtro.IdFamilia));
                // This line starts with AND because the family branch has already written the
                // WHERE.
                if (!filtro.VerDescatalogados)
                {
                    stbSql.AppendLine(
                        string.Format("AND A.IsDescatalogado = 0"));
                }
                stbSql.AppendLine("ORDER BY AF.Posicion");
            }
            else
            {
                // With no family and VerDescatalogados true, no WHERE is added, so every image
                // with a matching article is returned.
                if (!filtro.VerDescatalogados)
                {
                    stbSql.AppendLine(
                    string.Format("WHERE A.IsDescatalogado = 0"));
                }
            }
            return stbSql.ToString();
        }
        /// <summary>
        /// Retorna el select correspondiente para buscar un registro por su 
        /// id.
        /// </summary>
        /// <param name="idArticulo">Id Articulo</param>
        /// <returns>string select</returns>
        public static string GetSelect(int idArticulo)
        {
            DataMap map = GetDataMap();
            StringBuilder stbSql = new StringBuilder();
            stbSql.AppendLine(
                string.Format("SELECT {0} FROM ArticuloImagen AI", map.GetSelectFields("AI")));
            // The idArticulo argument is not placed in the text. The caller must set @IdArticulo
            // on the command before executing it.
            stbSql.AppendLine(
                "WHERE AI.IdArticulo=@IdArticulo");

            return stbSql.ToString();
        }
        /// <summary>
        /// Build la entidad con los datos recuperados de la base de datos.
        /// </summary>
        /// <param name="dr">DataReader</param>
        /// <returns>ArticuloImagen</returns>
        public static ArticuloImagen Build(IDataReader dr)
        {
            ArticuloImagen ret = new ArticuloImagen();
            // These ordinals follow the field order in GetDataMap: the key first, then Imagen.
            ret.IdArticulo = DataReaderHelper.GetInt(dr, 0);
            ret.Imagen = DataReaderHelper.GetBytes(dr, 1);

            return ret;
        }
        /// <summary>
        /// Retorna el sql Insert.
        /// </summary>
        /// <returns>string query</returns>
        public static string GetInsert()
        {
            DataMap map = GetDataMap();
            StringBuilder stbSql = new StringBuilder();
            stbSql.AppendLine(
                string.Format(" INSERT INTO {0} ", map.TableName));
            stbSql.AppendLine(map.InsertFields);

            return stbSql.ToString();
        }
        /// <summary>
        /// Retorna el sql Update.
        /// </summary>
        /// <returns>string query</returns>
        public static string GetUpdate()
        {
            DataMap map = GetDataMap();
            StringBuilder stbSql = new StringBuilder();
            stbSql.AppendLine(
                string.Format(" UPDATE {0} SET", map.TableName));
            stbSql.AppendLine(map.UpdateFields);
            stbSql.AppendLine(
                "WHERE IdArticulo = @IdArticulo");

            return stbSql.ToString();
        }
        /// <summary>
        /// Setea los parámetros del sqlCommand.
        /// </summary>
        /// <param name="command">SqlCommand</param>
        /// <param name="articuloImagen">ArticuloImagen</param>
        public static void SetParametrosCommand(SqlCommand command,
            ArticuloImagen articuloImagen)
        {
            // Parameters are created empty and filled only when an entity is passed. This lets a
            // command be prepared once and later refilled through SetValuesCommand for each row.
            command.Parameters.Add(
                new SqlParameter("@IdArticulo", SqlDbType.Int));
            // Int32.MaxValue as the size lets an image of any length be sent without truncation.
            command.Parameters.Add(
                new SqlParameter("@Imagen", SqlDbType.Image, Int32.MaxValue));

            if (articuloImagen != null)
            {
                SetValuesCommand(command, articuloImagen);
            }
        }
        /// <summary>
        /// Setea los valores del sqlCommand.
        /// </summary>
        /// <param name="command">SqlCommand</param>
        /// <param name="articuloImagen">ArticuloImagen</param>
        public static void SetValuesCommand(SqlCommand command,
            ArticuloImagen articuloImagen)
        {
            if (articuloImagen != null)
            {
                command.Parameters["@IdArticulo"].Value = articuloImagen.IdArticulo;
                // A null image is sent as DBNull rather than as an empty value.
                command.Parameters["@Imagen"].Value = ParamsHelper.GetImageOrDBNull(articuloImagen.Imagen);
            }
        }
    }
}
