/*
 * Maps the UsuarioImagen table, which holds one image per user id, to SQL text, command parameters
 * and UsuarioImagen entities. GetDataMap lists the key and the image column, and every statement
 * is built from it. Build reads the columns by position, in the same order the map adds them.
 * Parameters are declared by SetParametrosCommand and filled by name in SeValuesCommand.
 */
using System.Text;
using System.Data;
using System.Data.SqlClient;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperUsuarioImagen
    {
        #region Datamap

        public static DataMap GetDataMap()
        {
            DataMap map = new DataMap();
            map.TableName = "UsuarioImagen";
            // The key comes first so it is ordinal 0 for Build, with Imagen at ordinal 1.
            map.AddKeyField("IdUsuario", "IdUsuario", false);
            map.AddField("Imagen");

            return map;
        }

        #endregion

        #region Converts

        public static UsuarioImagen Build(IDataReader dr)
        {
            UsuarioImagen usuarioImagen = new UsuarioImagen();
            usuarioImagen.IdUsuario = DataReaderHelper.GetInt(dr, 0);
            usuarioImagen.Imagen = DataReaderHelper.GetBytes(dr, 1);
            // Cleared after both properties are set, so a freshly read entity starts in its
            // cleared state.
            usuarioImagen.ClearState();

            return usuarioImagen;
        }

        #endregion

        #region SELECT

        /// <summary>
        /// Metodo que devuelve las instrucciones utilizadas para obtener UN UNICO usuario
        /// </summary>
        public static string GetSelect(bool filtrarPorUsuario)
        {
            DataMap map = GetDataMap();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("SELECT {0} FROM UsuarioImagen UI", map.GetSelectFields("UI")));
            // Every query from this method is limited to one user through @IdUsuario, whatever the
            // argument.
            sql.AppendLine("WHERE IdUsuario=@IdUsuario");

            return sql.ToString();
        }

        #endregion

        #region INSERT

        /// <summary>
        /// Metodo que devuelve la instruccion SQL utilizada para 
        /// insertar un usuario a nuestro sistema.
        /// </summary>
        public static string GetInsert()
        {
            DataMap map = GetDataMap();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format(" INSERT INTO {0} ", map.TableName));
            sql.AppendLine(map.InsertFields);

            return sql.ToString();
        }

        #endregion

        #region UPDATE

        /// <summary>
        /// Metodo que devuelve la instruccion SQL utilizada para 
        /// actualizar la informacion de un usuario en nuestro sistema.
        /// </summary>
        public static string GetUpdate()
        {
            DataMap map = GetDataMap();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("UPDATE {0} SET", map.TableName));
            sql.AppendLine(map.UpdateFields);
            // The image row of the user given in @IdUsuario is the one changed.
            sql.AppendLine("WHERE IdUsuario = @IdUsuario");

            return sql.ToString();
        }
        #endregion

        #region Set parametros

        public static void SetParametrosCommand(SqlCommand command, UsuarioImagen usuarioImagen)
        {
            command.Parameters.Add(new SqlParameter("@IdUsuario", SqlDbType.Int));
            // The image parameter is declared with size int.MaxValue, as for currency images.
            command.Parameters.Add(new SqlParameter("@Imagen", SqlDbType.Image, int.MaxValue));

            // A null entity only declares the two parameters and leaves their values unset.
            if(usuarioImagen != null)
                SeValuesCommand(command, usuarioImagen);
        }

        public static void SeValuesCommand(SqlCommand command, UsuarioImagen usuarioImagen)
        {
            if (usuarioImagen != null)
            {
                // Values are set by parameter name, so the order in which they were added does not
                // matter here, unlike in the currency helper.
                command.Parameters["@IdUsuario"].Value = usuarioImagen.IdUsuario;
                command.Parameters["@Imagen"].Value = ParamsHelper.GetImageOrDBNull(usuarioImagen.Imagen);
            }
        }

        #endregion
    }
}
