/*
 * Implements the purge of old finished sales. It offers a per-date summary of AcumuladoVentas for
 * choosing a cut-off, a check that finished documents exist up to that cut-off, and the purge
 * itself. BorrarVentas runs every purge step on one connection and one transaction, and the
 * private helpers take their connection from the SqlTransaction passed to them. Totals of the
 * documents to be removed are gathered and added into AcumuladoVentas before any row is deleted.
 * Traceability records are deleted before their documents. Any failure rolls back all steps
 * together.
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
    public class DataServiceVenta : DataServiceLocal, IDataServiceVenta
    {
        #region Borrado de Ventas
        /// <summary>
        /// Sums every AcumuladoVentas row per date across all IdBalanza and TipoDocumento values,
        /// newest date first. The ordinals 0 to 4 used when reading must match the order of the
        /// select list.
        /// </summary>
        public List<AcumuladoVenta> GetAcumuladoVentas()
        {
            var listado = new List<AcumuladoVenta>();
            using (var connection = GetConnection())
            {
                connection.Open();

                var sql = new StringBuilder();
                sql.AppendLine("SELECT av.Fecha,");
                sql.AppendLine("       SUM(av.Importe) as Importe,");
                sql.AppendLine("       SUM(av.Operaciones) as Operaciones,");
                sql.AppendLine("       SUM(av.Unidades) as Unidades,");
                sql.AppendLine("       SUM(av.Peso) as Peso");
                sql.AppendLine("FROM AcumuladoVentas av");
                sql.AppendLine("GROUP BY av.Fecha");
                sql.AppendLine("ORDER BY av.Fecha DESC");

                var command = new SqlCommand(sql.ToString(), connection);

                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader != null && dataReader.Read())
                    {
                        var acumuladoventa = new AcumuladoVenta
                        {
                            Fecha = DataReaderHelper.GetDateTime(dataReader, 0),
                            Importe = DataReaderHelper.GetDecimal(dataReader, 1),
                            Operaciones = DataReaderHelper.GetInt(dataReader, 2),
                            Unidades = DataReaderHelper.GetDecimal(dataReader, 3),
                            Peso = DataReaderHelper.GetDecimal(dataReader, 4)
                        };
                        acumuladoventa.ClearState();
                        listado.Add(acumuladoventa);
                    }
                }

            }
            return listado;
        }

        /// <summary>
        /// Removes finished documents dated on or before fecha and returns the sum of the totals
        /// that were added to AcumuladoVentas, stamped with today's date rather than fecha. The sum
        /// is built only after Commit, so a failed purge throws instead of returning partial
        /// totals. With nothing to delete, the result carries only today's date and the other
        /// defaults of AcumuladoVenta.
        /// </summary>
        public AcumuladoVenta BorrarVentas(DateTime fecha)
        {
            var borradosTotal = new AcumuladoVenta {Fecha = DateTime.Today};
            SqlTransaction sqlTransaction = null;
            using (var connection = GetConnection())
            {
                try
                {
                    connection.Open();
                    sqlTransaction = connection.BeginTransaction();

                    // Order matters here: the totals are gathered and written into AcumuladoVentas
                    // in this transaction before the Documento delete below removes the rows they
                    // describe.
                    List<AcumuladoVenta> acumuladosBorrados = GetAcumuladosVentasBorrar(fecha, sqlTransaction);
                    ActualizarAcumulados(acumuladosBorrados, sqlTransaction);
                    // Entry records use their own cut-off, FechaSalida up to the end of fecha's
                    // day, whereas documents compare Fecha <= fecha directly.
                    DeleteRegistrosEntrada(fecha, sqlTransaction);
                    // Trace records are pruned before the documents go. Only records linked from
                    // documents being deleted, and from no kept document, are removed.
                    DeleteFichasTrazabilidad(fecha, sqlTransaction);
                    
                    // Runs last because DeleteFichasTrazabilidad finds its records through the
                    // LineaDocumento-to-Documento join, which would match nothing once these
                    // documents are gone.
                    string sql = "DELETE FROM Documento WHERE IsFinalizado='True' AND Fecha <= @Fecha";
                    var command = new SqlCommand(sql, sqlTransaction.Connection, sqlTransaction);
                    command.Parameters.AddWithValue("@Fecha", fecha);
                    command.ExecuteNonQuery();

                    sqlTransaction.Commit();

                    foreach (var acumuladoVenta in acumuladosBorrados)
                    {
                        borradosTotal.Acumular(acumuladoVenta);
                    }
                }
                catch (Exception ex)
                {
                    // Null only when the failure came before BeginTransaction; otherwise every
                    // step, including the AcumuladoVentas updates, is undone before the rethrow.
                    if(sqlTransaction != null)
                    {
                        sqlTransaction.Rollback();
                    }
                    throw ex;
                }
            }
            return borradosTotal;
        }

        /// <summary>
        /// Deletes entry records that have an exit time. For a fecha at midnight, adding one day
        /// and subtracting one tick gives the last instant of that same day, so an exit at any time
        /// on that day qualifies. Records with a null FechaSalida are always kept.
        /// </summary>
        private void DeleteRegistrosEntrada(DateTime fecha, SqlTransaction sqlTransaction)
        {
            var sql = new StringBuilder();
            sql.AppendLine("DELETE FROM RegistroEntrada");
            sql.AppendLine("WHERE NOT(FechaSalida is null) AND FechaSalida <= @Fecha");
            var command = new SqlCommand(sql.ToString(), sqlTransaction.Connection, sqlTransaction);
            command.Parameters.AddWithValue("@Fecha", fecha.AddDays(1).AddTicks(-1));
            command.ExecuteNonQuery();

        }

        /// <summary>
        /// Upserts each total into AcumuladoVentas, keyed by IdBalanza, Fecha and TipoDocumento: an
        /// existing row has the amounts added to it, and otherwise a row is inserted with them. One
        /// prepared command is reused, with only the parameter values changing per item; an empty
        /// list executes nothing.
        /// </summary>
        private void ActualizarAcumulados(List<AcumuladoVenta> acumulados, SqlTransaction sqlTransaction)
        {
            var query = new StringBuilder();
            query.AppendLine("IF EXISTS (SELECT IdBalanza FROM AcumuladoVentas");
            query.AppendLine("           WHERE IdBalanza=@IdBalanza AND Fecha=@Fecha AND TipoDocumento=@TipoDocumento)");
            query.AppendLine("BEGIN");
            query.AppendLine("     UPDATE AcumuladoVentas");
            query.AppendLine("        SET Importe = Importe + @Importe,");
            query.AppendLine("            Operaciones = Operaciones + @Operaciones,");
            query.AppendLine("            Unidades = Unidades + @Unidades,");
            query.AppendLine("            Peso = Peso + @Peso");
            query.AppendLine("        WHERE IdBalanza=@IdBalanza AND TipoDocumento=@TipoDocumento AND Fecha=@Fecha");
            query.AppendLine("END");
            query.AppendLine("ELSE");
            query.AppendLine("BEGIN");
            query.AppendLine("     INSERT INTO AcumuladoVentas(IdBalanza,TipoDocumento,Fecha,Importe,Operaciones,Unidades,Peso)");
            query.AppendLine("         VALUES(@IdBalanza,@TipoDocumento,@Fecha,@Importe,@Operaciones,@Unidades,@Peso)");
            query.AppendLine("END");

            SqlCommand deleteCommand = new SqlCommand(query.ToString(), sqlTransaction.Connection, sqlTransaction);

            deleteCommand.Parameters.Add(new SqlParameter("@IdBalanza", SqlDbType.UniqueIdentifier));
            deleteCommand.Parameters.Add(new SqlParameter("@TipoDocumento", SqlDbType.Int));
            deleteCommand.Parameters.Add(new SqlParameter("@Fecha", SqlDbType.DateTime));
            deleteCommand.Parameters.Add(new SqlParameter("@Importe", SqlDbType.Decimal));
            // Parameter indexes follow the Add order, from 0 for @IdBalanza to 6 for @Peso. The
            // decimal parameters are fixed at precision 14 and scale 4 for the prepared statement.
            // Inserting or reordering an Add would make these index-based settings and the value
            // assignments below hit the wrong parameter.
            deleteCommand.Parameters[3].Precision = 14;
            deleteCommand.Parameters[3].Scale = 4;
            deleteCommand.Parameters.Add(new SqlParameter("@Operaciones", SqlDbType.Int));
            deleteCommand.Parameters[4].Precision = 14;
            deleteCommand.Parameters[4].Scale = 4;
            deleteCommand.Parameters.Add(new SqlParameter("@Unidades", SqlDbType.Decimal));
            deleteCommand.Parameters[5].Precision = 14;
            deleteCommand.Parameters[5].Scale = 4;
            deleteCommand.Parameters.Add(new SqlParameter("@Peso", SqlDbType.Decimal));
            deleteCommand.Parameters[6].Precision = 14;
            deleteCommand.Parameters[6].Scale = 4;
            deleteCommand.Prepare();

            foreach (var acumuladoVenta in acumulados)
            {
                deleteCommand.Parameters[0].Value = acumuladoVenta.IdBalanza;
                deleteCommand.Parameters[1].Value = acumuladoVenta.Tipo;
                // If ParamsHelper yields DBNull here, Fecha=@Fecha is never true in SQL, so the IF
                // EXISTS test fails and a new row is inserted instead of updated.
                deleteCommand.Parameters[2].Value = ParamsHelper.GetDateOrDBNull(acumuladoVenta.Fecha);
                deleteCommand.Parameters[3].Value = acumuladoVenta.Importe;
                deleteCommand.Parameters[4].Value = acumuladoVenta.Operaciones;
                deleteCommand.Parameters[5].Value = acumuladoVenta.Unidades;
                deleteCommand.Parameters[6].Value = acumuladoVenta.Peso;
                deleteCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Builds one entry per balanza and document type. The first query creates the entries
        /// carrying Importe and Operaciones. Rows from the second query, carrying Unidades and Peso
        /// from the lines, are merged through Acumular into the entry with the same IdBalanza and
        /// Tipo.
        /// </summary>
        private List<AcumuladoVenta> GetAcumuladosVentasBorrar(DateTime fecha, SqlTransaction sqlTransaction)
        {
            var registrosPorBalanza = new Dictionary<Guid, List<AcumuladoVenta>>();
            
            //se obtiene dos consultas porque no es fácil hacerlo toda en una solo:
            //importe, operaciones, unidades (de las lineas), peso (de las lineas)

            //1 - totales por tipo de documento: importe y operaciones
            string query = SqlHelperBorradoVentas.GetSqlTotalesVenta(fecha);
            var command = new SqlCommand(query, sqlTransaction.Connection, sqlTransaction);
            SqlHelperBorradoVentas.SetParameters(command, fecha);

            using (var dataReader = command.ExecuteReader())
            {
                while (dataReader != null && dataReader.Read())
                {
                    AcumuladoVenta acumuladoVenta = SqlHelperBorradoVentas.BuildRegistroTotalesVenta(dataReader);

                    // Grouping by IdBalanza lets the second pass scan only that balanza's list
                    // when looking for the matching Tipo.
                    if (!registrosPorBalanza.ContainsKey(acumuladoVenta.IdBalanza))
                    {
                        registrosPorBalanza.Add(acumuladoVenta.IdBalanza, new List<AcumuladoVenta>());
                    }
                    registrosPorBalanza[acumuladoVenta.IdBalanza].Add(acumuladoVenta);
                }
            }

            //2 - unidades y peso
            query = SqlHelperBorradoVentas.GetSqlUnidadesAndPesoVenta(fecha);
            command = new SqlCommand(query, sqlTransaction.Connection, sqlTransaction);
            SqlHelperBorradoVentas.SetParameters(command, fecha);

            using (var dataReader = command.ExecuteReader())
            {
                while (dataReader != null && dataReader.Read())
                {
                    AcumuladoVenta acumuladoVentaLineas = SqlHelperBorradoVentas.BuildRegistroUnidadesAndPesoVenta(dataReader);

                    // A units-and-weight row whose balanza or type produced no entry in the first
                    // query is dropped, because only existing entries are updated. The break stops
                    // at the first entry of that type, so a duplicate type in one balanza's list
                    // gets nothing from this row.
                    if (registrosPorBalanza.ContainsKey(acumuladoVentaLineas.IdBalanza))
                    {
                        foreach (var acumuladoVenta in registrosPorBalanza[acumuladoVentaLineas.IdBalanza])
                        {
                            if (acumuladoVentaLineas.Tipo == acumuladoVenta.Tipo)
                            {
                                acumuladoVenta.Acumular(acumuladoVentaLineas);
                                break;
                            }
                        }
                    }
                }
            }

            //se devuelve el listado de totales
            var registros = new List<AcumuladoVenta>();
            // Entries are flattened balanza by balanza, but Dictionary enumeration order is
            // unspecified, so the order of balanzas in the result must not be relied on.
            foreach (var listado in registrosPorBalanza.Values)
            {
                registros.AddRange(listado);
            }
            return registros;
        }

        /// <summary>
        /// The IsNull(..., 0) in the NOT IN subquery matters: a single NULL in a NOT IN list makes
        /// the test unknown for every IdFicha, and the delete would then remove nothing, so lines
        /// without a trace record are mapped to 0. Documents with a null IsFinalizado or a null
        /// Fecha count as kept, so their records survive.
        /// </summary>
        private void DeleteFichasTrazabilidad(DateTime fecha, SqlTransaction sqlTransaction)
        {
            var queryFichasTrazaBorrarByFecha = new StringBuilder();
            queryFichasTrazaBorrarByFecha.AppendLine("DELETE FROM TRAZA_Ficha");
            queryFichasTrazaBorrarByFecha.AppendLine("WHERE IdFicha IN (");
            queryFichasTrazaBorrarByFecha.AppendLine("                 SELECT ld.IdFichaTrazabilidad");
            queryFichasTrazaBorrarByFecha.AppendLine("                 FROM LineaDocumento ld");
            queryFichasTrazaBorrarByFecha.AppendLine("                 INNER JOIN Documento d ON d.IdDocumento = ld.IdDocumento");
            queryFichasTrazaBorrarByFecha.AppendLine("                 WHERE d.IsFinalizado='True' AND d.Fecha <= @Fecha");
            queryFichasTrazaBorrarByFecha.AppendLine("                 )");
            queryFichasTrazaBorrarByFecha.AppendLine("AND IdFicha NOT IN (");
            queryFichasTrazaBorrarByFecha.AppendLine("                 SELECT DISTINCT IsNull(ld.IdFichaTrazabilidad, 0)");
            queryFichasTrazaBorrarByFecha.AppendLine("                 FROM LineaDocumento ld");
            queryFichasTrazaBorrarByFecha.AppendLine("                 INNER JOIN Documento d ON d.IdDocumento = ld.IdDocumento");
            queryFichasTrazaBorrarByFecha.AppendLine("                 WHERE d.IsFinalizado IS NULL OR d.IsFinalizado <> 'True'");
            queryFichasTrazaBorrarByFecha.AppendLine("                       OR d.Fecha IS NULL OR d.Fecha > @Fecha");
            queryFichasTrazaBorrarByFecha.AppendLine("                 )");

            var cmd = new SqlCommand(queryFichasTrazaBorrarByFecha.ToString(), sqlTransaction.Connection, sqlTransaction);
            cmd.Parameters.AddWithValue("@Fecha", fecha);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// A fecha of DateTime.MinValue returns false without querying. Otherwise the result is
        /// true when at least one finished document is dated on or before fecha, the same condition
        /// BorrarVentas deletes by.
        /// </summary>
        public bool ExistenVentasFinalizadas(DateTime fecha)
        {
            bool ret = false;
            if (fecha != DateTime.MinValue)
            {
                using (var connection = GetConnection())
                {
                    connection.Open();

                    var query = new StringBuilder();
                    query.AppendLine("SELECT COUNT(IdDocumento)");
                    query.AppendLine("FROM Documento");
                    query.AppendLine("WHERE IsFinalizado='True' AND Fecha <= @Fecha");

                    var command = new SqlCommand(query.ToString(), connection);
                    command.Parameters.AddWithValue("@Fecha", fecha);

                    object o = command.ExecuteScalar();
                    if (o != null)
                    {
                        ret = int.Parse(o.ToString()) > 0;
                    }
                }
            }

            return ret;
        }
        #endregion
    }
}
