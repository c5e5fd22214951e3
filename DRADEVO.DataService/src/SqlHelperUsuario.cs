using System;
using System.Collections.Generic;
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
    public static class SqlHelperUsuario
    {
        #region DataMap
        /// <summary>
        /// Retorna el DataMap de la entidad.
        /// </summary>
        /// <returns>DataMap</returns>
        public static DataMap GetDataMap()
        {
            // Field order is the column order Build relies on, ordinals 0 to 5. When the image is
            // requested, UI.Imagen follows at ordinal 6.
            DataMap map = new DataMap();
            map.TableName = "Usuario";
            map.AddKeyField("IdUsuario", "IdUsuario", false);
            map.AddField("IdGlobal");
            map.AddField("Nombre");
            map.AddField("PasswordRegistro");
            map.AddField("Codigo");
            map.AddField("IsDescatalogado");

            return map;
        }
        #endregion DataMap

        #region Select
        /// <summary>
        /// Retorna el select correspondiente dependiendo del filtro actual.
        /// </summary> 
        /// <param name="filtro">Filtro</param>
        /// <param name="startsWith">Condición de búsqueda</param>
        /// <returns>string select</returns>
        public static string GetSelect(FiltroUsuario filtro, bool startsWith)
        {
            DataMap map = GetDataMap();
            StringBuilder stbSql = new StringBuilder();
            
                // Imagen is appended after the mapped fields so it lands at ordinal 6. Build reads
                // it only when it is given a filter with IncluirImagen set as well.
                if (filtro.IncluirImagen)//boolean IncluirImagen
                {
                    stbSql.AppendLine(
                        string.Format("SELECT {0},UI.Imagen FROM Usuario U", map.GetSelectFields("U")));
                    stbSql.AppendLine("LEFT JOIN UsuarioImagen UI ON (U.IdUsuario = UI.IdUsuario)");
                }
                else
                {
                    stbSql.AppendLine(
                    string.Format("SELECT {0} FROM Usuario U", map.GetSelectFields("U")));
                }
                // With entry registration on, only the listed user ids are returned, whatever the
                // name filter says.
                if (filtro.UsarRegistroEntrada)//boolean UsarRegistroEntrada
                {
                    if (filtro.ListaRegistrados != null
                        && filtro.ListaRegistrados.Count > 0)//List<int> ListaRegistrados
                    {
                        // The ids are joined with commas into a literal list, e.g. [3, 7, 9]
                        // becomes IN (3,7,9).
                        StringBuilder stbAuxList = new StringBuilder();
                        string separator = "";
                        foreach (int id in filtro.ListaRegistrados)
                        {
                            stbAuxList.Append(string.Format("{0}{1}", separator, id));
                            separator = ",";
                        }

                        stbSql.AppendLine(
                            string.Format("WHERE U.IdUsuario IN ({0})", stbAuxList.ToString()));
                    }
                    else
                    {
                        // An empty or null list produces IN (-1), which keeps a WHERE in place so
                        // the AND lines below stay valid, and returns no rows as long as no user
                        // has id -1.
                        stbSql.AppendLine("WHERE U.IdUsuario IN (-1)");
                    }

                    if (!filtro.VerDescatalogados)
                    {
                        stbSql.AppendLine(
                            string.Format("AND U.IsDescatalogado = 0"));
                    }//if (!filtro.VerDescatalogados) boolean VerDescatalogados

                    if (!string.IsNullOrEmpty(filtro.FiltroNombre))//String FiltroNombre
                    {
                        // @Nombre is compared as given, with no wildcards added here, unlike the
                        // other branch.
                        stbSql.AppendLine("AND Nombre LIKE @Nombre");
                    }//if (!string.IsNullOrEmpty(filtro.FiltroNombre))

                    if (filtro.OrdernarPorNombre)//boolean OrdernarPorNombre
                    {
                        stbSql.AppendLine("ORDER BY U.Nombre");
                    }//if (filtro.OrdernarPorNombre)

                }//if (filtro.UsarRegistroEntrada)
                else
                {
                    // Without registration there are four cases. Discontinued users hidden plus a
                    // name gives active users matching the name. Hidden with no name gives all
                    // active users. Shown plus a name gives all users matching the
                    // name. Shown with no name gives no WHERE, so all users are returned.
                    if (!filtro.VerDescatalogados 
                        && !string.IsNullOrEmpty(filtro.FiltroNombre))//String FiltroNombre boolean VerDescatalogados
                    {
                        stbSql.AppendLine("WHERE U.IsDescatalogado = 0");
                        // startsWith matches names beginning with the text, e.g. "Ana" matches
                        // "Ana Ruiz". Otherwise the text may appear anywhere in the name.
                        if (startsWith)//de nombre, startsWith
                        {
                            stbSql.AppendLine("AND U.Nombre LIKE @Nombre+'%'");
                        }//if (startsWith) de nombre
                        else
                        {
                            stbSql.AppendLine("AND U.Nombre LIKE '%'+@Nombre+'%'");
                        }//else de if (startsWith)
                    }//if (!filtro.VerDescatalogados && !string.IsNullOrEmpty(filtro.FiltroNombre
                    else if (!filtro.VerDescatalogados)//boolean VerDescatalogados
                    {
                        stbSql.AppendLine("WHERE U.IsDescatalogado = 0");
                    }//if (!filtro.VerDescatalogados) VerDescatalogados

                    else if (!string.IsNullOrEmpty(filtro.FiltroNombre))//String FiltroNombre
                    {
                        // In this branch the filter keeps all users, active and discontinued,
                        // and only the name restricts the result.
                        stbSql.AppendLine("WHERE 1 = 1");
                        if (startsWith)//de nombre, startsWith
                        {
                            stbSql.AppendLine("AND U.Nombre LIKE @Nombre+'%'");
                        }//if (startsWith) de nombre
                        else
                        {
                            stbSql.AppendLine("AND U.Nombre LIKE '%'+@Nombre+'%'");
                        }//else de if (startsWith)
                    }//else if (!string.IsNullOrEmpty(filtro.FiltroNombre)) string Filtronombre

                    if (filtro.OrdernarPorNombre)//boolean OrdernarPorNombre
                    {
                        stbSql.AppendLine("ORDER BY U.Nombre");
                    }//if (filtro.OrdernarPorNombre)
                }//else de if (filtro.UsarRegistroEntrada)              

            return stbSql.ToString();
        }
        /// <summary>
        /// Retorna el select correspondiente para buscar un registro por su 
        /// id.
        /// </summary>
        /// <param name="idUsuario">Identificador</param>
        /// <returns>string select</returns>
        public static string GetSelectById(int idUsuario)
        {
            DataMap map = GetDataMap();
            StringBuilder stbSql = new StringBuilder();
            stbSql.AppendLine(
                string.Format("SELECT {0} FROM Usuario U", map.GetSelectFields("U")));

            // The id is an int, so it is written directly into the text as a number.
            stbSql.AppendLine(
                string.Format("WHERE U.IdUsuario = {0}", idUsuario));

            return stbSql.ToString();
        }
        /// <summary>
        /// Retorna el select correspondiente para buscar el listado completo
        /// de registros de la entidad.
        /// </summary>
        /// <param name="incluirDescatalogados">Incluir descatalogados</param>
        /// <returns>string select</returns>
        public static string GetSelectAll(bool incluirDescatalogados)
        {
            DataMap map = GetDataMap();
            StringBuilder stbSql = new StringBuilder();
            stbSql.AppendLine(
                string.Format("SELECT {0} FROM Usuario U", map.GetSelectFields("U")));
            if (!incluirDescatalogados)
            {
                stbSql.AppendLine("WHERE U.IsDescatalogado = 0");
            }

            return stbSql.ToString();
        }
        /// <summary>
        /// Build la entidad con los datos recuperados de la base de datos.
        /// </summary>
        /// <param name="dr">DataReader</param>
        /// <param name="filtro">Filtro</param>
        /// <returns>Usuario</returns>
        public static Usuario Build(IDataReader dr, FiltroUsuario filtro)
        {
            Usuario ret = new Usuario();
            ret.IdUsuario = DataReaderHelper.GetInt(dr, 0);//pos = 0
            ret.IdGlobal = DataReaderHelper.GetGuid(dr, 1);//pos = 1
            ret.Nombre = DataReaderHelper.GetString(dr, 2);//pos = 2
            ret.PasswordRegistro = DataReaderHelper.GetString(dr, 3);//pos = 3
            ret.Codigo = DataReaderHelper.GetInt(dr, 4);//pos = 4
            ret.IsDescatalogado = DataReaderHelper.GetBoolean(dr, 5);//pos = 5

            // With a null filter the image column is never read, even if the query returned it.
            if (filtro != null && filtro.IncluirImagen)//boolean IncluirImagen
            {
                UsuarioImagen imagen = new UsuarioImagen();
                imagen.IdUsuario = ret.IdUsuario;
                imagen.Imagen = DataReaderHelper.GetBytes(dr, 6);// pos= 6
                ret.UsuarioImagen = imagen;
            }

            // ClearState runs after all properties are set, so a freshly loaded entity starts with
            // no pending changes.
            ret.ClearState();

            return ret;
        }
        #endregion Select

        #region Insert o Update
        /// <summary>
        /// Retorna el sql Insert.
        /// </summary>
        /// <returns>string query</returns>
        public static string GetInsert()
        {
            DataMap map = GetDataMap();
            StringBuilder stbSql = new StringBuilder();
            stbSql.AppendLine(
                string.Format("INSERT INTO {0} ", map.TableName));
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
                string.Format("UPDATE {0} SET", map.TableName));
            stbSql.AppendLine(map.UpdateFields);
            stbSql.AppendLine(
                "WHERE IdUsuario = @IdUsuario");

            return stbSql.ToString();
        }
        /// <summary>
        /// Setea los parámetros del sqlCommand.
        /// </summary>
        /// <param name="command">SqlCommand</param>
        /// <param name="usuario">Usuario</param>
        public static void SetParametrosCommand(SqlCommand command,
            Usuario usuario)
        {
            // The types and sizes here (NVarChar 255 for the name and password) define how values
            // are sent. Values are filled only when a user is passed.
            command.Parameters.Add(
                new SqlParameter("@IdUsuario", SqlDbType.Int));
            command.Parameters.Add(
                new SqlParameter("@IdGlobal", SqlDbType.UniqueIdentifier));
            command.Parameters.Add(
                new SqlParameter("@Nombre", SqlDbType.NVarChar, 255));
            command.Parameters.Add(
                new SqlParameter("@PasswordRegistro", SqlDbType.NVarChar, 255));
            command.Parameters.Add(
                new SqlParameter("@Codigo", SqlDbType.Int));
            command.Parameters.Add(
                new SqlParameter("@IsDescatalogado", SqlDbType.Bit));

            if (usuario != null)
            {
                SetValuesCommand(command, usuario);
            }
        }
        /// <summary>
        /// Setea los valores del sqlCommand.
        /// </summary>
        /// <param name="command">SqlCommand</param>
        /// <param name="usuario">Usuario</param>
        public static void SetValuesCommand(SqlCommand command,
            Usuario usuario)
        {
            // A null user leaves any existing parameter values untouched.
            if (usuario == null) { return; }

            command.Parameters["@IdUsuario"].Value = usuario.IdUsuario;//pos=0
            command.Parameters["@IdGlobal"].Value = usuario.IdGlobal;//pos=1
            // Null strings are sent as DBNull.
            command.Parameters["@Nombre"].Value = ParamsHelper.GetStringOrDBNull(usuario.Nombre);//2
            command.Parameters["@PasswordRegistro"].Value = ParamsHelper.GetStringOrDBNull(usuario.PasswordRegistro);//3
            command.Parameters["@Codigo"].Value = usuario.Codigo;//4
            command.Parameters["@IsDescatalogado"].Value = usuario.IsDescatalogado;//5

        }
        #endregion Insert o Update

        #region Listado Vendedor

        public static string GetSelect(FiltroListadoVendedor filtro)
        {
            StringBuilder stbSql = new StringBuilder();
            stbSql.AppendLine("SELECT Codigo,Nombre,PasswordRegistro");
            stbSql.AppendLine("FROM Usuario");
            // 'False' is converted by SQL Server to bit 0, so only active users are listed.
            stbSql.AppendLine("WHERE IsDescatalogado ='False'");

            if (!string.IsNullOrEmpty(filtro.Nombre))
            {
                stbSql.Append(" AND Nombre LIKE '%'+@Nombre+'%'");
            }

            stbSql.AppendLine("ORDER BY Nombre");

            return stbSql.ToString();
        }

        public static Usuario BuildUsuarioListaVendedores(IDataReader dataReader)
        {
            // The vendor list reads three columns by ordinal: Codigo, Nombre, PasswordRegistro.
            // Every other property keeps its default.
            return new Usuario
                {
                    Codigo = DataReaderHelper.GetInt(dataReader, 0),
                    Nombre = DataReaderHelper.GetString(dataReader, 1),
                    PasswordRegistro = DataReaderHelper.GetString(dataReader, 2)

                };
        }
        #endregion
    }
}
