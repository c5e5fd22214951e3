/*
 * Reads and writes traceability data in SQL Server: record types with their field definitions,
 * records with their field values, and lookup tables with their values. Each public method opens
 * its own connection from GetConnection and disposes it before returning. Query text, entity
 * building and parameter binding come from SqlHelperTrazabilidad and
 * SqlHelperTablaValoresTrazabilidad. Save methods take a parent entity whose IsNew flag picks
 * insert or update, then write its child rows in the same transaction. Child rows are written only
 * when flagged new or modified. New keys come from the current maximum plus one, read through
 * GetMaxId inside that transaction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    /// <summary>
    /// Data service for traceability. It derives from DataServiceLocal, which supplies
    /// GetConnection and GetMaxId. No instance state is kept between calls, so every method can be
    /// called on its own in any order.
    /// </summary>
    public class DataServiceTrazabilidad : DataServiceLocal, IDataServiceTrazabilidad
    {
        #region TipoFicha

        /// <summary>
        /// Returns every record type without its field definitions, one entity per row, or an empty
        /// list when the table has no rows.
        /// </summary>
        public IList<DRADEVO.Entities.TipoFichaTrazabilidad> GetTiposFicha()
        {
            IList<DRADEVO.Entities.TipoFichaTrazabilidad> list = new List<DRADEVO.Entities.TipoFichaTrazabilidad>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                DataMap map = SqlHelperTrazabilidad.GetDataMapTipoFicha();
                // The select list is built with the alias TF so the column names match the FROM
                // clause alias written here.
                string strSelect = string.Format("SELECT {0} FROM {1} TF", map.GetSelectFields("TF"), map.TableName);
                SqlCommand cmd = new SqlCommand(strSelect, connection);

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        DRADEVO.Entities.TipoFichaTrazabilidad tipoFicha = SqlHelperTrazabilidad.BuildTipoFicha(dr);
                        list.Add(tipoFicha);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Searches record types by description, first as a prefix and then, if nothing matched,
        /// anywhere in the text. A null or empty text makes the helper produce the unfiltered
        /// query, and no parameter is added.
        /// </summary>
        public IList<DRADEVO.Entities.TipoFichaTrazabilidad> GetTiposFichaByDescripcion(string texto)
        {
            IList<DRADEVO.Entities.TipoFichaTrazabilidad> list = new List<DRADEVO.Entities.TipoFichaTrazabilidad>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                bool bTextoNull = string.IsNullOrEmpty(texto);
                string strSelect = SqlHelperTrazabilidad.GetSelectTipoFichaByDescripcion(bTextoNull);
                SqlCommand cmd = new SqlCommand(strSelect, connection);

                if (!bTextoNull)
                {
                    // First pass is a prefix match: for texto "lot" the pattern is "lot%", which
                    // matches "Lote A" but not "Pilotos".
                    cmd.Parameters.AddWithValue("@descripcion", string.Format("{0}%", texto));
                }

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        DRADEVO.Entities.TipoFichaTrazabilidad tipoFicha = SqlHelperTrazabilidad.BuildTipoFicha(dr);
                        list.Add(tipoFicha);
                    }
                }

                // The second pass only runs when the prefix search returned nothing and a text was
                // given. The first reader has already been disposed by its using block, which lets
                // the same command and connection run again.
                if (list.Count == 0 && !bTextoNull)
                {
                    // @descripcion is the only parameter on the command, so index 0 is it.
                    // Widening to "%lot%" now also matches "Pilotos".
                    cmd.Parameters[0].Value = string.Format("%{0}%", texto);
                    using (IDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            DRADEVO.Entities.TipoFichaTrazabilidad tipoFicha = SqlHelperTrazabilidad.BuildTipoFicha(dr);
                            list.Add(tipoFicha);
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Loads one record type and its field definitions. Returns null when no row has that id,
        /// and in that case the field query is skipped.
        /// </summary>
        public DRADEVO.Entities.TipoFichaTrazabilidad GetTipoFicha(int idTipoFicha)
        {
            DRADEVO.Entities.TipoFichaTrazabilidad tipoFicha = null;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                string strSelect = SqlHelperTrazabilidad.GetSelectTipoFicha();
                SqlCommand cmd = new SqlCommand(strSelect, connection);
                cmd.Parameters.AddWithValue("@IdTipoFicha", idTipoFicha);

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        tipoFicha = SqlHelperTrazabilidad.BuildTipoFicha(dr);
                    }
                }

                // Field definitions are read in a second query after the first reader is closed,
                // because a connection can only have one open reader at a time unless multiple
                // active result sets are enabled.
                if (tipoFicha != null)
                {
                    strSelect = SqlHelperTrazabilidad.GetSelectCamposTipoFicha();
                    cmd = new SqlCommand(strSelect, connection);
                    cmd.Parameters.AddWithValue("@IdTipoFicha", idTipoFicha);

                    using (IDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            DRADEVO.Entities.CampoTipoFichaTrazabilidad campoTipoFicha = SqlHelperTrazabilidad.BuildCampoTipoFicha(dr);
                            tipoFicha.Campos.Add(campoTipoFicha);
                        }
                    }
                }
            }

            return tipoFicha;
        }

        /// <summary>
        /// Same two-step load as GetTipoFicha, but the record type is found through an article id.
        /// Only the first matching row is used.
        /// </summary>
        public DRADEVO.Entities.TipoFichaTrazabilidad GetTipoFichabyArticulo(int idArticulo)
        {
            DRADEVO.Entities.TipoFichaTrazabilidad tipoFicha = null;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                string strSelect = SqlHelperTrazabilidad.GetSelectTipoFichaByArticulo();
                SqlCommand cmd = new SqlCommand(strSelect, connection);
                cmd.Parameters.AddWithValue("@IdArticulo", idArticulo);

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        tipoFicha = SqlHelperTrazabilidad.BuildTipoFicha(dr);
                    }
                }

                if (tipoFicha != null)
                {
                    strSelect = SqlHelperTrazabilidad.GetSelectCamposTipoFicha();
                    cmd = new SqlCommand(strSelect, connection);
                    // The field query is keyed by the id read from the found record type, not by
                    // the article id passed in.
                    cmd.Parameters.AddWithValue("@IdTipoFicha", tipoFicha.IdTipoFicha);

                    using (IDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            DRADEVO.Entities.CampoTipoFichaTrazabilidad campoTipoFicha = SqlHelperTrazabilidad.BuildCampoTipoFicha(dr);
                            tipoFicha.Campos.Add(campoTipoFicha);
                        }
                    }
                }
            }

            return tipoFicha;
        }

        /// <summary>
        /// True when at least one record of the given type exists. COUNT always returns one row, so
        /// the scalar is a number and zero gives false.
        /// </summary>
        public bool ExistenFichasTrazabilidad(int idTipoFicha)
        {
            bool res = false;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                StringBuilder strSQL = new StringBuilder();                
                strSQL.AppendLine("SELECT IsNull(COUNT(IdFicha),0)");
                strSQL.AppendLine("FROM TRAZA_Ficha");
                strSQL.AppendLine("WHERE IdTipoFicha= @IdTipoFicha");

                SqlCommand cmd = new SqlCommand(strSQL.ToString(), connection);
                cmd.Parameters.AddWithValue("@IdTipoFicha", idTipoFicha);
                object num = cmd.ExecuteScalar();
                if (num != null)
                {
                    res = int.Parse(num.ToString()) > 0;
                }
            }

            return res;
        }

        /// <summary>
        /// Inserts or updates a record type header and then writes its new or modified field
        /// definitions, all in one transaction. A null argument does nothing. Any failure rolls the
        /// whole save back and rethrows.
        /// </summary>
        public void SaveTipoFicha(DRADEVO.Entities.TipoFichaTrazabilidad tipoFicha)
        {
            if (tipoFicha == null)
            {
                return;
            }

            SqlTransaction sqlTransaction = null;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                // The transaction is started before the key is read. Every command on this
                // connection must carry it, including the one inside GetMaxId.
                sqlTransaction = connection.BeginTransaction();
                string strQuery = "";

                try
                {
                    if (tipoFicha.IsNew)
                    {
                        // The key is written back to the entity before the insert, so the helper
                        // binds it and InsertCamposTipoFicha can copy it to the fields. Example:
                        // current max 7 gives 8.
                        tipoFicha.IdTipoFicha = GetMaxId("TRAZA_TipoFicha", "IdTipoFicha", sqlTransaction) + 1;
                        strQuery = SqlHelperTrazabilidad.GetInsertTipoFicha();
                    }
                    else
                    {
                        strQuery = SqlHelperTrazabilidad.GetUpdateTipoFicha();
                    }
                    SqlCommand cmd = new SqlCommand(strQuery, connection, sqlTransaction);
                    SqlHelperTrazabilidad.SetParametrosCommandTipoFicha(cmd, tipoFicha);
                    cmd.ExecuteNonQuery();

                    // Children are written after the header so that their parent id already exists
                    // when they are inserted.
                    InsertCamposTipoFicha(tipoFicha, sqlTransaction);
                    sqlTransaction.Commit();
                }
                catch (Exception ex)
                {
                    if (sqlTransaction != null) sqlTransaction.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Writes the field definitions of a record type inside the caller's transaction. Fields
        /// that are neither new nor modified are skipped, and removals are handled separately by
        /// DeleteCampoTipoFicha. A null or empty Campos collection returns at once.
        /// </summary>
        private void InsertCamposTipoFicha(DRADEVO.Entities.TipoFichaTrazabilidad tipoFicha, SqlTransaction sqlTransaction)
        {
            if (tipoFicha == null || tipoFicha.Campos == null || tipoFicha.Campos.Count == 0)
            {
                return;
            }

            SqlCommand cmdInsert = null;
            SqlCommand cmdUpdate = null;

            foreach (DRADEVO.Entities.CampoTipoFichaTrazabilidad campo in tipoFicha.Campos)
            {
                // Every field, including unchanged ones, is stamped with the parent id. This
                // matters for a new record type, whose id was only assigned in SaveTipoFicha.
                campo.IdTipoFicha = tipoFicha.IdTipoFicha;

                if (campo.IsNew)
                {
                    // Each new field reads the max again. The previous insert ran in the same
                    // transaction, so it is counted. Example: max 20 gives the first new field 21,
                    // then 22 for the next.
                    campo.IdCampoTipoFicha = GetMaxId("TRAZA_CampoTipoFicha", "IdCampoTipoFicha", sqlTransaction) + 1;
                    // The insert command is created and prepared once, on first need, with the
                    // helper called with null. Later iterations only reset values through
                    // SetValuesCommandCampoTipoFicha before executing.
                    if (cmdInsert == null)
                    {
                        string strQuery = SqlHelperTrazabilidad.GetInsertCampoTipoFicha();
                        cmdInsert = new SqlCommand(strQuery, sqlTransaction.Connection, sqlTransaction);
                        SqlHelperTrazabilidad.SetParametrosCommandCampoTipoFicha(cmdInsert, null);
                        cmdInsert.Prepare();
                    }
                    SqlHelperTrazabilidad.SetValuesCommandCampoTipoFicha(cmdInsert, campo);
                    cmdInsert.ExecuteNonQuery();
                }
                else if (campo.IsModified)
                {
                    // The update command is built lazily in the same way, so a save with no
                    // modified fields never creates it.
                    if (cmdUpdate == null)
                    {
                        string strQuery = SqlHelperTrazabilidad.GetUpdateCampoTipoFicha();
                        cmdUpdate = new SqlCommand(strQuery, sqlTransaction.Connection, sqlTransaction);
                        SqlHelperTrazabilidad.SetParametrosCommandCampoTipoFicha(cmdUpdate, null);
                        cmdUpdate.Prepare();
                    }
                    SqlHelperTrazabilidad.SetValuesCommandCampoTipoFicha(cmdUpdate, campo);
                    cmdUpdate.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes a single record type row by id in one statement, without a transaction.
        /// </summary>
        public void DeleteTipoFicha(int idTipoFicha)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                string strDelete = "DELETE FROM TRAZA_TipoFicha WHERE IdTipoFicha = @IdTipoFicha";
                SqlCommand cmd = new SqlCommand(strDelete, connection);
                cmd.Parameters.AddWithValue("@IdTipoFicha", idTipoFicha);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes a field definition together with the record values stored for it, in one
        /// transaction so that either both deletes apply or neither does.
        /// </summary>
        public void DeleteCampoTipoFicha(int idCampoTipoFicha)
        {
            SqlTransaction sqlTransaction = null;
            using (SqlConnection connection = GetConnection())
            {
                try
                {
                    connection.Open();
                    sqlTransaction = connection.BeginTransaction();
                    // Values in TRAZA_CampoFicha that reference the field are deleted first, so no
                    // row is left pointing at a definition that no longer exists.
                    string strDelete = "DELETE FROM TRAZA_CampoFicha WHERE IdCampoTipoFicha=@IdCampoTipoFicha";
                    SqlCommand cmd = new SqlCommand(strDelete, connection, sqlTransaction);
                    cmd.Parameters.AddWithValue("@IdCampoTipoFicha", idCampoTipoFicha);
                    cmd.ExecuteNonQuery();
                 
                    strDelete = "DELETE FROM TRAZA_CampoTipoFicha WHERE IdCampoTipoFicha = @IdCampoTipoFicha";
                    cmd = new SqlCommand(strDelete, connection, sqlTransaction);
                    cmd.Parameters.AddWithValue("@IdCampoTipoFicha", idCampoTipoFicha);
                    cmd.ExecuteNonQuery();

                    sqlTransaction.Commit();
                }
                catch (Exception ex)
                {
                    if (sqlTransaction != null)
                    {
                        sqlTransaction.Rollback();
                    }
                    throw ex;
                }
            }
        }

        #endregion

        #region Ficha

        /// <summary>
        /// Loads one record with its field values, or returns null when the id is not found.
        /// </summary>
        public DRADEVO.Entities.FichaTrazabilidad GetFicha(int idFicha)
        {
            DRADEVO.Entities.FichaTrazabilidad ficha = null;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                string strSelect = SqlHelperTrazabilidad.GetSelectFicha();
                SqlCommand cmd = new SqlCommand(strSelect, connection);
                cmd.Parameters.AddWithValue("@IdFicha", idFicha);

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    if (dr != null && dr.Read())
                    {
                        ficha = SqlHelperTrazabilidad.BuildFicha(dr);
                    }
                }
            }

            // Fields are loaded after the header connection is closed, through GetCamposFicha,
            // which opens a connection of its own.
            if (ficha != null)
            {
                foreach (DRADEVO.Entities.CampoFichaTrazabilidad campo in GetCamposFicha(idFicha))
                {
                    ficha.Campos.Add(campo);
                }
                // ClearState runs after Campos is filled, so whatever state it resets also covers
                // the added fields.
                ficha.ClearState();
            }

            return ficha;
        }

        /// <summary>
        /// Lists the records of one type, filtered by how the search text looks. Empty text uses
        /// the date query, all-digit text matches the record number exactly, and any other text
        /// matches the alias anywhere.
        /// </summary>
        public IList<DRADEVO.Entities.FichaTrazabilidad> GetFichasByNumeroYAlias(string texto, int idTipoFicha)
        {
            IList<DRADEVO.Entities.FichaTrazabilidad> list = new List<DRADEVO.Entities.FichaTrazabilidad>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                bool textoNulo = string.IsNullOrEmpty(texto);
                bool soloNumeros = HelperString.IsNumeric(texto);
                string strSelect;
                if (textoNulo)
                {
                    strSelect = SqlHelperTrazabilidad.GetSelectFichaByFecha();
                }
                else if (soloNumeros)
                {
                    strSelect = SqlHelperTrazabilidad.GetSelectFichaByNumero();
                }
                else
                {
                    strSelect = SqlHelperTrazabilidad.GetSelectFichaByAlias();
                }

                SqlCommand cmd = new SqlCommand(strSelect, connection);
                // @IdTipoFicha is bound for all three query shapes. The number or alias parameter
                // is only added for the shape that uses it.
                cmd.Parameters.AddWithValue("@IdTipoFicha", idTipoFicha);
                if (!textoNulo)
                {
                    if (soloNumeros)
                    {
                        // Example: "42" becomes the integer 42 and selects record number 42 of
                        // this type.
                        cmd.Parameters.AddWithValue("@NumeroFicha", int.Parse(texto));
                    }
                    else
                    {
                        // Example: "A-42" is not numeric, so it becomes the pattern "%A-42%"
                        // against the alias.
                        cmd.Parameters.AddWithValue("@Alias", string.Format("%{0}%", texto));
                    }
                }

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        DRADEVO.Entities.FichaTrazabilidad ficha = SqlHelperTrazabilidad.BuildFicha(dr);
                        list.Add(ficha);
                    }
                }
            }

            return list;
        }

        public IList<DRADEVO.Entities.CampoFichaTrazabilidad> GetCamposFicha(int idFicha)
        {
            List<DRADEVO.Entities.CampoFichaTrazabilidad> list = new List<DRADEVO.Entities.CampoFichaTrazabilidad>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                string strSelect = SqlHelperTrazabilidad.GetSelectCamposFicha(idFicha);
                
                SqlCommand cmd = new SqlCommand(strSelect, connection);
                cmd.Parameters.AddWithValue("@IdFicha", idFicha);

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        list.Add(SqlHelperTrazabilidad.BuildCampoFicha(dr));
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Inserts or updates a record header and then writes its new or modified field values in
        /// one transaction. Opening the connection is inside the try here, so an open failure
        /// reaches the catch with no transaction to roll back.
        /// </summary>
        public void SaveFicha(DRADEVO.Entities.FichaTrazabilidad ficha)
        {
            if (ficha == null)
            {
                return;
            }

            SqlTransaction sqlTransaction = null;
            using (SqlConnection connection = GetConnection())
            {
                try
                {
                    connection.Open();
                    sqlTransaction = connection.BeginTransaction();

                    if (ficha.IsNew)
                    {
                        // The new id is set on the entity before the insert so that
                        // SetParametrosCommandFicha binds it and SaveCamposFicha can copy it to
                        // each field.
                        ficha.IdFicha = GetMaxId("TRAZA_Ficha", "IdFicha", sqlTransaction) + 1;
                        
                        string strInsert = SqlHelperTrazabilidad.GetInsertFicha();
                        SqlCommand cmdInsert = new SqlCommand(strInsert, connection, sqlTransaction);
                        SqlHelperTrazabilidad.SetParametrosCommandFicha(cmdInsert, ficha);
                        cmdInsert.ExecuteNonQuery();
                    }
                    else
                    {
                        string strUpdate = SqlHelperTrazabilidad.GetUpdateFicha();
                        SqlCommand cmdUpdate = new SqlCommand(strUpdate, connection, sqlTransaction);
                        SqlHelperTrazabilidad.SetParametrosCommandFicha(cmdUpdate, ficha);
                        cmdUpdate.ExecuteNonQuery();
                    }

                    // Field values are saved after the header so the parent row exists when they
                    // are written.
                    SaveCamposFicha(ficha, sqlTransaction);
                    sqlTransaction.Commit();
                }
                catch (Exception ex)
                {
                    if (sqlTransaction != null) sqlTransaction.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Writes a record's field values inside the caller's transaction, using the same lazy
        /// prepared insert and update commands as InsertCamposTipoFicha.
        /// </summary>
        private void SaveCamposFicha(DRADEVO.Entities.FichaTrazabilidad ficha, SqlTransaction sqlTransaction)
        {
            if (ficha == null || ficha.Campos == null || ficha.Campos.Count == 0)
            {
                return;
            }

            SqlCommand cmdInsert = null;
            SqlCommand cmdUpdate = null;

            foreach (DRADEVO.Entities.CampoFichaTrazabilidad campo in ficha.Campos)
            {
                campo.IdFicha = ficha.IdFicha;

                // ConvertTipoCampoToValor runs on every field before the new or modified check, so
                // unchanged fields are converted too, although they are not written.
                campo.ConvertTipoCampoToValor();
                if (campo.IsNew)
                {
                    if (cmdInsert == null)
                    {
                        string strInsert = SqlHelperTrazabilidad.GetInsertCampoFicha();
                        cmdInsert = new SqlCommand(strInsert, sqlTransaction.Connection, sqlTransaction);
                        SqlHelperTrazabilidad.SetParametrosCommandCampoFicha(cmdInsert, null);
                        cmdInsert.Prepare();
                    }

                    // Here the id is read after the command is prepared rather than before. Each
                    // new field still gets the max plus one, with earlier inserts in this
                    // transaction counted.
                    campo.IdCampoFicha = GetMaxId("TRAZA_CampoFicha", "IdCampoFicha", sqlTransaction) + 1;

                    SqlHelperTrazabilidad.SetValuesCommadCampoFicha(cmdInsert, campo);
                    cmdInsert.ExecuteNonQuery();
                } 
                else if (campo.IsModified)
                {
                    if (cmdUpdate  == null)
                    {
                        string strUpdate = SqlHelperTrazabilidad.GetUpdateCampoFicha();
                        cmdUpdate = new SqlCommand(strUpdate, sqlTransaction.Connection, sqlTransaction);
                        SqlHelperTrazabilidad.SetParametrosCommandCampoFicha(cmdUpdate, null);
                        cmdUpdate.Prepare();
                    }
                    SqlHelperTrazabilidad.SetValuesCommadCampoFicha(cmdUpdate, campo);
                    cmdUpdate.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes one record row by id in a single statement without a transaction.
        /// </summary>
        public void DeleteFicha(int idFicha)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                string strDelete = "DELETE FROM TRAZA_Ficha WHERE IdFicha=@IdFicha";
                SqlCommand cmd = new SqlCommand(strDelete, connection);
                cmd.Parameters.AddWithValue("@IdFicha", idFicha);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the next record number for a type as the current maximum plus one. With numbers
        /// 1, 2 and 5 it returns 6. IsNull turns the empty case into 0 + 1, so a type with no
        /// records starts at 1.
        /// </summary>
        public int GetNextNumeroFicha(int idTipoFicha)
        {
            int nextNumber = 0;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                StringBuilder strSQL = new StringBuilder();                
                strSQL.AppendLine("SELECT IsNull(MAX(NumeroFicha),0) + 1");
                strSQL.AppendLine("FROM TRAZA_Ficha");
                strSQL.AppendLine("WHERE IdTipoFicha = @IdTipoFicha");

                SqlCommand cmd = new SqlCommand(strSQL.ToString(), connection);
                cmd.Parameters.AddWithValue("@IdTipoFicha", idTipoFicha);
                object num = cmd.ExecuteScalar();
                if (num != null)
                {
                    nextNumber = int.Parse(num.ToString());
                }
            }

            return nextNumber;
        }

        /// <summary>
        /// Returns the id of the record of this type with the latest FechaModificado. With no rows,
        /// ExecuteScalar returns null and the method returns 0.
        /// </summary>
        public int GetUltimaFichaModificada(int idTipoFicha)
        {
            int idFicha = 0;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                StringBuilder strSQL = new StringBuilder();
                strSQL.AppendLine("SELECT TOP(1) IdFicha");
                strSQL.AppendLine("FROM TRAZA_Ficha");
                strSQL.AppendLine("WHERE IdTipoFicha = @IdTipoFicha");
                strSQL.AppendLine("ORDER BY FechaModificado DESC");

                SqlCommand cmd = new SqlCommand(strSQL.ToString(), connection);
                cmd.Parameters.AddWithValue("@IdTipoFicha", idTipoFicha);
                object num = cmd.ExecuteScalar();
                if (num != null)
                {
                    idFicha = int.Parse(num.ToString());
                }
            }

            return idFicha;
        }

        #endregion

        #region Valores

        /// <summary>
        /// Returns every lookup table header, without its values.
        /// </summary>
        public IList<DRADEVO.Entities.TablaValoresTrazabilidad> GetTablasValores()
        {
            List<DRADEVO.Entities.TablaValoresTrazabilidad> lstRes = new List<TablaValoresTrazabilidad>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                string strSelect = SqlHelperTablaValoresTrazabilidad.GetSelectTablaValores();
                SqlCommand cmd = new SqlCommand(strSelect, connection);

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        lstRes.Add(SqlHelperTablaValoresTrazabilidad.BuildTablaValores(dr));
                    }
                }
            }

            return lstRes;
        }

        /// <summary>
        /// Loads a lookup table header and its values. If no header row is found, the freshly
        /// constructed instance is kept and the values query still runs and fills it.
        /// </summary>
        public DRADEVO.Entities.TablaValoresTrazabilidad GetTablaValores(int idLookUp)
        {
            DRADEVO.Entities.TablaValoresTrazabilidad tablaValores = new TablaValoresTrazabilidad();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                string strSelect = SqlHelperTablaValoresTrazabilidad.GetSelectTablaValores(idLookUp);
                SqlCommand cmd = new SqlCommand(strSelect, connection);
                cmd.Parameters.AddWithValue("@IdLookUp", idLookUp);

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    if (dr != null && dr.Read())
                    {
                        tablaValores = SqlHelperTablaValoresTrazabilidad.BuildTablaValores(dr);
                    }
                }

                // Values are read in a second query once the header reader is closed, and added to
                // the same Valores collection.
                strSelect = SqlHelperTablaValoresTrazabilidad.GetSelectValorTablaValores(idLookUp);
                cmd = new SqlCommand(strSelect, connection);
                cmd.Parameters.AddWithValue("@IdLookUp", idLookUp);

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        tablaValores.Valores.Add(SqlHelperTablaValoresTrazabilidad.BuildValorTablaValores(dr));
                    }
                }
            }

            // ClearState runs after Valores is filled, so the state it resets covers the added
            // values as well.
            tablaValores.ClearState();
            return tablaValores;
        }

        public IList<DRADEVO.Entities.ValorTablaValoresTrazabilidad> GetValoresTablaValor(int idTablaValores)
        {
            List<DRADEVO.Entities.ValorTablaValoresTrazabilidad> lstRes = new List<ValorTablaValoresTrazabilidad>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                string strSelect = SqlHelperTablaValoresTrazabilidad.GetSelectValorTablaValores(idTablaValores);
                SqlCommand cmd = new SqlCommand(strSelect, connection);
                cmd.Parameters.AddWithValue("@IdLookUp", idTablaValores);

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        lstRes.Add(SqlHelperTablaValoresTrazabilidad.BuildValorTablaValores(dr));
                    }
                }
            }

            return lstRes;
        }

        /// <summary>
        /// Inserts or updates a lookup table header and then writes its new or modified values in
        /// one transaction. A null argument does nothing, and any failure rolls back and rethrows.
        /// </summary>
        public void SaveTablaValores(DRADEVO.Entities.TablaValoresTrazabilidad tablaValores)
        {
            if (tablaValores == null)
            {
                return;
            }

            SqlTransaction sqlTransaction = null;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                sqlTransaction = connection.BeginTransaction();
                string strQuery = "";

                try
                {
                    if (tablaValores.IsNew)
                    {
                        // The key is the max of IdLookUp in TRAZA_LookUp plus one, stored in
                        // IdTablaValoresTrazabilidad before the insert binds it.
                        tablaValores.IdTablaValoresTrazabilidad = GetMaxId("TRAZA_LookUp", "IdLookUp", sqlTransaction) + 1;
                        strQuery = SqlHelperTablaValoresTrazabilidad.GetInsertTablaValores();
                    }
                    else
                    {
                        strQuery = SqlHelperTablaValoresTrazabilidad.GetUpdateTablaValores();
                    }

                    SqlCommand cmd = new SqlCommand(strQuery, connection, sqlTransaction);
                    SqlHelperTablaValoresTrazabilidad.SetParametersCommandTablaValores(cmd, tablaValores);
                    cmd.ExecuteNonQuery();

                    // Values are written after the header so that their parent id already exists.
                    InsertValoresTablaValores(tablaValores, sqlTransaction);

                    sqlTransaction.Commit();
                }
                catch (Exception ex)
                {
                    if (sqlTransaction != null) sqlTransaction.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Writes the values of a lookup table inside the caller's transaction. Each new value gets
        /// the current max of IdValorLookUp plus one, and the insert and update commands are
        /// prepared once and reused. Unchanged values are skipped.
        /// </summary>
        private void InsertValoresTablaValores(DRADEVO.Entities.TablaValoresTrazabilidad tablaValores, SqlTransaction sqlTransaction)
        {
            if (tablaValores == null || tablaValores.Valores == null || tablaValores.Valores.Count == 0)
            {
                return;
            }

            SqlCommand cmdInsert = null;
            SqlCommand cmdUpdate = null;

            foreach (DRADEVO.Entities.ValorTablaValoresTrazabilidad valores in tablaValores.Valores)
            {
                // Every value is stamped with the parent id, so values of a new table pick up the
                // id just assigned.
                valores.IdTablaValores = tablaValores.IdTablaValoresTrazabilidad;

                if (valores.IsNew)
                {
                    valores.IdValorTablaValores = GetMaxId("TRAZA_ValorLookUp", "IdValorLookUp", sqlTransaction) + 1;
                    if (cmdInsert == null)
                    {
                        string strQuery = SqlHelperTablaValoresTrazabilidad.GetInsertValorTablaValores();
                        cmdInsert = new SqlCommand(strQuery, sqlTransaction.Connection, sqlTransaction);
                        SqlHelperTablaValoresTrazabilidad.SetParametersCommandValorTablaValores(cmdInsert, null);
                        cmdInsert.Prepare();
                    }
                    SqlHelperTablaValoresTrazabilidad.SetValuesCommandValorTablaValores(cmdInsert, valores);
                    cmdInsert.ExecuteNonQuery();
                }
                else if (valores.IsModified)
                {
                    if (cmdUpdate == null)
                    {
                        string strQuery = SqlHelperTablaValoresTrazabilidad.GetUpdateValorTablaValores();
                        cmdUpdate = new SqlCommand(strQuery, sqlTransaction.Connection, sqlTransaction);
                        SqlHelperTablaValoresTrazabilidad.SetParametersCommandValorTablaValores(cmdUpdate, null);
                        cmdUpdate.Prepare();
                    }
                    SqlHelperTablaValoresTrazabilidad.SetValuesCommandValorTablaValores(cmdUpdate, valores);
                    cmdUpdate.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes a lookup table header row by id in one statement.
        /// </summary>
        public void DeleteTablaValores(int idTablaValores)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                string strDelete = "DELETE FROM TRAZA_LookUp WHERE IdLookUp=@IdLookUp";

                SqlCommand cmd = new SqlCommand(strDelete, connection);
                cmd.Parameters.AddWithValue("@IdLookUp", idTablaValores);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes a single lookup value row by id in one statement.
        /// </summary>
        public void DeleteValorTablaValores(int idValorTablaValores)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                string strDelete = "DELETE FROM TRAZA_ValorLookUp WHERE IdValorLookUp=@IdValorLookUp";

                SqlCommand cmd = new SqlCommand(strDelete, connection);
                cmd.Parameters.AddWithValue("@IdValorLookUp", idValorTablaValores);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// True when any field definition in TRAZA_CampoTipoFicha points at this lookup table
        /// through IdLookUp.
        /// </summary>
        public bool ExisteCampoAsociadoTablaValores(int idTablaValores)
        {
            bool res = false;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                StringBuilder strSQL = new StringBuilder();                
                strSQL.AppendLine("SELECT IsNull(COUNT(IdCampoTipoFicha),0)");
                strSQL.AppendLine("FROM TRAZA_CampoTipoFicha");
                strSQL.AppendLine("WHERE IdLookUp = @IdLookUp");

                SqlCommand cmd = new SqlCommand(strSQL.ToString(), connection);
                cmd.Parameters.AddWithValue("@IdLookUp", idTablaValores);
                object num = cmd.ExecuteScalar();
                if (num != null)
                {
                    res = int.Parse(num.ToString()) > 0;
                }
            }

            return res;
        }

        /// <summary>
        /// True when at least one record has a non-empty value stored for this field definition.
        /// </summary>
        public bool ExisteTipoCampoAsociadoFicha(int idTipoCampo)
        {
            bool res = false;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                StringBuilder strSQL = new StringBuilder();
                strSQL.AppendLine("SELECT COUNT(IdCampoFicha)");
                strSQL.AppendLine("FROM TRAZA_CampoFicha");
                // Rows whose Valor is NULL or '' are not counted, so a field that exists on
                // records but was never filled gives false.
                strSQL.AppendLine("WHERE IdCampoTipoFicha=@IdCampoTipoFicha AND IsNull(Valor,'')<>''");

                SqlCommand cmd = new SqlCommand(strSQL.ToString(), connection);
                cmd.Parameters.AddWithValue("@IdCampoTipoFicha", idTipoCampo);
                object num = cmd.ExecuteScalar();
                if (num != null)
                {
                    res = int.Parse(num.ToString()) > 0;
                }
            }

            return res;
        }

        #endregion
    }
}
