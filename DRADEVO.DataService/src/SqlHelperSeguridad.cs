/*
 * Builds the SQL text and parameters for the PerfilSeguridad table and maps its rows back into
 * entities. The select statements take their column list from GetDataMap under alias P.
 * BuildPerfilSeguridad reads columns 0 to 3 in the order the fields are added to the map.
 * GetSelect and SetParametrosSelect must receive the same filtro so the LIKE clause and its
 * parameter appear together. Insert and update both bind values through SetParametrosUpdateInsert.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperSeguridad
    {
        #region GetDataMap

        public static DataMap GetDataMap()
        {
            DataMap dataMap = new DataMap
                                  {
                                      TableName = "PerfilSeguridad",
                                  };
            dataMap.AddKeyField("IdPerfilSeguridad", "IdPerfilSeguridad", false);
            dataMap.AddField("Descripcion");
            dataMap.AddField("Password");
            dataMap.AddField("Permisos");

            return dataMap;
        }
        #endregion

        #region get

        public static String GetSelect(string filtro)
        {
            DataMap dataMap = GetDataMap();
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendLine(String.Format("SELECT {0} FROM {1} P"
                                                , dataMap.GetSelectFields("P"),dataMap.TableName ));
            // The WHERE clause is added only for a non-empty filtro, the same test
            // SetParametrosSelect uses before adding its parameter.
            if (!string.IsNullOrEmpty(filtro))
            {
                sqlBuilder.AppendLine("WHERE P.Descripcion LIKE @Descripcion");
            }
            sqlBuilder.AppendLine("ORDER BY P.Descripcion");

            return sqlBuilder.ToString();
        }

        public static String GetSelectById()
        {
            DataMap dataMap = GetDataMap();
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendLine(String.Format("SELECT {0} FROM {1} P"
                                                , dataMap.GetSelectFields("P"), dataMap.TableName));
            sqlBuilder.AppendLine("WHERE P.IdPerfilSeguridad = @IdPerfilSeguridad");
            
            return sqlBuilder.ToString();
        }

        public static String GetSelectByPassword(bool isNullPassword)
        {
            DataMap dataMap = GetDataMap();
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendLine(String.Format("SELECT {0} FROM {1} P"
                                                , dataMap.GetSelectFields("P")
                                                , dataMap.TableName
                                                ));
            
            if(isNullPassword)
                sqlBuilder.AppendLine("WHERE P.Password IS NULL OR P.Password ='' ");

            else
                sqlBuilder.AppendLine("WHERE P.Password = @password");
            
            return sqlBuilder.ToString();
        }
        #endregion

        #region save

        public static string GetInsert()
        {
            DataMap dataMap = GetDataMap();

            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendLine(String.Format(" INSERT INTO {0} ",dataMap.TableName));
            sqlBuilder.AppendLine(dataMap.InsertFields);
            return sqlBuilder.ToString();
        }

        public static string GetUpdate()
        {
            DataMap dataMap = GetDataMap();
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendLine(String.Format(" UPDATE {0} SET",dataMap.TableName));
            sqlBuilder.AppendLine(dataMap.UpdateFields);
            sqlBuilder.AppendLine("WHERE IdPerfilSeguridad = @IdPerfilSeguridad");
            return sqlBuilder.ToString();
        }

        public static string GetDelete()
        {
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendLine(String.Format(" DELETE FROM PerfilSeguridad"));
            sqlBuilder.AppendLine("WHERE IdPerfilSeguridad = @IdPerfilSeguridad");
            return sqlBuilder.ToString();
        }

        public static void SetParametrosSelect(SqlCommand command, string filtro)
        {

            if (!string.IsNullOrEmpty(filtro))
            {
                command.Parameters.Add(new SqlParameter("@descripcion", SqlDbType.NVarChar, 80));
                // The filter is wrapped in % on both sides, so "adm" matches any Descripcion
                // containing adm anywhere. The parameter is declared as NVarChar of size 80.
                command.Parameters["@descripcion"].Value = "%" + filtro + "%";
            }
        }

        /// <summary>
        /// Declares and fills all four parameters in one call, so it serves both GetInsert and
        /// GetUpdate. perfil must not be null. Declared sizes are 80 for Descripcion, 20 for
        /// Password and 255 for Permisos.
        /// </summary>
        public static void SetParametrosUpdateInsert(SqlCommand command, PerfilSeguridad perfil)
        {
            command.Parameters.Add(new SqlParameter("@IdPerfilSeguridad", SqlDbType.UniqueIdentifier));
            command.Parameters.Add(new SqlParameter("@Descripcion", SqlDbType.NVarChar, 80));
            command.Parameters.Add(new SqlParameter("@Password", SqlDbType.NVarChar, 20));
            command.Parameters.Add(new SqlParameter("@Permisos", SqlDbType.NVarChar, 255));

            command.Parameters["@IdPerfilSeguridad"].Value = perfil.IdPerfilSeguridad;
            command.Parameters["@Descripcion"].Value = ParamsHelper.GetStringOrDBNull(perfil.Descripcion);
            command.Parameters["@Password"].Value = ParamsHelper.GetStringOrDBNull(perfil.Password);
            command.Parameters["@Permisos"].Value = ParamsHelper.GetStringOrDBNull(perfil.Permisos);
        }

        #endregion

        #region Mappers

        /// <summary>
        /// Ordinals 0 to 3 are read as IdPerfilSeguridad, Descripcion, Password and Permisos, so
        /// the select list must return them in that order.
        /// </summary>
        public static PerfilSeguridad BuildPerfilSeguridad(IDataReader dr)
        {
            return new PerfilSeguridad
                       {
                           IdPerfilSeguridad = DataReaderHelper.GetGuid(dr, 0),
                           Descripcion = DataReaderHelper.GetString(dr, 1),
                           Password = DataReaderHelper.GetString(dr, 2),
                           Permisos = DataReaderHelper.GetString(dr, 3)
                       };
        }
        #endregion
    }
}
