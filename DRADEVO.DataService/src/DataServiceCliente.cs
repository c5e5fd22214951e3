/*
 * Reads, searches, saves and deletes rows of the Cliente table, and proposes the next free client
 * code, using the connection and id helpers inherited from DataServiceLocal. Each public method
 * opens its own connection from GetConnection and closes it in a using block, so no connection or
 * transaction is shared between calls. The four search methods build the same SELECT shape, with
 * an optional TOP and an optional case-insensitive LIKE filter, and turn each row into a Cliente
 * through SqlHelperCliente.Build. Save puts the id calculation and the insert or update in one
 * transaction, while GetNextCodigoCliente combines a max-id read with ExisteCodigoCliente.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public class DataServiceCliente : DataServiceLocal, IDataServiceCliente
    {

        #region GET

        public Cliente GetCliente(int idCliente)
        {
            Cliente cliente = null;

            using (SqlConnection cnx = GetConnection())
            {
                cnx.Open();

                SqlCommand cmd = new SqlCommand(SqlHelperCliente.GetSelect(idCliente), cnx);

                cmd.Parameters.AddWithValue("@IdCliente", idCliente);

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    if (dr != null && dr.Read())
                    {
                        cliente = SqlHelperCliente.Build(dr);
                    }
                }
            }

            return cliente;
        }

        /// <summary>
        /// Returns clients whose NIF starts with nif, ignoring case, ordered by NIF. With a null or
        /// empty nif no WHERE clause is written and the whole table is read; top limits the row
        /// count only when it is nonzero, so top = 0 means no limit.
        /// </summary>
        public List<Cliente> GetClienteByNIF(String nif, int top)
        {
            List<Cliente> result = new List<Cliente>();


            using (SqlConnection cnx = GetConnection())
            {
                cnx.Open();

                DataMap dataMap = SqlHelperCliente.GetDataMap();
                StringBuilder sqlSelect = new StringBuilder();

                // Any nonzero top is written straight into TOP; for example top = 10 gives "SELECT
                // TOP(10) <fields> FROM Cliente C".
                if (top != 0)
                {
                    sqlSelect.AppendLine(string.Format("SELECT TOP({0}) {1} FROM Cliente C", top.ToString(), dataMap.GetSelectFields("C")));
                }
                else
                {
                    sqlSelect.AppendLine(string.Format("SELECT {0} FROM Cliente C", dataMap.GetSelectFields("C")));
                }

                if (!String.IsNullOrEmpty(nif))
                {
                    // Both sides are lowercased so the prefix match ignores case: a nif of "b12"
                    // matches a stored "B12345678".
                    sqlSelect.AppendLine("WHERE Lower(C.NIF) LIKE Lower(@NIF)+'%'");
                }

                sqlSelect.AppendLine("ORDER BY C.NIF");

                SqlCommand cmd = new SqlCommand(sqlSelect.ToString(), cnx);
                
                // The parameter is added only when the WHERE clause above refers to it; it is then
                // the only parameter, which is why its value is set through index 0.
                if (!String.IsNullOrEmpty(nif))
                {
                    cmd.Parameters.Add(new SqlParameter("@NIF", SqlDbType.NVarChar, 35));
                    cmd.Parameters[0].Value = ParamsHelper.GetStringOrDBNull(nif);
                }

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        result.Add(SqlHelperCliente.Build(dr));
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Same query shape as GetClienteByNIF, but on Nombre, and the match rule depends on the
        /// length of nombre.
        /// </summary>
        public List<Cliente> GetClienteByNombre(string nombre, int top)
        {
            List<Cliente> result = new List<Cliente>();


            using (SqlConnection cnx = GetConnection())
            {
                cnx.Open();

                DataMap dataMap = SqlHelperCliente.GetDataMap();
                StringBuilder sqlSelect = new StringBuilder();

                if (top != 0)
                {
                    sqlSelect.AppendLine(string.Format("SELECT TOP({0}) {1} FROM Cliente C", top.ToString(), dataMap.GetSelectFields("C")));
                }
                else
                {
                    sqlSelect.AppendLine(string.Format("SELECT {0} FROM Cliente C", dataMap.GetSelectFields("C")));
                }

                if (!String.IsNullOrEmpty(nombre))
                {
                    // A single character matches only names that start with it, while longer text
                    // matches anywhere in the name: "r" finds "Ramon" but not "Maria", whereas
                    // "ar" finds "Maria".
                    if(nombre.Length == 1)
                    {
                        sqlSelect.AppendLine("WHERE Lower(C.Nombre) LIKE Lower(@Nombre)+'%'");
                    }
                    else
                    {
                        sqlSelect.AppendLine("WHERE Lower(C.Nombre) LIKE '%'+Lower(@Nombre)+'%'");
                    }
                    
                }

                sqlSelect.AppendLine("ORDER BY C.Nombre");

                SqlCommand cmd = new SqlCommand(sqlSelect.ToString(), cnx);

                if (!String.IsNullOrEmpty(nombre))
                {
                    cmd.Parameters.Add(new SqlParameter("@Nombre", SqlDbType.NVarChar, 255));
                    cmd.Parameters[0].Value = ParamsHelper.GetStringOrDBNull(nombre);
                }

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        result.Add(SqlHelperCliente.Build(dr));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Prefix search on Telefono with the same TOP and empty-filter rules as GetClienteByNIF; a
        /// telefono of "91" returns numbers beginning with 91.
        /// </summary>
        public List<Cliente> GetClienteByTelefono(string telefono, int top)
        {
            List<Cliente> result = new List<Cliente>();


            using (SqlConnection cnx = GetConnection())
            {
                cnx.Open();

                DataMap dataMap = SqlHelperCliente.GetDataMap();
                StringBuilder sqlSelect = new StringBuilder();

                if (top != 0)
                {
                    sqlSelect.AppendLine(string.Format("SELECT TOP({0}) {1} FROM Cliente C", top.ToString(), dataMap.GetSelectFields("C")));
                }
                else
                {
                    sqlSelect.AppendLine(string.Format("SELECT {0} FROM Cliente C", dataMap.GetSelectFields("C")));
                }

                if (!String.IsNullOrEmpty(telefono))
                {
                    sqlSelect.AppendLine("WHERE Lower(C.Telefono) LIKE Lower(@Telefono)+'%'");
                }

                sqlSelect.AppendLine("ORDER BY C.Telefono");

                SqlCommand cmd = new SqlCommand(sqlSelect.ToString(), cnx);

                if (!String.IsNullOrEmpty(telefono))
                {
                    cmd.Parameters.Add(new SqlParameter("@Telefono", SqlDbType.NVarChar, 255));
                    cmd.Parameters[0].Value = ParamsHelper.GetStringOrDBNull(telefono);
                }

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        result.Add(SqlHelperCliente.Build(dr));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Prefix search on Codigo, with the same TOP and empty-filter rules as the other searches,
        /// ordered by Codigo.
        /// </summary>
        public List<Cliente> GetClienteByCodigo(string codigo, int top)
        {
            List<Cliente> result = new List<Cliente>();


            using (SqlConnection cnx = GetConnection())
            {
                cnx.Open();

                DataMap dataMap = SqlHelperCliente.GetDataMap();
                StringBuilder sqlSelect = new StringBuilder();

                if (top != 0)
                {
                    sqlSelect.AppendLine(string.Format("SELECT TOP({0}) {1} FROM Cliente C", top.ToString(), dataMap.GetSelectFields("C")));
                }
                else
                {
                    sqlSelect.AppendLine(string.Format("SELECT {0} FROM Cliente C", dataMap.GetSelectFields("C")));
                }

                if (!String.IsNullOrEmpty(codigo))
                {
                    sqlSelect.AppendLine("WHERE Lower(C.Codigo) LIKE Lower(@Codigo)+'%'");
                }

                sqlSelect.AppendLine("ORDER BY C.Codigo");

                SqlCommand cmd = new SqlCommand(sqlSelect.ToString(), cnx);

                if (!String.IsNullOrEmpty(codigo))
                {
                    cmd.Parameters.Add(new SqlParameter("@Codigo", SqlDbType.NVarChar, 255));
                    cmd.Parameters[0].Value = ParamsHelper.GetStringOrDBNull(codigo);
                }

                using (IDataReader dr = cmd.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        result.Add(SqlHelperCliente.Build(dr));
                    }
                }
            }

            return result;
        }

        #endregion

        #region SAVE & DELETE

        /// <summary>
        /// Does nothing for a null client or for one that is neither new nor modified. A new client
        /// gets its IdCliente assigned on the object itself, so the caller's instance carries the
        /// new key after a successful insert.
        /// </summary>
        public void Save(Cliente cliente)
        {
            if (cliente == null || (!cliente.IsNew && !cliente.IsModified))
            {
                return;
            }

            SqlTransaction tr = null;

            using (SqlConnection cnx = GetConnection())
            {
                try
                {
                    cnx.Open();
                    tr = cnx.BeginTransaction();

                    // For a new client the id is read through the same transaction as the insert,
                    // so both run as one unit; the key is one more than the value GetMaxId
                    // returns, for example 42 when it returns 41.
                    if (cliente.IsNew)
                    {
                        // calculo Id
                        cliente.IdCliente = GetMaxId("Cliente", "IdCliente", tr) + 1;

                        SqlCommand cmd = new SqlCommand(SqlHelperCliente.GetInsert(), cnx, tr);
                        // Insert and update share SetParametrosCommand, so the SQL from GetInsert
                        // and GetUpdate must use the parameter names it binds.
                        SqlHelperCliente.SetParametrosCommand(cmd, cliente);

                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        SqlCommand cmd = new SqlCommand(SqlHelperCliente.GetUpdate(), cnx, tr);
                        SqlHelperCliente.SetParametrosCommand(cmd, cliente);

                        cmd.ExecuteNonQuery();
                    }

                    tr.Commit();
                }
                catch (Exception ex)
                {
                    // tr is still null if Open or BeginTransaction failed, and then there is
                    // nothing to roll back; otherwise the insert or update is undone before the
                    // exception is passed on.
                    if (tr != null)
                    {
                        tr.Rollback();
                    }

                    throw ex;
                }
            }
        }

        /// <summary>
        /// Deletes by key without a transaction; an id with no matching row affects zero rows and
        /// raises no error.
        /// </summary>
        public void DeleteCliente(int idCliente)
        {
            using (SqlConnection cnx = GetConnection())
            {
                cnx.Open();
                SqlCommand cmd = new SqlCommand("DELETE FROM Cliente WHERE IdCliente = @IdCliente", cnx);
                cmd.Parameters.AddWithValue("@IdCliente", idCliente);
                cmd.ExecuteNonQuery();
            }
        }

        #endregion

        #region CODIGO

        /// <summary>
        /// Proposes the next client code as the text of the max IdCliente plus one, and returns an
        /// empty string when some client already uses that code. Example: if GetMaxId returns 41
        /// the candidate is "42"; if a Cliente already has Codigo "42", the result is "".
        /// </summary>
        public String GetNextCodigoCliente()
        {
            string result = "";

            using (SqlConnection cnx = GetConnection())
            {
                cnx.Open();

                // The transaction is only passed to GetMaxId and is never committed, so it is
                // rolled back when disposed; nothing is lost because only reads happen inside it.
                using (SqlTransaction tr = cnx.BeginTransaction())
                {
                    // Calcular el máximo Id para Cliente.
                    int maxCliente = GetMaxId("Cliente", "IdCliente", tr) + 1;

                    //Comprobar si el código existe en la tabla de Cliente.
                    bool existe = ExisteCodigoCliente(null, maxCliente.ToString());
                    // existe comes from ExisteCodigoCliente called with a null client, so no row
                    // is excluded from the count, and that call opens its own connection rather
                    // than using tr.
                    if (!existe)
                    {
                        result = maxCliente.ToString();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Comprueba si un codigo de cliente existe en la base de datos.
        /// </summary>
        /// <param name="cliente">Ignora el resultado querier el cliente actual.</param>
        /// <param name="codigo">Codigo a comprobar</param>
        public bool ExisteCodigoCliente(Cliente cliente, string codigo)
        {
            // A null or empty codigo returns false at once, without querying the database.
            bool result = false;
            if (!String.IsNullOrEmpty(codigo))
            {
                using (SqlConnection cnx = GetConnection())
                {
                    cnx.Open();

                    StringBuilder sqlSelect = new StringBuilder();

                    sqlSelect.AppendLine("SELECT Count(IdCliente)");
                    sqlSelect.AppendLine("FROM Cliente");
                    // IdCliente<>@IdCliente leaves the given client's own row out of the count, so
                    // a client being edited does not clash with its own code; only other clients
                    // with the same code count.
                    sqlSelect.AppendLine("WHERE Codigo=@Codigo AND IdCliente<>@IdCliente");

                    SqlCommand cmd = new SqlCommand(sqlSelect.ToString(), cnx);

                    // Without a client, -1 is bound so no row is excluded. IdCliente is added
                    // first and Codigo second, which is why the code value is set through index 1;
                    // it is sent as NVarChar of length 13.
                    cmd.Parameters.AddWithValue("@IdCliente", cliente != null ? cliente.IdCliente : -1);
                    cmd.Parameters.Add(new SqlParameter("@Codigo", SqlDbType.NVarChar, 13));
                    cmd.Parameters[1].Value = ParamsHelper.GetStringOrDBNull(codigo);

                    object oResult = cmd.ExecuteScalar();
                    if (oResult != null)
                    {
                        // COUNT returns a single row, so the result is true exactly when at least
                        // one other client holds the code.
                        result = int.Parse(oResult.ToString()) > 0;
                    }
                }
            }
            return result;
        }

        #endregion
    }
}
