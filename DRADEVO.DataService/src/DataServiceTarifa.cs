/*
 * Manages Tarifa records and the per-article Precio rows that belong to them on SQL Server, each
 * public method opening its own connection. Writes that touch several rows share one transaction
 * and roll back on error. New Tarifa and Precio ids are the table maximum plus one, read through
 * GetMaxId inside that same transaction. Saving a new tariff also inserts a default price for
 * every article through CrearPreciosTarifa. SQL and parameter binding come from SqlHelperTarifa
 * and SqlHelperPrecio. The batch methods prepare one Precio command with typed, empty parameters
 * and refill its values for each row.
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
    public class DataServiceTarifa : DataServiceLocal, IDataServiceTarifa
    {
        public List<Tarifa> GetTarifas(DRADEVO.Base.FiltroTarifa filtro)
        {
            var listTarifa = new List<Tarifa>();

            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                // The command gets no parameters, so the text returned by GetSelect must be
                // complete on its own.
                string strSql = SqlHelperTarifa.GetSelect(filtro);
                SqlCommand cmSelect = new SqlCommand(strSql, cn);
                using (IDataReader reader = cmSelect.ExecuteReader())
                {
                    while (reader != null && reader.Read())
                    {
                        DRADEVO.Entities.Tarifa tarifa = SqlHelperTarifa.Build(reader);
                        listTarifa.Add(tarifa);
                    }
                }
            }

            return listTarifa;
        }

        public IList<Tarifa> GetTarifasByDescripcion(string textoABuscar)
        {
            IList<Tarifa> tarifas = new List<Tarifa>();

            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine("SELECT * FROM Tarifa");
                // A null or empty search lists every tariff. The same test guards the parameter
                // below, so the WHERE clause and @Descripcion are always added together.
                if (!String.IsNullOrEmpty(textoABuscar))
                    strSql.AppendLine("WHERE Descripcion LIKE @Descripcion");

                strSql.AppendLine("ORDER BY Descripcion");
                SqlCommand cmSelect = new SqlCommand(strSql.ToString(), cn);

                if (!String.IsNullOrEmpty(textoABuscar))
                    cmSelect.Parameters.AddWithValue("@Descripcion", String.Format("%{0}%", textoABuscar));

                using (IDataReader reader = cmSelect.ExecuteReader())
                {
                    while (reader != null && reader.Read())
                    {
                        Tarifa tarifa = SqlHelperTarifa.Build(reader);
                        tarifas.Add(tarifa);
                    }
                }
            }

            return tarifas;
        }

        public bool IsTarifaAsignadaSeccion(int idTarifa)
        {
            bool asignada = false;

            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                string strSql = "SELECT COUNT(IdSeccion ) FROM Seccion WHERE IdTarifa = @IdTarifa";
                SqlCommand cmSelect = new SqlCommand(strSql, cn);
                cmSelect.Parameters.AddWithValue("@IdTarifa", idTarifa);

                // COUNT yields one row even when nothing matches, giving 0. Going through ToString
                // accepts whatever integer type the provider returns.
                object numResultados = cmSelect.ExecuteScalar();
                if (numResultados != null)
                    asignada = int.Parse(numResultados.ToString()) > 0;
            }

            return asignada;
        }

        public void DeleteTarifa(int idTarifa)
        {
            SqlTransaction transaction = null;

            using (SqlConnection cn = this.GetConnection())
            {
                try
                {
                    cn.Open();
                    transaction = cn.BeginTransaction();

                    // Both deletes run in one transaction, so a tariff and its prices are removed
                    // together or not at all.
                    SqlCommand cmDelete = new SqlCommand("DELETE FROM Tarifa WHERE IdTarifa=@IdTarifa", cn, transaction);
                    cmDelete.Parameters.AddWithValue("@IdTarifa", idTarifa);
                    cmDelete.ExecuteNonQuery();

                    cmDelete = new SqlCommand("DELETE FROM Precio WHERE IdTarifa=@IdTarifa", cn, transaction);
                    cmDelete.Parameters.AddWithValue("@IdTarifa", idTarifa);
                    cmDelete.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch
                {
                    // Rolling back undoes the first delete if the second one failed.
                    if (transaction != null)
                        transaction.Rollback();
                }
            }
        }

        /// <summary>
        /// Inserts or updates the list. For a new list, its default prices are created in the same
        /// transaction so the list never exists without them. Errors roll back and are rethrown.
        /// </summary>
        public void SaveTarifa(Tarifa tarifa)
        {
            if (tarifa == null)
                return;

            // The current id is kept so that a failed insert can give the tariff back the id it
            // had before the save.
            int idTarifaOriginal = tarifa.IdTarifa;
            SqlTransaction transaction = null;

            using (SqlConnection cn = this.GetConnection())
            {
                try
                {
                    cn.Open();
                    transaction = cn.BeginTransaction();      
                    StringBuilder sbSql = new StringBuilder();
                    
                    if (tarifa.IsNew)
                    {
                        // The new id is the current maximum plus one, read inside the transaction.
                        // For example, with tariffs up to 4, the new one gets 5.
                        tarifa.IdTarifa = GetMaxId("Tarifa", "IdTarifa", transaction) + 1;
                        
                        sbSql.AppendLine("INSERT INTO Tarifa(IdTarifa,Descripcion)");
                        sbSql.AppendLine("VALUES(@IdTarifa, @Descripcion)");
                    }
                    else
                    {
                        sbSql.AppendLine("UPDATE Tarifa");
                        sbSql.AppendLine("SET Descripcion=@Descripcion");
                        sbSql.AppendLine("WHERE IdTarifa=@IdTarifa");
                    }
          
                    SqlCommand cmSave = new SqlCommand(sbSql.ToString(), cn, transaction);
                    // @Descripcion is bound as NVarChar of size 50, the same for the insert and
                    // the update.
                    cmSave.Parameters.Add("@Descripcion", SqlDbType.NVarChar, 50);
                    cmSave.Parameters["@Descripcion"].Value = ParamsHelper.GetStringOrDBNull(tarifa.Descripcion);
                    cmSave.Parameters.Add("@IdTarifa", SqlDbType.Int);
                    cmSave.Parameters["@IdTarifa"].Value = tarifa.IdTarifa;
                    cmSave.ExecuteNonQuery();
                    
                    // Default prices are inserted for every article in the same transaction, so a
                    // commit leaves the new tariff with a price for each article.
                    if (tarifa.IsNew)
                        this.CrearPreciosTarifa(tarifa.IdTarifa, transaction);

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    // Only a new tariff had its id replaced, so only in that case is the original
                    // id restored.
                    if (tarifa.IsNew)
                        tarifa.IdTarifa = idTarifaOriginal;
                    throw;
                }
            }
        }

        private void CrearPreciosTarifa(int idTarifa, SqlTransaction transaction)
        {
            // All article ids are read first and the reader is closed before any insert. A
            // connection normally can't run another command while a reader is still open on it.
            List<int> articulosId = new List<int>();
            SqlCommand cmdSelect = new SqlCommand("SELECT IdArticulo FROM Articulo", transaction.Connection, transaction);
            using (IDataReader reader = cmdSelect.ExecuteReader())
            {
                while (reader != null && reader.Read())
                {
                    articulosId.Add(DataReaderHelper.GetInt(reader, 0));
                }
            }
           
            SqlCommand command = new SqlCommand(SqlHelperPrecio.GetInsert(), transaction.Connection, transaction);
            // Passing null only declares the typed parameters. Values are set per article below,
            // which lets the prepared statement be reused.
            SqlHelperPrecio.SetParametrosCommand(command, null);
            command.Prepare();

            var precio = new Precio();
            precio.IdTarifa = idTarifa;
            precio.FechaInicioOferta = DateTime.MinValue;
            precio.FechaInicioOferta = DateTime.MinValue;
            // Every article gets the same default tier: from 0.1 up to 999999 units, with 0.1 as
            // both the default and the offer price.
            precio.UnidadesMinimo = 0.1M;
            precio.UnidadesMaximo = 999999;
            precio.PrecioDefecto = 0.1M;
            precio.PrecioOferta = 0.1M;

            // The id is taken once as the maximum plus one and then incremented per article. For
            // example, with prices up to 120 and three articles, the new rows get 121, 122 and
            // 123. With no articles, nothing is inserted.
            precio.IdPrecio = this.GetMaxId("Precio", "IdPrecio", transaction) + 1;
            foreach (int idArticulo in articulosId)
            {
                // The same Precio object is reused, so only the article and the id change between
                // rows.
                precio.IdArticulo = idArticulo;

                SqlHelperPrecio.SetValuesCommand(command, precio);
                command.ExecuteNonQuery();
                precio.IdPrecio++;
            }
        }

        public Precio GetPrecio(int idPrecio)
        {
            Precio precio = null;

            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                // The query selects only the price columns, so BuildPrecio leaves the tariff and
                // article of the result unset. Null is returned when no row has this id.
                SqlCommand cmSelect = new SqlCommand(SqlHelperPrecio.GetSelectPrecio(idPrecio), cn);
                cmSelect.Parameters.Add("@IdPrecio", SqlDbType.Int);
                cmSelect.Parameters["@IdPrecio"].Value = idPrecio;
                using (IDataReader reader = cmSelect.ExecuteReader())
                {
                    if (reader != null && reader.Read())
                    {
                        precio = SqlHelperPrecio.BuildPrecio(reader);
                    }
                }
            }

            return precio;
        }

        public void SavePrecio(Precio precio)
        {
            if (precio == null)
                return;

            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                // For a new price, the maximum id is read and the insert made in one transaction.
                // A modified price is updated directly, and a price that is neither new nor
                // modified is not written.
                if (precio.IsNew)
                {
                    SqlTransaction transaction = null;
                    try
                    {
                        transaction = cn.BeginTransaction();   
                        precio.IdPrecio = this.GetMaxId("Precio", "IdPrecio", transaction) + 1;
                        SqlCommand command = new SqlCommand(SqlHelperPrecio.GetInsert(), cn, transaction);
                        SqlHelperPrecio.SetParametrosCommand(command, precio);
                        command.ExecuteNonQuery();
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        if (transaction != null)
                            transaction.Rollback();
                        throw ex;
                    }
                }
                else if (precio.IsModified)
                {
                    SqlCommand command = new SqlCommand(SqlHelperPrecio.GetUpdate(), cn);
                    SqlHelperPrecio.SetParametrosCommand(command, precio);
                    command.ExecuteNonQuery();
                }
            }
        }

        public void SavePrecios(IList<Precio> precios)
        {
            if (precios == null)
                return;

            SqlTransaction transaction = null;

            using (SqlConnection cn = this.GetConnection())
            {
                try
                {
                    cn.Open();
                    transaction = cn.BeginTransaction();
                    SqlCommand cmdInsert = new SqlCommand(SqlHelperPrecio.GetInsert(), cn, transaction);
                    // Both commands get typed parameters without values and are prepared once,
                    // then refilled for each price.
                    SqlHelperPrecio.SetParametrosCommand(cmdInsert, null);
                    cmdInsert.Prepare();

                    SqlCommand cmdUpdate = new SqlCommand(SqlHelperPrecio.GetUpdate(), cn, transaction);
                    SqlHelperPrecio.SetParametrosCommand(cmdUpdate, null);
                    cmdUpdate.Prepare();

                    foreach (Precio precio in precios)
                    {
                        if (precio.IsNew)
                        {
                            // The maximum is read again for each new price inside the transaction,
                            // so it sees the rows inserted just before. With prices up to 50, two
                            // new ones get 51 and 52.
                            precio.IdPrecio = this.GetMaxId("Precio", "IdPrecio", transaction) + 1;
                            SqlHelperPrecio.SetValuesCommand(cmdInsert, precio);
                            cmdInsert.ExecuteNonQuery();
                        }
                        else
                        {
                            // Every price that isn't new is updated, whether or not it is marked
                            // as modified.
                            SqlHelperPrecio.SetValuesCommand(cmdUpdate, precio);
                            cmdUpdate.ExecuteNonQuery();
                        }
                    }

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // A failure undoes all inserts and updates of the list. Ids already assigned
                    // to new Precio objects remain on those objects.
                    if (transaction != null)
                        transaction.Rollback();
                    throw ex;
                }
            }
        }

        public void FijarPrecios(int idTarifa, Dictionary<int, List<Precio>> preciosArticulo)
        {
            if (preciosArticulo == null)
                return;

            SqlTransaction transaction = null;

            using (SqlConnection cn = this.GetConnection())
            {
                try
                {
                    cn.Open();
                    transaction = cn.BeginTransaction();

                    // Each article listed in the dictionary has all its prices in this tariff
                    // replaced: they are deleted, then the given list is inserted. Articles not in
                    // the dictionary are left alone, and an empty list simply removes that
                    // article's prices.
                    string strDelete = "DELETE FROM Precio WHERE IdArticulo=@IdArticulo AND IdTarifa=@IdTarifa";
                    SqlCommand cmDelete = new SqlCommand(strDelete, cn, transaction);
                    cmDelete.Parameters.Add("@IdArticulo", SqlDbType.Int);
                    cmDelete.Parameters.Add("@IdTarifa", SqlDbType.Int);
                    cmDelete.Prepare();

                    SqlCommand cmInsert = new SqlCommand(SqlHelperPrecio.GetInsert(), cn, transaction);
                    SqlHelperPrecio.SetParametrosCommand(cmInsert, null);
                    cmInsert.Prepare();

                    foreach (int idArticulo in preciosArticulo.Keys)
                    {
                        cmDelete.Parameters["@IdArticulo"].Value = idArticulo;
                        cmDelete.Parameters["@IdTarifa"].Value = idTarifa;
                        cmDelete.ExecuteNonQuery();

                        foreach (Precio precio in preciosArticulo[idArticulo])
                        {
                            // Each inserted price takes a fresh id. Its article and tariff are
                            // overwritten with the dictionary key and idTarifa, whatever they held
                            // before.
                            precio.IdPrecio = this.GetMaxId("Precio", "IdPrecio", transaction) + 1;
                            precio.IdArticulo = idArticulo;
                            precio.IdTarifa = idTarifa;
                            SqlHelperPrecio.SetValuesCommand(cmInsert, precio);
                            cmInsert.ExecuteNonQuery();
                        }
                    }

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw ex;
                }
            }
        }

        public void DeletePrecio(int idPrecio)
        {
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                // Removes a single price row by its id, outside any transaction.
                SqlCommand cmDelete = new SqlCommand("DELETE FROM Precio WHERE IdPrecio=@IdPrecio", cn);
                cmDelete.Parameters.AddWithValue("@IdPrecio", idPrecio);
                cmDelete.ExecuteNonQuery();
            }
        }

        public bool IsTarifaSinPrecios(Tarifa tarifa)
        {
            bool sinPrecios = false;

            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine("SELECT COUNT(IdPrecio) FROM Precio");
                strSql.AppendLine("WHERE IdTarifa = @IdTarifa");
                // Only rows with a nonzero default price, offer price or minimum units are
                // counted; rows where all three are zero count as having no price. Prices made by
                // CrearPreciosTarifa hold 0.1, so they are counted.
                strSql.AppendLine("      AND (PrecioDefecto <> 0 OR PrecioOferta <> 0 OR UnidadesMinimo <> 0)");
                SqlCommand cmdSelect = new SqlCommand(strSql.ToString(), cn);
                cmdSelect.Parameters.AddWithValue("@IdTarifa", tarifa.IdTarifa);
               
                object numFilas = cmdSelect.ExecuteScalar();
                // COUNT returns 0 when no row qualifies, which makes the result true. The returned
                // integer is parsed through its text as a long.
                if (numFilas != null)
                    sinPrecios = long.Parse(numFilas.ToString()) == 0;
            }

            return sinPrecios;
        }
    }
}
