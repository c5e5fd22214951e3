/*
 * Loads initial data into the database: Terminal, Tarifa, Seccion, Moneda with its PiezaMoneda
 * rows, Impuesto with its TipoImpuesto rows, MedioPago, vendedores, PerfilSeguridad, Familia with
 * its Articulo rows and zero prices, and TipoVenta. Most of the multi-row writers build one
 * SqlCommand, prepare it, and then refill only its values for each item. Several methods run
 * inside a transaction; on any exception they roll it back and rethrow. The keys for Tarifa,
 * Seccion, Usuario and Precio are the current maximum plus one, read through the same transaction.
 * Familia and Articulo keep the ids they already carry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;
using System.Data.SqlClient;

namespace DRADEVO.DataService
{
    public class DataServiceInicializacion : DataServiceLocal, IDataServiceInicializacion
    {
        #region Terminal
        public void InsertTerminal(Terminal terminal)
        {
            // A null terminal is ignored, with no connection work done.
            if (terminal == null)
                return;

            // Declared outside the try so the catch can tell whether BeginTransaction was reached.
            // If Open throws, it is still null and there is nothing to roll back.
            SqlTransaction sqlTransaction = null;
            using (SqlConnection conn = GetConnection())
            {
                try
                {
                    conn.Open();
                    sqlTransaction = conn.BeginTransaction();

                    // A fresh Guid replaces whatever IdBalanza the caller set, and the new value
                    // stays on the caller's object.
                    terminal.IdBalanza = Guid.NewGuid();

                    SqlCommand command = new SqlCommand(SqlHelperTerminal.GetInsert(), conn, sqlTransaction);
                    SqlHelperTerminal.SetParametrosCommand(command, terminal);
                    command.ExecuteNonQuery();

                    // Commit is the last step. Any exception before it goes to the catch, which
                    // rolls back and rethrows so the caller still sees the failure.
                    sqlTransaction.Commit();
                }
                catch (Exception ex)
                {
                    if (sqlTransaction != null)
                        sqlTransaction.Rollback();

                    throw ex;
                }
            }
        }
        #endregion

        #region Tarifa
        public void InsertTarifaDefecto(Tarifa tarifa)
        {
            SqlTransaction sqlTransaction = null;
            using (SqlConnection conn = GetConnection())
            {
                try
                {
                    conn.Open();

                    sqlTransaction = conn.BeginTransaction();

                    // The new IdTarifa is the highest existing id plus one, read inside this
                    // transaction. For example, existing ids 1, 2 and 3 give 4, and that value is
                    // written back into the caller's tarifa.
                    tarifa.IdTarifa = GetMaxId("Tarifa", "IdTarifa", sqlTransaction) + 1;

                    SqlCommand command = new SqlCommand(SqlHelperTarifa.GetInsert(), conn, sqlTransaction);

                    // SqlHelperTarifa.SetParametrosCommand both declares and fills @IdTarifa and
                    // @Descripcion, so tarifa must not be null here.
                    SqlHelperTarifa.SetParametrosCommand(command, tarifa);

                    command.ExecuteNonQuery();

                    sqlTransaction.Commit();
                }
                catch (Exception ex)
                {
                    if (sqlTransaction != null)
                        sqlTransaction.Rollback();

                    throw ex;
                }
            }
        }
        #endregion

        #region Seccion

        public void InsertSeccion(Seccion seccion)
        {
            SqlTransaction sqlTransaction = null;
            using (SqlConnection conn = GetConnection())
            {
                try
                {
                    conn.Open();
                    sqlTransaction = conn.BeginTransaction();

                    // Uses the same maximum-plus-one rule as Tarifa, applied to IdSeccion and
                    // written back into the caller's seccion.
                    seccion.IdSeccion = this.GetMaxId("Seccion", "IdSeccion", sqlTransaction) + 1;

                    SqlCommand command = new SqlCommand(SqlHelperSeccion.GetInsert(), conn, sqlTransaction);

                    SqlHelperSeccion.SetParametrosCommand(command, seccion);

                    command.ExecuteNonQuery();

                    sqlTransaction.Commit();

                }
                catch (Exception ex)
                {
                    if (sqlTransaction != null)
                        sqlTransaction.Rollback();

                    throw ex;
                }
            }
        }

        /// <summary>
        /// Renames one Seccion as a single statement with no transaction. If idSeccion does not
        /// exist, no rows change and no error is raised.
        /// </summary>
        public void UpdateNombreSeccion(int idSeccion, string nuevoNombreSeccion)
        {
            using (SqlConnection conn = GetConnection())
            {
                conn.Open();

                StringBuilder sqlBuilder = new StringBuilder();
                sqlBuilder.AppendLine("UPDATE Seccion");
                sqlBuilder.AppendLine("SET Nombre=@Nombre");
                sqlBuilder.AppendLine("WHERE IdSeccion=@IdSeccion");

                SqlCommand command = new SqlCommand(sqlBuilder.ToString(), conn);
                // @Nombre is added first, which is why Parameters[0] on the next line refers to
                // it. Its declared size is 100 characters.
                command.Parameters.Add(new SqlParameter("@Nombre", System.Data.SqlDbType.NVarChar, 100));
                command.Parameters[0].Value = ParamsHelper.GetStringOrDBNull(nuevoNombreSeccion);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);

                command.ExecuteNonQuery();
            }
        }

        #endregion

        #region Moneda

        public void InsertMonedas(List<Moneda> monedas)
        {
            // A null or empty list returns before a connection is opened.
            if (monedas == null || monedas.Count == 0)
                return;

            SqlTransaction sqlTransaction = null;
            using (SqlConnection conn = GetConnection())
            {
                try
                {
                    conn.Open();
                    sqlTransaction = conn.BeginTransaction();

                    // Every Moneda and all its pieces are written in this one transaction, so a
                    // failure on any item rolls back the whole list.
                    this.InsertMoneda(monedas, sqlTransaction);

                    sqlTransaction.Commit();
                }
                catch (Exception ex)
                {
                    if (sqlTransaction != null)
                        sqlTransaction.Rollback();

                    throw ex;
                }
            }
        }

        /// <summary>
        /// Builds two guarded insert commands once and prepares them. For each Moneda it then
        /// inserts the currency row followed by each of its Piezas, so the currency row always
        /// exists before its pieces are written.
        /// </summary>
        private void InsertMoneda(List<Moneda> monedas, SqlTransaction sqlTransaction)
        {
            StringBuilder sqlBuilder = new StringBuilder();

            // The IF NOT EXISTS guard turns an IdMoneda that is already stored into a no-op
            // instead of a key violation, so existing ids are skipped.
            sqlBuilder.AppendLine("IF NOT EXISTS (SELECT IdMoneda FROM Moneda WHERE IdMoneda=@IdMoneda)");
            sqlBuilder.AppendLine("BEGIN");
            sqlBuilder.AppendLine(SqlHelperMoneda.GetInsert());
            sqlBuilder.AppendLine("END");

            SqlCommand commandMoneda = new SqlCommand(sqlBuilder.ToString(), sqlTransaction.Connection, sqlTransaction);
            // Called with null just before Prepare. The real values for each row are bound later
            // in the loop by SetValuesCommand.
            SqlHelperMoneda.SetParametrosCommand(commandMoneda, null);
            commandMoneda.Prepare();

            sqlBuilder = new StringBuilder();

            // The same guard applies to pieces, keyed on IdPiezaMoneda, so a stored piece is
            // skipped.
            sqlBuilder.AppendLine("IF NOT EXISTS (SELECT IdPiezaMoneda FROM PiezaMoneda WHERE IdPiezaMoneda=@IdPiezaMoneda)");
            sqlBuilder.AppendLine("BEGIN");
            sqlBuilder.AppendLine(SqlHelperPiezaMoneda.GetInsert());
            sqlBuilder.AppendLine("END");

            SqlCommand commandPieza = new SqlCommand(sqlBuilder.ToString(), sqlTransaction.Connection, sqlTransaction);
            SqlHelperPiezaMoneda.SetParametrosCommand(commandPieza, null);
            commandPieza.Prepare();

            foreach (Moneda moneda in monedas)
            {
                SqlHelperMoneda.SetValuesCommand(commandMoneda, moneda);
                commandMoneda.ExecuteNonQuery();

                // Pieces reuse the second prepared command and run right after their currency's
                // row.
                foreach (PiezaMoneda piezaMoneda in moneda.Piezas)
                {
                    SqlHelperPiezaMoneda.SetValuesCommand(commandPieza, piezaMoneda);
                    commandPieza.ExecuteNonQuery();
                }
            }
        }

        #endregion

        #region Tipo Impuesto

        /// <summary>
        /// Writes each Impuesto and up to three linked TipoImpuesto rows with no transaction. Each
        /// statement stands on its own, so rows written before a failure remain.
        /// </summary>
        public void InsertImpuestos(List<Impuesto> impuestos)
        {
            StringBuilder sqlBuildeImpuesto = new StringBuilder();
            // Both SQL texts are built once outside the loop, but every row still gets a new
            // SqlCommand with freshly added parameters.
            sqlBuildeImpuesto.AppendLine("IF NOT EXISTS (SELECT IdImpuesto FROM Impuesto WHERE IdImpuesto=@IdImpuesto)");
            sqlBuildeImpuesto.AppendLine("BEGIN");
            sqlBuildeImpuesto.AppendLine(SqlHelperImpuesto.GetInsertImpuesto());
            sqlBuildeImpuesto.AppendLine("END");

            StringBuilder sqlBuildeTipoImpuesto = new StringBuilder();
            sqlBuildeTipoImpuesto.AppendLine("IF NOT EXISTS (SELECT IdTipoImpuesto FROM TipoImpuesto WHERE IdTipoImpuesto=@IdTipoImpuesto)");
            sqlBuildeTipoImpuesto.AppendLine("BEGIN");
            sqlBuildeTipoImpuesto.AppendLine(SqlHelperImpuesto.GetInsertTipoImpuesto());
            sqlBuildeTipoImpuesto.AppendLine("END");

            using (SqlConnection conn = GetConnection())
            {
                conn.Open();

                foreach (Impuesto impuesto in impuestos)
                {
                    SqlCommand command = new SqlCommand(sqlBuildeImpuesto.ToString(), conn);
                    SqlHelperImpuesto.SetParametrosCommand(command, impuesto);
                    command.ExecuteNonQuery();

                    // Each of the three TipoImpuesto slots is written only when set. All three
                    // share one guarded SQL text, so a type already stored, for example one used
                    // by two impuestos, is skipped the second time.
                    if (impuesto.TipoImpuesto1 != null)
                    {
                        command = new SqlCommand(sqlBuildeTipoImpuesto.ToString(), conn);
                        SqlHelperImpuesto.SetParametrosCommand(command, impuesto.TipoImpuesto1);
                        command.ExecuteNonQuery();
                    }

                    if (impuesto.TipoImpuesto2 != null)
                    {
                        command = new SqlCommand(sqlBuildeTipoImpuesto.ToString(), conn);
                        SqlHelperImpuesto.SetParametrosCommand(command, impuesto.TipoImpuesto2);
                        command.ExecuteNonQuery();
                    }

                    if (impuesto.TipoImpuesto3 != null)
                    {
                        command = new SqlCommand(sqlBuildeTipoImpuesto.ToString(), conn);
                        SqlHelperImpuesto.SetParametrosCommand(command, impuesto.TipoImpuesto3);
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        #endregion

        #region MedioPago

        /// <summary>
        /// Uses one prepared command and no transaction. Any IdMedioPago already present is skipped
        /// by the guard.
        /// </summary>
        public void InsertMediosPago(List<MedioPago> mediosPago)
        {
            if (mediosPago == null || mediosPago.Count == 0)
                return;

            using (SqlConnection conn = GetConnection())
            {
                conn.Open();

                StringBuilder sqlBuilder = new StringBuilder();
                sqlBuilder.AppendLine("IF NOT EXISTS (SELECT IdMedioPago FROM MedioPago WHERE IdMedioPago=@IdMedioPago)");
                sqlBuilder.AppendLine("BEGIN");
                sqlBuilder.AppendLine(SqlHelperMedioPago.GetInsert());
                sqlBuilder.AppendLine("END");

                SqlCommand command = new SqlCommand(sqlBuilder.ToString(), conn);
                SqlHelperMedioPago.SetParametrosCommand(command, null);
                command.Prepare();

                foreach (MedioPago medioPago in mediosPago)
                {
                    SqlHelperMedioPago.SetValuesCommand(command, medioPago);
                    command.ExecuteNonQuery();
                }
            }

        }

        #endregion

        #region Vendedor

        /// <summary>
        /// Inserts the vendedores in one transaction. Each gets a consecutive IdUsuario starting
        /// from the current maximum plus one and is linked to the Seccion idMostradorDefecto at an
        /// increasing Posicion.
        /// </summary>
        public void InsertVendedores(List<Usuario> vendedores, int idMostradorDefecto)
        {
            if (vendedores == null || vendedores.Count == 0)
                return;

            SqlTransaction sqlTransaction = null;

            using (SqlConnection conn = GetConnection())
            {
                try
                {
                    conn.Open();
                    sqlTransaction = conn.BeginTransaction();

                    //obtenemos el id maximo de Usuario
                    int idUsuario = GetMaxId("Usuario", "IdUsuario", sqlTransaction) + 1;

                    //insertamos usuario
                    SqlCommand command = new SqlCommand(SqlHelperUsuario.GetInsert(), conn, sqlTransaction);
                    SqlHelperUsuario.SetParametrosCommand(command, null);
                    command.Prepare();

                    //insertamos imagen
                    SqlCommand commandImagen = new SqlCommand(SqlHelperUsuarioImagen.GetInsert(), conn, sqlTransaction);
                    SqlHelperUsuarioImagen.SetParametrosCommand(commandImagen, null);
                    commandImagen.Prepare();

                    //insertamos el empleado en la seccion
                    StringBuilder sqlBuilder = new StringBuilder();
                    sqlBuilder.AppendLine("INSERT INTO UsuariosSeccion(IdUsuario, IdSeccion, Posicion)");
                    sqlBuilder.AppendLine("       VALUES(@IdUsuario,@IdSeccion,@Posicion)");

                    SqlCommand commandSeccion = new SqlCommand(sqlBuilder.ToString(), conn, sqlTransaction);
                    commandSeccion.Parameters.Add("@IdUsuario", SqlDbType.Int);
                    commandSeccion.Parameters.Add("@IdSeccion", SqlDbType.Int);
                    commandSeccion.Parameters.Add("@Posicion", SqlDbType.Int);
                    commandSeccion.Prepare();

                    // Positions start at 0 and follow list order. For example, with a current
                    // maximum IdUsuario of 7 and three vendedores, they get ids 8, 9 and 10 at
                    // positions 0, 1 and 2.
                    int posicion = 0;

                    foreach (Usuario vendedor in vendedores)
                    {
                        // The assigned id is written back into the caller's Usuario and reused for
                        // its image row and its section link.
                        vendedor.IdUsuario = idUsuario;
                        SqlHelperUsuario.SetValuesCommand(command, vendedor);
                        command.ExecuteNonQuery();

                        // The image row is written only when the vendedor has a UsuarioImagen, and
                        // it is keyed by the vendedor's new id.
                        if (vendedor.UsuarioImagen != null)
                        {
                            vendedor.UsuarioImagen.IdUsuario = vendedor.IdUsuario;
                            SqlHelperUsuarioImagen.SeValuesCommand(commandImagen, vendedor.UsuarioImagen);
                            commandImagen.ExecuteNonQuery();
                        }

                        // Indexes 0 to 2 follow the Add order above: @IdUsuario, @IdSeccion,
                        // @Posicion.
                        commandSeccion.Parameters[0].Value = idUsuario;
                        commandSeccion.Parameters[1].Value = idMostradorDefecto;
                        commandSeccion.Parameters[2].Value = posicion;

                        commandSeccion.ExecuteNonQuery();
                        // Both counters advance after each vendedor, so the next one gets the next
                        // id and the next position.
                        idUsuario++;
                        posicion++;
                    }

                    sqlTransaction.Commit();
                }
                catch (Exception ex)
                {
                    if (sqlTransaction != null)
                        sqlTransaction.Rollback();

                    throw ex;
                }
            }

        }

        #endregion

        #region PerfilSeguridad

        /// <summary>
        /// Inserts one profile with no transaction. The Guid key comes from the caller's object and
        /// is not generated here.
        /// </summary>
        public void InsertPerfilSeguridad(PerfilSeguridad perfilSeguridad)
        {
            using (SqlConnection conn = GetConnection())
            {
                conn.Open();

                SqlCommand command = new SqlCommand(SqlHelperSeguridad.GetInsert(), conn);
                SqlHelperSeguridad.SetParametrosUpdateInsert(command, perfilSeguridad);
                command.ExecuteNonQuery();
            }
        }

        #endregion

        #region Articulo

        /// <summary>
        /// Writes, in one transaction, a Familia and its section link, then its articles with
        /// optional images and family links, then zero prices for every Tarifa. A failure at any
        /// point also undoes the family.
        /// </summary>
        public void InsertArticulosFamilia(int idSeccion, Familia familia, List<Articulo> articulos)
        {
            SqlTransaction sqlTransaction = null;
            using (SqlConnection conn = GetConnection())
            {
                try
                {
                    conn.Open();
                    sqlTransaction = conn.BeginTransaction();

                    // The family and its FamiliasSeccion row are written first, so any
                    // ArticulosFamilia row that uses familia.IdFamilia comes after them.
                    this.InsertFamilia(idSeccion, familia, sqlTransaction);

                    SqlCommand command = new SqlCommand(SqlHelperArticulo.GetInsert(), conn, sqlTransaction);
                    SqlHelperArticulo.SetParametrosCommand(command, null);
                    command.Prepare();

                    SqlCommand commandImagen = new SqlCommand(SqlHelperArticuloImagen.GetInsert(), conn, sqlTransaction);
                    SqlHelperArticuloImagen.SetParametrosCommand(commandImagen, null);
                    commandImagen.Prepare();

                    //insertamos el articulo en la familia
                    StringBuilder sqlBuilder = new StringBuilder();
                    sqlBuilder.AppendLine("INSERT INTO ArticulosFamilia(IdFamilia,IdArticulo,Posicion)");
                    sqlBuilder.AppendLine("       VALUES(@IdFamilia,@IdArticulo,@Posicion)");

                    SqlCommand commandPrivArt = new SqlCommand(sqlBuilder.ToString(), conn, sqlTransaction);
                    commandPrivArt.Parameters.Add(new SqlParameter("@IdFamilia", SqlDbType.Int));
                    commandPrivArt.Parameters.Add(new SqlParameter("@IdArticulo", SqlDbType.Int));
                    commandPrivArt.Parameters.Add(new SqlParameter("@Posicion", SqlDbType.Int));
                    commandPrivArt.Prepare();

                    // Article ids come from the objects as given. Nothing in this method generates
                    // them.
                    foreach (Articulo articulo in articulos)
                    {
                        SqlHelperArticulo.SetValuesCommand(command, articulo);
                        command.ExecuteNonQuery();


                        // An image row needs both the ArticuloImagen object and its Imagen data.
                        // If either is null, the image is skipped.
                        if (articulo.ArticuloImagen != null && articulo.ArticuloImagen.Imagen != null)
                        {
                            SqlHelperArticuloImagen.SetValuesCommand(commandImagen, articulo.ArticuloImagen);
                            commandImagen.ExecuteNonQuery();
                        }

                        // Indexes 0 to 2 follow the Add order: @IdFamilia, @IdArticulo, @Posicion.
                        // The position comes from each article.
                        commandPrivArt.Parameters[0].Value = familia.IdFamilia;
                        commandPrivArt.Parameters[1].Value = articulo.IdArticulo;
                        commandPrivArt.Parameters[2].Value = articulo.Posicion;

                        commandPrivArt.ExecuteNonQuery();
                    }

                    //insertamos los precios en cero
                    this.InsertarPreciosCeroArticulo(articulos, sqlTransaction);

                    sqlTransaction.Commit();
                }
                catch (Exception ex)
                {
                    if (sqlTransaction != null)
                        sqlTransaction.Rollback();

                    throw ex;
                }
            }
        }

        /// <summary>
        /// Inserts the family row and then links it to idSeccion at familia.Posicion. Both
        /// statements use the caller's transaction and its connection.
        /// </summary>
        private void InsertFamilia(int idSeccion, Familia familia, SqlTransaction sqlTransaction)
        {
            SqlCommand command = new SqlCommand(SqlHelperFamilia.GetInsert(), sqlTransaction.Connection, sqlTransaction);

            SqlHelperFamilia.SetParametrosCommand(command, familia);

            command.ExecuteNonQuery();

            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.AppendLine("INSERT INTO FamiliasSeccion(IdFamilia,IdSeccion,Posicion)");
            sqlBuilder.AppendLine("       VALUES(@IdFamilia,@IdSeccion,@Posicion)");

            command = new SqlCommand(sqlBuilder.ToString(), sqlTransaction.Connection, sqlTransaction);
            command.Parameters.AddWithValue("@IdFamilia", familia.IdFamilia);
            command.Parameters.AddWithValue("@IdSeccion", idSeccion);
            command.Parameters.AddWithValue("@Posicion", familia.Posicion);
            command.ExecuteNonQuery();

        }

        /// <summary>
        /// Creates one Precio row for every Tarifa and article pair. Each row has zero prices, a
        /// unit range from 0 to 999999, and both offer dates set to DateTime.MinValue. With no
        /// Tarifa rows, nothing is inserted.
        /// </summary>
        private void InsertarPreciosCeroArticulo(List<Articulo> articulos, SqlTransaction sqlTransaction)
        {
            // The Tarifa ids are read before the insert is prepared, so their reader is closed
            // before the next command runs on the same connection.
            List<int> idsTarifas = GetIdsTarifas(sqlTransaction);

            SqlCommand command = new SqlCommand(SqlHelperPrecio.GetInsert(), sqlTransaction.Connection, sqlTransaction);
            SqlHelperPrecio.SetParametrosCommand(command, null);
            command.Prepare();

            // A single Precio object is reused for every row. Only IdArticulo, IdTarifa and
            // IdPrecio change between rows.
            Precio precio = new Precio();
            precio.IdPrecio = GetMaxId("Precio", "IdPrecio", sqlTransaction) + 1;
            precio.PrecioDefecto = 0.0M;
            precio.PrecioOferta = 0.0M;
            precio.UnidadesMinimo = 0.0M;
            precio.UnidadesMaximo = 999999M;
            precio.FechaInicioOferta = DateTime.MinValue;
            precio.FechaFinOferta = DateTime.MinValue;

            foreach (int idTarifa in idsTarifas)
            {
                foreach (Articulo articulo in articulos)
                {
                    precio.IdArticulo = articulo.IdArticulo;
                    precio.IdTarifa = idTarifa;
                    SqlHelperPrecio.SetValuesCommand(command, precio);
                    command.ExecuteNonQuery();
                    // IdPrecio grows by one per row, ordered by Tarifa and then by article. For
                    // example, a current maximum of 10 with 2 tarifas and 3 articles gives ids 11
                    // to 16.
                    precio.IdPrecio += 1;
                }

            }


        }

        /// <summary>
        /// Reads every IdTarifa by ordinal 0 through the caller's transaction. An empty table gives
        /// an empty list.
        /// </summary>
        private List<int> GetIdsTarifas(SqlTransaction sqlTransaction)
        {
            List<int> idsTarifas = new List<int>();

            SqlCommand commandGetTarifas = new SqlCommand("SELECT IdTarifa FROM Tarifa", sqlTransaction.Connection, sqlTransaction);

            // The using closes the reader before the method returns. SqlClient needs that before
            // another command can run on this connection, unless multiple active result sets are
            // enabled.
            using (IDataReader dr = commandGetTarifas.ExecuteReader())
            {
                while (dr != null && dr.Read())
                {
                    idsTarifas.Add(DataReaderHelper.GetInt(dr, 0));
                }
            }

            return idsTarifas;
        }

        #endregion

        #region TipoVenta

        /// <summary>
        /// TipoVenta rows go through one prepared command with no transaction. Unlike the other
        /// lists here, they have no IF NOT EXISTS guard.
        /// </summary>
        public void InsertTiposVenta(List<TipoVenta> tiposVenta)
        {
            if (tiposVenta == null || tiposVenta.Count == 0)
                return;

            using (SqlConnection conn = GetConnection())
            {
                conn.Open();

                SqlCommand command = new SqlCommand(SqlHelperTipoVenta.GetInsert(), conn);

                SqlHelperTipoVenta.SetParametrosCommand(command, null);

                command.Prepare();

                foreach (TipoVenta tipoVenta in tiposVenta)
                {
                    SqlHelperTipoVenta.SetValuesCommand(command, tipoVenta);
                    command.ExecuteNonQuery();
                }
            }

        }

        #endregion

    }
}
