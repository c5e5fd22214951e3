/*
 * Builds the SQL text, command parameters and entity mapping for the ConfigCodigoBarras table.
 * GetDataMap is the single description of the table. The Get* methods read that map to build
 * SELECT, INSERT and UPDATE statements, while the SetParametros* methods fill the matching named
 * parameters on a SqlCommand. BuildConfigCodigoBarras turns one reader row back into an entity. A
 * caller pairs each statement with its parameter method, for example GetSelect with
 * SetParametrosSelect.
 */
using DRADEVO.Entities;
using DRADEVO.Base;
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace DRADEVO.DataService
{
    public static class SqlHelperCodigoBarras
    {
        #region Datamap

        /// <summary>
        /// Field order here matters: key first, then Descripcion, Tipo and Mascara, which is the
        /// positional layout BuildConfigCodigoBarras reads back.
        /// </summary>
        public static DataMap GetDataMap() {
            DataMap dataMap = new DataMap();
            dataMap.TableName = "ConfigCodigoBarras";
            dataMap.AddKeyField("IdCodigoBarras","IdCodigoBarras", false);
            dataMap.AddField("Descripcion");
            dataMap.AddField("Tipo");
            dataMap.AddField("Mascara");
            return dataMap;
        }

        #endregion

        #region SQL

        public static string GetSelect(FiltroConfigCodigoBarras filtro)
        {
            DataMap dataMap = GetDataMap();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("SELECT {0} FROM {1} C",dataMap.GetSelectFields("C"),dataMap.TableName));

            // A null or empty filter yields the bare SELECT with no WHERE and no ORDER BY, so an
            // unfiltered list comes back in whatever order the server returns.
            if (filtro != null && !filtro.IsEmpty)
            {
                sql.AppendLine("WHERE");
                // Holds " AND " only once the Descripcion condition has been written, so a
                // Tipo-only filter produces "WHERE C.Tipo = @tipo" without a leading AND.
                string andFilter = "";

                if (!string.IsNullOrEmpty(filtro.Texto))
                {
                    sql.AppendLine("C.Descripcion LIKE @descripcion");
                    andFilter = " AND ";
                }

                if (!string.IsNullOrEmpty(filtro.Tipo))
                {
                    sql.AppendLine(string.Format(" {0} C.Tipo = @tipo",andFilter));
                }

                sql.AppendLine("ORDER BY C.Descripcion");
            }

            return sql.ToString();
        }

        public static string GetSelectById() {
            DataMap dataMap = GetDataMap();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("SELECT {0} FROM {1} C", dataMap.GetSelectFields("C"), dataMap.TableName));
            sql.AppendLine("WHERE IdCodigoBarras = @IdCodigoBarras");
            return sql.ToString();
        }
        
        public static string GetInsert() {
            DataMap dataMap = GetDataMap();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format(" INSERT INTO {0} ",dataMap.TableName));
            sql.AppendLine(dataMap.InsertFields);
            return sql.ToString();
        }

        public static string GetUpdate() {
            DataMap dataMap = GetDataMap();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format(" UPDATE {0} SET", dataMap.TableName));
            sql.AppendLine(dataMap.UpdateFields);
            sql.AppendLine("WHERE IdCodigoBarras = @IdCodigoBarras");            
            return sql.ToString();
        }

        /// <summary>
        /// Names the table literally instead of taking it from GetDataMap, so a table rename has to
        /// be changed in both places.
        /// </summary>
        public static string GetDelete() {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format(" DELETE FROM ConfigCodigoBarras"));
            sql.AppendLine("WHERE IdCodigoBarras = @IdCodigoBarras");
            return sql.ToString();
        }

        #endregion

        #region SQLCommand

        /// <summary>
        /// Adds a parameter only under the same non-empty checks GetSelect uses to write its
        /// placeholder, so the SQL text and the parameter list stay in step.
        /// </summary>
        public static void SetParametrosSelect(SqlCommand command, FiltroConfigCodigoBarras filtro) {
            if (filtro != null && !string.IsNullOrEmpty(filtro.Texto)) {
                command.Parameters.Add(new SqlParameter("@descripcion", SqlDbType.NVarChar, 40));
                // Wraps the text in wildcards for a contains match: Texto "EAN" becomes "%EAN%"
                // and also matches "Codigo EAN-13".
                command.Parameters["@descripcion"].Value = "%" + filtro.Texto + "%";
            }
            if (filtro != null && !string.IsNullOrEmpty(filtro.Tipo))
            {
                command.Parameters.Add(new SqlParameter("@tipo", SqlDbType.NVarChar, 20));
                command.Parameters["@tipo"].Value = filtro.Tipo;
            }
        }

        /// <summary>
        /// Fills all four columns, including the key that the WHERE clauses of GetUpdate and
        /// GetDelete use, and turns empty text into DBNull through ParamsHelper.
        /// </summary>
        public static void SetParametrosUpdateInsert(SqlCommand command, ConfigCodigoBarras codBarras)
        {
            command.Parameters.Add(new SqlParameter("@IdCodigoBarras", SqlDbType.UniqueIdentifier));
            command.Parameters.Add(new SqlParameter("@Descripcion", SqlDbType.NVarChar, 40));
            command.Parameters.Add(new SqlParameter("@Tipo", SqlDbType.NVarChar, 20));
            command.Parameters.Add(new SqlParameter("@Mascara", SqlDbType.NVarChar, 255));
            command.Parameters["@IdCodigoBarras"].Value = codBarras.IdCodigoBarras;
            command.Parameters["@Descripcion"].Value = ParamsHelper.GetStringOrDBNull(codBarras.Descripcion);
            command.Parameters["@Tipo"].Value = ParamsHelper.GetStringOrDBNull(codBarras.Tipo);
            command.Parameters["@Mascara"].Value = ParamsHelper.GetStringOrDBNull(codBarras.Mascara);
        }

        #endregion

        #region Build

        public static ConfigCodigoBarras BuildConfigCodigoBarras(IDataReader dr)
        {
            ConfigCodigoBarras codBarras = new ConfigCodigoBarras();
            // Reads by position 0 to 3, which assumes the select list keeps the field order
            // registered in GetDataMap.
            codBarras.IdCodigoBarras = DataReaderHelper.GetGuid(dr, 0);
            codBarras.Descripcion = DataReaderHelper.GetString(dr, 1);
            codBarras.Tipo = DataReaderHelper.GetString(dr, 2);
            codBarras.Mascara = DataReaderHelper.GetString(dr, 3);
            return codBarras;
        }

        #endregion

    }
}
