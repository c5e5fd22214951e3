/*
 * Reads and writes users, their images and their section memberships, each public method opening
 * its own connection from GetConnection. Section membership lives in UsuariosSeccion, where
 * Posicion orders the users of one section; Save keeps it in step by reading the positions of
 * memberships being dropped, closing the gaps they leave, deleting them, then appending new
 * memberships after each section's highest position. Save does all of this in one transaction
 * together with the user row and its image. The dirty checks compare SQL Server change tracking
 * (CHANGETABLE) against a caller-supplied anchor version.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using DRADEVO.Entities;
using DRADEVO.Base;
using System.Data;
using System.Text;
using System.Linq;

namespace DRADEVO.DataService
{
    public class DataServiceUsuario : DataServiceLocal, IDataServiceUsuario
    {
        #region Usuario

        /// <summary>
        /// Filtra la lista de Usuarios por nombre
        /// </summary>
        /// <param name="filtro">Filtro a aplicar; el nombre distingue mayúsculas y minúsculas</param>
        public IList<Usuario> GetUsuarios(FiltroUsuario filtro)
        {            
            // The first query is built with GetSelect(filtro, true); if it finds nothing for a
            // name filter, the query is repeated with GetSelect(filtro, false) on the same
            // connection.
            IList<Usuario> lista = new List<Usuario>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                SqlCommand cmd = new SqlCommand(SqlHelperUsuario.GetSelect(filtro,true), connection);
                // @Nombre is added only when there is a name filter, and it is then the command's
                // only parameter, hence index 0.
                if (!string.IsNullOrEmpty(filtro.FiltroNombre))
                {
                    cmd.Parameters.Add(new SqlParameter("@Nombre", System.Data.SqlDbType.NVarChar, 255));
                    cmd.Parameters[0].Value = ParamsHelper.GetStringOrDBNull(filtro.FiltroNombre);
                }

                using (IDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr != null && rdr.Read())
                    {
                        lista.Add(SqlHelperUsuario.Build(rdr,filtro));
                    }
                }

                // Si es requereix un filtre per nom (majusucules i minúscules), i no s'ha trobat cap usuari, 
                // tornem a fer la consulta sense aquest filtre de majúscules i minúscules
                if (lista.Count == 0 && !string.IsNullOrEmpty(filtro.FiltroNombre))
                { 
                    cmd = new SqlCommand(SqlHelperUsuario.GetSelect(filtro,false), connection);
                    cmd.Parameters.Add(new SqlParameter("@Nombre", System.Data.SqlDbType.NVarChar, 255));
                    cmd.Parameters[0].Value = ParamsHelper.GetStringOrDBNull(filtro.FiltroNombre);

                    using (IDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr != null && rdr.Read())
                        {
                            lista.Add(SqlHelperUsuario.Build(rdr, filtro));
                        }
                    }
                }

                // A non-zero section both filters and reorders: users that are not in the section
                // are dropped.
                if (filtro.IdSeccion != 0)
                {
                    lista = GetUsuariosSeccionOrdenados(lista, filtro.IdSeccion,filtro.UsarRegistroEntrada);
                }

                return lista;
            }
        }

        /// <summary>
        /// Walks the section's ids in their order and takes the first user with each id, so the
        /// result follows the section order. For example, users [1, 2, 3] and section ids [3, 1]
        /// give [3, 1]; user 2 is dropped and ids without a loaded user are skipped.
        /// </summary>
        private IList<Usuario> GetUsuariosSeccionOrdenados(IList<Usuario> usuarios, int idSeccion, bool usarControlPresencia)
        {
            List<Usuario> listaOrdenada = new List<Usuario>();
            // With presence control the order comes from RegistroEntradaActivo, which has no ORDER
            // BY and so follows whatever order the server returns; otherwise it comes from
            // UsuariosSeccion ordered by Posicion.
            List<int> idUsarios = usarControlPresencia ? GetIdUsuariosRegistroActivo(idSeccion): GetIdUsuariosSeccion(idSeccion);
            foreach (int id in idUsarios)
            {
                foreach (Usuario usuario in usuarios)
                {
                    if (usuario.IdUsuario == id)
                    {
                        listaOrdenada.Add(usuario);
                        break;
                    }
                }
            }
            return listaOrdenada;
        }

        /// <summary>
        /// Returns the ids of users with a row in RegistroEntradaActivo for the section, each as
        /// read by DataReaderHelper.GetInt.
        /// </summary>
        private List<int> GetIdUsuariosRegistroActivo(int idSeccion)
        {
            List<int> result = new List<int>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                string sql = "SELECT IdUsuario FROM RegistroEntradaActivo WHERE IdSeccion = @IdSeccion";
                SqlCommand cmd = new SqlCommand(sql, connection);
                cmd.Parameters.AddWithValue("@IdSeccion", idSeccion);
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    while (reader != null && reader.Read())
                    {
                        result.Add(DataReaderHelper.GetInt(reader, 0));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Obtenir un Usuario pel seu identificador
        /// </summary>
        /// <param name="idUsuario"></param>
        public Usuario GetUsuario(int idUsuario)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                // The id goes into the SQL text through the helper, so no parameter is added.
                // Build gets a null filter here.
                string sql = SqlHelperUsuario.GetSelectById(idUsuario);
                SqlCommand cmd = new SqlCommand(sql, connection);
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return SqlHelperUsuario.Build(reader,null);
                    }
                }
                // Returns null when no row matches; only the first row is read.
                return null;
            }
        }

        public IList<Usuario> GetAllUsuarios()
        {
            IList<Usuario> result = new List<Usuario>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                string sql = SqlHelperUsuario.GetSelectAll(false);
                SqlCommand cmd = new SqlCommand(sql, connection);
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(SqlHelperUsuario.Build(reader,null));
                    }
                }
                return result;
            }
        }

       
        public void Save(Usuario usuario)
        {
            // A null user is a no-op.
            if (usuario == null) return;
            SqlTransaction tran = null;
            SqlCommand cmd;
            using (SqlConnection connection = GetConnection())
            {
                try
                {
                    connection.Open();
                    // All writes below share this transaction; any exception rolls it back and is
                    // rethrown to the caller.
                    tran = connection.BeginTransaction();

                    //guardar usuari
                    if (usuario.IsNew || usuario.IsModified)
                    {
                        if (usuario.IsNew)
                        {
                            // New ids are the table maximum plus one, read inside the transaction;
                            // for example, a maximum of 41 gives 42.
                            usuario.IdUsuario = GetMaxId("Usuario", "IdUsuario", tran) + 1;
                        }

                        string sql = usuario.IsNew ? SqlHelperUsuario.GetInsert() : SqlHelperUsuario.GetUpdate();

                        cmd = new SqlCommand(sql, tran.Connection, tran);
                        SqlHelperUsuario.SetParametrosCommand(cmd, usuario);

                        // Sections are rewritten only in this branch, so membership changes are
                        // saved only when the user itself is new or modified. They are written
                        // before the user row itself.
                        ActualizarSeccionesUsuario(usuario, tran);

                        cmd.ExecuteNonQuery();
                    }

                    //guardar imatge
                    if (usuario.UsuarioImagen != null)
                    {
                        // The image is saved according to its own flags, whatever the user's flags
                        // are. It takes the user id first, so a new user's image gets the id
                        // assigned above.
                        if (usuario.UsuarioImagen.IsNew || usuario.UsuarioImagen.IsModified)
                        {
                            usuario.UsuarioImagen.IdUsuario = usuario.IdUsuario;

                            string sql = usuario.UsuarioImagen.IsNew ?
                                SqlHelperUsuarioImagen.GetInsert() : SqlHelperUsuarioImagen.GetUpdate();

                            cmd = new SqlCommand(sql, tran.Connection, tran);
                            SqlHelperUsuarioImagen.SetParametrosCommand(cmd, usuario.UsuarioImagen);

                            cmd.ExecuteNonQuery();
                        }
                    }



                    tran.Commit();
                }
                catch (Exception ex)
                {
                    if (tran != null) tran.Rollback();
                    throw ex;
                }
            }
        }


        /// <summary>
        /// The order matters: positions must be read before the rows are deleted, the gaps closed
        /// before deletion, and the next positions computed after it. Example: section 5 holds X at
        /// 0, Y at 1, Z at 2, and Y leaves it. Y's position 1 is read, Z moves from 2 to 1, Y's row
        /// is deleted, and the next position for section 5 becomes 2.
        /// </summary>
        private void ActualizarSeccionesUsuario(Usuario usuario, SqlTransaction sqlTransaction)
        {
            if (usuario == null)
                return;

            //retorna destionos a borrar i la posicio de coda element en la seva seccio
            Dictionary<int, int> posicionSeccionesUsuarioABorrar = GetPosicionesSeccionesUsuarioABorrar(usuario, sqlTransaction);

            //actualitza les posicions que ocupaven els elements a borrar en la secció
            UpdatePosicionesSeccionUsuarios(posicionSeccionesUsuarioABorrar, sqlTransaction);

            DeleteSeccionesUsuario(usuario,sqlTransaction);

            //retorna les propies posicions de cada secció
            Dictionary<int, int> nextPosiciones = GetNextPosicionesUsuarioSeccion(sqlTransaction);

            //inserta noves usuario
            InsertSeccionesUsuario(usuario,nextPosiciones, sqlTransaction);

        }

        /// <summary>
        /// Deletes the user's memberships in sections not listed in usuario.Secciones; with an
        /// empty list, all of the user's memberships are deleted. The ids are joined into the SQL
        /// text with commas rather than passed as parameters.
        /// </summary>
        private void DeleteSeccionesUsuario(Usuario usuario, SqlTransaction sqlTransaction)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("DELETE FROM UsuariosSeccion");
            sql.AppendLine("WHERE IdUsuario = @IdUsuario");

            if (usuario.Secciones.Count > 0)
            {
                var idsSecciones = usuario.Secciones.ToList<int>();
                string idsTags = HelperString.GetElementosListadoSeparados(idsSecciones, ",");
                sql.AppendLine(String.Format("AND IdSeccion NOT IN ({0})", idsTags));
            }

            SqlCommand cmd;
            cmd = new SqlCommand(sql.ToString(), sqlTransaction.Connection, sqlTransaction);
            cmd.Parameters.AddWithValue("@IdUsuario", usuario.IdUsuario);
            cmd.ExecuteNonQuery();            
        }

        /// <summary>
        /// IF NOT EXISTS leaves existing memberships and their positions untouched. A new
        /// membership takes its section's next position, or 0 when the section has no rows yet. The
        /// command is prepared once and rerun with new values for each section.
        /// </summary>
        private void InsertSeccionesUsuario(Usuario usuario, Dictionary<int, int> nextPosiciones, SqlTransaction sqlTransaction)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("IF NOT EXISTS (SELECT IdSeccion FROM UsuariosSeccion");
            sql.AppendLine("               WHERE IdUsuario = @IdUsuario AND IdSeccion = @IdSeccion)");
            sql.AppendLine("INSERT INTO UsuariosSeccion(IdUsuario, IdSeccion, Posicion)");
            sql.AppendLine("       VALUES(@IdUsuario, @IdSeccion, @Posicion)");

            SqlCommand cmd;
            cmd = new SqlCommand(sql.ToString(), sqlTransaction.Connection, sqlTransaction);
            cmd.Parameters.Add("@IdUsuario", System.Data.SqlDbType.Int);
            cmd.Parameters.Add("@IdSeccion", System.Data.SqlDbType.Int);
            cmd.Parameters.Add("@Posicion", System.Data.SqlDbType.Int);
            cmd.Prepare();

            foreach (int idSeccion in usuario.Secciones)
            {
                cmd.Parameters[0].Value = usuario.IdUsuario;
                cmd.Parameters[1].Value = idSeccion;
                // nextPosiciones is not updated inside the loop, which is enough because each
                // section appears at most once per user here.
                cmd.Parameters[2].Value = nextPosiciones.ContainsKey(idSeccion) ? nextPosiciones[idSeccion] : 0;

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Computes MAX(Posicion) + 1 for every section in the table, not just the user's; for
        /// example, positions 0 and 1 in section 3 give 3 → 2. Sections with no rows are absent
        /// from the result.
        /// </summary>
        private Dictionary<int, int> GetNextPosicionesUsuarioSeccion(SqlTransaction sqlTransaction)
        {
            Dictionary<int, int> result = new Dictionary<int, int>();

            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT IdSeccion, MAX(Posicion) + 1");
            sql.AppendLine("FROM UsuariosSeccion");
            sql.AppendLine("GROUP BY IdSeccion");

            SqlCommand cmd;
            cmd = new SqlCommand(sql.ToString(), sqlTransaction.Connection, sqlTransaction);

            using (IDataReader rdr = cmd.ExecuteReader())
            {
                while (rdr != null && rdr.Read())
                {
                    int idSeccion = DataReaderHelper.GetInt(rdr, 0);
                    int posicion = DataReaderHelper.GetInt(rdr, 1);
                    result.Add(idSeccion, posicion);
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the same NOT IN filter as DeleteSeccionesUsuario, so it returns exactly the rows
        /// that will be deleted, keyed by section. Dictionary.Add throws if the user has two rows
        /// in one section.
        /// </summary>
        private Dictionary<int, int> GetPosicionesSeccionesUsuarioABorrar(Usuario usuario, SqlTransaction sqlTransaction)
        {
            Dictionary<int, int> result = new Dictionary<int, int>();

            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT IdSeccion, Posicion");
            sql.AppendLine("FROM UsuariosSeccion");
            sql.AppendLine("WHERE IdUsuario = @IdUsuario");

            if (usuario.Secciones.Count > 0)
            {
                var idsSecciones = usuario.Secciones.ToList<int>();

                string idsUsuarios = HelperString.GetElementosListadoSeparados(idsSecciones, ",");
                sql.AppendLine(String.Format("AND IdSeccion NOT IN ({0})", idsUsuarios));
            }

            SqlCommand cmd;
            cmd = new SqlCommand(sql.ToString(), sqlTransaction.Connection, sqlTransaction);
            cmd.Parameters.AddWithValue("@IdUsuario", usuario.IdUsuario);

            using (IDataReader rdr = cmd.ExecuteReader())
            {
                while (rdr != null && rdr.Read())
                {
                    int idSeccion = DataReaderHelper.GetInt(rdr, 0);
                    int posicion = DataReaderHelper.GetInt(rdr, 1);
                    result.Add(idSeccion, posicion);
                }
            }

            return result;
        }

        /// <summary>
        /// For each dropped membership, every row in that section after its position moves up by
        /// one, keeping the positions contiguous.
        /// </summary>
        private void UpdatePosicionesSeccionUsuarios(Dictionary<int, int> posicionSeccionesUsuarioABorrar, SqlTransaction sqlTransaction)
        {
            if (posicionSeccionesUsuarioABorrar.Count == 0) return;

            StringBuilder sql = new StringBuilder();
            sql.AppendLine("UPDATE UsuariosSeccion");
            sql.AppendLine("SET Posicion = Posicion - 1");
            sql.AppendLine("WHERE IdSeccion = @IdSeccion AND Posicion > @Posicion");

            SqlCommand cmd;
            cmd = new SqlCommand(sql.ToString(), sqlTransaction.Connection, sqlTransaction);
            cmd.Parameters.Add("@IdSeccion", System.Data.SqlDbType.Int);
            cmd.Parameters.Add("@Posicion", System.Data.SqlDbType.Int);
            cmd.Prepare();

            foreach (int idSeccion in posicionSeccionesUsuarioABorrar.Keys)
            {
                // Index 1 is @Posicion and index 0 is @IdSeccion, following the order of the Add
                // calls above.
                cmd.Parameters[1].Value = posicionSeccionesUsuarioABorrar[idSeccion];

                cmd.Parameters[0].Value = idSeccion;
                cmd.ExecuteNonQuery();
            }
        }
       
        /// <summary>
        /// Comprova si l'usuari que s'esborrar te documents associats
        /// </summary>
        /// <param name="idUsuario"></param>
        public bool ExistenDocumentosAsociadosUsuario(int idUsuario)
        {
            bool existe = false;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                string sql = "SELECT COUNT(IdUsuario) FROM Documento WHERE IdUsuario=@IdUsuario";
                SqlCommand cmd = new SqlCommand(sql, connection);
                cmd.Parameters.AddWithValue("@IdUsuario", idUsuario);
                // COUNT always yields one row; its value is parsed through its string form.
                object result = cmd.ExecuteScalar();

                if (result != null)
                {
                    existe = int.Parse(result.ToString()) > 0;
                }
            }
            return existe;
        }

        /// <summary>
        /// Elimina un usuari
        /// </summary>
        /// <param name="idUsuario"></param>
        public void DeleteUsuario(int idUsuario)
        {
            SqlTransaction tran = null;

            using (SqlConnection connection = GetConnection())
            {
                try
                {
                    connection.Open();

                    // The user, image and membership deletes commit or roll back together. The
                    // positions of the other users in the affected sections are not shifted here.
                    tran = connection.BeginTransaction();

                    string sql = "DELETE FROM Usuario WHERE IdUsuario=@IdUsuario";
                    SqlCommand cmd = new SqlCommand(sql, connection, tran);
                    cmd.Parameters.AddWithValue("@IdUsuario", idUsuario);
                    cmd.ExecuteNonQuery();

                    sql = "DELETE FROM UsuarioImagen WHERE IdUsuario=@IdUsuario";
                    cmd = new SqlCommand(sql, connection, tran);
                    cmd.Parameters.AddWithValue("@IdUsuario", idUsuario);
                    cmd.ExecuteNonQuery();

                    sql = "DELETE FROM UsuariosSeccion WHERE IdUsuario = @IdUsuario";
                    cmd = new SqlCommand(sql, connection, tran);
                    cmd.Parameters.AddWithValue("@IdUsuario", idUsuario);
                    cmd.ExecuteNonQuery();

                    tran.Commit();
                }
                catch (Exception ex)
                {
                    if (tran != null)
                        tran.Rollback();

                    throw ex;
                }
            }
        }

        public int GetIdUsuarioFromPasswordRegistro(string password)
        {
            // Returns -1 for a null or empty password and also when no user matches.
            if (string.IsNullOrEmpty(password))
                return -1;

            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                // TOP(1) without ORDER BY returns an arbitrary user if several share the password.
                string sql = "SELECT TOP(1) IdUsuario FROM Usuario WHERE PasswordRegistro= @password";
                SqlCommand cmd = new SqlCommand(sql, connection);
                cmd.Parameters.AddWithValue("@password", password);
                object result = cmd.ExecuteScalar();

                if (result == null || result == DBNull.Value)
                    return -1;

                // The direct cast assumes the column comes back as int.
                return (int)result;
            }
        }

        public bool IsCodigoUsuarioAsignado(int idUsuario, int codigo)
        {
            bool existe = false;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT COUNT(IdUsuario)");
                sql.AppendLine("FROM Usuario");
                // Excludes the user's own row, so a user keeping its current code is not reported.
                // For example, user 7 with code 100 checking 100 gets true only if another user
                // also has 100.
                sql.AppendLine("WHERE Codigo=@Codigo AND IdUsuario!=@IdUsuario");

                SqlCommand cmd = new SqlCommand(sql.ToString(), connection);
                cmd.Parameters.AddWithValue("@IdUsuario", idUsuario);
                cmd.Parameters.AddWithValue("@Codigo", codigo);
                object result = cmd.ExecuteScalar();

                if (result != null)
                {
                    existe = int.Parse(result.ToString()) > 0;
                }
            }
            return existe;
        }

        public int GetNextCodigoUsuario()
        {
            int siguiente = 0;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                // IsNull makes an empty table, or one where every code is NULL, yield 1. The value
                // is read outside any transaction.
                SqlCommand cmd = new SqlCommand("SELECT IsNull(Max(Codigo),0) + 1 FROM Usuario", connection);
                object result = cmd.ExecuteScalar();
                if (result != null)
                {
                    siguiente = int.Parse(result.ToString());
                }
            }
            return siguiente;
        }

        #endregion


        #region Usuario Imagen

        public UsuarioImagen GetUsuarioImagen(int idUsuario)
        {
            UsuarioImagen usuarioImagen = null;

            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                // GetSelect(true) is given @IdUsuario below; only the first row is used, and null
                // is returned when there is none.
                string sql = SqlHelperUsuarioImagen.GetSelect(true);
                SqlCommand cmd = new SqlCommand(sql, connection);
                cmd.Parameters.AddWithValue("@IdUsuario", idUsuario);

                using (IDataReader rdr = cmd.ExecuteReader())
                {
                    if (rdr != null && rdr.Read())
                    {
                        usuarioImagen = SqlHelperUsuarioImagen.Build(rdr);
                    }
                }
            }

            return usuarioImagen;
        }

        public IList<UsuarioImagen> GetUsuariosImagen()
        {
            List<UsuarioImagen> list = new List<UsuarioImagen>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT i.IdUsuario, i.Imagen");
                sql.AppendLine("FROM UsuarioImagen i");
                sql.AppendLine("INNER JOIN Usuario u ON u.IdUsuario = i.IdUsuario");
                // Only images of users whose IsDescatalogado is false or NULL are returned.
                sql.AppendLine("WHERE IsNull(u.IsDescatalogado,'False')='False'");
                SqlCommand cmd = new SqlCommand(sql.ToString(), connection);

                using (IDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr != null && rdr.Read())
                    {
                        list.Add(SqlHelperUsuarioImagen.Build(rdr));
                    }
                }
            }

            return list;
        }

        public void DeleteUsuarioImagen(int idUsuario)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                SqlCommand cmd = new SqlCommand("DELETE FROM UsuarioImagen WHERE IdUsuario=@IdUsuario", connection);
                cmd.Parameters.AddWithValue("@IdUsuario", idUsuario);
                cmd.ExecuteNonQuery();
            }
        }

        #endregion
      

        public bool IsListaVendedoresDirty(long oldAnchor)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                // The three change-tracking counts are read in one transaction. Usuario,
                // UsuarioImagen and UsuariosSeccion are checked in that order, and the method
                // returns true at the first with changes after oldAnchor.
                using (SqlTransaction transaction = connection.BeginTransaction())
                {
                    StringBuilder sql = new StringBuilder();
                    sql.AppendLine(" SELECT COUNT(CT.IdUsuario) FROM CHANGETABLE(CHANGES dbo.Usuario, @OldAnchor) CT ");
                    SqlCommand cmd = new SqlCommand(sql.ToString(), connection, transaction);
                    cmd.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                    object result = cmd.ExecuteScalar();
                    // COUNT returns an int, so the cast holds whenever a value comes back.
                    if ((result != null) && (result != DBNull.Value) && ((int)result) > 0)
                    {
                        return true;
                    }

                    sql = new StringBuilder();
                    sql.AppendLine(" SELECT COUNT(CT.IdUsuario) FROM CHANGETABLE(CHANGES dbo.UsuarioImagen, @OldAnchor) CT ");
                    cmd = new SqlCommand(sql.ToString(), connection, transaction);
                    cmd.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                    result = cmd.ExecuteScalar();
                    if ((result != null) && (result != DBNull.Value) && ((int)result) > 0)
                    {
                        return true;
                    }

                    sql = new StringBuilder();
                    sql.AppendLine(" SELECT COUNT(CT.IdUsuario) FROM CHANGETABLE(CHANGES dbo.UsuariosSeccion, @OldAnchor) CT ");
                    cmd = new SqlCommand(sql.ToString(), connection, transaction);
                    cmd.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                    result = cmd.ExecuteScalar();
                    if ((result != null) && (result != DBNull.Value) && ((int)result) > 0)
                    {
                        return true;
                    }


                }
                return false;
            }
        }

        public bool HasUsuarioDocumentosNoFinalizados(int idUsuario)
        {
            bool existe = false;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT COUNT(IdDocumento)");
                sql.AppendLine("FROM Documento");
                // Rows whose IsFinalizado is NULL do not match = 'False' and so are not counted.
                sql.AppendLine("WHERE IsFinalizado='False' AND IdUsuario=@IdUsuario");

                SqlCommand cmd = new SqlCommand(sql.ToString(), connection);
                cmd.Parameters.AddWithValue("@IdUsuario", idUsuario);
                object result = cmd.ExecuteScalar();

                if (result != null)
                {
                    existe = int.Parse(result.ToString()) > 0;
                }
            }
            return existe;
        }


        public List<int> GetIdUsuariosSeccion(int idSeccion)
        {
            List<int> result = new List<int>();

            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                // Ordered by Posicion; GetUsuariosSeccionOrdenados uses this order when presence
                // control is off.
                string sql = "SELECT IdUsuario FROM UsuariosSeccion WHERE IdSeccion = @IdSeccion ORDER BY Posicion";
                SqlCommand cmd = new SqlCommand(sql, connection);
                cmd.Parameters.AddWithValue("@IdSeccion", idSeccion);


                using (IDataReader reader = cmd.ExecuteReader())
                {
                    while (reader != null && reader.Read())
                    {
                        result.Add(DataReaderHelper.GetInt(reader, 0));
                    }
                }
            }

            return result;
        }

        public bool IsUsuarioAsignadoSeccion(int idUsuario, int idSeccion)
        {
            bool result = false;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT COUNT(IdUsuario) FROM UsuariosSeccion ");
                sql.AppendLine("WHERE IdSeccion = @IdSeccion AND IdUsuario = @IdUsuario");

                SqlCommand cmd = new SqlCommand(sql.ToString(), connection);
                cmd.Parameters.AddWithValue("@IdSeccion", idSeccion);
                cmd.Parameters.AddWithValue("@IdUsuario", idUsuario);
                object queryResult = cmd.ExecuteScalar();

                if (queryResult != null)
                {
                    // True when at least one membership row exists for that user and section.
                    result = int.Parse(queryResult.ToString()) > 0;
                }
            }

            return result;
        }

        public bool IsUsuariosSeccionDirty(long oldAnchor)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT COUNT(CT.IdUsuario) FROM CHANGETABLE(CHANGES dbo.UsuariosSeccion, @OldAnchor) CT");

                SqlCommand cmd = new SqlCommand(sql.ToString(), connection);
                cmd.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                // Repeats the UsuariosSeccion check from IsListaVendedoresDirty on its own,
                // without a transaction, reading the count through ScalarHelper.GetInt.
                return ScalarHelper.GetInt(cmd.ExecuteScalar()) > 0;
            }
        }


    }
}
