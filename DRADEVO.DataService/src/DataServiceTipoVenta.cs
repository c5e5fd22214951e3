/*
 * Loads and saves sale types, opening a connection for each call. SqlHelperTipoVenta supplies the
 * SQL text, the parameters and the row mapping. The full list, the lookup by id and the terminal
 * default lookup all read rows through the same Build method. Saving picks insert or update from
 * the entity's IsNew flag.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public class DataServiceTipoVenta : DataServiceLocal, IDataServiceTipoVenta
    {
        public IList<TipoVenta> GetTiposVenta()
        {
            IList<TipoVenta> dt = new List<TipoVenta>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                string selectStr = SqlHelperTipoVenta.GetSelectAll();
                SqlCommand command = new SqlCommand(selectStr, connection);

                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        TipoVenta tipoVenta = SqlHelperTipoVenta.Build(dr);
                        // List entries come back with descriptions marked as not loaded and with
                        // their state reset by ClearState.
                        tipoVenta.AreDescripcionesLoaded = false;
                        tipoVenta.ClearState();
                        dt.Add(tipoVenta);
                    }
                }
            }
            return dt;
        }

        public TipoVenta GetTipoVenta(int idTipoVenta)
        {
            TipoVenta dt = null;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                string selectStr = SqlHelperTipoVenta.GetSelectOne();
                SqlCommand command = new SqlCommand(selectStr, connection);
                command.Parameters.AddWithValue("@IdTipoVenta", idTipoVenta);

                using (IDataReader dr = command.ExecuteReader())
                {
                    // Unlike the list entries, this result skips ClearState and
                    // AreDescripcionesLoaded and keeps whatever state Build leaves. Null is
                    // returned when no row matches.
                    if (dr.Read())
                    {
                        dt = SqlHelperTipoVenta.Build(dr);
                    }
                }
            }
            return dt;
        }

        public TipoVenta GetTipoVentaTerminal()
        {
            TipoVenta dt = null;
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                // The select takes no parameters. Only the first row read is used, and null comes
                // back if there is none.
                string selectStr = SqlHelperTipoVenta.GetSelectTipoVentaDefectoTerminal();
                SqlCommand command = new SqlCommand(selectStr, connection);

                using (IDataReader dr = command.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        dt = SqlHelperTipoVenta.Build(dr);
                    }
                }
            }
            return dt;
        }

        public void SaveTipoVenta(TipoVenta tipoVenta)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                // IsNew decides between insert and update. Both use SetParametrosCommand, so the
                // two SQL texts must share parameter names.
                string commandStr = tipoVenta.IsNew ? SqlHelperTipoVenta.GetInsert() : SqlHelperTipoVenta.GetUpdate();
                SqlCommand command = new SqlCommand(commandStr, connection);
                SqlHelperTipoVenta.SetParametrosCommand(command, tipoVenta);

                command.ExecuteNonQuery();
            }
        }
    }
}
