/*
 * Looks up which article a barcode belongs to, and loads, inserts, updates and deletes
 * ConfigCodigoBarras records through SQL Server. Each method gets its own connection from
 * GetConnection inside a using block, so no connection or transaction is shared between calls.
 * SqlHelperCodigoBarras supplies the SQL text, the parameter binding and the row mapping for the
 * configuration records, while the barcode lookup uses an inline query. Records read back are
 * flagged as neither new nor modified before they are returned.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DRADEVO.DataService
{
    public class DataServiceCodigoBarras : DataServiceLocal, IDataServiceCodigoBarras
    {
        /// <summary>
        /// Obtiene el IdArticulo relacionado con codBarras
        /// </summary>
        public int GetIdArticuloByCodBarras(string codBarras)
        {
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                string strSql = "SELECT IdArticulo FROM CodigoBarra WHERE CodigoBarra= @codigoBarras";
                SqlCommand cmSelect = new SqlCommand(strSql, cn);
                cmSelect.Parameters.AddWithValue("@codigoBarras", codBarras);
                // ExecuteScalar returns the first column of the first matching row. It returns
                // null when no row matches and DBNull when IdArticulo is NULL. If several rows
                // share the barcode, only the first one is used.
                object idArticulo = cmSelect.ExecuteScalar();

                // -1 is the not-found result for both the no-row case and the NULL case. The
                // unboxing cast expects the column to come back as an int and throws otherwise.
                if (idArticulo != null && idArticulo != DBNull.Value)
                    return (int)idArticulo;

                return -1;
            }
        }

        public IList<ConfigCodigoBarras> GetCodigosBarras(FiltroConfigCodigoBarras filtro)
        {
            IList<ConfigCodigoBarras> codBarras = new List<ConfigCodigoBarras>();

            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                // The SQL text and its parameters are both built from the same filter, so
                // GetSelect and SetParametrosSelect must agree on which placeholders the statement
                // contains.
                string strSql = SqlHelperCodigoBarras.GetSelect(filtro);

                SqlCommand cmSelect = new SqlCommand(strSql, cn);
                SqlHelperCodigoBarras.SetParametrosSelect(cmSelect, filtro);

                using (System.Data.IDataReader reader = cmSelect.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ConfigCodigoBarras codBarra = SqlHelperCodigoBarras.BuildConfigCodigoBarras(reader);
                        // Rows just loaded are marked as neither modified nor new, so later save
                        // logic treats them as existing, unchanged records.
                        codBarra.IsModified = false;
                        codBarra.IsNew = false;
                        codBarras.Add(codBarra);
                    }
                }
            }

            return codBarras;
        }

        public ConfigCodigoBarras GetCodigoBarrasById(Guid idCodigoBarras)
        {
            // This stays null when no record has the given Guid, and null is then what the caller
            // gets back.
            ConfigCodigoBarras codBarras = null;

            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                string strSql = SqlHelperCodigoBarras.GetSelectById();

                SqlCommand cmSelect = new SqlCommand(strSql, cn);
                cmSelect.Parameters.AddWithValue("@IdCodigoBarras", idCodigoBarras);

                using (System.Data.IDataReader reader = cmSelect.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        ConfigCodigoBarras codBarra = SqlHelperCodigoBarras.BuildConfigCodigoBarras(reader);
                        codBarra.IsModified = false;
                        codBarra.IsNew = false;
                        return codBarra;
                    }
                }
            }

            return codBarras;
        }

        public void InsertCodigoBarras(ConfigCodigoBarras codBarras)
        {
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                string strSQL = SqlHelperCodigoBarras.GetInsert();

                using (SqlCommand cmdInsert = new SqlCommand(strSQL, cn))
                {
                    // Insert and update share one parameter binder, so both statements must use
                    // the same placeholder names.
                    SqlHelperCodigoBarras.SetParametrosUpdateInsert(cmdInsert, codBarras);

                    cmdInsert.ExecuteNonQuery();
                }
            }
        }

        public void UpdateCodigoBarras(ConfigCodigoBarras codBarras)
        {
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                string strSQL = SqlHelperCodigoBarras.GetUpdate();

                using (SqlCommand cmdInsert = new SqlCommand(strSQL, cn))
                {
                    SqlHelperCodigoBarras.SetParametrosUpdateInsert(cmdInsert, codBarras);

                    cmdInsert.ExecuteNonQuery();
                }
            }
        }

        public void DeleteCodigoBarras(ConfigCodigoBarras codBarras)
        {
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                string strSQL = SqlHelperCodigoBarras.GetDelete();

                using (SqlCommand cmdSql = new SqlCommand(strSQL, cn))
                {
                    // Deleting needs only the key; the other fields of codBarras are not used.
                    cmdSql.Parameters.AddWithValue("@IdCodigoBarras", codBarras.IdCodigoBarras);
                    cmdSql.ExecuteNonQuery();
                }
            }
        }
    }
}
