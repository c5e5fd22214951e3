/*
 * Reads and writes article stock quantities in SQL Server, each method on its own connection from
 * GetConnection. GetStock and UpdateStock take their SQL and parameter binding from
 * SqlHelperStock. ActualizarUnidadesVendidas runs inline SQL that subtracts sold units for many
 * articles inside a single transaction, so either every article is adjusted or none is.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace DRADEVO.DataService
{
    public class DataServiceStock : DataServiceLocal, IDataServiceStock
    {
        public Stock GetStock(int idArticulo)
        {
            Stock stock = null;

            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                string strSql = SqlHelperStock.GetSelectStock(idArticulo);
                SqlCommand cmSelect = new SqlCommand(strSql, cn);
                cmSelect.Parameters.AddWithValue("@IdArticulo", idArticulo);
                using (IDataReader reader = cmSelect.ExecuteReader())
                {
                    // When the article has no stock row, stock stays null and null is returned.
                    if (reader != null && reader.Read())
                    {
                        stock = SqlHelperStock.BuildStock(reader);                       
                    }
                }
            }

            return stock;
        }

        public void UpdateStock(Stock stock)
        {
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                string strSql = SqlHelperStock.GetInsertOrUpdate();
                SqlCommand cmSelect = new SqlCommand(strSql, cn);
                SqlHelperStock.SetParametrosCommand(cmSelect, stock);
                cmSelect.ExecuteNonQuery();
            }
        }

        public void ActualizarUnidadesVendidas(Dictionary<int, decimal> unidadesVendidas)
        {
            SqlTransaction transaction = null;

            using (SqlConnection cn = this.GetConnection())
            {
                try
                {
                    cn.Open();
                    transaction = cn.BeginTransaction();

                    StringBuilder sbSql = new StringBuilder();
                    // The batch subtracts from an existing stock row. With no stock row but an
                    // existing article, it creates a row with negative units; if the article
                    // itself is missing, it does nothing. Example: 10 units on hand and 3 sold
                    // leave 7, while no stock row and 3 sold give a new row holding -3.
                    sbSql.AppendLine("IF EXISTS(SELECT IdArticulo FROM Stock WHERE IdArticulo=@IdArticulo)");
                    sbSql.AppendLine("BEGIN");
                    sbSql.AppendLine(" UPDATE Stock");
                    sbSql.AppendLine(" SET Unidades=Unidades-@UnidadesVendidas");
                    sbSql.AppendLine(" WHERE IdArticulo=@IdArticulo");
                    sbSql.AppendLine("END");
                    sbSql.AppendLine("ELSE");
                    sbSql.AppendLine("IF EXISTS(SELECT IdArticulo FROM Articulo WHERE IdArticulo=@IdArticulo)");
                    sbSql.AppendLine(" BEGIN");
                    sbSql.AppendLine("     INSERT INTO Stock(IdArticulo,Unidades)");
                    sbSql.AppendLine("        VALUES(@IdArticulo,-@UnidadesVendidas)");
                    sbSql.AppendLine("END");

                    SqlCommand cmd = new SqlCommand(sbSql.ToString(), transaction.Connection, transaction);
                    cmd.Parameters.Add(new SqlParameter("@IdArticulo", SqlDbType.Int));
                    cmd.Parameters.Add(new SqlParameter("@UnidadesVendidas", SqlDbType.Decimal));
                    // Precision 14 and scale 4 are fixed before Prepare, so the prepared statement
                    // has a set decimal type. That allows up to 10 integer digits and 4 decimals,
                    // for example 2.5 units sold.
                    cmd.Parameters["@UnidadesVendidas"].Precision = 14;
                    cmd.Parameters["@UnidadesVendidas"].Scale = 4;
                    cmd.Prepare();

                    // The single prepared command is reused, and only its parameter values change
                    // per article. An empty dictionary commits a transaction that changes nothing.
                    foreach (int idArticulo in unidadesVendidas.Keys)
                    {
                        cmd.Parameters["@IdArticulo"].Value = idArticulo;
                        cmd.Parameters["@UnidadesVendidas"].Value = unidadesVendidas[idArticulo];
                        cmd.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch(Exception ex)
                {
                     // Rolling back undoes every article already adjusted in this call before the
                     // error is passed on.
                     if (transaction != null)
                        transaction.Rollback();
                    throw ex;
                }
            }
        }
    }
}
