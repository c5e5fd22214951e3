/*
 * Reads, saves and deletes payment-method rows in the MedioPago table through SqlClient. Each
 * public method opens its own connection from GetConnection and disposes it through using. Row
 * mapping and most SQL text come from SqlHelperMedioPago, while a few queries are written inline.
 * SaveMedioPago writes inside a transaction. CanDeleteMedioPago checks for references in
 * MedioPagoDocumento, but DeleteMedioPago does not call it, so callers must.
 * IsListaMediosPagoDirty tells a caller whether the table changed since a change-tracking version
 * it holds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public class DataServiceMedioPago : DataServiceLocal, IDataServiceMedioPago
    {
        public IList<MedioPago> GetMediosPago(FiltroMedioPago filtro)
        {
            var lista = new List<MedioPago>();

            using (var connection = GetConnection())
            {
                connection.Open();
                var command = new SqlCommand(SqlHelperMedioPago.GetSelect(filtro), connection);
                if (filtro != null)
                {
                    if (!string.IsNullOrEmpty(filtro.Descripcion))
                    {
                        command.Parameters.Add(new SqlParameter("@Descripcion", SqlDbType.NVarChar, 50));
                        // Index 0 is @Descripcion because it is the only parameter ever added
                        // here; adding another parameter before it would shift this index.
                        command.Parameters[0].Value = ParamsHelper.GetStringOrDBNull(filtro.Descripcion);
                    }
                }
                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader != null && dataReader.Read())
                    {
                        lista.Add(SqlHelperMedioPago.Build(dataReader));
                    }
                }
                return lista;
            }
        }

        /// <summary>
        /// Returns the payment methods whose ids are in the fixed list in the query text; an id
        /// with no row in the table is simply absent from the result.
        /// </summary>
        public IList<MedioPago> GetMediosPagoCobroElectronico()
        {
            var lista = new List<MedioPago>();

            using (var connection = GetConnection())
            {
                connection.Open();

                SqlCommand command = connection.CreateCommand();
                command.CommandText = "SELECT * FROM MedioPago WHERE IdMedioPago IN (2,3,22,23,24,30)";
                IDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    lista.Add(SqlHelperMedioPago.Build(dr));
                }
                connection.Close();

            }

            return lista;
        }

		/// <summary>
		/// Returns null when no row has the given id, and only the first row read is mapped.
		/// </summary>
		public MedioPago GetMedioPago(int idMedioPago)
		{
			MedioPago medioPago = null;

			using (var connection = GetConnection())
			{
				connection.Open();
				var command = new SqlCommand(SqlHelperMedioPago.GetSelect(idMedioPago), connection);
				command.Parameters.AddWithValue("@IdMedioPago", idMedioPago);
				using (var dataReader = command.ExecuteReader())
				{
					if (dataReader != null && dataReader.Read())
					{
						medioPago = SqlHelperMedioPago.Build(dataReader);
					}
				}
			}

			return medioPago;
		}

		/// <summary>
		/// When the terminal query yields no row, the result comes from GetMedioPagoMetalico, which
		/// opens a second connection while this one is still open and can itself return null.
		/// </summary>
		public MedioPago GetMedioPagoDefecto(string terminal)
		{
			using (var connection = GetConnection())
			{
				connection.Open();

				string sql = SqlHelperMedioPago.GetSelectMedioPagoDefectoTerminal();

				var command = new SqlCommand(sql, connection);
				command.Parameters.AddWithValue("@NombreTerminal", terminal);
				using (var dataReader = command.ExecuteReader())
				{
				    if (dataReader.Read())
				    {
				        return SqlHelperMedioPago.Build(dataReader);
				    }
				}

			    return GetMedioPagoMetalico();
			}
		}

        public MedioPago GetMedioPagoMetalico()
        {
            using (var connection = GetConnection())
            {
                connection.Open();

                string sql = SqlHelperMedioPago.GetSelectMedioPagoMetalico();

                var command = new SqlCommand(sql, connection);
                using (var dataReader = command.ExecuteReader())
                {
                    if (dataReader.Read())
                    {
                        return SqlHelperMedioPago.Build(dataReader);
                    }
                }

                return null;
            }
        }

		/// <summary>
		/// A null entity is ignored. A new entity gets the current maximum IdMedioPago plus one,
		/// read inside the same transaction as the insert; for example, a maximum of 30 gives 31.
		/// The id is written onto the entity before the insert and stays set even if the
		/// transaction rolls back.
		/// </summary>
		public void SaveMedioPago(MedioPago medioPago)
		{
			if (medioPago == null)
			{
				return;
			}

			SqlTransaction sqlTransaction = null;

			using (var connection = GetConnection())
			{
				try
				{
					connection.Open();

					sqlTransaction = connection.BeginTransaction();

					SqlCommand commandMedioPago;
					if (medioPago.IsNew)
					{
						medioPago.IdMedioPago = GetMaxId("MedioPago", "IdMedioPago", sqlTransaction) + 1;
						commandMedioPago = new SqlCommand(SqlHelperMedioPago.GetInsert(), connection, sqlTransaction);
					}
					else
					{
						commandMedioPago = new SqlCommand(SqlHelperMedioPago.GetUpdate(), connection, sqlTransaction);
					}
					SqlHelperMedioPago.SetParametrosCommand(commandMedioPago, medioPago);
					commandMedioPago.ExecuteNonQuery();

					sqlTransaction.Commit();
				}
				catch (Exception ex)
				{
					// The transaction is still null if Open or BeginTransaction failed, so there
					// is nothing to roll back; the exception is rethrown either way.
					if (sqlTransaction != null)
					{
						sqlTransaction.Rollback();
					}
					throw ex;
				}
			}
		}

		/// <summary>
		/// Returns true only when no MedioPagoDocumento row references the id; a null scalar leaves
		/// the result false.
		/// </summary>
		public bool CanDeleteMedioPago(int idMedioPago)
		{
			var ret = false;
			using (var connection = GetConnection())
			{
				connection.Open();

				var query = new System.Text.StringBuilder();
				query.AppendLine("SELECT COUNT(IdMedioPago)");
				query.AppendLine("FROM MedioPagoDocumento");
				query.AppendLine("WHERE IdMedioPago = @IdMedioPago");

				var command = new SqlCommand(query.ToString(), connection);
				command.Parameters.AddWithValue("@IdMedioPago", idMedioPago);

				object o = command.ExecuteScalar();
				if (o != null)
				{
					ret = int.Parse(o.ToString()) == 0;
				}
			}

			return ret;
		}

        /// <summary>
        /// Returns the ids flagged metallic and not discontinued, compared against the literal
        /// strings 'True' and 'False', in reader order.
        /// </summary>
        public List<int> GetIdsMediosPagoMetalico()
        {
            var lista = new List<int>();

            using (var connection = GetConnection())
            {
                connection.Open();

                var query = new System.Text.StringBuilder();
                query.AppendLine("SELECT IdMedioPago");
                query.AppendLine("FROM MedioPago");
                query.AppendLine("WHERE IsMetalico='True' AND IsDescatalogado='False'");

                var command = new SqlCommand(query.ToString(), connection);

                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader != null && dataReader.Read())
                    {
                        lista.Add(DataReaderHelper.GetInt(dataReader, 0));
                    }
                }
            }

            return lista;
        }

		/// <summary>
		/// Deletes without checking references; an unknown id just affects zero rows.
		/// </summary>
		public void DeleteMedioPago(int idMedioPago)
		{
			using (var connection = GetConnection())
			{
				connection.Open();

				string sql = "DELETE FROM MedioPago WHERE IdMedioPago=@IdMedioPago";
				var commandDelete = new SqlCommand(sql, connection);
				commandDelete.Parameters.AddWithValue("@IdMedioPago", idMedioPago);
				commandDelete.ExecuteNonQuery();
			}
		}

        public bool IsListaMediosPagoDirty(long oldAnchor)
        {
            using (var connection = GetConnection())
            {
                connection.Open();

                var query = new System.Text.StringBuilder();
                query.AppendLine(" SELECT COUNT(CT.IdMedioPago) FROM CHANGETABLE(CHANGES dbo.MedioPago, @OldAnchor) CT ");
                
                using (var command = new SqlCommand(query.ToString(), connection))
                {
                    command.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                    object result = command.ExecuteScalar();
                    if (result != null && result != DBNull.Value && ((int)result) > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }
    }
}
