/*
 * Keeps a running order number per lote in the Lote table, one row per lote holding its Orden.
 * GetNextOrden reads the stored value and returns the next one, creating a row at 0 for an unknown
 * lote. SetOrden writes a value back, updating or inserting as needed. Each public call opens its
 * own connection from GetConnection and hands it to the private helpers, which each run one
 * parameterised statement on it.
 */
using System;
using System.Data.SqlClient;
using DRADEVO.Base;

namespace DRADEVO.DataService
{
    public class DataServiceLote : DataServiceShared, IDataServiceLote
    {
        /// <summary>
        /// Consulta el orden actual de un lote y lo devuelve incrementado en 1
        /// </summary>
        public int GetNextOrden(string lote, bool isOnLine)
        {
            using (var connection = GetConnection(isOnLine))
            {
                connection.Open();
                int orden = GetOrden(lote, connection);
                // -1 means the lote has no row, so a row is stored at 0 and the first number
                // handed out is 1. For a stored 4 the result is 5, but nothing is written, so the
                // stored value only advances when the caller saves it through SetOrden.
                if (orden == -1)
                {
                    InsertRecord(lote, 0, connection);
                    return 1;
                }
                return orden + 1;
            }
        }

        /// <summary>
        /// Guarda el orden de un lote
        /// </summary>
        public void SetOrden(string lote, int orden, bool isOnLine)
        {
            using (var connection = GetConnection(isOnLine))
            {
                connection.Open();
                // Updates when the row exists and inserts otherwise, so a new lote needs no
                // earlier GetNextOrden.
                if (ExistsRecord(lote, connection))
                {
                    UpdateRecord(lote, orden, connection);
                }
                else
                {
                    InsertRecord(lote, orden, connection);
                }
            }
        }

        private int GetOrden(string lote, SqlConnection connection)
        {
            const string sql = "SELECT L.Orden FROM Lote L WHERE L.Lote=@lote";
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@lote", lote);
                var result = command.ExecuteScalar();
                // ExecuteScalar gives null when no row matches and DBNull when Orden is NULL, and
                // both map to -1. The unboxing cast needs the column to come back as an int.
                if (result == DBNull.Value || result == null) return -1;
                return (int)result;
            }
        }

        private bool ExistsRecord(string lote, SqlConnection connection)
        {
            const string sql = "SELECT L.Lote FROM Lote L WHERE L.Lote=@lote";
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@lote", lote);
                var result = command.ExecuteScalar();
                return !(result == DBNull.Value || result == null);
            }
        }

        private void UpdateRecord(string lote, int orden, SqlConnection connection)
        {
            const string sql = "UPDATE Lote SET Orden=@orden WHERE Lote=@lote";
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@lote", ParamsHelper.GetStringOrDBNull(lote));
                command.Parameters.AddWithValue("@orden", orden);
                command.ExecuteNonQuery();
            }
        }

        private void InsertRecord(string lote, int orden, SqlConnection connection)
        {
            const string sql = "INSERT INTO Lote (Lote,Orden) VALUES (@lote, @orden)";
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@lote", ParamsHelper.GetStringOrDBNull(lote));
                command.Parameters.AddWithValue("@orden", orden);
                command.ExecuteNonQuery();
            }
        }
    }
}
