/*
 * Reads, saves and deletes taxes (Impuesto) and the up to three tax types (TipoImpuesto) that each
 * tax references through IdTipoImpuesto1, IdTipoImpuesto2 and IdTipoImpuesto3. Connections come
 * from the inherited GetConnection, and most SQL comes from SqlHelperImpuesto. Reads load the tax
 * rows first. Then, on the same open connection, they load every TipoImpuesto into a dictionary
 * keyed by id and attach the matching types to each tax. Save writes the three types before the
 * tax inside one transaction, so the ids the types end up with are stored on the tax row; Delete
 * removes the types and the tax in one transaction. CanDeleteImpuesto checks the system default
 * tax, document lines and articles before a delete is allowed.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    /// <summary>
    /// Inherits GetConnection and GetMaxId from DataServiceLocal; every public method opens and
    /// disposes its own connection.
    /// </summary>
    public class DataServiceImpuesto : DRADEVO.DataService.DataServiceLocal, DRADEVO.Base.IDataServiceImpuesto
    {
        /// <summary>
        /// Passes true, so the types are always attached.
        /// </summary>
        public System.Collections.Generic.IList<DRADEVO.Entities.Impuesto> GetImpuestos()
        {
            System.Collections.Generic.IList<DRADEVO.Entities.Impuesto> impuestos = this.GetImpuestos(true);
            return impuestos;
        }

        /// <summary>
        /// Recupera un impuesto
        /// </summary>
        /// <param name="idImpuesto">El Impuesto a recuperar</param>
        /// <returns>El Impuesto recuperado</returns>
        public DRADEVO.Entities.Impuesto GetImpuesto(int idImpuesto)
        {
            // Stays null when no row matches idImpuesto; the type query is then skipped and null
            // is returned.
            DRADEVO.Entities.Impuesto impuesto = null;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                SqlCommand commandImpuesto = new SqlCommand(
                    SqlHelperImpuesto.GetSelectImpuesto(), connection);
                commandImpuesto.Parameters.AddWithValue("@IdImpuesto", idImpuesto);
                // Only the first row is used. The reader is disposed before the next command runs
                // on the same connection, because SqlClient allows one open reader per connection
                // unless multiple active result sets are enabled.
                using (IDataReader dr = commandImpuesto.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        impuesto = SqlHelperImpuesto.BuildImpuesto(dr);
                    }
                }
                if (impuesto != null)
                {
                    // Recuperar tipos de impuesto
                    System.Collections.Generic.Dictionary<int, DRADEVO.Entities.TipoImpuesto> tiposImpuesto
                        = new System.Collections.Generic.Dictionary<int, DRADEVO.Entities.TipoImpuesto>();
                    // Reads every type, not just the three referenced ones, and then looks the
                    // referenced ones up by id.
                    SqlCommand commandTipoImpuesto = new SqlCommand(
                        SqlHelperImpuesto.GetSelectTiposImpuesto(), connection);
                    using (IDataReader dr = commandTipoImpuesto.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            DRADEVO.Entities.TipoImpuesto tipoImpuesto = SqlHelperImpuesto.BuildTipoImpuesto(dr);
                            // Dictionary.Add throws ArgumentException if the query returns the
                            // same IdTipoImpuesto twice.
                            tiposImpuesto.Add(tipoImpuesto.IdTipoImpuesto, tipoImpuesto);
                        }
                    }

                    // An id with no matching type leaves the property as BuildImpuesto set it.
                    // This includes the 0 that Save stores for a missing type, unless some
                    // TipoImpuesto row has id 0.
                    if (tiposImpuesto.ContainsKey(impuesto.IdTipoImpuesto1))
                    {
                        impuesto.TipoImpuesto1 = tiposImpuesto[impuesto.IdTipoImpuesto1];
                    }
                    if (tiposImpuesto.ContainsKey(impuesto.IdTipoImpuesto2))
                    {
                        impuesto.TipoImpuesto2 = tiposImpuesto[impuesto.IdTipoImpuesto2];
                    }
                    if (tiposImpuesto.ContainsKey(impuesto.IdTipoImpuesto3))
                    {
                        impuesto.TipoImpuesto3 = tiposImpuesto[impuesto.IdTipoImpuesto3];
                    }
                }
            }
            return impuesto;
        }

        /// <summary>
        /// Devuelve el primer tipo de impuesto del impuesto indicado.
        /// </summary>
        public DRADEVO.Entities.TipoImpuesto GetPrimerTipoImpuesto(int idImpuesto)
        {
            // Returns null if the tax does not exist or if its IdTipoImpuesto1 matches no
            // TipoImpuesto row.
            DRADEVO.Entities.TipoImpuesto tipoImpuesto = null;

            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                StringBuilder sb = new StringBuilder();
                // The reader is handed to BuildTipoImpuesto, so these must be the columns it
                // reads. Only the first type slot is joined; the second and third are not looked
                // at.
                sb.AppendLine("SELECT TI.IdTipoImpuesto, TI.Descripcion, TI.Porcentaje, TI.AplicarSobreAcumulado");
                sb.AppendLine("FROM TipoImpuesto TI ");
                sb.AppendLine("INNER JOIN Impuesto I ON (I.IdTipoImpuesto1 = TI.IdTipoImpuesto)");
                sb.AppendLine("WHERE I.IdImpuesto = @IdImpuesto");
                SqlCommand commandTipoImpuesto = new SqlCommand(sb.ToString(), connection);
                commandTipoImpuesto.Parameters.AddWithValue("@IdImpuesto", idImpuesto);
                using (IDataReader dr = commandTipoImpuesto.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        tipoImpuesto = SqlHelperImpuesto.BuildTipoImpuesto(dr);
                    }
                }
            }
            return tipoImpuesto;
        }

        /// <summary>
        /// With cargarTipoImpuesto false, no second query runs and the taxes come back as
        /// BuildImpuesto built them.
        /// </summary>
        public System.Collections.Generic.IList<DRADEVO.Entities.Impuesto> GetImpuestos(bool cargarTipoImpuesto)
        {
            System.Collections.Generic.IList<DRADEVO.Entities.Impuesto> impuestos = new System.Collections.Generic.List<DRADEVO.Entities.Impuesto>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                SqlCommand commandImpuesto = new SqlCommand(
                    SqlHelperImpuesto.GetSelectImpuestos(), connection);
                using (IDataReader dr = commandImpuesto.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        impuestos.Add(SqlHelperImpuesto.BuildImpuesto(dr));
                    }
                }
                // The tax reader is already closed here, so the type query can reuse the
                // connection.
                if (cargarTipoImpuesto)
                {
                    // Recuperar tipos de impuesto
                    System.Collections.Generic.Dictionary<int, DRADEVO.Entities.TipoImpuesto> tiposImpuesto
                        = new System.Collections.Generic.Dictionary<int, Entities.TipoImpuesto>();
                    // Loads all types once into a dictionary shared by every tax, instead of
                    // querying per tax. Two taxes that reference the same id get the same
                    // TipoImpuesto instance.
                    SqlCommand commandTipoImpuesto = new SqlCommand(
                        SqlHelperImpuesto.GetSelectTiposImpuesto(), connection);
                    using (IDataReader dr = commandTipoImpuesto.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            DRADEVO.Entities.TipoImpuesto tipoImpuesto = SqlHelperImpuesto.BuildTipoImpuesto(dr);
                            tiposImpuesto.Add(tipoImpuesto.IdTipoImpuesto, tipoImpuesto);
                        }
                    }
                    // Asociar TiposImpuesto a los impuestos
                    foreach (DRADEVO.Entities.Impuesto impuesto in impuestos)
                    {
                        if (tiposImpuesto.ContainsKey(impuesto.IdTipoImpuesto1))
                        {
                            impuesto.TipoImpuesto1 = tiposImpuesto[impuesto.IdTipoImpuesto1];
                        }
                        if (tiposImpuesto.ContainsKey(impuesto.IdTipoImpuesto2))
                        {
                            impuesto.TipoImpuesto2 = tiposImpuesto[impuesto.IdTipoImpuesto2];
                        }
                        if (tiposImpuesto.ContainsKey(impuesto.IdTipoImpuesto3))
                        {
                            impuesto.TipoImpuesto3 = tiposImpuesto[impuesto.IdTipoImpuesto3];
                        }
                    }
                }
            }
            return impuestos;
        }

        /// <summary>
        /// A null tax is ignored. Everything runs in one transaction, and the three types are saved
        /// first because their ids, including newly assigned ones, must be copied into
        /// IdTipoImpuesto1..3 before the tax row is written.
        /// </summary>
        public void Save(DRADEVO.Entities.Impuesto impuesto)
        {
            if (impuesto == null) return;
            using (SqlConnection connection = GetConnection())
            {
                SqlTransaction sqlTransaction = null;
                try
                {
                    connection.Open();
                    sqlTransaction = connection.BeginTransaction();
                    // Guardar los tipos de impuesto
                    impuesto.IdTipoImpuesto1 = SaveTipoImpuesto(impuesto.TipoImpuesto1, sqlTransaction);
                    impuesto.IdTipoImpuesto2 = SaveTipoImpuesto(impuesto.TipoImpuesto2, sqlTransaction);
                    impuesto.IdTipoImpuesto3 = SaveTipoImpuesto(impuesto.TipoImpuesto3, sqlTransaction);
                    // A new tax gets GetMaxId plus one inside the transaction. An existing tax is
                    // written only when IsModified, so an unchanged tax commits with just its type
                    // changes.
                    if (impuesto.IsNew)
                    {
                        // Buscar el máximo identificador
                        impuesto.IdImpuesto = this.GetMaxId("Impuesto", "IdImpuesto", sqlTransaction) + 1;
                        // Insertar el nuevo elemento
                        string insert = SqlHelperImpuesto.GetInsertImpuesto();
                        SqlCommand commandImpuesto = new SqlCommand(insert, connection, sqlTransaction);
                        // The same SetParametrosCommand fills both the insert command and the
                        // update command.
                        SqlHelperImpuesto.SetParametrosCommand(commandImpuesto, impuesto);
                        commandImpuesto.ExecuteNonQuery();
                    }
                    else
                    {
                        if (impuesto.IsModified)
                        {
                            string update = SqlHelperImpuesto.GetUpdateImpuesto();
                            SqlCommand commandImpuesto = new SqlCommand(update, connection, sqlTransaction);
                            SqlHelperImpuesto.SetParametrosCommand(commandImpuesto, impuesto);
                            commandImpuesto.ExecuteNonQuery();
                        }
                    }
                    sqlTransaction.Commit();
                }
                catch (Exception e)
                {
                    // If Open failed, BeginTransaction never ran, so the rollback is guarded; the
                    // exception is then rethrown to the caller.
                    if (sqlTransaction != null)
                    {
                        sqlTransaction.Rollback();
                    }
                    throw e;
                }
            }
        }
        /// <summary>
        /// Uses the caller's transaction and its connection, so GetMaxId and the write see the same
        /// uncommitted state. Returns 0 for a null type, the new id for a new type, and the
        /// existing id otherwise, even when nothing is written.
        /// </summary>
        private int SaveTipoImpuesto(DRADEVO.Entities.TipoImpuesto tipoImpuesto, SqlTransaction sqlTransaction)
        {
            if (tipoImpuesto == null) return 0;
            if (tipoImpuesto.IsNew)
            {
                // Buscar el máximo identificador
                tipoImpuesto.IdTipoImpuesto = this.GetMaxId("TipoImpuesto", "IdTipoImpuesto", sqlTransaction) + 1;
                // Insertar el nuevo elemento
                string insert = SqlHelperImpuesto.GetInsertTipoImpuesto();
                SqlCommand commandImpuesto = new SqlCommand(insert, sqlTransaction.Connection, sqlTransaction);
                SqlHelperImpuesto.SetParametrosCommand(commandImpuesto, tipoImpuesto);
                commandImpuesto.ExecuteNonQuery();
            }
            else
            {
                if (tipoImpuesto.IsModified)
                {
                    string update = SqlHelperImpuesto.GetUpdateTipoImpuesto();
                    SqlCommand commandImpuesto = new SqlCommand(update, sqlTransaction.Connection, sqlTransaction);
                    SqlHelperImpuesto.SetParametrosCommand(commandImpuesto, tipoImpuesto);
                    commandImpuesto.ExecuteNonQuery();
                }
            }
            return tipoImpuesto.IdTipoImpuesto;
        }

        /// <summary>
        /// A null tax is ignored. The three referenced types and then the tax row are deleted in
        /// one transaction, and any failure rolls both back and rethrows.
        /// </summary>
        public void Delete(DRADEVO.Entities.Impuesto impuesto)
        {
            if (impuesto == null) return;
            SqlTransaction sqlTransaction = null;
            using (SqlConnection connection = GetConnection())
            {
                try
                {
                    connection.Open();
                    sqlTransaction = connection.BeginTransaction();
                    // Borrar los tipos de impuesto
                    StringBuilder consulta = new StringBuilder();
                    // One statement with three OR conditions removes all referenced types; if two
                    // slots share an id, they match the same single row.
                    consulta.AppendLine("DELETE FROM TipoImpuesto");
                    consulta.AppendLine("WHERE IdTipoImpuesto = @IdTipoImpuesto1");
                    consulta.AppendLine("   OR IdTipoImpuesto = @IdTipoImpuesto2");
                    consulta.AppendLine("   OR IdTipoImpuesto = @IdTipoImpuesto3");
                    SqlCommand commandDelete = new SqlCommand(consulta.ToString(), connection, sqlTransaction);
                    commandDelete.Parameters.AddWithValue("@IdTipoImpuesto1", impuesto.IdTipoImpuesto1);
                    commandDelete.Parameters.AddWithValue("@IdTipoImpuesto2", impuesto.IdTipoImpuesto2);
                    commandDelete.Parameters.AddWithValue("@IdTipoImpuesto3", impuesto.IdTipoImpuesto3);
                    commandDelete.ExecuteNonQuery();
                    // Borrar el impuesto
                    string delete = "DELETE FROM Impuesto WHERE IdImpuesto=@IdImpuesto";
                    commandDelete = new SqlCommand(delete, connection, sqlTransaction);
                    commandDelete.Parameters.AddWithValue("@IdImpuesto", impuesto.IdImpuesto);
                    commandDelete.ExecuteNonQuery();
                    sqlTransaction.Commit();
                }
                catch (Exception e)
                {
                    if (sqlTransaction != null)
                    {
                        sqlTransaction.Rollback();
                    }
                    throw e;
                }
            }
        }

        /// <summary>
        /// Returns true only when the tax is not the system default, no document line uses it, and
        /// no article uses it as its sale, take-away or purchase tax. Example: 0 document lines but
        /// 2 articles gives false.
        /// </summary>
        public bool CanDeleteImpuesto(int idImpuesto)
        {
            // Starts false, so a null scalar from the document-line count keeps the answer false.
            bool canDelete = false;
            // Comprobar si existen líneas de documento con este impuesto
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                // Checked first, on the connection already opened; returning here still disposes
                // the connection through the using block.
                if (IsImpuestoDefecto(idImpuesto, connection))
                {
                    return false;
                }
                StringBuilder consulta = new StringBuilder();
                consulta.AppendLine("SELECT COUNT(IdLineaDocumento)");
                consulta.AppendLine("FROM LineaDocumento");
                consulta.AppendLine("WHERE IdImpuesto = @IdImpuesto");
                SqlCommand command = new SqlCommand(consulta.ToString(), connection);
                command.Parameters.AddWithValue("@IdImpuesto", idImpuesto);
                object valor = command.ExecuteScalar();
                if (valor != null)
                {
                    canDelete = int.Parse(valor.ToString()) == 0;
                }
                // The article count runs only when no document line uses the tax.
                if (canDelete)
                {
                    // Comprobar si existen artículos con este impuesto
                    consulta = new StringBuilder();
                    consulta.AppendLine("SELECT COUNT(IdArticulo)");
                    consulta.AppendLine("FROM Articulo");
                    consulta.AppendLine("WHERE IdImpuestoVenta = @IdImpuesto");
                    consulta.AppendLine("   OR IdImpuestoTakeAway = @IdImpuesto");
                    consulta.AppendLine("   OR IdImpuestoCompra = @IdImpuesto");
                    command = new SqlCommand(consulta.ToString(), connection);
                    command.Parameters.AddWithValue("@IdImpuesto", idImpuesto);
                    valor = command.ExecuteScalar();
                    if (valor != null)
                    {
                        canDelete = int.Parse(valor.ToString()) == 0;
                    }
                }
            }
            return canDelete;
        }

        /// <summary>
        /// Needs a connection the caller has already opened. ExecuteScalar takes the first column
        /// of the first Sistema row; no row or a NULL value means there is no default, and the
        /// result is false.
        /// </summary>
        private bool IsImpuestoDefecto(int idImpuesto, SqlConnection conexion)
        {
            bool isImpuestoDefecto = false;
            SqlCommand getImpuestoDefecto = new SqlCommand("SELECT IdImpuestoDefecto FROM Sistema", conexion);
            object valor = getImpuestoDefecto.ExecuteScalar();
            if (valor != null && valor != DBNull.Value)
            {
                isImpuestoDefecto = idImpuesto == int.Parse(valor.ToString());
            }
            return isImpuestoDefecto;
        }
    }
}
