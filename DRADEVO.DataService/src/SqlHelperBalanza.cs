/*
 * Builds the SQL text and parameters for the Balanza table from one DataMap that lists its key and
 * nine other columns. The field order in GetDataMap sets the order of the SELECT list, and Build
 * reads that list by position 0 to 9, so adding or moving a field means changing both. Insert and
 * update text come from the map's InsertFields and UpdateFields, and SetParametrosCommand supplies
 * a value for each field under the same names. Rows read back through Build have their state
 * cleared before they are returned.
 */
using System.Data;
using System.Data.SqlClient;
using System.Text;

using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperBalanza
    {
        public static DataMap GetDataMap()
        {
            DataMap datamap = new DataMap
                                  {
                                      TableName = "Balanza"
                                  };
            // The key is added first, so it is column 0 in every select and Build reads it there
            // as a Guid.
            datamap.AddKeyField("IdBalanza", "IdBalanza", false);
            datamap.AddField("NombreTerminal");
            datamap.AddField("Numero");
            datamap.AddField("DireccionIP");
            datamap.AddField("TipoConexion");
            datamap.AddField("DireccionIPServidor");
            datamap.AddField("IsConectadoCentral");
            datamap.AddField("DireccionIPCentral");
            datamap.AddField("NombreDatabaseCentral");
            datamap.AddField("ConexionSQL");

            return datamap;
        }

        static public string GetSelectAll()
        {
            DataMap datamap = GetDataMap();
            StringBuilder stringBuilder = new StringBuilder();
            // Rows come back sorted by scale number, not by key or terminal name.
            stringBuilder.AppendLine(string.Format("SELECT {0} FROM Balanza B", datamap.GetSelectFields("B")));
            stringBuilder.AppendLine("ORDER BY B.Numero");
            return stringBuilder.ToString();
        }

        public static string GetSelectById()
        {
            DataMap datamap = GetDataMap();
            StringBuilder stringBuilder = new StringBuilder();
            // The caller must add @IdBalanza before executing; this method only returns text.
            stringBuilder.AppendLine(string.Format("SELECT {0} FROM Balanza B WHERE IdBalanza = @IdBalanza",datamap.GetSelectFields("B")));

            return stringBuilder.ToString();
        }

        public static string GetSelectByNumero()
        {
            DataMap datamap = GetDataMap();
            StringBuilder stringBuilder = new StringBuilder();
            // The parameter is named @NumeroBalanza, not @Numero, so SetParametrosCommand does not
            // supply it and the caller must add it under this name.
            stringBuilder.AppendLine(string.Format("SELECT {0} FROM Balanza B WHERE Numero = @NumeroBalanza", datamap.GetSelectFields("B")));

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Reads by ordinal, so each index must match the column order set in GetDataMap;
        /// TipoConexion at index 4 is read as a small integer.
        /// </summary>
        public static Balanza Build(IDataReader dr)
        {
            Balanza balanza = new Balanza
                                  {
                                      IdBalanza = DataReaderHelper.GetGuid(dr, 0),
                                      NombreTerminal = DataReaderHelper.GetString(dr, 1),
                                      Numero = DataReaderHelper.GetInt(dr, 2),
                                      DireccionIP = DataReaderHelper.GetString(dr, 3),
                                      TipoConexion = DataReaderHelper.GetSmallInt(dr, 4),
                                      DireccionIPServidor = DataReaderHelper.GetString(dr, 5),
                                      IsConectadoCentral = DataReaderHelper.GetBoolean(dr, 6),
                                      DireccionIPCentral = DataReaderHelper.GetString(dr, 7),
                                      NombreDatabaseCentral = DataReaderHelper.GetString(dr, 8),
                                      ConexionSQL = DataReaderHelper.GetString(dr, 9)
                                  };
            // Called only after every property is assigned, so it applies to the fully built row.
            balanza.ClearState();

            return balanza;
        }

        public static string GetInsert()
        {
            DataMap datamap = GetDataMap();
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(string.Format(" INSERT INTO {0} ", datamap.TableName));
            // The column and value lists come from the DataMap, whose parameter names must match
            // those added in SetParametrosCommand.
            stringBuilder.AppendLine(datamap.InsertFields);

            return stringBuilder.ToString();
        }

        public static string GetUpdate()
        {
            DataMap datamap = GetDataMap();
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.AppendLine(string.Format(" UPDATE {0} SET", datamap.TableName));
            stringBuilder.AppendLine(datamap.UpdateFields);
            // The key column is the WHERE target, so the same @IdBalanza parameter drives both the
            // row lookup and its value.
            stringBuilder.AppendLine("WHERE IdBalanza = @IdBalanza");

            return stringBuilder.ToString();
        }

        public static void SetParametrosCommand(SqlCommand command, Balanza balanza)
        {
            // All ten parameters are added on each call, so the command should be new and have no
            // parameters yet.
            command.Parameters.Add(new SqlParameter("@IdBalanza", SqlDbType.UniqueIdentifier));
            command.Parameters.Add(new SqlParameter("@NombreTerminal", SqlDbType.NVarChar, 100));
            command.Parameters.Add(new SqlParameter("@Numero", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@DireccionIP", SqlDbType.NVarChar, 25));
            command.Parameters.Add(new SqlParameter("@TipoConexion", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@DireccionIPServidor", SqlDbType.NVarChar, 25));
            command.Parameters.Add(new SqlParameter("@IsConectadoCentral", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@DireccionIPCentral", SqlDbType.NVarChar, 25));
            command.Parameters.Add(new SqlParameter("@NombreDatabaseCentral", SqlDbType.NVarChar, 50));
            command.Parameters.Add(new SqlParameter("@ConexionSQL", SqlDbType.NVarChar, 100));

            command.Parameters["@IdBalanza"].Value = balanza.IdBalanza;
            // String values pass through GetStringOrDBNull while numbers, the Guid and the flag
            // are assigned directly.
            command.Parameters["@NombreTerminal"].Value = ParamsHelper.GetStringOrDBNull(balanza.NombreTerminal);
            command.Parameters["@Numero"].Value = balanza.Numero;
            command.Parameters["@DireccionIP"].Value = ParamsHelper.GetStringOrDBNull(balanza.DireccionIP);
            command.Parameters["@TipoConexion"].Value = balanza.TipoConexion;
            command.Parameters["@DireccionIPServidor"].Value = ParamsHelper.GetStringOrDBNull(balanza.DireccionIPServidor);
            command.Parameters["@IsConectadoCentral"].Value = balanza.IsConectadoCentral;
            command.Parameters["@DireccionIPCentral"].Value = ParamsHelper.GetStringOrDBNull(balanza.DireccionIPCentral);
            command.Parameters["@NombreDatabaseCentral"].Value = ParamsHelper.GetStringOrDBNull(balanza.NombreDatabaseCentral);
           command.Parameters["@ConexionSQL"].Value = ParamsHelper.GetStringOrDBNull(balanza.ConexionSQL);
        }
    }
}
