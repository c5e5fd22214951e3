/*
 * Reads and writes currencies (Moneda), their pieces (PiezaMoneda) and exchange factors
 * (Cotizacion), with SQL from SqlHelperMoneda and SqlHelperPiezaMoneda or written inline. Each
 * public method opens its own connection from the inherited GetConnection. Multi-statement writes
 * run in one transaction that is rolled back and rethrown on error. SaveMoneda writes the currency
 * and then its pieces through SavePiezasMoneda, which stamps each piece with the currency id, so a
 * new currency's id reaches its pieces; new ids for both are at least 10000. GetMoneda can also
 * load the pieces and link each one back to its currency.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DRADEVO.DataService
{
    public class DataServiceMoneda : DRADEVO.DataService.DataServiceLocal, DRADEVO.Base.IDataServiceMoneda
    {
        /// <summary>
        /// Carga todas las monedas sin cargar las piezas
        /// </summary>
        /// <returns>Las Monedas</returns>
        public IList<DRADEVO.Entities.Moneda> GetMonedas()
        {
            // The false is the cargarDescatalogadas flag of the overload below.
            IList<DRADEVO.Entities.Moneda> monedas = this.GetMonedas(false);
            return monedas;
        }

        /// <summary>
        /// Carga todas las monedas con cargando o sin cargar las piezas
        /// </summary>
        /// <param name="cargarDescatalogadas">Especificar el estado del parámetro que indica si se deben cargar las monedas descatalogadas.</param>
        /// <returns>Las Monedas</returns>
        public IList<DRADEVO.Entities.Moneda> GetMonedas(bool cargarDescatalogadas)
        {
            IList<DRADEVO.Entities.Moneda> monedas = new List<DRADEVO.Entities.Moneda>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                // The flag changes only the SQL text; the command takes no parameters.
                string consulta = SqlHelperMoneda.GetSelectMonedas(cargarDescatalogadas);
                SqlCommand commandMonedas = new SqlCommand(consulta, connection);
                using (IDataReader dr = commandMonedas.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        monedas.Add(SqlHelperMoneda.BuildMoneda(dr));
                    }
                }
                return monedas;
            }
        }

        /// <summary>
        /// Recupera una moneda sin cargar las piezas
        /// </summary>
        /// <param name="idMoneda">El identificador de la moneda a recuperar</param>
        /// <returns>La moneda recuperada</returns>
        public DRADEVO.Entities.Moneda GetMoneda(int idMoneda)
        {
            // Passes false for cargarPiezas, so Piezas stays as BuildMoneda set it.
            DRADEVO.Entities.Moneda moneda = this.GetMoneda(idMoneda, false);
            return moneda;
        }

        /// <summary>
        /// Recupera una moneda cargando o sin cargar las piezas
        /// </summary>
        /// <param name="idMoneda">El identificador de la moneda a recuperar</param>
        /// <param name="cargarPiezas">Indica si se quieren cargar las piezas de la moneda</param>
        /// <returns>La moneda recuperada</returns>
        public DRADEVO.Entities.Moneda GetMoneda(int idMoneda, bool cargarPiezas)
        {
            // Stays null when no row matches idMoneda, and then the piece query is skipped.
            DRADEVO.Entities.Moneda moneda = null;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                SqlCommand cmd = new SqlCommand(SqlHelperMoneda.GetSelectMoneda(), connection);
                cmd.Parameters.AddWithValue("@IdMoneda", idMoneda);
                using (IDataReader dr = cmd.ExecuteReader())
                {
                    if (dr != null && dr.Read())
                    {
                        moneda = SqlHelperMoneda.BuildMoneda(dr);
                    }
                }
                if (moneda != null)
                {
                    if (cargarPiezas)
                    {
                        // Runs only after the currency reader is disposed, because this command
                        // reuses the same connection.
                        cmd = new SqlCommand(SqlHelperPiezaMoneda.GetSelectPiezasMoneda(), connection);
                        cmd.Parameters.AddWithValue("@IdMoneda", idMoneda);
                        // Keeps any existing collection and appends to it; an ObservableCollection
                        // is created only when Piezas is null.
                        moneda.Piezas = moneda.Piezas ?? new ObservableCollection<Entities.PiezaMoneda>();
                        using (IDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr != null && dr.Read())
                            {
                                DRADEVO.Entities.PiezaMoneda pieza = SqlHelperPiezaMoneda.BuildPiezaMoneda(dr);
                                // Each piece gets a back reference to the same currency instance
                                // that is returned.
                                pieza.Moneda = moneda;
                                moneda.Piezas.Add(pieza);
                            }
                        }
                        // Runs only in the cargarPiezas branch, after every piece has been added.
                        moneda.ClearState();
                    }
                }
            }
            return moneda;
        }

        public IList<DRADEVO.Entities.Moneda> GetMonedasFiltradasDescripcion(string filtroDescripcion)
        {
            List<DRADEVO.Entities.Moneda> monedas = new List<Entities.Moneda>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                SqlCommand cmd = new SqlCommand(
                    SqlHelperMoneda.GetSelectMoneda(filtroDescripcion), connection);
                if (!string.IsNullOrEmpty(filtroDescripcion))
                {
                    // Typed as NVarChar(40); it is the only parameter, which is why it is reached
                    // by index 0.
                    cmd.Parameters.Add(new SqlParameter("@Descripcion", SqlDbType.NVarChar, 40));
                    cmd.Parameters[0].Value = filtroDescripcion;
                }
                using (IDataReader dr = cmd.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        monedas.Add(SqlHelperMoneda.BuildMoneda(dr));
                    }
                }
            }
            return monedas;
        }

        public Dictionary<int, bool> GetIdentificadoresMoneda()
        {
            // Maps every currency id to its discontinued flag.
            Dictionary<int, bool> identificadores = new Dictionary<int,bool>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                // IsNull turns a NULL IsDescatalogada into 'False', so those currencies read as
                // not discontinued.
                string consulta = "SELECT IdMoneda, IsNull(IsDescatalogada,'False') FROM Moneda";
                SqlCommand command = new SqlCommand(consulta, connection);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        int idMoneda = DataReaderHelper.GetInt(dr, 0);
                        bool descatalogada = DataReaderHelper.GetBoolean(dr, 1);
                        // Dictionary.Add throws ArgumentException on a repeated IdMoneda.
                        identificadores.Add(idMoneda, descatalogada);
                    }
                }
            }
            return identificadores;
        }

        /// <summary>
        /// Clears the discontinued flag of each listed id using one prepared command whose
        /// parameter value changes per id. There is no transaction, so each update commits alone
        /// and an error part way keeps the earlier ones. An id with no row updates nothing, and an
        /// empty list runs no update.
        /// </summary>
        public void CatalogarMonedas(IList<int> idsMonedas)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                string consulta = "UPDATE Moneda SET IsDescatalogada='False' WHERE IdMoneda=@IdMoneda";
                SqlCommand command = new SqlCommand(consulta, connection);
                command.Parameters.Add(new SqlParameter("@IdMoneda", SqlDbType.Int));
                command.Prepare();
                foreach (int idMoneda in idsMonedas)
                {
                    command.Parameters[0].Value = idMoneda;
                    command.ExecuteNonQuery();
                }
            }
        }

        public DRADEVO.Entities.Cotizacion GetCotizacion(int idMoneda, DateTime fecha)
        {
            // Factor and Fecha start from the arguments and 1, and Factor is then replaced by the
            // query result.
            DRADEVO.Entities.Cotizacion cotizacion = new Entities.Cotizacion { IdMoneda = idMoneda, Factor = 1, Fecha = fecha };
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                // Takes the latest factor dated on or before fecha. Example: factors 1.10 stored
                // before fecha and 1.12 stored after it give 1.10.
                string consulta = "SELECT TOP(1) Factor FROM Cotizacion WHERE IdMoneda=@idMoneda AND Fecha<=@fecha ORDER BY Fecha DESC";
                using (SqlCommand command = new SqlCommand(consulta, connection))
                {
                    command.Parameters.AddWithValue("@idMoneda", idMoneda);
                    command.Parameters.AddWithValue("@fecha", fecha);
                    cotizacion.Factor = ScalarHelper.GetDecimal(command.ExecuteScalar());
                }
                // A factor of 0 is turned into 1, so this method never returns a zero factor.
                if (cotizacion.Factor == 0)
                {
                    cotizacion.Factor = 1;
                }
                return cotizacion;
            }
        }

        /// <summary>
        /// A null currency is ignored. The connection is disposed in finally rather than through
        /// using. The currency row is written before its pieces, and SavePiezasMoneda runs even
        /// when the currency itself is unchanged.
        /// </summary>
        public void SaveMoneda(DRADEVO.Entities.Moneda moneda)
        {
            if (moneda == null) return;
            SqlTransaction sqlTransaction = null;
            SqlConnection connection = GetConnection();
            try
            {
                connection.Open();
                sqlTransaction = connection.BeginTransaction();
                // A new id is GetMaxId plus one but never below 10000: a max of 42 gives 10000,
                // and a max of 10005 gives 10006.
                if (moneda.IsNew)
                { // Insertar el nuevo elemento
                    // Buscar el mayor id
                    moneda.IdMoneda = Math.Max(10000, GetMaxId("Moneda", "IdMoneda", sqlTransaction) + 1);
                    SqlCommand cmd = new SqlCommand(SqlHelperMoneda.GetInsert(), connection, sqlTransaction);
                    SqlHelperMoneda.SetParametrosCommand(cmd, moneda);
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    // An existing currency is updated only when IsModified.
                    if (moneda.IsModified)
                    {
                        SqlCommand cmd = new SqlCommand(SqlHelperMoneda.GetUpdate(), connection, sqlTransaction);
                        SqlHelperMoneda.SetParametrosCommand(cmd, moneda);
                        cmd.ExecuteNonQuery();
                    }
                }
                SavePiezasMoneda(moneda, sqlTransaction);
                sqlTransaction.Commit();
            }
            catch (Exception e)
            {
                // If Open failed, BeginTransaction never ran, so the rollback is guarded before
                // rethrowing.
                if (sqlTransaction != null)
                {
                    sqlTransaction.Rollback();
                }
                throw e;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs inside the caller's transaction and on its connection, and does nothing when there
        /// are no pieces. The insert and update commands are each created and prepared once, on
        /// first need, and reused for later pieces with new values.
        /// </summary>
        private void SavePiezasMoneda(DRADEVO.Entities.Moneda moneda, SqlTransaction sqlTransaction)
        {
            if (moneda == null || moneda.Piezas == null || moneda.Piezas.Count == 0) return;
            SqlCommand commandInsert = null;
            SqlCommand commandUpdate = null;
            foreach (DRADEVO.Entities.PiezaMoneda pieza in moneda.Piezas)
            {
                // Establecer el id de la moneda que contiene la pieza
                pieza.IdMoneda = moneda.IdMoneda;
                // IdMoneda was just set on this piece, so a new currency's id assigned in
                // SaveMoneda reaches every piece inserted or updated here.
                if (pieza.IsNew)
                {
                    if (commandInsert == null)
                    {
                        commandInsert = new SqlCommand(SqlHelperPiezaMoneda.GetInsert(), sqlTransaction.Connection, sqlTransaction);
                        // SetParametrosCommand gets no piece here; each piece's values are set
                        // through SetValuesCommand before each execution.
                        SqlHelperPiezaMoneda.SetParametrosCommand(commandInsert, null);
                        commandInsert.Prepare();
                    }
                    // GetMaxId runs again for each new piece, after the previous insert in the
                    // same transaction, with a floor of 10000. With a max of 10003, two new pieces
                    // get 10004 and 10005.
                    pieza.IdPiezaMoneda = Math.Max(10000, GetMaxId("PiezaMoneda", "IdPiezaMoneda", sqlTransaction) + 1);
                    SqlHelperPiezaMoneda.SetValuesCommand(commandInsert, pieza);
                    commandInsert.ExecuteNonQuery();
                }
                else
                {
                    // Existing pieces that are not modified are skipped.
                    if (pieza.IsModified)
                    {
                        if (commandUpdate == null)
                        {
                            commandUpdate = new SqlCommand(SqlHelperPiezaMoneda.GetUpdate(), sqlTransaction.Connection, sqlTransaction);
                            SqlHelperPiezaMoneda.SetParametrosCommand(commandUpdate, null);
                            commandUpdate.Prepare();
                        }
                        SqlHelperPiezaMoneda.SetValuesCommand(commandUpdate, pieza);
                        commandUpdate.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the currency row and all its pieces in one transaction; a failure in either
        /// statement rolls back both.
        /// </summary>
        public void DeleteMoneda(int idMoneda)
        {
            // borrar todas las piezas y borrar la moneda
            SqlTransaction sqlTransaction = null;
            using (SqlConnection connection = GetConnection())
            {
                try
                {
                    connection.Open();
                    sqlTransaction = connection.BeginTransaction();
                    string delete = "DELETE FROM Moneda WHERE IdMoneda=@IdMoneda";
                    SqlCommand command = new SqlCommand(delete, connection, sqlTransaction);
                    command.Parameters.AddWithValue("@IdMoneda", idMoneda);
                    command.ExecuteNonQuery();

                    delete = "DELETE FROM PiezaMoneda WHERE IdMoneda=@IdMoneda";
                    command = new SqlCommand(delete, connection, sqlTransaction);
                    command.Parameters.AddWithValue("@IdMoneda", idMoneda);
                    command.ExecuteNonQuery();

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
        /// A null piece is ignored. Deletes one piece and then shifts down the Posicion of the
        /// later pieces of the same currency, in one transaction. Example: with positions 1 to 4,
        /// deleting position 2 turns 3 and 4 into 2 and 3.
        /// </summary>
        public void DeletePiezaMoneda(Entities.PiezaMoneda piezaMoneda)
        {
            if (piezaMoneda == null) return;
            SqlTransaction sqlTransaction = null;
            using (SqlConnection connection = GetConnection())
            {
                try
                {
                    connection.Open();
                    sqlTransaction = connection.BeginTransaction();
                    string delete = "DELETE FROM PiezaMoneda WHERE IdPiezaMoneda=@IdPiezaMoneda";
                    SqlCommand command = new SqlCommand(delete, connection, sqlTransaction);
                    command.Parameters.AddWithValue("@IdPiezaMoneda", piezaMoneda.IdPiezaMoneda);
                    command.ExecuteNonQuery();

                    StringBuilder commandText = new StringBuilder();
                    commandText.AppendLine("UPDATE PiezaMoneda SET Posicion=Posicion-1");
                    commandText.AppendLine("WHERE IdMoneda=@IdMoneda AND Posicion>@Posicion");
                    command = new SqlCommand(commandText.ToString(), connection, sqlTransaction);
                    command.Parameters.AddWithValue("@IdMoneda", piezaMoneda.IdMoneda);
                    command.Parameters.AddWithValue("@Posicion", piezaMoneda.Posicion);
                    command.ExecuteNonQuery();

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
        /// Starts true, so a null scalar keeps the delete allowed. Returns false when any document
        /// or any document payment method uses the currency, and the second count runs only if the
        /// first is 0.
        /// </summary>
        public bool CanDeleteMoneda(int idMoneda)
        {
            bool canDelete = true;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                string consulta =
                    "SELECT COUNT(IdMoneda) FROM Documento WHERE IdMoneda=@IdMoneda";
                SqlCommand command = new SqlCommand(consulta, connection);
                command.Parameters.AddWithValue("@IdMoneda", idMoneda);
                object valor = command.ExecuteScalar();
                if (valor != null)
                {
                    canDelete = int.Parse(valor.ToString()) == 0;
                }
                if (canDelete)
                {
                    consulta =
                        "SELECT COUNT(IdMoneda) FROM MedioPagoDocumento WHERE IdMoneda = @IdMoneda";
                    command = new SqlCommand(consulta, connection);
                    command.Parameters.AddWithValue("@IdMoneda", idMoneda);
                    valor = command.ExecuteScalar();
                    if (valor != null)
                    {
                        canDelete = int.Parse(valor.ToString()) == 0;
                    }
                }
            }
            return canDelete;
        }
    }
}
