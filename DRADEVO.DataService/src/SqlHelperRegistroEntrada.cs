/*
 * Builds the SQL, parameters and entity mapping for user entry records. These live in two tables:
 * the RegistroEntrada history and RegistroEntradaActivo, keyed by user. Two DataMaps describe the
 * table columns. They feed the generated select field lists and the UPDATE set clause, and their
 * field order sets the reader positions the Build methods use. The select strings, the Build
 * methods and SetParametrosCommandRegistroEntrada must stay in step, because adding or reordering
 * a map field shifts the column indexes the builders read.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperRegistroEntrada
    {
        #region DataMap

        /// <summary>
        /// BuildRegistroEntrada reads positions 0 to 5 as IdRegistroEntrada, IdUsuario, IdSeccion,
        /// FechaEntrada, FechaSalida and TiempoTotal, the order in which the fields are added here.
        /// </summary>
        public static DataMap GetDataMapRegistroEntrada()
        {
            DataMap dataMap = new DataMap();
            dataMap.TableName = "RegistroEntrada";
            dataMap.AddKeyField("IdRegistroEntrada", "IdRegistroEntrada", false);
            dataMap.AddField("IdUsuario");
            dataMap.AddField("IdSeccion");
            dataMap.AddField("FechaEntrada");
            dataMap.AddField("FechaSalida");
            dataMap.AddField("TiempoTotal");

            return dataMap;
        }

        /// <summary>
        /// The key here is IdUsuario, not the entry id, and IdRegistroEntrada links to the matching
        /// RegistroEntrada row.
        /// </summary>
        public static DataMap GetDataMapRegistroEntradaActivo()
        {
            DataMap dataMap = new DataMap();
            dataMap.TableName = "RegistroEntradaActivo";
            dataMap.AddKeyField("IdUsuario", "IdUsuario", false);
            dataMap.AddField("IdRegistroEntrada");
            dataMap.AddField("IdSeccion");

            return dataMap;
        }

        #endregion

        #region Select

        public static string GetSelectRegistroEntradaActivos()
        {
            StringBuilder sb = new StringBuilder();

            // The column order matches positions 0 to 4 in BuildRegistroEntradaActivo. Both joins
            // are LEFT, so an active row whose section or entry is missing still appears, with a
            // null name or entry date.
            sb.AppendLine("SELECT r.IdUsuario, r.IdRegistroEntrada, r.IdSeccion, s.Nombre, re.FechaEntrada");
            sb.AppendLine("FROM RegistroEntradaActivo r");
            sb.AppendLine("LEFT JOIN Seccion s ON s.IdSeccion = r.IdSeccion");
            sb.AppendLine("LEFT JOIN RegistroEntrada re ON re.IdRegistroEntrada = r.IdRegistroEntrada");

            return sb.ToString();
        }

        public static string GetSelectRegistroEntrada(int idUsuario, int maxRegistros)
        {
            DataMap dataMap = GetDataMapRegistroEntrada();

            StringBuilder sb = new StringBuilder();
            // maxRegistros 0 means no limit. Any other value is written into TOP: for example, 20
            // gives SELECT TOP(20), which with the descending FechaEntrada order keeps the 20 most
            // recent entries.
            if (maxRegistros == 0)
            {
                sb.AppendLine(String.Format("SELECT  {0}, s.Nombre", dataMap.GetSelectFields("R")));
            }
            else
            {
                sb.AppendLine(String.Format("SELECT  TOP({0}) {1}, s.Nombre", maxRegistros.ToString(), dataMap.GetSelectFields("R")));
            }
            sb.AppendLine("FROM RegistroEntrada R");
            // The LEFT JOIN keeps entries with no matching section, which get a null s.Nombre in
            // the extra last column after the map fields.
            sb.AppendLine("LEFT JOIN Seccion s ON s.IdSeccion=R.IdSeccion");
            sb.AppendLine("WHERE R.IdUsuario=@IdUsuario");
            sb.AppendLine("ORDER BY R.FechaEntrada DESC");
            return sb.ToString();
        }

        public static string GetSelectRegistroEntradaById()
        {
            DataMap dataMap = GetDataMapRegistroEntrada();

            StringBuilder sb = new StringBuilder();
            // There is no section join here, so rows carry only the map fields and
            // BuildRegistroEntrada leaves NombreSeccion unset.
            sb.AppendLine(String.Format("SELECT  {0}", dataMap.GetSelectFields("R")));
            sb.AppendLine("FROM RegistroEntrada R");
            sb.AppendLine("WHERE R.IdRegistroEntrada=@IdRegistroEntrada");
            return sb.ToString();
        }

        #endregion

        #region Build

        public static RegistroEntradaActivo BuildRegistroEntradaActivo(IDataReader reader)
        {
            RegistroEntradaActivo registroEntradaActivo = new RegistroEntradaActivo();
            // Positions follow the column order of GetSelectRegistroEntradaActivos.
            registroEntradaActivo.IdUsuario = DataReaderHelper.GetInt(reader, 0);
            registroEntradaActivo.IdRegistroEntrada = DataReaderHelper.GetGuid(reader, 1);
            registroEntradaActivo.IdSeccion = DataReaderHelper.GetInt(reader, 2);
            registroEntradaActivo.NombreSeccion = DataReaderHelper.GetString(reader, 3);
            registroEntradaActivo.FechaEntrada = DataReaderHelper.GetDateTime(reader, 4);
            registroEntradaActivo.ClearState();
            return registroEntradaActivo;
        }

        public static RegistroEntrada BuildRegistroEntrada(IDataReader reader)
        {
            RegistroEntrada registroEntrada = new RegistroEntrada();
            registroEntrada.IdRegistroEntrada = DataReaderHelper.GetGuid(reader, 0);
            registroEntrada.IdUsuario = DataReaderHelper.GetInt(reader, 1);
            registroEntrada.IdSeccion = DataReaderHelper.GetInt(reader, 2);
            registroEntrada.FechaEntrada = DataReaderHelper.GetDateTime(reader, 3);
            registroEntrada.FechaSalida = DataReaderHelper.GetDateTime(reader, 4);
            registroEntrada.TiempoTotal = DataReaderHelper.GetLong(reader, 5);
            // The section name is read only when the reader has a seventh column, so the same
            // builder serves both the section-joined list and the by-id select.
            if (reader.FieldCount > 6)
            {
                registroEntrada.NombreSeccion = DataReaderHelper.GetString(reader, 6);
            }
            registroEntrada.ClearState();
            return registroEntrada;
        }

        #endregion

        #region Update

        public static string GetUpdate()
        {
            DataMap dataMap = GetDataMapRegistroEntrada();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format("UPDATE {0} SET", dataMap.TableName));
            // UpdateFields comes from the map. The WHERE clause uses the key parameter that
            // SetParametrosCommandRegistroEntrada also supplies.
            sb.AppendLine(dataMap.UpdateFields);
            sb.AppendLine("WHERE IdRegistroEntrada = @IdRegistroEntrada");
            return sb.ToString();
        }

        #endregion

        #region Parametros Command

        /// <summary>
        /// Inicializar los parametros del registro de entrada
        /// </summary>
        public static void SetParametrosCommandRegistroEntrada(SqlCommand command, RegistroEntrada registroEntrada)
        {
            // Values are assigned by index right after these adds, so the command must start with
            // no parameters, and the add order must match the index order below.
            command.Parameters.Add(new SqlParameter("@IdRegistroEntrada", SqlDbType.UniqueIdentifier));
            command.Parameters.Add(new SqlParameter("@IdUsuario", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdSeccion", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@FechaEntrada", SqlDbType.DateTime));
            command.Parameters.Add(new SqlParameter("@FechaSalida", SqlDbType.DateTime));
            command.Parameters.Add(new SqlParameter("@TiempoTotal", SqlDbType.BigInt));

            command.Parameters[0].Value = registroEntrada.IdRegistroEntrada;
            command.Parameters[1].Value = registroEntrada.IdUsuario;
            command.Parameters[2].Value = registroEntrada.IdSeccion;
            // Dates go through ParamsHelper.GetDateOrDBNull, while the ids and TiempoTotal are
            // passed as they are.
            command.Parameters[3].Value = ParamsHelper.GetDateOrDBNull(registroEntrada.FechaEntrada);
            command.Parameters[4].Value = ParamsHelper.GetDateOrDBNull(registroEntrada.FechaSalida);
            command.Parameters[5].Value = registroEntrada.TiempoTotal;
        }

        #endregion
    }
}
