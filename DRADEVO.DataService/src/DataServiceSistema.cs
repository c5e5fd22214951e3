/*
 * Reads and writes the Sistema and Terminal tables, the Balanza table of networked scales and a
 * few lookups (default currency, sale type, tariff, section name, current cash count) on SQL
 * Server through ADO.NET. Every public method opens its own connection from the inherited
 * GetConnection, runs one or a few commands and disposes the connection, so calls share no state
 * beyond the database. SQL text and row mapping for whole entities come from the SqlHelper
 * classes, while single-column reads and writes are written inline. Inline UPDATE statements
 * without a WHERE clause change every row of their table, and the single-row getters take the
 * first row the server returns. SetNuevoServidorEnBalanzas and GetMonedaSistema are built on other
 * members of this class; the other methods can be called in any order.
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
    /// Every public method here obtains a fresh connection from the inherited GetConnection inside
    /// a using block, so the connection is closed on both normal return and exception.
    /// </summary>
    public class DataServiceSistema : DataServiceLocal, IDataServiceSistema
    {
        #region Sistema

        /// <summary>
        /// Maps the first row returned by SqlHelperSistema's select. If the table is empty, it
        /// returns a newly constructed Sistema instead of null, so callers always get an object
        /// back.
        /// </summary>
        public Sistema GetSistema()
        {
            Sistema sistema = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = SqlHelperSistema.GetSelect();

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            sistema = SqlHelperSistema.Build(reader);
                        }
                    }
                }

                // The empty-table fallback sits outside the reader block, which has already been
                // disposed by this point.
                if (sistema == null)
                    sistema = new Sistema();
            }

            return sistema;
        }

        /// <summary>
        /// Binds every field through SqlHelperSistema.SetParametrosCommand, the same helper
        /// UpdateSistema uses. Because the state flags are cleared only after ExecuteNonQuery
        /// returns, a failed insert leaves IsNew and IsModified as they were.
        /// </summary>
        public void InsertSistema(Sistema sistema)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = SqlHelperSistema.GetInsert();

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    SqlHelperSistema.SetParametrosCommand(command, sistema);
                    command.ExecuteNonQuery();
                    // Clearing IsNew makes the object count as a stored row from here on; clearing
                    // IsModified drops any pending-change mark.
                    sistema.IsNew = false;
                    sistema.IsModified = false;
                }
            }
        }

        /// <summary>
        /// Like InsertSistema, except that it clears only IsModified and leaves IsNew untouched.
        /// The row or rows changed are whatever SqlHelperSistema.GetUpdate's statement selects.
        /// </summary>
        public void UpdateSistema(Sistema sistema)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = SqlHelperSistema.GetUpdate();

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    SqlHelperSistema.SetParametrosCommand(command, sistema);
                    command.ExecuteNonQuery();
                    sistema.IsModified = false;
                }
            }
        }

        /// <summary>
        /// The statement has no WHERE clause, so every row in Sistema receives the same numbering
        /// type.
        /// </summary>
        public void SetTipoNumeracionTiquets(TipoNumeracionTiquets tipoNumeracion)
        {
            // Casting the enum to short makes AddWithValue infer a 16-bit SQL parameter rather
            // than one based on the enum's own underlying type.
            short tipo = (short)tipoNumeracion;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = "UPDATE Sistema SET TipoNumeracionTiquets = @TipoNumeracion";

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@TipoNumeracion", tipo);
                    command.ExecuteNonQuery();
                }
            }
        }
        #endregion

        #region Moneda Sistema

        /// <summary>
        /// Reads ImpuestosIncluidos from the first Sistema row. An empty table and a NULL column
        /// both give true.
        /// </summary>
        public bool GetImpuestosIncluidos()
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = "SELECT TOP(1) ImpuestosIncluidos FROM Sistema";

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    object value = command.ExecuteScalar();

                    // ExecuteScalar returns null when there are no rows and DBNull.Value when the
                    // column is NULL; both cases fall through to the true default.
                    if ((value != null) && (value != DBNull.Value))
                        return (bool)value;
                    else
                        return true;
                }
            }
        }

        /// <summary>
        /// Looks for the default currency first and falls back to GetPrimeraMoneda on the same open
        /// connection. The result is null only when both queries return no row.
        /// </summary>
        public Moneda GetMonedaSistema()
        {
            Moneda moneda = null;
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = SqlHelperMoneda.GetSelectMonedaDefecto();

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            moneda = SqlHelperMoneda.BuildMoneda(reader);
                        }
                    }
                }

                // The first reader has already been disposed here. That matters because the
                // fallback runs a second reader on this same connection.
                if (moneda == null)
                {
                    moneda = this.GetPrimeraMoneda(connection);
                }
            }

            return moneda;
        }

        /// <summary>
        /// Runs on a connection the caller has already opened and does not close it, since the
        /// caller owns that connection. Returns the first row of SqlHelperMoneda's query, or null
        /// if there is none.
        /// </summary>
        private Moneda GetPrimeraMoneda(SqlConnection connection)
        {
            string query = SqlHelperMoneda.GetSelectPrimeraMoneda();

            using (SqlCommand command = new SqlCommand(query, connection))
            {
                using (IDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return SqlHelperMoneda.BuildMoneda(reader);
                    }
                }
            }

            return null;
        }


        #endregion

        #region Terminal

        /// <summary>
        /// Returns null when Terminal has no row. Otherwise it maps the first row and clears both
        /// state flags, so the entity counts as stored and unchanged.
        /// </summary>
        public Terminal GetTerminal()
        {
            Terminal terminal = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = SqlHelperTerminal.GetSelectTerminal();

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            terminal = SqlHelperTerminal.Build(reader);
                            terminal.IsModified = false;
                            terminal.IsNew = false;
                        }
                    }
                }

                // The return sits inside the using block; the connection is still disposed as the
                // method exits.
                return terminal;
            }
        }

        /// <summary>
        /// Devuelve una terminal en el caso de que exista. En caso contrario, devuelve null
        /// </summary>
        /// <param name="numero"></param>
        /// <returns></returns>
        public Terminal GetTerminal(int numero)
        {
            Terminal terminal = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                // The number goes both into building the query text and into the @Numero parameter
                // bound below.
                string query = SqlHelperTerminal.GetSelectTerminal(numero);

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@Numero", numero);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            terminal = SqlHelperTerminal.Build(reader);
                            // ClearState is used here, whereas the parameterless overload resets
                            // IsModified and IsNew one by one.
                            terminal.ClearState();
                        }
                    }
                }
            }

            return terminal;
        }

        /// <summary>
        /// Todas las terminales de la base de datos.
        /// </summary>
        public IList<Terminal> GetTerminales()
        {
            // An empty table gives an empty list rather than null. Each entity is added exactly as
            // SqlHelperTerminal.Build returns it; no state flags are reset here.
            List<Terminal> terminales = new List<Terminal>();

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                using (SqlCommand command = new SqlCommand(SqlHelperTerminal.GetSelectTerminales(), connection))
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        terminales.Add(SqlHelperTerminal.Build(reader));
                }
            }

            return terminales;
        }

        /// <summary>
        /// Inserta una terminal y genera su IdBalanza
        /// </summary>
        /// <param name="terminal"></param>
        public void InsertTerminal(Terminal terminal)
        {
            // Always assigns a new IdBalanza and overwrites any value the caller had set, so after
            // the call the caller's object carries the id that was stored.
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                // The insert runs inside this transaction, and it is committed only after
                // ExecuteNonQuery succeeds. If the insert throws, Commit is never reached and the
                // connection is disposed with the transaction uncommitted.
                SqlTransaction transaction = connection.BeginTransaction();
                // The id must be set before SetParametrosCommand copies the entity's fields into
                // the command; set any later, it would not reach the insert.
                terminal.IdBalanza = Guid.NewGuid();
                
                string query = SqlHelperTerminal.GetInsert();

                using (SqlCommand command = new SqlCommand(query, connection, transaction))
                {
                    SqlHelperTerminal.SetParametrosCommand(command, terminal);
                    command.ExecuteNonQuery();
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Unlike UpdateSistema, this leaves the terminal's state flags as they are after the
        /// update.
        /// </summary>
        public void UpdateTerminal(Terminal terminal)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = SqlHelperTerminal.GetUpdate();

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    SqlHelperTerminal.SetParametrosCommand(command, terminal);
                    command.ExecuteNonQuery();
                }
            }

        }

        /// <summary>
        /// COUNT(*) always yields one row, so the null check covers only an unexpected empty
        /// result. Any count above zero gives true.
        /// </summary>
        public bool ExisteTerminal()
        {
            bool existe = false;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                SqlCommand command = new SqlCommand("SELECT COUNT(*) FROM Terminal", connection);
                object value = command.ExecuteScalar();

                if (value != null)
                {
                    // The count is converted through its string form. For example, 2 becomes "2",
                    // then 2, then true.
                    existe = int.Parse(value.ToString())>0;
                }
            }

            return existe;
        }

        /// <summary>
        /// The statement has no WHERE clause, so every Terminal row gets the same connection type
        /// and server address.
        /// </summary>
        public void UpdateTipoConexionTerminal(short tipoConexion, string direccionIPServidor)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = "UPDATE TERMINAL SET TipoConexion=@TipoConexion, DireccionIPServidor=@DireccionIPServidor";

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@TipoConexion", tipoConexion);
                    command.Parameters.AddWithValue("@DireccionIPServidor", ParamsHelper.GetStringOrDBNull(direccionIPServidor));
                    command.ExecuteNonQuery();
                }
            }

        }

        /// <summary>
        /// Returns null when SqlHelperTipoVenta's default-sale-type query finds no row.
        /// </summary>
        public TipoVenta GetTipoVentaTerminal()
        {
            TipoVenta tipoVenta = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = SqlHelperTipoVenta.GetSelectTipoVentaDefectoTerminal();

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            tipoVenta = SqlHelperTipoVenta.Build(reader);
                        }
                    }
                }
            }

            return tipoVenta;
        }

        /// <summary>
        /// With no ORDER BY, TOP(1) takes IdSeccion from whichever Terminal row the server returns
        /// first. ScalarHelper.GetInt turns the raw scalar into the int result.
        /// </summary>
        public int GetIdSeccionDefectoTerminal()
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                SqlCommand command = new SqlCommand("SELECT TOP(1) IdSeccion FROM Terminal", connection);
                return ScalarHelper.GetInt(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Makes two steps on one connection. It reads the IdSeccion of the first Seccion row
        /// returned, then writes that id into every Terminal row.
        /// </summary>
        public void SetMostradorDefectoTerminal()
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                SqlCommand command = new SqlCommand("SELECT TOP(1) IdSeccion FROM Seccion", connection);
                // ExecuteScalar finishes reading before the update command is created, so the two
                // commands never overlap on the connection.
                int idSeccion = ScalarHelper.GetInt(command.ExecuteScalar());

                SqlCommand commandUpdate = new SqlCommand("UPDATE Terminal SET IdSeccion =@IdSeccion", connection);
                commandUpdate.Parameters.AddWithValue("@IdSeccion", idSeccion);
                commandUpdate.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Marca la base de datos como Inicializada o no
        /// </summary>
        /// <param name="value"></param>
        public void SetIsDataBaseInicializada(bool value)
        {
            // With no WHERE clause, the flag is written to every Terminal row.
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                SqlCommand command = new SqlCommand("UPDATE Terminal SET IsDataBaseInicializada=@valor", connection);
                command.Parameters.AddWithValue("@valor", value);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Marca si esta terminal es backup de la balanza o no
        /// </summary>
        /// <param name="value"></param>
        public void SetIsBalanzaBackup(bool value)
        {
            // Same pattern as SetIsDataBaseInicializada: one unconditional UPDATE that sets the
            // backup flag on every Terminal row.
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                SqlCommand command = new SqlCommand("UPDATE Terminal SET IsBalanzaBackup=@isBalanzaBackup", connection);
                command.Parameters.AddWithValue("@isBalanzaBackup", value);
                command.ExecuteNonQuery();
            }
        }

        public long GetIdPaisTerminal()
        {
            // This value is returned when the table has no rows or IdPais is NULL.
            long idPais = 0;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = "SELECT TOP(1) IdPais FROM Terminal";
                SqlCommand command = new SqlCommand(query, connection);
                object value = command.ExecuteScalar();

                if ((value != null) && (value != DBNull.Value))
                {
                    // The value is parsed as int through its string form and then widened to the
                    // long return type.
                    idPais = int.Parse(value.ToString());
                }
            }

            return idPais;
        }

        /// <summary>
        /// Actualiza el número de la balanza
        /// </summary>
        /// <param name="idBalanza">Id de la balanza modificada</param>
        /// <param name="numero">Número de balanza nuevo</param>
        /// <param name="actualizarTerminal">Indica si se debe actualizar la terminal local (true) o no</param>
        public void UpdateNumeroBalanza(Guid idBalanza, int numero, bool actualizarTerminal)
        {
            // When actualizarTerminal is false, only the Balanza row changes. That lets the caller
            // renumber a scale without touching the local Terminal row.
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                // The Terminal row is matched by IdBalanza, so only the terminal linked to this
                // scale is renumbered.
                if (actualizarTerminal)
                {
                    string queryTerminal = "UPDATE Terminal SET Numero = @Numero WHERE IdBalanza = @IdBalanza";
                    using (SqlCommand commandTerminal = new SqlCommand(queryTerminal, connection))
                    {
                        commandTerminal.Parameters.AddWithValue("@Numero", numero);
                        commandTerminal.Parameters.AddWithValue("@IdBalanza", idBalanza);
                        commandTerminal.ExecuteNonQuery();
                    }
                }

                // The two updates run as separate statements with no shared transaction. A failure
                // here leaves an already applied Terminal change in place.
                string queryBalanza = "UPDATE Balanza SET Numero = @Numero WHERE IdBalanza = @IdBalanza";
                using (SqlCommand commandBalanza = new SqlCommand(queryBalanza, connection))
                {
                    commandBalanza.Parameters.AddWithValue("@Numero", numero);
                    commandBalanza.Parameters.AddWithValue("@IdBalanza", idBalanza);
                    commandBalanza.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Devuelve "true" si existe otra balanza (diferente a la indicada por el id) con el mismo número.
        /// en caso contrario devuelve false
        /// </summary>
        /// <param name="idBalanza">Id ignord</param>
        /// <param name="numero">numero de balanza</param>
        /// <returns>true/false</returns>
        public bool ExisteOtraBalanzaConMismoNumero(Guid idBalanza, int numero)
        {
            // For example, if scale A has number 3 and scale B has number 5, then calling with A's
            // id and 3 returns false, while calling with B's id and 3 finds A and returns true.
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                string query = "SELECT TOP(1) IdBalanza FROM Balanza WHERE Numero = @Numero AND IdBalanza <> @IdBalanza";
                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@Numero", numero);
                    command.Parameters.AddWithValue("@IdBalanza", idBalanza);
                    object value = command.ExecuteScalar();
                    // TOP(1) with no match gives no rows, so ExecuteScalar returns null and the
                    // result is false.
                    return ((value != null) && (value != DBNull.Value));
                }
            }
        }

        /// <summary>
        /// Actualiza el IdBalanza desde "OldValue" a "NewValue"
        /// </summary>
        /// <param name="oldIdBalanza"></param>
        /// <param name="newIdBalanza"></param>
        public void ActualizarIdBalanza(Guid oldIdBalanza, Guid newIdBalanza)
        {
            // Any failure here, including a failed connection or a duplicate key on the new id, is
            // passed on to the caller, so a failed update is never taken for a changed id.
            try
            {
                // Only the Balanza table is touched here; a Terminal row that references the old
                // id keeps it. If no row has the old id, the update changes nothing and no error
                // is raised.
                using (SqlConnection connection = this.GetConnection())
                {
                    connection.Open();

                    string queryBalanza = "UPDATE Balanza SET IdBalanza = @NewIdBalanza WHERE IdBalanza = @OldIdBalanza";
                    using (SqlCommand commandBalanza = new SqlCommand(queryBalanza, connection))
                    {
                        commandBalanza.Parameters.AddWithValue("@OldIdBalanza", oldIdBalanza);
                        commandBalanza.Parameters.AddWithValue("@NewIdBalanza", newIdBalanza);
                        commandBalanza.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Every scale in the Balanza table is mapped and marked as stored and unchanged. An empty
        /// table gives an empty list.
        /// </summary>
        public IList<Balanza> GetBalanzasRed()
        {
            IList<Balanza> balanzas = new List<Balanza>();

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = SqlHelperBalanza.GetSelectAll();

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Balanza balanza = SqlHelperBalanza.Build(reader);
                            balanza.IsModified = false;
                            balanza.IsNew = false;
                            balanzas.Add(balanza);
                        }
                    }
                }
            }

            return balanzas;
        }

        public Balanza GetBalanza(Guid idBalanza)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = SqlHelperBalanza.GetSelectById();

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@IdBalanza", idBalanza);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            Balanza balanza = SqlHelperBalanza.Build(reader);
                            balanza.IsModified = false;
                            balanza.IsNew = false;
                            return balanza;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// If several scales share the number, only the first row returned is mapped and the rest
        /// are ignored. Returns null when there is no match.
        /// </summary>
        public Balanza GetBalanza(int numeroBalanza)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = "SELECT * FROM Balanza WHERE Numero=@NumeroBalanza";

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@NumeroBalanza", numeroBalanza);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            Balanza balanza = SqlHelperBalanza.Build(reader);
                            balanza.IsModified = false;
                            balanza.IsNew = false;
                            return balanza;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike InsertSistema, the entity's IsNew and IsModified flags are not changed after the
        /// insert.
        /// </summary>
        public void InsertBalanza(Balanza balanza)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                String query = SqlHelperBalanza.GetInsert();

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    SqlHelperBalanza.SetParametrosCommand(command, balanza);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Re-points every scale at a new server. The server scale gets connection type 0 and a
        /// NULL address; every other scale gets type 1 and ipServidor.
        /// </summary>
        public void SetNuevoServidorEnBalanzas(Guid idNuevoServidor, string ipServidor)
        {
            // The scale list is loaded on its own connection before this one is opened. Scales
            // added after this snapshot are not updated by this call.
            IList<Balanza> balanzasRed = this.GetBalanzasRed();

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                // La tabla Balanza no tiene conocimiento de si alguna de las balanzas es el servidor,
                // por tanto solo se puede hacer c#. Para ello hacemos un SET y actualizamos todas las balanzas iguales al nuevo serivdor
                StringBuilder queryText = new StringBuilder();
                queryText.AppendLine("UPDATE Balanza SET TipoConexion = @TipoConexion, DireccionIPServidor = @DireccionIP");
                queryText.AppendLine("WHERE IdBalanza = @IdBalanza");

                SqlCommand command = new SqlCommand(queryText.ToString(), connection);
                // One command with typed parameters is prepared once and reused for each scale,
                // with only the parameter values changing per row.
                command.Parameters.Add("@TipoConexion", SqlDbType.SmallInt);
                // The address parameter has a fixed size of 25, so a longer string is truncated to
                // that length when sent.
                command.Parameters.Add("@DireccionIP", SqlDbType.NVarChar, 25);
                command.Parameters.Add("@IdBalanza", SqlDbType.UniqueIdentifier);

                foreach (Balanza balanza in balanzasRed)
                {
                    // For example, with scales A, B and C and idNuevoServidor equal to B's id, B
                    // is written with 0 and NULL, while A and C are written with 1 and ipServidor.
                    if (idNuevoServidor == balanza.IdBalanza)
                    {
                        command.Parameters["@TipoConexion"].Value = 0;
                        command.Parameters["@DireccionIP"].Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters["@TipoConexion"].Value = 1;
                        command.Parameters["@DireccionIP"].Value = ipServidor;
                    }

                    command.Parameters["@IdBalanza"].Value = balanza.IdBalanza;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The row matched is the one selected by SqlHelperBalanza.GetUpdate's statement, using the
        /// parameters that SetParametrosCommand binds. The entity's state flags are left unchanged.
        /// </summary>
        public void UpdateBalanza(Balanza balanza)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = SqlHelperBalanza.GetUpdate();

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    SqlHelperBalanza.SetParametrosCommand(command, balanza);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deleting an id that does not exist affects no rows and raises no error.
        /// </summary>
        public void DeleteBalanza(Guid idBalanza)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = "DELETE FROM Balanza WHERE IdBalanza = @IdBalanza";

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@IdBalanza", idBalanza);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Removes every scale row in one unconditional statement.
        /// </summary>
        public void DeleteBalanzas()
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = "DELETE FROM Balanza";

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        #endregion

        /// <summary>
        /// With no WHERE clause, every Sistema row receives the same permission string, exactly as
        /// passed in.
        /// </summary>
        public void SetPermisosSubTotal(string permisos)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = "UPDATE Sistema SET PermisosSubTotal = @permisos";

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@permisos", permisos);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Same single-statement pattern as SetPermisosSubTotal, applied to the PermisosVenta
        /// column.
        /// </summary>
        public void SetPermisosVenta(string permisos)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = "UPDATE Sistema SET PermisosVenta = @permisos";

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@permisos", permisos);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns an empty string, not null, when there is no section with that id or its name is
        /// NULL.
        /// </summary>
        public string GetNombreMostrador(int idSeccion)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = "SELECT Nombre FROM Seccion WHERE IdSeccion=@IdSeccion";

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                    object value = command.ExecuteScalar();

                    if ((value != null) && (value != DBNull.Value))
                        return value as string;
                    else
                        return "";
                }
            }
        }

        /// <summary>
        /// Returns null when SqlHelperTarifa's default-tariff query finds no row.
        /// </summary>
        public Tarifa GetTarifaDefectoMostrador()
        {
            Tarifa tarifa = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string query = SqlHelperTarifa.GetSelectTarifaDefectoMostrador();

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            tarifa = SqlHelperTarifa.Build(reader);
                        }
                    }
                }
            }

            return tarifa;
        }

        /// <summary>
        /// Devuelve una entidad parcial con IdArqueo, IdBalanza y Número
        /// </summary>
        /// <returns></returns>
        public Arqueo GetCurrentArqueo()
        {
            // Stays null, and is returned as null, when Terminal has no row.
            Arqueo arqueo = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                StringBuilder query = new StringBuilder();
                query.AppendLine("SELECT TOP(1) T.IdBalanza, T.CurrentIdArqueo, T.CurrentNumeroArqueo FROM Terminal T");

                SqlCommand command = new SqlCommand(query.ToString(), connection);

                using (IDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        arqueo = new Arqueo();
                        // Columns are read by ordinal, so the order IdBalanza, CurrentIdArqueo,
                        // CurrentNumeroArqueo in the SELECT must match these indexes 0, 1 and 2.
                        arqueo.IdBalanza = DataReaderHelper.GetGuid(reader, 0);
                        arqueo.IdArqueo = DataReaderHelper.GetGuid(reader, 1);
                        arqueo.Numero = DataReaderHelper.GetInt(reader, 2);
                    }
                }
            }

            return arqueo;
        }

        /// <summary>
        /// Writes back the id and number that GetCurrentArqueo reads. The arqueo's IdBalanza is not
        /// written, and with no WHERE clause every Terminal row gets the same pair.
        /// </summary>
        public void SetCurrentArqueo(Arqueo arqueo)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                SqlCommand command = new SqlCommand("UPDATE Terminal SET CurrentIdArqueo = @IdArqueo, CurrentNumeroArqueo=@Numero", connection);

                command.Parameters.AddWithValue("@IdArqueo", arqueo.IdArqueo);
                command.Parameters.AddWithValue("@Numero", arqueo.Numero);

                command.ExecuteNonQuery();
            }
        }

        public bool IsSistemaDirty(long oldAnchor)
        {
            bool ret = false;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                using (SqlTransaction transaction = connection.BeginTransaction())
                {
                    StringBuilder queryText = new StringBuilder();
                    queryText.AppendLine(" SELECT COUNT(S.IdSistema) FROM CHANGETABLE(CHANGES dbo.Sistema, @OldAnchor) S");

                    SqlCommand command = new SqlCommand(queryText.ToString(), connection, transaction);
                    command.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                    object value = command.ExecuteScalar();

                    // COUNT returns an int, which is why the scalar can be unboxed directly. For
                    // example, an anchor of 10 with one Sistema row changed at version 12 gives a
                    // count of 1, so the result is true.
                    ret = ((value != null) && (value != DBNull.Value) && ((int)value > 0));
                }
            }

            return ret;
        }


    }
}
