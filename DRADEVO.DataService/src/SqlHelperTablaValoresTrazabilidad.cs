using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    /// <summary>
    /// SQL y parámetros de las tablas de valores de trazabilidad (TRAZA_LookUp) y de sus valores
    /// (TRAZA_ValorLookUp).
    /// </summary>
    public static class SqlHelperTablaValoresTrazabilidad
    {
        #region Datamap

        public static DataMap GetDataMapTablaValores()
        {
            DataMap dataMap = new DataMap();
            dataMap.TableName = "TRAZA_LookUp";
            dataMap.AddKeyField("IdLookUp", "IdTablaValoresTrazabilidad", false);
            dataMap.AddField("Descripcion");
            return dataMap;
        }

        public static DataMap GetDataMapValorTablaValores()
        {
            DataMap dataMap = new DataMap();
            dataMap.TableName = "TRAZA_ValorLookUp";
            dataMap.AddKeyField("IdValorLookUp", "IdValorTablaValores", false);
            dataMap.AddField("IdLookUp", "IdTablaValores", false);
            dataMap.AddField("Valor");
            return dataMap;
        }

        #endregion

        #region Select

        public static string GetSelectTablaValores()
        {
            DataMap dataMap = GetDataMapTablaValores();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("SELECT {0} FROM {1} L", dataMap.GetSelectFields("L"), dataMap.TableName));
            sql.AppendLine("ORDER BY L.Descripcion");
            return sql.ToString();
        }

        /// <summary>
        /// Una tabla de valores; el llamante añade el parámetro @IdLookUp.
        /// </summary>
        public static string GetSelectTablaValores(int idLookUp)
        {
            DataMap dataMap = GetDataMapTablaValores();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("SELECT {0} FROM {1} L", dataMap.GetSelectFields("L"), dataMap.TableName));
            sql.AppendLine("WHERE L.IdLookUp = @IdLookUp");
            return sql.ToString();
        }

        /// <summary>
        /// Los valores de una tabla; el llamante añade el parámetro @IdLookUp.
        /// </summary>
        public static string GetSelectValorTablaValores(int idLookUp)
        {
            DataMap dataMap = GetDataMapValorTablaValores();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("SELECT {0} FROM {1} V", dataMap.GetSelectFields("V"), dataMap.TableName));
            sql.AppendLine("WHERE V.IdLookUp = @IdLookUp");
            sql.AppendLine("ORDER BY V.Valor");
            return sql.ToString();
        }

        #endregion

        #region Build

        public static TablaValoresTrazabilidad BuildTablaValores(IDataReader dr)
        {
            TablaValoresTrazabilidad result = new TablaValoresTrazabilidad();
            result.IdTablaValoresTrazabilidad = DataReaderHelper.GetInt(dr, 0);
            result.Descripcion = DataReaderHelper.GetString(dr, 1);
            result.ClearState();
            return result;
        }

        public static ValorTablaValoresTrazabilidad BuildValorTablaValores(IDataReader dr)
        {
            ValorTablaValoresTrazabilidad result = new ValorTablaValoresTrazabilidad();
            result.IdValorTablaValores = DataReaderHelper.GetInt(dr, 0);
            result.IdTablaValores = DataReaderHelper.GetInt(dr, 1);
            result.Valor = DataReaderHelper.GetString(dr, 2);
            result.ClearState();
            return result;
        }

        #endregion

        #region Insert / Update

        public static string GetInsertTablaValores()
        {
            DataMap dataMap = GetDataMapTablaValores();
            return string.Format("INSERT INTO {0} {1}", dataMap.TableName, dataMap.InsertFields);
        }

        public static string GetUpdateTablaValores()
        {
            DataMap dataMap = GetDataMapTablaValores();
            return string.Format("UPDATE {0} SET {1} WHERE IdLookUp = @IdLookUp", dataMap.TableName, dataMap.UpdateFields);
        }

        public static string GetInsertValorTablaValores()
        {
            DataMap dataMap = GetDataMapValorTablaValores();
            return string.Format("INSERT INTO {0} {1}", dataMap.TableName, dataMap.InsertFields);
        }

        public static string GetUpdateValorTablaValores()
        {
            DataMap dataMap = GetDataMapValorTablaValores();
            return string.Format("UPDATE {0} SET {1} WHERE IdValorLookUp = @IdValorLookUp", dataMap.TableName, dataMap.UpdateFields);
        }

        #endregion

        #region Parámetros

        public static void SetParametersCommandTablaValores(SqlCommand command, TablaValoresTrazabilidad tablaValores)
        {
            command.Parameters.Add(new SqlParameter("@IdLookUp", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Descripcion", SqlDbType.NVarChar, 50));

            if (tablaValores != null)
            {
                command.Parameters[0].Value = tablaValores.IdTablaValoresTrazabilidad;
                command.Parameters[1].Value = ParamsHelper.GetStringOrDBNull(tablaValores.Descripcion);
            }
        }

        /// <summary>
        /// Con null sólo declara los parámetros, para preparar el comando una vez y reutilizarlo
        /// con SetValuesCommandValorTablaValores.
        /// </summary>
        public static void SetParametersCommandValorTablaValores(SqlCommand command, ValorTablaValoresTrazabilidad valor)
        {
            command.Parameters.Add(new SqlParameter("@IdValorLookUp", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdLookUp", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Valor", SqlDbType.NVarChar, 100));

            if (valor != null)
            {
                SetValuesCommandValorTablaValores(command, valor);
            }
        }

        public static void SetValuesCommandValorTablaValores(SqlCommand command, ValorTablaValoresTrazabilidad valor)
        {
            if (valor != null)
            {
                command.Parameters[0].Value = valor.IdValorTablaValores;
                command.Parameters[1].Value = valor.IdTablaValores;
                command.Parameters[2].Value = ParamsHelper.GetStringOrDBNull(valor.Valor);
            }
        }

        #endregion
    }
}
