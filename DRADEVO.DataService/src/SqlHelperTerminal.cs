/*
 * Builds the SQL text and parameters that read and write rows of the Terminal table, and turns a
 * read row into a Terminal entity. GetDataMap holds the column list: the select, insert and update
 * texts are all generated from it. A column added there must also be read in Build at the matching
 * ordinal and bound in SetParametrosCommand. The select texts join Seccion to fetch the section
 * name, which Build reads as the last column. Writes pair GetInsert or GetUpdate with
 * SetParametrosCommand on the same command.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using System.Data;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    ///---------------------------------------------------------------------------
    /// <summary>
    /// Clase auxiliar de Terminal
    /// </summary>
    ///---------------------------------------------------------------------------
    public static class SqlHelperTerminal
    {
        #region GetDataMap
        /// <summary>
        /// Key IdBalanza comes first and the 18 plain fields follow. Build expects them as ordinals
        /// 0 to 18 in exactly this order, so inserting a column in the middle shifts every later
        /// read in Build.
        /// </summary>
        public static DataMap GetDataMap()
        {
            DataMap dataMap = new DataMap();
            dataMap.TableName = "Terminal";

            dataMap.AddKeyField("IdBalanza", "IdBalanza", false);
            dataMap.AddField("NombreTerminal");
            dataMap.AddField("Numero");
            dataMap.AddField("IdSeccion");
            dataMap.AddField("IdTipoVenta");
            dataMap.AddField("CulturaTeclado");
            dataMap.AddField("IsDataBaseInicializada");
            dataMap.AddField("TipoConexion");
            dataMap.AddField("DireccionIPServidor");
            dataMap.AddField("IsConectadoCentral");
            dataMap.AddField("DireccionIPCentral");
            dataMap.AddField("NombreDatabaseCentral");
            dataMap.AddField("IsBalanzaBackup");
            dataMap.AddField("IdPresentacion");
            dataMap.AddField("MostrarVideoModoInactivo");
            dataMap.AddField("RutaVideoModoInactivo");
            dataMap.AddField("RepercutirStockVentasEnvasado");
            dataMap.AddField("IdPais");
            dataMap.AddField("IncluirVentasEnvasadoEnArqueo");
            return dataMap;
        }
        #endregion
        /// <summary>
        /// Returns at most one terminal. With no WHERE or ORDER BY, SQL Server chooses which row
        /// when the table holds several. The LEFT JOIN keeps a terminal whose IdSeccion is NULL or
        /// has no matching Seccion, and S.Nombre then comes back NULL.
        /// </summary>
        public static string GetSelectTerminal()
        {
            DataMap dataMap = GetDataMap();
            StringBuilder builder = new StringBuilder();
            // S.Nombre follows the 19 mapped columns, making it ordinal 19, the twentieth column,
            // which Build stores as DescripcionMostrador.
            builder.AppendLine(String.Format(@"SELECT TOP(1) {0},S.Nombre FROM Terminal T", dataMap.GetSelectFields("T")));
            builder.AppendLine(@"LEFT JOIN Seccion S ON (T.IdSeccion = S.IdSeccion)");
            return builder.ToString();
        }
        public static string GetSelectTerminal(int numero)
        {
            DataMap dataMap = GetDataMap();
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(String.Format(@"SELECT TOP(1) {0},S.Nombre FROM Terminal T", dataMap.GetSelectFields("T")));
            builder.AppendLine(@"LEFT JOIN Seccion S ON (T.IdSeccion = S.IdSeccion)");
            builder.AppendLine(@"WHERE T.Numero=@Numero");
            return builder.ToString();
        }
        /// <summary>
        /// Every terminal of the database, by number, with the columns that Build reads.
        /// </summary>
        public static string GetSelectTerminales()
        {
            DataMap dataMap = GetDataMap();
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(String.Format(@"SELECT {0},S.Nombre FROM Terminal T", dataMap.GetSelectFields("T")));
            builder.AppendLine(@"LEFT JOIN Seccion S ON (T.IdSeccion = S.IdSeccion)");
            // Ordering by Numero gives a stable listing: terminals stored as 3, 1, 2 come back as
            // 1, 2, 3.
            builder.AppendLine(@"ORDER BY T.Numero");
            return builder.ToString();
        }

        #region Construye una entidad
        /// <summary>
        /// Maps the current row of a reader positioned on a row from one of the select texts above.
        /// Ordinals 0 to 18 follow GetDataMap, and 19 is the joined section name.
        /// DescripcionTipoVenta is not read from a column; it is looked up from IdTipoVenta after
        /// that value has been read, so it must stay below that assignment.
        /// </summary>
        public static Terminal Build(IDataReader dr)
        {
            Terminal entity = new Terminal();
            entity.IdBalanza = (Guid)DataReaderHelper.GetGuid(dr, 0);
            entity.NombreTerminal = (string)DataReaderHelper.GetString(dr, 1);
            entity.Numero = (int)DataReaderHelper.GetInt(dr, 2);
            entity.IdSeccion = (int)DataReaderHelper.GetInt(dr, 3);
            entity.IdTipoVenta = (int)DataReaderHelper.GetInt(dr, 4);
            entity.CulturaTeclado = (string)DataReaderHelper.GetString(dr, 5);
            entity.IsDataBaseInicializada = (bool)DataReaderHelper.GetBoolean(dr, 6);
            entity.TipoConexion = (short)DataReaderHelper.GetSmallInt(dr, 7);
            entity.DireccionIPServidor = (string)DataReaderHelper.GetString(dr, 8);
            entity.IsConectadoCentral = (bool)DataReaderHelper.GetBoolean(dr, 9);
            entity.DireccionIPCentral = (string)DataReaderHelper.GetString(dr, 10);
            entity.NombreDatabaseCentral = (string)DataReaderHelper.GetString(dr, 11);
            entity.IsBalanzaBackup = (bool)DataReaderHelper.GetBoolean(dr, 12);
            entity.IdPresentacion = (Guid)DataReaderHelper.GetGuid(dr, 13);
            entity.MostrarVideoModoInactivo = (bool)DataReaderHelper.GetBoolean(dr, 14);
            entity.RutaVideoModoInactivo = (string)DataReaderHelper.GetString(dr, 15);
            entity.RepercutirStockVentasEnvasado = (bool)DataReaderHelper.GetBoolean(dr, 16);
            entity.IdPais = (long)DataReaderHelper.GetLong(dr, 17);
            entity.IncluirVentasEnvasadoEnArqueo = (bool)DataReaderHelper.GetBoolean(dr, 18);
            entity.DescripcionMostrador = (string)DataReaderHelper.GetString(dr, 19);
            entity.DescripcionTipoVenta = TipoVenta.GetDescripcion(entity.IdTipoVenta);
            entity.ClearState();
            return entity;
        }
        #endregion
        #region INSERT, UPDATE, DELETE Metodos
        /// <summary>
        /// Only the table name is written here. The rest of the statement is the map's
        /// InsertFields, whose values are bound through SetParametrosCommand on the same command.
        /// </summary>
        public static string GetInsert()
        {
            DataMap dataMap = GetDataMap();
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(String.Format(@" INSERT INTO {0} ", dataMap.TableName));
            builder.AppendLine(dataMap.InsertFields);
            return builder.ToString();
        }
        /// <summary>
        /// The WHERE clause limits the statement to the row whose IdBalanza matches @IdBalanza.
        /// </summary>
        public static string GetUpdate()
        {
            DataMap dataMap = GetDataMap();
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(String.Format(@" UPDATE {0} SET", dataMap.TableName));
            builder.AppendLine(dataMap.UpdateFields);
            builder.AppendLine(@" WHERE IdBalanza=@IdBalanza");
            return builder.ToString();
        }
        public static void SetParametrosCommand(SqlCommand command, Terminal terminal)
        {
            command.Parameters.Add(new SqlParameter("@IdBalanza", SqlDbType.UniqueIdentifier));
            command.Parameters.Add(new SqlParameter("@NombreTerminal", SqlDbType.NVarChar, 100));
            command.Parameters.Add(new SqlParameter("@Numero", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdSeccion", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdTipoVenta", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@CulturaTeclado", SqlDbType.NVarChar, 15));
            command.Parameters.Add(new SqlParameter("@IsDataBaseInicializada", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@TipoConexion", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@DireccionIPServidor", SqlDbType.NVarChar, 25));
            command.Parameters.Add(new SqlParameter("@IsConectadoCentral", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@DireccionIPCentral", SqlDbType.NVarChar, 25));
            command.Parameters.Add(new SqlParameter("@NombreDatabaseCentral", SqlDbType.NVarChar, 50));
            command.Parameters.Add(new SqlParameter("@IsBalanzaBackup", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@IdPresentacion", SqlDbType.UniqueIdentifier));
            command.Parameters.Add(new SqlParameter("@MostrarVideoModoInactivo", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@RutaVideoModoInactivo", SqlDbType.NVarChar, 255));
            command.Parameters.Add(new SqlParameter("@RepercutirStockVentasEnvasado", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@IdPais", SqlDbType.BigInt));
            command.Parameters.Add(new SqlParameter("@IncluirVentasEnvasadoEnArqueo", SqlDbType.Bit));

            // IdBalanza is sent as it is, so an insert stores whatever Guid the entity already
            // holds; no new one is generated here.
            command.Parameters["@IdBalanza"].Value = terminal.IdBalanza;
            // Text values pass through GetStringOrDBNull. Numbers, flags and Guids are assigned
            // directly, except the two ids that treat zero as absent.
            command.Parameters["@NombreTerminal"].Value = ParamsHelper.GetStringOrDBNull(terminal.NombreTerminal);
            command.Parameters["@Numero"].Value = terminal.Numero;
            // Zero means "no section" and is stored as NULL. For example, IdSeccion 0 is saved as
            // NULL, and the LEFT JOIN in the selects then returns S.Nombre as NULL.
            if (terminal.IdSeccion == 0)
                command.Parameters["@IdSeccion"].Value = DBNull.Value;
            else
                command.Parameters["@IdSeccion"].Value = terminal.IdSeccion;
            // IdTipoVenta follows the same zero-to-NULL rule. Its parameter is declared SmallInt
            // while the entity holds an int.
            if (terminal.IdTipoVenta == 0)
                command.Parameters["@IdTipoVenta"].Value = DBNull.Value;
            else
                command.Parameters["@IdTipoVenta"].Value = terminal.IdTipoVenta;
            command.Parameters["@CulturaTeclado"].Value = ParamsHelper.GetStringOrDBNull(terminal.CulturaTeclado);
            command.Parameters["@IsDataBaseInicializada"].Value = terminal.IsDataBaseInicializada;
            command.Parameters["@TipoConexion"].Value = terminal.TipoConexion;
            command.Parameters["@DireccionIPServidor"].Value = ParamsHelper.GetStringOrDBNull(terminal.DireccionIPServidor);
            command.Parameters["@IsConectadoCentral"].Value = terminal.IsConectadoCentral;
            command.Parameters["@DireccionIPCentral"].Value = ParamsHelper.GetStringOrDBNull(terminal.DireccionIPCentral);
            command.Parameters["@NombreDatabaseCentral"].Value = ParamsHelper.GetStringOrDBNull(terminal.NombreDatabaseCentral);
            command.Parameters["@IsBalanzaBackup"].Value = terminal.IsBalanzaBackup;
            command.Parameters["@IdPresentacion"].Value = terminal.IdPresentacion;
            command.Parameters["@MostrarVideoModoInactivo"].Value = terminal.MostrarVideoModoInactivo;
            command.Parameters["@RutaVideoModoInactivo"].Value = ParamsHelper.GetStringOrDBNull(terminal.RutaVideoModoInactivo);
            command.Parameters["@RepercutirStockVentasEnvasado"].Value = terminal.RepercutirStockVentasEnvasado;
            command.Parameters["@IdPais"].Value = terminal.IdPais;
            command.Parameters["@IncluirVentasEnvasadoEnArqueo"].Value = terminal.IncluirVentasEnvasadoEnArqueo;
        }
        #endregion
    }
}
