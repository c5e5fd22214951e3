/*
 * Reads and writes presentations and their slides in SQL Server. It also records which
 * presentation is used by default: one for the whole system, one for the terminals, or one per
 * counter section. Each public method opens its own connection through GetConnection. SQL text and
 * row mapping come from SqlHelperPresentacion and SqlHelperDiapositiva, while the statements that
 * pick the default are written inline. A loaded presentation is built, optionally given its slides
 * through GetDiapositivas, and then has ClearState called. Save and the three
 * SetPresentacionDefecto methods run their statements in one transaction that is rolled back and
 * rethrown on any exception.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.DataService
{
    public class DataServicePresentacion : DataServiceLocal, IDataServicePresentacion
    {

        #region Mtodos de la interfaz IDataService

        /// <summary>
        /// Devuelve las presentaciones.
        /// </summary>
        /// <param name="filtroDescripcion">Descripcion de la presentacion a usar como filtro</param>
        public List<Presentacion> GetPresentaciones(string filtroDescripcion)
        {

            // Stays empty rather than null when no row matches, so callers can always iterate the
            // result.
            List<Presentacion> lPresentaciones = new List<Presentacion>();

            using (System.Data.SqlClient.SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                string sql = SqlHelperPresentacion.GetSelect(filtroDescripcion);

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, connection);
                // The parameter is always added, with a null filter sent as an empty string; the
                // text from GetSelect decides whether it is used.
                cmd.Parameters.AddWithValue("@Descripcion", filtroDescripcion ?? "");

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        // Each row read becomes one Presentacion, in the order the query returns
                        // them.
                        lPresentaciones.Add(SqlHelperPresentacion.Build(dr));
                    }
                }

            }//using

            return lPresentaciones;

        }//GetPresentaciones


        public Presentacion GetPresentacion(Guid idPresentacion)
        {
            // The public lookup always loads the slides; only GetPresentacionDefecto can skip them
            // through the private overload.
            Presentacion presentacion = this.GetPresentacion(idPresentacion, true);

            return presentacion;
        }


        /// <summary>
        /// Returns null when no row has the id. When slides are wanted, they are fetched on a
        /// second connection by GetDiapositivas while this reader is still open.
        /// </summary>
        private Presentacion GetPresentacion(Guid idPresentacion, bool cargarDiapositivas)
        {

            Presentacion z_presentacion = null;

            using (System.Data.SqlClient.SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                string sql = SqlHelperPresentacion.GetSelect(idPresentacion);

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, connection);
                cmd.Parameters.AddWithValue("@IdPresentacion", idPresentacion);

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    if (dr != null && dr.Read())
                    {
                        z_presentacion = SqlHelperPresentacion.Build(dr);

                        if (cargarDiapositivas)
                        {
                            List<Diapositiva> diapositivas = this.GetDiapositivas(idPresentacion);
                            // Slides are added one by one to the entity's own Diapositivas
                            // collection rather than replacing it.
                            foreach (Diapositiva diapositiva in diapositivas)
                                z_presentacion.Diapositivas.Add(diapositiva);
                        }

                    }
                }

                // ClearState runs after the slides are attached, so the returned entity starts in
                // whatever state ClearState sets, not the state building and attaching left.
                if (z_presentacion != null)
                    z_presentacion.ClearState();

            }//using

            return z_presentacion;

        }//GetPresentacion


        public void Save(Presentacion presentacion)
        {

            // A null presentation does nothing and opens no connection.
            if(presentacion == null)
                return;

            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    // The presentation row is written before its slides in the same transaction,
                    // so a failing slide also undoes the presentation insert or update.
                    this.SavePresentacion(presentacion, transaction);

                    this.SaveDiapositivas(presentacion.Diapositivas, transaction);

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // The transaction is null only when BeginTransaction itself threw, so there is
                    // nothing to roll back then.
                    if (transaction != null) transaction.Rollback();
                    throw ex;
                }

            }//using

            // Only after the commit: the presentation and its slides are stored, so a second
            // Save does not insert the same slides again.
            presentacion.ClearState();

        }//Save


        private void SavePresentacion(Presentacion presentacion, SqlTransaction sqlTransaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("IF NOT EXISTS (SELECT IdPresentacion FROM Presentacion WHERE IdPresentacion = @IdPresentacion)");
            sb.AppendLine("BEGIN");
            sb.AppendLine(string.Format("{0}", SqlHelperPresentacion.GetInsert()));
            sb.AppendLine("END");
            sb.AppendLine("ELSE");
            sb.AppendLine("BEGIN");
            sb.AppendLine(string.Format("{0}", SqlHelperPresentacion.GetUpdate()));
            sb.AppendLine("END");

            SqlCommand cmd = new SqlCommand(sb.ToString(), sqlTransaction.Connection, sqlTransaction);
            SqlHelperPresentacion.SetParametrosCommand(cmd, presentacion);
            cmd.ExecuteNonQuery();
        }//SavePresentacion


        private void SaveDiapositivas(IList<Diapositiva> diapositivas, SqlTransaction sqlTransaction)
        {
            // A null or empty slide list writes nothing and creates no command.
            if (diapositivas == null || diapositivas.Count == 0)
                return;

            SqlCommand cmdNew = null;
            SqlCommand cmdMod = null;

            // Each slide is sent one way only. New slides are inserted, slides that are modified
            // but not new are updated, and the rest are skipped. For example, three new slides and
            // one modified slide give one insert command run three times and one update command
            // run once.
            foreach (Diapositiva diapositiva in diapositivas)
            {
                if (diapositiva.IsNew)
                {
                    if (cmdNew == null)
                    {
                        //Creamos el comando
                        string sql = SqlHelperDiapositiva.GetInsert();
                        cmdNew = new SqlCommand(sql, sqlTransaction.Connection, sqlTransaction);
                        // The parameters are declared with no entity; the values for each slide
                        // are set just before each execution by SetValuesCommand.
                        SqlHelperDiapositiva.SetParametrosCommand(cmdNew, null);

                        //Indicamos que va a ser preparado (si no marca error en los campos tipo string diciendo que el parametro @Descripcion(por ejemplo) tiene tamao invlido
                        cmdNew.Prepare();
                    }

                    //Establecemos los valores de la entidad
                    SqlHelperDiapositiva.SetValuesCommand(cmdNew, diapositiva);
                    // The slide stays marked new until Save has committed and cleared the state.
                    cmdNew.ExecuteNonQuery();

                }//if IsNew

                else if (diapositiva.IsModified)
                {
                    if (cmdMod == null)
                    {
                        //Creamos el comando
                        string sql = SqlHelperDiapositiva.GetUpdate();
                        cmdMod = new SqlCommand(sql, sqlTransaction.Connection, sqlTransaction);
                        SqlHelperDiapositiva.SetParametrosCommand(cmdMod, null);

                        //Indicamos que va a ser preparado (si no marca error en los campos tipo string diciendo que el parametro @Descripcion(por ejemplo) tiene tamao invlido
                        cmdMod.Prepare();
                    }

                    //Establecemos los valores de la entidad
                    SqlHelperDiapositiva.SetValuesCommand(cmdMod, diapositiva);
                    // The update command is also built once and reused; only its parameter values
                    // change between slides.
                    cmdMod.ExecuteNonQuery();

                }//if IsModified

            }//foreach fi

        }//SaveDiapositivas


        /// <summary>
        /// Removes only the Presentacion row, in a single statement with no transaction; no slide
        /// rows are deleted here.
        /// </summary>
        public void DeletePresentacion(Guid idPresentacion)
        {
            using (System.Data.SqlClient.SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                string sql = "DELETE FROM Presentacion WHERE IdPresentacion=@IdPresentacion";

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, connection);
                cmd.Parameters.AddWithValue("@IdPresentacion", idPresentacion);
                cmd.ExecuteNonQuery();
            }
        }


        public List<Diapositiva> GetDiapositivas(Guid idPresentacion)
        {
            // Returns an empty list, never null, when the presentation has no slides.
            List<Diapositiva> diapositivas = new List<Diapositiva>();

            using (System.Data.SqlClient.SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                string sql = SqlHelperDiapositiva.GetSelect(idPresentacion);

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, connection);
                cmd.Parameters.AddWithValue("@IdPresentacion", idPresentacion);

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        // Rows are mapped by SqlHelperDiapositiva.Build in the order the query
                        // returns them.
                        diapositivas.Add(SqlHelperDiapositiva.Build(dr));
                    }
                }

            }//using

            return diapositivas;
        }

        /// <summary>
        /// Deletes a single slide row directly, outside any transaction and without touching its
        /// presentation.
        /// </summary>
        public void DeleteDiapositiva(Guid idDiapositiva)
        {
            using (System.Data.SqlClient.SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                string sql = "DELETE FROM Diapositiva WHERE IdDiapositiva=@IdDiapositiva";

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, connection);
                cmd.Parameters.AddWithValue("@IdDiapositiva", idDiapositiva);
                cmd.ExecuteNonQuery();
            }

        }//DeleteDiapositiva


        /// <summary>
        /// Resolves the default in two reads on this connection, then loads it through
        /// GetPresentacion, which opens a second connection while this one is still open. When no
        /// id is found, Guid.Empty is looked up and the result is null unless a row has that id.
        /// </summary>
        public Presentacion GetPresentacionDefecto(bool cargarDiapositivas)
        {
            Presentacion presentacion = null;

            using (System.Data.SqlClient.SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                DestinoPresentacion destinoPresentacion = this.GetDestinoPresentacion(connection);
                Guid idPresentacionDefecto = this.GetIdPresentacionDefecto(destinoPresentacion, connection);

                presentacion = this.GetPresentacion(idPresentacionDefecto, cargarDiapositivas);

            }//using

            return presentacion;
        }


        private Guid GetIdPresentacionDefecto(DestinoPresentacion destinoPresentacion, SqlConnection conexion)
        {

            //Obtenemos el identificador (GUID) de la presentacion que se va a usar como presentacion por defecto.
            Guid idPresentacionDefecto = Guid.Empty;

            StringBuilder sb = new StringBuilder();

            // The destination chooses the source of the id: the Sistema table, the Terminal table,
            // or a section joined to its terminal for Mostrador.
            switch (destinoPresentacion)
            {
                case DestinoPresentacion.Sistema:

                    sb.AppendLine("SELECT IdPresentacion FROM Sistema");
                    break;

                case DestinoPresentacion.Terminal:

                    sb.AppendLine("SELECT IdPresentacion FROM Terminal");
                    break;

                case DestinoPresentacion.Mostrador:

                    sb.AppendLine("SELECT s.IdPresentacion");
                    sb.AppendLine("FROM Seccion s");
                    sb.AppendLine("INNER JOIN Terminal t ON s.IdSeccion=t.IdSeccion");
                    break;
            }

            SqlCommand cmd = new SqlCommand(sb.ToString(), conexion);
            // ExecuteScalar returns the first column of the first row. With several terminals or
            // sections, only the first row returned counts, and no row or a NULL leaves
            // Guid.Empty.
            object valor = cmd.ExecuteScalar();
            if (valor != null && valor != System.DBNull.Value)
                idPresentacionDefecto = new Guid(valor.ToString());


            return idPresentacionDefecto;

        }//GetIdPresentacionDefecto


        private DestinoPresentacion GetDestinoPresentacion(SqlConnection conexion)
        {
            //Obtenemos de que origen se optiene la presentacion
            DestinoPresentacion destinoPresentacion = DestinoPresentacion.Sistema;
            // Sistema is the default when the table has no row or the column is NULL.
            SqlCommand cmd1 = new SqlCommand("SELECT DestinoPresentacion FROM Sistema", conexion);
            object valor1 = cmd1.ExecuteScalar();
            if (valor1 != null && valor1 != System.DBNull.Value)
                destinoPresentacion = (DestinoPresentacion)int.Parse(valor1.ToString());

            return destinoPresentacion;
        }


        private void SetDestinoPresentacion(DestinoPresentacion destino, SqlTransaction sqlTransaction)
        {
            // There is no WHERE clause, so every Sistema row gets the new destination.
            string sql = "UPDATE Sistema SET DestinoPresentacion=@DestinoPresentacion";
            SqlCommand command = new SqlCommand(sql, sqlTransaction.Connection, sqlTransaction);
            command.Parameters.AddWithValue("@DestinoPresentacion", (short)destino);
            command.ExecuteNonQuery();
        } //SetDestinoPresentacion


        /// <summary>
        /// Switches the destination to Terminal and writes the id into every Terminal row in one
        /// transaction, so both changes are kept or neither is.
        /// </summary>
        public void SetPresentacionDefectoTerminal(Guid idPresentacionDefecto)
        {

            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    this.SetDestinoPresentacion(DestinoPresentacion.Terminal, transaction);

                    string sql = "UPDATE Terminal SET IdPresentacion=@IdPresentacion";
                    SqlCommand cmd = new SqlCommand(sql, connection, transaction);
                    cmd.Parameters.AddWithValue("@IdPresentacion", idPresentacionDefecto);
                    cmd.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    if (transaction != null) transaction.Rollback();
                    throw ex;
                }

            }//using

        }//SetPresentacionDefectoTerminal

        /// <summary>
        /// Same pattern as the terminal version, but it targets the Sistema table and sets the
        /// destination to Sistema.
        /// </summary>
        public void SetPresentacionDefectoSistema(Guid idPresentacionDefecto)
        {

            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    this.SetDestinoPresentacion(DestinoPresentacion.Sistema, transaction);

                    string sql = "UPDATE Sistema SET IdPresentacion=@IdPresentacion";
                    SqlCommand cmd = new SqlCommand(sql, connection, transaction);
                    cmd.Parameters.AddWithValue("@IdPresentacion", idPresentacionDefecto);
                    cmd.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    if (transaction != null) transaction.Rollback();
                    throw ex;
                }


            }//using

        }//SetPresentacionDefectoSistema

        /// <summary>
        /// Establece la presentacion por defecto que se obtendra cuando 
        /// entramos al interface de presentacion pulsando sobre el TPV
        /// </summary>
        public void SetPresentacionDefectoMostrador(IList<Seccion> mostradores)
        {

            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    // The destination switch and all section updates share one transaction, so a
                    // failing section also reverts the destination.
                    this.SetDestinoPresentacion(DestinoPresentacion.Mostrador, transaction);

                    StringBuilder sb = new StringBuilder();

                    sb.AppendLine("UPDATE Seccion");
                    sb.AppendLine("SET IdPresentacion=@IdPresentacion");
                    sb.AppendLine("WHERE IdSeccion=@IdSeccion");

                    //1.-Creamos un comando y los parametros necesarios.
                    SqlCommand cmd = new SqlCommand(sb.ToString(), connection, transaction);
                    // Types are declared before Prepare because a prepared command needs them. The
                    // loop fills the values by position, so parameter 0 must stay @IdSeccion and
                    // parameter 1 must stay @IdPresentacion.
                    cmd.Parameters.Add(new SqlParameter("@IdSeccion", SqlDbType.Int));
                    cmd.Parameters.Add(new SqlParameter("@IdPresentacion", SqlDbType.UniqueIdentifier));
                    cmd.Prepare();//Preparamos el comando para agilizar el servicio al ser ejecutado varias veces

                    foreach (Seccion seccion in mostradores)
                    {
                        // Only modified counters are written. They are marked unmodified after
                        // the commit, so after a rollback a retry writes them all again.
                        if (seccion.IsModified)
                        {
                            cmd.Parameters[0].Value = seccion.IdSeccion;
                            // The section's presentation id goes through
                            // ParamsHelper.GetGuidOrDBNull before it is written.
                            cmd.Parameters[1].Value = ParamsHelper.GetGuidOrDBNull(seccion.IdPresentacion);

                            cmd.ExecuteNonQuery();

                        }//if fi

                    }//foreach fi

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    if (transaction != null) transaction.Rollback();
                    throw ex;
                }
            }//using

            // This loop runs only after a successful commit; an exception is rethrown before it is
            // reached, so no section has its state cleared.
            foreach (Seccion seccion in mostradores)
                if (seccion.IsModified)
                    seccion.ClearState();

        }//SetPresentacionDefectoMostrador


        #endregion

    }//class
}//ns
