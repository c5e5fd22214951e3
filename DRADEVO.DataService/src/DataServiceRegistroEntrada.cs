/*
 * Tracks which users are currently inside a section and keeps a history of every visit, using two
 * tables. RegistroEntradaActivo holds the open entry per user, and RegistrarEntrada refuses to add
 * a second one. RegistroEntrada holds each visit with its entry time, exit time and minutes spent.
 * RegistrarEntrada writes one row to each table, linked by a new Guid; RegistrarSalida finds the
 * open row, closes the matching history row, then deletes the open row. Each public method opens
 * its own connection through GetConnection with the isOnLine flag, and UpdateRegistroEntrada and
 * DeleteRegistrosEntrada wrap their statements in a transaction.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Entities;
using DRADEVO.Base;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace DRADEVO.DataService
{
    public class DataServiceRegistroEntrada: DataServiceShared, IDataServiceRegistroEntrada
    {
        /// <summary>
        /// Returns EXISTE_ENTRADA_ACTIVA and writes nothing when the user already has an active
        /// row; otherwise it inserts both rows and returns REGISTRADO.
        /// </summary>
        public TipoErrorRegistro RegistrarEntrada(int idUsuario, int idSeccion, bool isOnLine)
        {
            // This lookup runs on its own connection, opened and closed before the connection used
            // for the inserts below.
            RegistroEntradaActivo rEntradaActivo = GetRegistroEntradaActivo(idUsuario, isOnLine);

            if (rEntradaActivo != null)
                return TipoErrorRegistro.EXISTE_ENTRADA_ACTIVA;

            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();

                // The active row goes first because it generates the Guid that the history row
                // reuses as its key. RegistrarSalida later follows that Guid from the active row
                // to the history row.
                Guid idRegistroEntrada = InsertRegistroEntradaActivo(idUsuario, idSeccion, connection);
                // FechaEntrada is set inside InsertRegistroEntrada from DateTime.Now, the local
                // clock of this process.
                InsertRegistroEntrada(idUsuario, idRegistroEntrada, idSeccion, connection);
            }

            return TipoErrorRegistro.REGISTRADO;
        }

        /// <summary>
        /// Returns NO_EXISTE_ENTRADA_ACTIVA when the user has no active row. Otherwise it returns
        /// REGISTRADO, even when the linked history row could not be found.
        /// </summary>
        public TipoErrorRegistro RegistrarSalida(int idUsuario, bool isOnLine)
        {
            RegistroEntradaActivo rEntradaActivo = GetRegistroEntradaActivo(idUsuario, isOnLine);

            if (rEntradaActivo == null)
                return TipoErrorRegistro.NO_EXISTE_ENTRADA_ACTIVA;

            // The history row is looked up by the Guid stored in the active row. When it is
            // missing, only the active row is deleted further down.
            RegistroEntrada registroEntrada = GetRegistroEntradaById(rEntradaActivo.IdRegistroEntrada, isOnLine);

            if (registroEntrada != null)
            {
                registroEntrada.FechaSalida = DateTime.Now;
                // TiempoTotal is in whole minutes, truncated by the cast and raised to at least 1.
                // For example, 10:00:00 to 10:00:40 is 0.67 minutes, which casts to 0 and is
                // stored as 1; 10:00:00 to 11:30:50 is 90.83 minutes, stored as 90.
                var ticks = (registroEntrada.FechaSalida - registroEntrada.FechaEntrada).Ticks;
                registroEntrada.TiempoTotal = Math.Max(1, (long)TimeSpan.FromTicks(ticks).TotalMinutes);
            }

            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();

                //Actualizar la tabla RegistroEntrada
                if (registroEntrada != null)
                {
                    // The history row is updated before the active row is deleted on the same
                    // connection.
                    FinalizarRegistroEntrada(registroEntrada, connection);
                }

                //Eliminar de la tabla RegistroEntradaActivo
                DeleteRegistroEntradaActivo(idUsuario, connection);
            }

            return TipoErrorRegistro.REGISTRADO;
        }

        /// <summary>
        /// Creates the Guid on the client so that the caller can use the same value as the key of
        /// the history row. The caller must pass an already opened connection.
        /// </summary>
        private Guid InsertRegistroEntradaActivo(int idUsuario, int idSeccion, SqlConnection connection)
        {
            Guid idRegistroEntrada = Guid.NewGuid();
            StringBuilder strbSelect = new StringBuilder();
            strbSelect.AppendLine("INSERT INTO RegistroEntradaActivo (IdUsuario, IdRegistroEntrada, IdSeccion) ");
            strbSelect.AppendLine("VALUES (@IdUsuario, @IdRegistroEntrada, @IdSeccion)");

            SqlCommand command = new SqlCommand(strbSelect.ToString(), connection);
            command.Parameters.AddWithValue("@IdUsuario", idUsuario);
            command.Parameters.AddWithValue("@IdRegistroEntrada", idRegistroEntrada);
            command.Parameters.AddWithValue("@IdSeccion", idSeccion);

            command.ExecuteNonQuery();

            return idRegistroEntrada;
        }

        /// <summary>
        /// Matches on the user only, so it removes every active row of that user, whichever entry
        /// each one points to.
        /// </summary>
        private void DeleteRegistroEntradaActivo(int idUsuario, SqlConnection connection)
        {
            string sqlStr = "DELETE FROM RegistroEntradaActivo WHERE IdUsuario = @IdUsuario";
            SqlCommand command = new SqlCommand(sqlStr, connection);
            command.Parameters.AddWithValue("@IdUsuario", idUsuario);

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Only the entry data is written here. FechaSalida and TiempoTotal are filled in later by
        /// FinalizarRegistroEntrada or UpdateRegistroEntrada, and DeleteRegistrosEntrada treats
        /// rows whose FechaSalida is NULL as still open.
        /// </summary>
        private void InsertRegistroEntrada(int idUsuario, Guid idRegistroEntrada, int idSeccion, SqlConnection connection)
        {
            StringBuilder strbSelect = new StringBuilder();
            strbSelect.AppendLine("INSERT INTO RegistroEntrada (IdRegistroEntrada, IdUsuario, FechaEntrada, IdSeccion ) ");
            strbSelect.AppendLine("VALUES ( @IdRegistroEntrada, @IdUsuario, @FechaEntrada, @IdSeccion )");

            SqlCommand command = new SqlCommand(strbSelect.ToString(), connection);
            command.Parameters.AddWithValue("@IdRegistroEntrada", idRegistroEntrada);
            command.Parameters.AddWithValue("@IdUsuario", idUsuario);
            command.Parameters.AddWithValue("@FechaEntrada", DateTime.Now);
            command.Parameters.AddWithValue("@IdSeccion", idSeccion);

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Writes only the exit time and minutes, keyed by IdRegistroEntrada, and leaves the entry
        /// time, user and section as they are.
        /// </summary>
        private void FinalizarRegistroEntrada(RegistroEntrada registro, SqlConnection connection)
        {
            StringBuilder strbSelect = new StringBuilder();
            strbSelect.AppendLine("UPDATE RegistroEntrada SET FechaSalida= @FechaSalida, TiempoTotal =@TiempoTotal ");
            strbSelect.AppendLine("WHERE IdRegistroEntrada = @IdRegistroEntrada");

            SqlCommand command = new SqlCommand(strbSelect.ToString(), connection);
            command.Parameters.AddWithValue("@IdRegistroEntrada", registro.IdRegistroEntrada);
            command.Parameters.AddWithValue("@FechaSalida", registro.FechaSalida);
            command.Parameters.AddWithValue("@TiempoTotal", registro.TiempoTotal);

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Builds the entity from the first matching row through SqlHelperRegistroEntrada, and
        /// returns null when no row matches the Guid.
        /// </summary>
        public RegistroEntrada GetRegistroEntradaById(Guid idRegistroEntrada, bool isOnLine)
        {
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();

                string strSelect = SqlHelperRegistroEntrada.GetSelectRegistroEntradaById();

                SqlCommand command = new SqlCommand(strSelect, connection);
                command.Parameters.AddWithValue("@IdRegistroEntrada", idRegistroEntrada);
               

                using (IDataReader dr = command.ExecuteReader())
                {
                    if (dr != null && dr.Read())
                    {
                        return SqlHelperRegistroEntrada.BuildRegistroEntrada(dr);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads only the first active row of the user and returns null when there is none, which
        /// is how both RegistrarEntrada and RegistrarSalida decide whether an entry is open.
        /// </summary>
        public RegistroEntradaActivo GetRegistroEntradaActivo(int idUsuario, bool isOnLine)
        {
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();

                StringBuilder strbSelect = new StringBuilder();
                strbSelect.AppendLine("SELECT IdRegistroEntrada, IdSeccion FROM RegistroEntradaActivo");
                strbSelect.AppendLine("WHERE IdUsuario = @IdUsuario");

                SqlCommand command = new SqlCommand(strbSelect.ToString(), connection);
                command.Parameters.AddWithValue("@IdUsuario", idUsuario);

                using (IDataReader dr = command.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        RegistroEntradaActivo registroEntradaActivo = new RegistroEntradaActivo();
                        registroEntradaActivo.IdUsuario = idUsuario;
                        // The columns are read by ordinal, so the SELECT above must keep
                        // IdRegistroEntrada first and IdSeccion second.
                        registroEntradaActivo.IdRegistroEntrada = DataReaderHelper.GetGuid(dr, 0);
                        registroEntradaActivo.IdSeccion = DataReaderHelper.GetInt(dr, 1);

                        registroEntradaActivo.ClearState();

                        return registroEntradaActivo;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the ids of users who have an active row in the given section, or an empty list
        /// when there are none.
        /// </summary>
        public List<int> GetIdsUsuariosRegistrados(int idSeccion, bool isOnLine)
        {
            List<int> idUsuarios = new List<int>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();

                string strSelect = "SELECT IdUsuario FROM RegistroEntradaActivo WHERE IdSeccion = @IdSeccion";

                SqlCommand command = new SqlCommand(strSelect, connection);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);

                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        idUsuarios.Add(DataReaderHelper.GetInt(dr, 0));
                    }
                }
            }
            return idUsuarios;
        }

        /// <summary>
        /// Returns every active row, whatever its user or section; the list is empty rather than
        /// null when the table has no rows.
        /// </summary>
        public List<RegistroEntradaActivo> GetRegistroEntradaActivos(bool isOnLine)
        {
            List<RegistroEntradaActivo> lstRegistrosEntradaActivos = new List<RegistroEntradaActivo>();

            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();

                string strSelect = SqlHelperRegistroEntrada.GetSelectRegistroEntradaActivos();

                SqlCommand command = new SqlCommand(strSelect, connection);
             

                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        lstRegistrosEntradaActivos.Add(SqlHelperRegistroEntrada.BuildRegistroEntradaActivo(dr));
                    }
                }
            }

            return lstRegistrosEntradaActivos;
        }

        public IList<RegistroEntrada> GetRegistrosEntrada(int idUsuario, int maxRegistros, bool isOnLine)
        {
            List<RegistroEntrada> lstRegistrosEntrada = new List<RegistroEntrada>();

            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();

                // The user id is passed to the SQL builder and is also bound below as @IdUsuario,
                // while maxRegistros goes only to the builder.
                string strSelect = SqlHelperRegistroEntrada.GetSelectRegistroEntrada(idUsuario, maxRegistros);

                SqlCommand command = new SqlCommand(strSelect, connection);
                command.Parameters.AddWithValue("@IdUsuario", idUsuario);

                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        lstRegistrosEntrada.Add(SqlHelperRegistroEntrada.BuildRegistroEntrada(dr));
                    }
                }
            }

            return lstRegistrosEntrada;
        }

        /// <summary>
        /// A null argument is ignored. Otherwise the history row is updated and, when an exit time
        /// is present, the matching active row is removed, both in one transaction so that a
        /// failure undoes both.
        /// </summary>
        public void UpdateRegistroEntrada(RegistroEntrada registroEntrada, bool isOnLine)
        {
            if (registroEntrada == null)
                return;

            SqlTransaction transaction = null;
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                try
                {
                    connection.Open();
                    transaction = connection.BeginTransaction();

                    string strSelect = SqlHelperRegistroEntrada.GetUpdate();

                    SqlCommand command = new SqlCommand(strSelect, connection, transaction);

                    SqlHelperRegistroEntrada.SetParametrosCommandRegistroEntrada(command, registroEntrada);
                    command.ExecuteNonQuery();

                    //Si la fecha de salida no es nula, eliminamos el registro de entrada activo.
                    if (registroEntrada.FechaSalida != DateTime.MinValue)
                    {
                        // The delete matches both the user and IdRegistroEntrada, so an active row
                        // that belongs to a different entry of the same user is kept.
                        StringBuilder strB = new StringBuilder();
                        strB.AppendLine("IF EXISTS (SELECT IdRegistroEntrada  FROM RegistroEntradaActivo");
                        strB.AppendLine("           WHERE IdUsuario=@IdUsuario AND IdRegistroEntrada=@IdRegistroEntrada)");
                        strB.AppendLine("DELETE FROM RegistroEntradaActivo");
                        strB.AppendLine("WHERE IdUsuario=@IdUsuario AND IdRegistroEntrada=@IdRegistroEntrada");

                        command = new SqlCommand(strB.ToString(), connection, transaction);

                        // The parameters are typed explicitly and their values are set by index,
                        // so the order of the Add calls must match indices 0 and 1.
                        command.Parameters.Add(new SqlParameter("@IdUsuario", SqlDbType.Int));
                        command.Parameters[0].Value = registroEntrada.IdUsuario;
                        command.Parameters.Add(new SqlParameter("@IdRegistroEntrada", SqlDbType.UniqueIdentifier));
                        command.Parameters[1].Value = registroEntrada.IdRegistroEntrada;

                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch (Exception e)
                {
                    // transaction is still null when Open or BeginTransaction failed, so rollback
                    // is attempted only once a transaction was started; the exception is then
                    // thrown again to the caller.
                    if (transaction != null)
                        transaction.Rollback();
                    throw e;
                }
            }
        }

        /// <summary>
        /// COUNT returns a single value, which is parsed through its string form; the result is
        /// true when at least one active row exists in any section.
        /// </summary>
        public bool ExistenRegistrosActivos(bool isOnLine)
        {
            bool existRegActivo = false;

            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();

                string strSelect = "SELECT COUNT(IdUsuario) FROM RegistroEntradaActivo";

                SqlCommand command = new SqlCommand(strSelect, connection);

                object objResult = command.ExecuteScalar();

                if (objResult != null)
                {
                    existRegActivo = int.Parse(objResult.ToString()) > 0;
                }
            }

            return existRegActivo;
        }

        /// <summary>
        /// Clears all active rows and deletes the history rows that have no exit time, both in one
        /// transaction. Visits that already have a FechaSalida are kept.
        /// </summary>
        public void DeleteRegistrosEntrada(bool isOnLine)
        {
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                SqlTransaction transaction = null;

                try
                {
                    connection.Open();
                    transaction = connection.BeginTransaction();

                    SqlCommand command = new SqlCommand("DELETE FROM RegistroEntradaActivo", connection, transaction);

                    command.ExecuteNonQuery();

                    command = new SqlCommand("DELETE FROM RegistroEntrada WHERE FechaSalida is NULL", connection, transaction);

                    command.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // SqlTransaction.Connection becomes null once the transaction has completed,
                    // so rollback is skipped in that case.
                    if (transaction != null && transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }

                    throw ex;
                }
            }
        }

        /// <summary>
        /// Uses SQL Server change tracking, which must be enabled on RegistroEntradaActivo, to
        /// count the rows changed since version oldAnchor. For example, with oldAnchor 120 and two
        /// rows inserted after that version, the count is 2 and the result is true.
        /// </summary>
        public bool IsRegistroEntradaActivosDirty(long oldAnchor, bool isOnLine)
        {
            bool isDirty = false;
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();

                StringBuilder strSelect = new StringBuilder();
                strSelect.AppendLine("SELECT COUNT(REA.IdUsuario) FROM CHANGETABLE(CHANGES dbo.RegistroEntradaActivo, @OldAnchor) REA");

                SqlCommand command = new SqlCommand(strSelect.ToString(), connection);
                command.Parameters.AddWithValue("@OldAnchor", oldAnchor);

                object obj = command.ExecuteScalar();

                // COUNT yields an int, which matches the direct cast; a null or DBNull result
                // counts as not dirty.
                isDirty = (obj != null && obj != DBNull.Value && (int)obj > 0);
            }

            return isDirty;
        }
    }
}
