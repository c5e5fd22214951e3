/*
 * Describes the tables TRAZA_TipoFicha, TRAZA_CampoTipoFicha, TRAZA_Ficha and TRAZA_CampoFicha as
 * DataMaps, and turns those maps into SELECT, INSERT and UPDATE text, entity builders and
 * parameter lists for reading and writing them. Each SQL method rebuilds its DataMap on every call
 * and takes the table name and field list from it, so the column lists are defined only in the
 * GetDataMap methods. The Build methods read columns by position and so depend on the column order
 * the matching select produces. The SetParametros methods likewise fill values by the index at
 * which each parameter was added.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperTrazabilidad
    {
        #region DataMaps

        /// <summary>
        /// IdTipoFicha is the key and Descripcion the one other column; BuildTipoFicha reads them
        /// as ordinals 0 and 1.
        /// </summary>
        public static DataMap GetDataMapTipoFicha()
        {
            DataMap dataMap = new DataMap() { TableName = "TRAZA_TipoFicha" };

            dataMap.AddKeyField("IdTipoFicha", "IdTipoFicha", false);
            dataMap.AddField("Descripcion");

            return dataMap;
        }

        /// <summary>
        /// The field order here (key, IdTipoFicha, Descripcion, TipoCampo, IdLookUp, Posicion) is
        /// the order in which BuildCampoTipoFicha reads ordinals 0 to 5.
        /// </summary>
        public static DataMap GetDataMapCampoTipoFicha()
        {
            DataMap dataMap = new DataMap() { TableName = "TRAZA_CampoTipoFicha" };

            dataMap.AddKeyField("IdCampoTipoFicha", "IdCampoTipoFicha", false);
            dataMap.AddField("IdTipoFicha");
            dataMap.AddField("Descripcion");
            dataMap.AddField("TipoCampo");
            dataMap.AddField("IdLookUp");
            dataMap.AddField("Posicion");

            return dataMap;
        }

        /// <summary>
        /// BuildFicha reads these five columns in this same order, as ordinals 0 to 4.
        /// </summary>
        public static DataMap GetDataMapFicha()
        {
            DataMap dataMap = new DataMap() { TableName = "TRAZA_Ficha" };

            dataMap.AddKeyField("IdFicha", "IdFicha", false);
            dataMap.AddField("IdTipoFicha");
            dataMap.AddField("NumeroFicha");
            dataMap.AddField("FechaModificado");
            dataMap.AddField("Alias");

            return dataMap;
        }

        /// <summary>
        /// These four columns fill ordinals 0 to 3 of GetSelectCamposFicha, ahead of the three
        /// joined columns that BuildCampoFicha reads after them.
        /// </summary>
        public static DataMap GetDataMapCampoFicha()
        {
            DataMap dataMap = new DataMap() { TableName = "TRAZA_CampoFicha" };

            dataMap.AddKeyField("IdCampoFicha", "IdCampoFicha", false);
            dataMap.AddField("IdFicha");
            dataMap.AddField("IdCampoTipoFicha");
            dataMap.AddField("Valor");

            return dataMap;
        }

        #endregion

        #region Sql

        public static string GetSelectTipoFichaByDescripcion(Boolean isFiltroVacio)
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapTipoFicha();
            StringBuilder sqlSelect = new StringBuilder();

            sqlSelect.AppendLine(string.Format("SELECT {0} FROM {1} TF", dataMap.GetSelectFields("TF"), dataMap.TableName));

            if (!isFiltroVacio)
            {
                sqlSelect.AppendLine(" WHERE TF.Descripcion LIKE @descripcion");
            }

            return sqlSelect.ToString();
        }

        public static string GetSelectTipoFicha()
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapTipoFicha();
            StringBuilder sqlSelect = new StringBuilder();

            sqlSelect.AppendLine(string.Format("SELECT {0} FROM {1} TF", dataMap.GetSelectFields("TF"), dataMap.TableName));
            sqlSelect.AppendLine(" WHERE TF.IdTipoFicha = @IdTipoFicha");

            return sqlSelect.ToString();
        }

        public static string GetSelectTipoFichaByArticulo()
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapTipoFicha();
            StringBuilder sqlSelect = new StringBuilder();

            sqlSelect.AppendLine("DECLARE @IdFamilia INT");
            sqlSelect.AppendLine("DECLARE @IdTipoFicha INT;");

            sqlSelect.AppendLine("SELECT TOP(1) @IdFamilia = IdFamilia FROM ArticulosFamilia WHERE IdArticulo= @IdArticulo;");
            sqlSelect.AppendLine("SELECT TOP(1) @IdTipoFicha = IdTipoFichaTrazabilidad FROM Familia Where IdFamilia = @IdFamilia;");
            sqlSelect.AppendLine(string.Format("SELECT {0} FROM {1} TF", dataMap.GetSelectFields("TF"), dataMap.TableName));
            
            sqlSelect.AppendLine(" WHERE TF.IdTipoFicha = @IdTipoFicha");

            return sqlSelect.ToString();
        }

        /// <summary>
        /// Returns every field definition of one type; there is no ORDER BY, so Posicion does not
        /// decide the row order here.
        /// </summary>
        public static string GetSelectCamposTipoFicha()
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapCampoTipoFicha();
            StringBuilder sqlSelect = new StringBuilder();

            sqlSelect.AppendLine(string.Format("SELECT {0} FROM {1} C", dataMap.GetSelectFields("C"), dataMap.TableName));
            sqlSelect.AppendLine(" WHERE C.IdTipoFicha = @IdTipoFicha");

            return sqlSelect.ToString();
        }

        public static string GetSelectFicha()
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapFicha();
            StringBuilder sqlSelect = new StringBuilder();

            sqlSelect.AppendLine(string.Format("SELECT {0} FROM {1} F", dataMap.GetSelectFields("F"), dataMap.TableName));
            sqlSelect.AppendLine(" WHERE F.IdFicha = @IdFicha");

            return sqlSelect.ToString();
        }

        /// <summary>
        /// Returns the 20 most recent records of one type, newest FechaModificado first; older
        /// records are not returned.
        /// </summary>
        public static string GetSelectFichaByFecha()
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapFicha();
            StringBuilder sqlSelect = new StringBuilder();

            sqlSelect.AppendLine(string.Format("SELECT TOP(20) {0} FROM {1} F", dataMap.GetSelectFields("F"), dataMap.TableName));
            sqlSelect.AppendLine(" WHERE F.IdTipoFicha = @IdTipoFicha");
            sqlSelect.AppendLine(" ORDER BY FechaModificado DESC");

            return sqlSelect.ToString();
        }

        /// <summary>
        /// Every record of the type with that number is returned, newest first, so the caller may
        /// get several rows.
        /// </summary>
        public static string GetSelectFichaByNumero()
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapFicha();
            StringBuilder sqlSelect = new StringBuilder();

            sqlSelect.AppendLine(string.Format("SELECT {0} FROM {1} F", dataMap.GetSelectFields("F"), dataMap.TableName));
            sqlSelect.AppendLine(" WHERE F.IdTipoFicha = @IdTipoFicha AND NumeroFicha=@NumeroFicha");
            sqlSelect.AppendLine(" ORDER BY FechaModificado DESC");

            return sqlSelect.ToString();
        }

        public static string GetSelectFichaByAlias()
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapFicha();
            StringBuilder sqlSelect = new StringBuilder();

            sqlSelect.AppendLine(string.Format("SELECT {0} FROM {1} F", dataMap.GetSelectFields("F"), dataMap.TableName));
            sqlSelect.AppendLine(" WHERE F.IdTipoFicha = @IdTipoFicha AND Alias LIKE @Alias");
            sqlSelect.AppendLine(" ORDER BY FechaModificado DESC");

            return sqlSelect.ToString();
        }

        /// <summary>
        /// Joins each field value to its definition, so each row has the four TRAZA_CampoFicha
        /// columns followed by TipoCampo, Descripcion and IdLookUp at ordinals 4, 5 and 6, exactly
        /// where BuildCampoFicha reads them. The LEFT JOIN keeps values that have no matching
        /// definition, with those three columns NULL, and the rows come out in the definitions'
        /// Posicion order.
        /// </summary>
        public static string GetSelectCamposFicha(int idFicha)
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapCampoFicha();
            StringBuilder sqlSelect = new StringBuilder();

            sqlSelect.AppendLine(string.Format("SELECT {0}, CTF.TipoCampo, CTF.Descripcion, CTF.IdLookUp FROM {1} CF", dataMap.GetSelectFields("CF"), dataMap.TableName));
            sqlSelect.AppendLine("LEFT JOIN TRAZA_CampoTipoFicha CTF ON CTF.IdCampoTipoFicha=CF.IdCampoTipoFicha");
            sqlSelect.AppendLine("WHERE CF.IdFicha=@IdFicha");
            sqlSelect.AppendLine("ORDER BY CTF.Posicion");

            return sqlSelect.ToString();
        }

        /// <summary>
        /// Reads by ordinal, so the reader must come from a select built on GetDataMapTipoFicha;
        /// ClearState is called only after every property has been assigned.
        /// </summary>
        public static TipoFichaTrazabilidad BuildTipoFicha(IDataReader dr)
        {
            TipoFichaTrazabilidad result = new TipoFichaTrazabilidad();

            result.IdTipoFicha = DataReaderHelper.GetInt(dr, 0);
            result.Descripcion = DataReaderHelper.GetString(dr, 1);

            result.ClearState();

            return result;
        }

        /// <summary>
        /// TipoCampo and Posicion are read as small integers at ordinals 3 and 5, the same type as
        /// the SmallInt parameters used when they are saved.
        /// </summary>
        public static CampoTipoFichaTrazabilidad BuildCampoTipoFicha(IDataReader dr)
        {
            CampoTipoFichaTrazabilidad result = new CampoTipoFichaTrazabilidad();

            result.IdCampoTipoFicha = DataReaderHelper.GetInt(dr, 0);
            result.IdTipoFicha = DataReaderHelper.GetInt(dr, 1);
            result.Descripcion = DataReaderHelper.GetString(dr, 2);
            result.TipoCampo = DataReaderHelper.GetSmallInt(dr, 3);
            result.IdLookUp = DataReaderHelper.GetInt(dr, 4);
            result.Posicion = DataReaderHelper.GetSmallInt(dr, 5);

            result.ClearState();

            return result;
        }

        /// <summary>
        /// FechaModificado is read at ordinal 3 and Alias at ordinal 4, matching the field order of
        /// GetDataMapFicha.
        /// </summary>
        public static FichaTrazabilidad BuildFicha(IDataReader dr)
        {
            FichaTrazabilidad result = new FichaTrazabilidad();

            result.IdFicha = DataReaderHelper.GetInt(dr, 0);
            result.IdTipoFicha = DataReaderHelper.GetInt(dr, 1);
            result.NumeroFicha = DataReaderHelper.GetInt(dr, 2);
            result.FechaModificado = DataReaderHelper.GetDateTime(dr, 3);
            result.Alias = DataReaderHelper.GetString(dr, 4);

            result.ClearState();

            return result;
        }

        /// <summary>
        /// Expects the seven-column row of GetSelectCamposFicha. ConvertValorToTipoCampo runs only
        /// after both the text Valor and the TipoCampo from ordinal 4 are loaded, and ClearState
        /// comes last.
        /// </summary>
        public static CampoFichaTrazabilidad BuildCampoFicha(IDataReader reader)
        {
            CampoFichaTrazabilidad result = new CampoFichaTrazabilidad();

            result.IdCampoFicha = DataReaderHelper.GetInt(reader, 0);
            result.IdFicha = DataReaderHelper.GetInt(reader, 1);
            result.IdCampoTipoFicha = DataReaderHelper.GetInt(reader, 2);
            result.Valor = DataReaderHelper.GetString(reader, 3);
            result.TipoCampo = DataReaderHelper.GetSmallInt(reader, 4);
            result.Descripcion = DataReaderHelper.GetString(reader, 5);
            result.IdLookUp = DataReaderHelper.GetInt(reader, 6);

            result.ConvertValorToTipoCampo();

            result.ClearState();

            return result;
        }

        /// <summary>
        /// The statement is the table name followed by whatever DataMap.InsertFields yields; the
        /// four insert builders differ only in the map they use.
        /// </summary>
        public static string GetInsertTipoFicha()
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapTipoFicha();
            StringBuilder sqlInsert = new StringBuilder();

            sqlInsert.AppendLine(string.Format("INSERT INTO {0} ", dataMap.TableName));
            sqlInsert.AppendLine(dataMap.InsertFields);

            return sqlInsert.ToString();
        }

        public static string GetInsertFicha()
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapFicha();
            StringBuilder sqlInsert = new StringBuilder();

            sqlInsert.AppendLine(string.Format("INSERT INTO {0} ", dataMap.TableName));
            sqlInsert.AppendLine(dataMap.InsertFields);

            return sqlInsert.ToString();
        }

        public static string GetInsertCampoFicha()
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapCampoFicha();
            StringBuilder sqlInsert = new StringBuilder();

            sqlInsert.AppendLine(string.Format("INSERT INTO {0} ", dataMap.TableName));
            sqlInsert.AppendLine(dataMap.InsertFields);

            return sqlInsert.ToString();
        }

        public static string GetInsertCampoTipoFicha()
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapCampoTipoFicha();
            StringBuilder sqlInsert = new StringBuilder();

            sqlInsert.AppendLine(string.Format("INSERT INTO {0} ", dataMap.TableName));
            sqlInsert.AppendLine(dataMap.InsertFields);

            return sqlInsert.ToString();
        }

        public static string GetUpdateTipoFicha()
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapTipoFicha();
            StringBuilder sqlUpdate = new StringBuilder();

            sqlUpdate.AppendLine(string.Format("UPDATE {0} SET", dataMap.TableName));

            sqlUpdate.AppendLine(dataMap.UpdateFields);

            sqlUpdate.AppendLine("WHERE IdTipoFicha = @IdTipoFicha");

            return sqlUpdate.ToString();
        }

        public static string GetUpdateFicha()
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapFicha();
            StringBuilder sqlUpdate = new StringBuilder();

            sqlUpdate.AppendLine(string.Format("UPDATE {0} SET", dataMap.TableName));

            sqlUpdate.AppendLine(dataMap.UpdateFields);

            sqlUpdate.AppendLine("WHERE IdFicha = @IdFicha");

            return sqlUpdate.ToString();
        }

        public static string GetUpdateCampoFicha()
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapCampoFicha();
            StringBuilder sqlUpdate = new StringBuilder();

            sqlUpdate.AppendLine(string.Format("UPDATE {0} SET", dataMap.TableName));

            sqlUpdate.AppendLine(dataMap.UpdateFields);

            sqlUpdate.AppendLine("WHERE IdCampoFicha = @IdCampoFicha");

            return sqlUpdate.ToString();
        }

        public static string GetUpdateCampoTipoFicha()
        {
            DataMap dataMap = SqlHelperTrazabilidad.GetDataMapCampoTipoFicha();
            StringBuilder sqlUpdate = new StringBuilder();

            sqlUpdate.AppendLine(string.Format("UPDATE {0} SET", dataMap.TableName));

            sqlUpdate.AppendLine(dataMap.UpdateFields);

            sqlUpdate.AppendLine("WHERE IdCampoTipoFicha = @IdCampoTipoFicha");

            return sqlUpdate.ToString();
        }

        /// <summary>
        /// Values are set by index, so their order must match the Add calls above; Descripcion is
        /// sent as NVarChar(50) and passes through ParamsHelper.GetStringOrDBNull.
        /// </summary>
        public static void SetParametrosCommandTipoFicha(SqlCommand command, TipoFichaTrazabilidad tipoFicha)
        {
            command.Parameters.Add(new SqlParameter("@IdTipoFicha", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Descripcion", SqlDbType.NVarChar, 50));

            command.Parameters[0].Value = tipoFicha.IdTipoFicha;
            command.Parameters[1].Value = ParamsHelper.GetStringOrDBNull(tipoFicha.Descripcion);
        }

        /// <summary>
        /// The three ids are bound as plain ints, while FechaModificado and Alias pass through the
        /// ParamsHelper conversions; Alias is sent as NVarChar(80).
        /// </summary>
        public static void SetParametrosCommandFicha(SqlCommand command, FichaTrazabilidad ficha)
        {
            command.Parameters.Add(new SqlParameter("@IdFicha", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdTipoFicha", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@NumeroFicha", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@FechaModificado", SqlDbType.DateTime));
            command.Parameters.Add(new SqlParameter("@Alias", SqlDbType.NVarChar,80));

            command.Parameters[0].Value = ficha.IdFicha;
            command.Parameters[1].Value = ficha.IdTipoFicha;
            command.Parameters[2].Value = ficha.NumeroFicha;
            command.Parameters[3].Value = ParamsHelper.GetDateOrDBNull(ficha.FechaModificado);
            command.Parameters[4].Value = ParamsHelper.GetStringOrDBNull(ficha.Alias);
        }

        /// <summary>
        /// Creating the parameters is kept apart from setting their values: a null campo yields a
        /// command with the four typed parameters and no values, which SetValuesCommadCampoFicha
        /// can then fill for one campo after another.
        /// </summary>
        public static void SetParametrosCommandCampoFicha(SqlCommand command, CampoFichaTrazabilidad campo)
        {
            command.Parameters.Add(new SqlParameter("@IdCampoFicha", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdFicha", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdCampoTipoFicha", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Valor", SqlDbType.NVarChar, 100));

            if (campo != null)
            {
                SetValuesCommadCampoFicha(command, campo);
            }
        }

        /// <summary>
        /// Indices 0 to 3 follow the order in which SetParametrosCommandCampoFicha added the
        /// parameters; a null campo leaves the current values as they are.
        /// </summary>
        public static void SetValuesCommadCampoFicha(SqlCommand command, CampoFichaTrazabilidad campo)
        {
            if (campo != null)
            {
                command.Parameters[0].Value = campo.IdCampoFicha;
                command.Parameters[1].Value = campo.IdFicha;
                command.Parameters[2].Value = campo.IdCampoTipoFicha;
                command.Parameters[3].Value = ParamsHelper.GetStringOrDBNull(campo.Valor);
            }
        }

        /// <summary>
        /// Same split between creating parameters and setting values as for CampoFicha, here with
        /// six parameters filled by SetValuesCommandCampoTipoFicha.
        /// </summary>
        public static void SetParametrosCommandCampoTipoFicha(SqlCommand command, CampoTipoFichaTrazabilidad campo)
        {
            command.Parameters.Add(new SqlParameter("IdCampoTipoFicha", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("IdTipoFicha", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("Descripcion", SqlDbType.NVarChar, 50));
            command.Parameters.Add(new SqlParameter("TipoCampo", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("IdLookUp", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("Posicion", SqlDbType.SmallInt));


            if (campo != null)
            {
                SetValuesCommandCampoTipoFicha(command, campo);
            }
        }

        public static void SetValuesCommandCampoTipoFicha(SqlCommand command, CampoTipoFichaTrazabilidad campo)
        {

            if (campo != null)
            {
                command.Parameters[0].Value = campo.IdCampoTipoFicha;
                command.Parameters[1].Value = campo.IdTipoFicha;
                command.Parameters[2].Value = ParamsHelper.GetStringOrDBNull(campo.Descripcion);
                command.Parameters[3].Value = campo.TipoCampo;
                // An IdLookUp of 0 is written as NULL and any other value is written as it is: 0
                // becomes NULL, while 7 stays 7.
                if (campo.IdLookUp == 0)
                {
                    command.Parameters[4].Value = DBNull.Value;
                }
                else
                {
                    command.Parameters[4].Value = campo.IdLookUp;
                }
                command.Parameters[5].Value = campo.Posicion;
            }
        }


        #endregion

    }
}
