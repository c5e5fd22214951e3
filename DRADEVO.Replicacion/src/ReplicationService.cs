/*
 * Reads and writes sales documents, cash-ups, terminal settings and change-tracked rows on SQL
 * Server databases named per call, and GetConnectionString maps each name to a configured string
 * or to a store's server and database. GetDocumento loads a header with its lines, taxes and
 * payments, and InsertDocumento or InsertDocumentoWithId writes such a document inside one
 * transaction. Table sync counts and pages rows from SQL Server change tracking between an old and
 * a new version anchor, and the Apply methods write them on the other side. Anchors and the backup
 * marker live in the Replicacion row keyed by the Terminal table's IdBalanza. The class has no
 * fields, so calls share only the databases.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;
using System.Configuration;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Replicacion
{
    /// <summary>
    /// This service reads and applies replication data for the target database named in each call.
    /// Each method opens and closes its own connection.
    /// </summary>
    public class ReplicationService: IReplicationService
    {
        #region IsSincronizado

        /// <summary>
        /// Answers whether GetIdsVentasLocalesSinEnviar would return anything. It uses the same
        /// three flags, but the server returns a count instead of the ids. Any count of 1 or more
        /// gives true.
        /// </summary>
        public bool HayVentasLocalesSinEnviar(string targetConnection)
        {
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                // This counts finished, unsent documents created locally.
                string sql = "SELECT COUNT(IdDocumento) FROM Documento WHERE  IsLocal=1 AND IsSincronizado=0 AND IsFinalizado=1";
                using (SqlCommand command = new SqlCommand(sql, connection))
                {
                    return ScalarHelper.GetInt(command.ExecuteScalar()) > 0;
                }
            }
        }

        /// <summary>
        /// Reads the ids of finished, unsent documents flagged as local. The query has no ORDER BY,
        /// so the list comes in whatever order the server returns it. An empty list means nothing
        /// is pending. IsSincronizado stays 0 until MarcarDocumentoSincronizado or
        /// MarcarDocumentosComoSincronizados sets it, so the same ids come back on every call until
        /// then.
        /// </summary>
        public List<int> GetIdsVentasLocalesSinEnviar(string targetConnection)
        {
            List<int> idsVentas = new List<int>();
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                string sql = "SELECT IdDocumento FROM Documento WHERE IsLocal=1 AND IsSincronizado = 0 AND IsFinalizado = 1";
                SqlCommand command = new SqlCommand(sql, connection);
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int idVenta = DataReaderHelper.GetInt(reader, 0);
                        idsVentas.Add(idVenta);
                    }
                }
                return idsVentas;
            }
        }

        /// <summary>
        /// SetParametrosDocumento always stores documents written here by InsertDocumento or
        /// InsertDocumentoWithId with IsSincronizado 0. Once finished, they appear in this list
        /// alongside local ones. Each id stays listed until MarcarDocumentoSincronizado or
        /// MarcarDocumentosComoSincronizados flags it. As with the local query, the list has no
        /// defined order.
        /// </summary>
        public List<int> GetIdsVentasAEnviarACentral(string targetConnection)
        {
            List<int> idsVentas = new List<int>();
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                // Unlike the local query, this also returns documents that did not originate here.
                string sql = "SELECT IdDocumento FROM Documento WHERE IsSincronizado = 0 AND IsFinalizado = 1";
                SqlCommand command = new SqlCommand(sql, connection);
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int idVenta = DataReaderHelper.GetInt(reader, 0);
                        idsVentas.Add(idVenta);
                    }
                }
                return idsVentas;
            }
        }

        /// <summary>
        /// Reads MaxIdDocumento from the Central table through TOP(1) with no ORDER BY. The query
        /// picks one row and does not say which one when there are several. The fallback below
        /// covers the empty and NULL cases, and any other value is returned unchanged.
        /// </summary>
        public int GetMaxDocumentoEnviadoCentral(string targetConnection)
        {
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                string sql = "SELECT TOP(1) MaxIdDocumento FROM Central";
                using (SqlCommand command = new SqlCommand(sql, connection))
                {
                    object result = command.ExecuteScalar();
                    if (result == null || result == DBNull.Value)
                    {
                        // With no Central row, or a NULL in it, this returns int.MaxValue. Any
                        // caller that compares document ids against it will then see every id as
                        // already sent.
                        return int.MaxValue;
                    }

                    // The cast unboxes directly, so it succeeds only when the column comes back as
                    // an int. A bigint or decimal value would raise InvalidCastException rather
                    // than convert.
                    return (int)result;
                }
            }
        }

        #endregion IsSincronizado

        #region BackupVentas

        /// <summary>
        /// Returns the stored backup marker for this terminal. GetIdsDocumentosParaBackup returns
        /// ids strictly greater than its argument, so this value is the lower bound to hand it:
        /// with a marker of 40, documents 41 and up are considered. With no matching Replicacion
        /// row the scalar is null, and the result is whatever ScalarHelper.GetInt yields for null.
        /// </summary>
        public int GetUltimoDocumentoBackup(string targetConnection)
        {
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT IdDocumentoBackup FROM Replicacion ");
                // The terminal's backup marker is keyed by the IdBalanza of the first Terminal
                // row.
                sql.AppendLine("WHERE IdBalanza = (SELECT TOP(1) IdBalanza FROM Terminal)");
                SqlCommand command = new SqlCommand(sql.ToString(),connection);
                return ScalarHelper.GetInt(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Writes the marker that GetUltimoDocumentoBackup reads. When Terminal has a row, the
        /// Terminal subquery matches the key GetIdBalanza reads. Once SetNewAnchorClient or
        /// SetNewAnchorServer has created this terminal's Replicacion row, the update has a row to
        /// change. The id is stored as given, with no comparison against the current marker.
        /// </summary>
        public void SetUltimoDocumentoBackup(int id, string targetConnection)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("UPDATE Replicacion ");
            // This updates nothing if the Replicacion row for this terminal does not exist yet.
            sql.AppendLine("SET IdDocumentoBackup = @Id WHERE IdBalanza = (SELECT TOP(1) IdBalanza FROM Terminal)");
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(sql.ToString(), connection);
                command.Parameters.AddWithValue("@Id", id);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns finished document ids above idMaxDocumento in ascending order, up to the first
        /// unfinished one. For example, with a marker of 4 and documents 5, 6, 7 and 8 where 7 is
        /// still open, the result is [5, 6] even though 8 is finished. After the marker moves to 6
        /// and 7 is finished, a later call returns [7, 8]. An empty list means the next document
        /// after the marker is open or none exists.
        /// </summary>
        public List<int> GetIdsDocumentosParaBackup(int idMaxDocumento, string targetConnection)
        {
            List<int> idDocumentos = new List<int>();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT IdDocumento, IsFinalizado FROM Documento");
            sql.AppendLine("WHERE IdDocumento > @IdMaxDocumento ORDER BY IdDocumento");
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(sql.ToString(), connection);
                command.Parameters.AddWithValue("@IdMaxDocumento", idMaxDocumento);
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        bool isFinalizado = DataReaderHelper.GetBoolean(reader, 1);
                        if (!isFinalizado)
                        {
                            // The scan stops at the first unfinished document, in IdDocumento
                            // order. Finished documents after an open one are left for a later
                            // call, so a backup marker set from this list never moves past a
                            // document still being edited.
                            break;
                        }
                        idDocumentos.Add(DataReaderHelper.GetInt(reader, 0));
                    }
                }
            }
            return idDocumentos;
        }

        /// <summary>
        /// Builds the header query whose column order is the contract with BuildDocumento.
        /// BuildDocumento reads the 33 columns by ordinal, from 0 (IdDocumento) to 32
        /// (NumeroSerie). Adding, removing or moving a column here needs the same change in
        /// BuildDocumento, or values land in the wrong properties or fail to convert.
        /// </summary>
        private string GetSelectDocumento()
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT [IdDocumento],[IdGlobal] ,[TipoDocumento],[IdSeccion]");
            sql.AppendLine(",[NumeroTerminal] ,[Numero] ,[ImpuestosIncluidos] ,[IdUsuario] ");
            sql.AppendLine(",[IdContacto] ,[IdMoneda] ,[IdArqueo] ,[Fecha] ,[Hora] ,[PorcentajeDescuento]");
            sql.AppendLine(",[TotalBruto] ,[TotalDescuento] ,[TotalImpuestos] ,[TotalNeto],[ImporteCambio]");
            sql.AppendLine(",[IdMonedaCambio] ,[CotizacionCambio] ,[IsFinalizado] ,[IdDocumentoAbono]");
            sql.AppendLine(",[IdRegistroEntrada],[IdPlantilla] ,[IsLocal],[IsSincronizado] ,[NumCopias],[IdBalanza]");
            sql.AppendLine(",[ModoTraining],[IsCancelado],[Serie],[NumeroSerie]");
            sql.AppendLine("FROM Documento WHERE IdDocumento = @IdDocumento");

            return sql.ToString();
        }

        /// <summary>
        /// The column order matches BuildLineaDocumento's ordinals, 0 (IdLineaDocumento) to 25
        /// (IdBalanza), so both must change together. The WHERE clause returns every line of the
        /// document in no defined order, so any ordering by Orden is up to whoever reads the Lineas
        /// list.
        /// </summary>
        private string GetSelectLineaDocumento()
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT [IdLineaDocumento],[IdDocumento] ,[IdUsuario] ,[IdArticulo] ,[Descripcion]");
            sql.AppendLine(",[IdImpuesto] ,[Unidades] ,[Peso] ,[IsVentaPorPeso] ,[Tara],[PrecioDefecto] ,[Precio]");
            sql.AppendLine(",[Descuento] ,[Importe] ,[ImporteConImpuestos] ,[DtosLinea],[DtosLineaConImpuestos]");
            sql.AppendLine(",[DtosCabecera],[DtosCabeceraConImpuestos],[IdFichaTrazabilidad],[Lote],[Orden]");
            sql.AppendLine(",[IdLineaAbono] ,[IdTransaction], [PesoEscurrido],[IdBalanza]");
            sql.AppendLine("FROM LineaDocumento WHERE IdDocumento = @IdDocumento");

            return sql.ToString();
        }

        /// <summary>
        /// Six columns, read by BuildImpuestoDocumento at ordinals 0 to 5. Both must change
        /// together.
        /// </summary>
        private string GetSelectImpuestoDocumento()
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT [IdImpuestoDocumento],[IdDocumento] ,[IdTipoImpuesto] ,[BaseImponible]");
            sql.AppendLine(",[Porcentaje] ,[Importe] "); 
            sql.AppendLine("FROM ImpuestoDocumento WHERE IdDocumento = @IdDocumento");

            return sql.ToString();
        }

        /// <summary>
        /// Thirteen columns, read by BuildMedioPagoDocumento at ordinals 0 (IdMedioPagoDocumento)
        /// to 12 (Informacion). Both must change together.
        /// </summary>
        private string GetSelectMedioPagoDocumento()
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT [IdMedioPagoDocumento],[IdDocumento],[IdMedioPago],[IdMoneda]");
            sql.AppendLine(",[Cotizacion],[Importe],[ImporteEnMonedaDocumento],[SobrePago],[IsPendiente]");
            sql.AppendLine(",[IsBloqueado],[IdMonedaSobrePago],[IdTransaccionElectronica],[Informacion]");
            sql.AppendLine("FROM MedioPagoDocumento  WHERE IdDocumento = @IdDocumento");

            return sql.ToString();
        }

        /// <summary>
        /// Copies the reader's current row into a new Documento by position. The reader must come
        /// from GetSelectDocumento's query and must already be on a row after Read returned true.
        /// The DataReaderHelper getters decide how NULL columns become values. The child lists are
        /// not filled here; GetDocumento adds lines, taxes and payments afterwards with their own
        /// queries.
        /// </summary>
        public Documento BuildDocumento(IDataReader dr)
        {
            Documento doc = new Documento();
            doc.IdDocumento = DataReaderHelper.GetInt(dr, 0);
            doc.IdGlobal = DataReaderHelper.GetGuid(dr, 1);
            doc.TipoDocumento = DataReaderHelper.GetInt(dr, 2);
            doc.IdSeccion = DataReaderHelper.GetInt(dr, 3);
            doc.NumeroTerminal = DataReaderHelper.GetInt(dr, 4);
            doc.Numero = DataReaderHelper.GetInt(dr, 5);
            doc.ImpuestosIncluidos = DataReaderHelper.GetBoolean(dr, 6);
            doc.IdUsuario = DataReaderHelper.GetInt(dr, 7);
            doc.IdContacto = DataReaderHelper.GetInt(dr, 8);
            doc.IdMoneda = DataReaderHelper.GetInt(dr, 9);
            // IdArqueo, IdRegistroEntrada and IdBalanza are Guid columns. When the document is
            // written back, SetParametrosDocumento passes them through
            // ParamsHelper.GetGuidOrDBNull, so the value read here decides whether the target
            // receives a Guid or DBNull.
            doc.IdArqueo = DataReaderHelper.GetGuid(dr, 10);
            doc.Fecha = DataReaderHelper.GetDateTime(dr, 11);
            doc.Hora = DataReaderHelper.GetInt(dr, 12);
            doc.PorcentajeDescuento = DataReaderHelper.GetDecimal(dr, 13);
            doc.TotalBruto = DataReaderHelper.GetDecimal(dr, 14);
            doc.TotalDescuento = DataReaderHelper.GetDecimal(dr, 15);
            doc.TotalImpuestos = DataReaderHelper.GetDecimal(dr, 16);
            doc.TotalNeto = DataReaderHelper.GetDecimal(dr, 17);
            doc.ImporteCambio = DataReaderHelper.GetDecimal(dr, 18);
            doc.IdMonedaCambio = DataReaderHelper.GetInt(dr, 19);
            doc.CotizacionCambio = DataReaderHelper.GetDecimal(dr, 20);
            doc.IsFinalizado = DataReaderHelper.GetBoolean(dr, 21);
            doc.IdDocumentoAbono = DataReaderHelper.GetInt(dr, 22);
            doc.IdRegistroEntrada = DataReaderHelper.GetGuid(dr, 23);
            doc.IdPlantilla = DataReaderHelper.GetInt(dr, 24);
            doc.IsLocal = DataReaderHelper.GetBoolean(dr, 25);
            doc.IsSincronizado = DataReaderHelper.GetBoolean(dr, 26);
            // Read as a smallint, matching the SqlDbType.SmallInt parameter that
            // SetParametrosDocumento uses for the same column.
            doc.NumCopias = DataReaderHelper.GetSmallInt(dr, 27);
            doc.IdBalanza = DataReaderHelper.GetGuid(dr, 28);
            doc.ModoTraining = DataReaderHelper.GetBoolean(dr, 29);
            doc.IsCancelado = DataReaderHelper.GetBoolean(dr, 30);
            doc.Serie = DataReaderHelper.GetString(dr, 31);
            doc.NumeroSerie = DataReaderHelper.GetInt(dr, 32);

            return doc;
        }

        /// <summary>
        /// Positional copy of a LineaDocumento row, with the same preconditions as BuildDocumento:
        /// the reader comes from GetSelectLineaDocumento and is already on a row. The IdDocumento
        /// read here is the source database's id. InsertDocumento replaces it, while
        /// InsertDocumentoWithId writes it unchanged.
        /// </summary>
        public LineaDocumento BuildLineaDocumento(IDataReader dr)
        {
            LineaDocumento linea = new LineaDocumento();
            linea.IdLineaDocumento = DataReaderHelper.GetInt(dr, 0);
            linea.IdDocumento = DataReaderHelper.GetInt(dr, 1);
            linea.IdUsuario = DataReaderHelper.GetInt(dr, 2);
            linea.IdArticulo = DataReaderHelper.GetInt(dr, 3);
            linea.Descripcion = DataReaderHelper.GetString(dr, 4);
            linea.IdImpuesto = DataReaderHelper.GetInt(dr, 5);
            linea.Unidades = DataReaderHelper.GetDecimal(dr, 6);
            linea.Peso = DataReaderHelper.GetDecimal(dr, 7);
            linea.IsVentaPorPeso = DataReaderHelper.GetBoolean(dr, 8);
            linea.Tara = DataReaderHelper.GetDecimal(dr, 9);
            linea.PrecioDefecto = DataReaderHelper.GetDecimal(dr, 10);
            linea.Precio = DataReaderHelper.GetDecimal(dr, 11);
            linea.Descuento = DataReaderHelper.GetDecimal(dr, 12);
            linea.Importe = DataReaderHelper.GetDecimal(dr, 13);
            linea.ImporteConImpuestos = DataReaderHelper.GetDecimal(dr, 14);
            linea.DtosLinea = DataReaderHelper.GetDecimal(dr, 15);
            linea.DtosLineaConImpuestos = DataReaderHelper.GetDecimal(dr, 16);
            linea.DtosCabecera = DataReaderHelper.GetDecimal(dr, 17);
            linea.DtosCabeceraConImpuestos = DataReaderHelper.GetDecimal(dr, 18);
            linea.IdFichaTrazabilidad = DataReaderHelper.GetInt(dr, 19);
            linea.Lote = DataReaderHelper.GetString(dr, 20);
            linea.Orden = DataReaderHelper.GetInt(dr, 21);
            linea.IdLineaAbono = DataReaderHelper.GetInt(dr, 22);
            // IdTransaction is read as a long, in step with the BigInt parameter used when the
            // line is written.
            linea.IdTransaction = DataReaderHelper.GetLong(dr, 23);
            linea.PesoEscurrido = DataReaderHelper.GetDecimal(dr, 24);
            linea.IdBalanza = DataReaderHelper.GetGuid(dr, 25);

            return linea;
        }

        /// <summary>
        /// Positional copy of a MedioPagoDocumento row from GetSelectMedioPagoDocumento's query.
        /// The two string columns at ordinals 11 and 12 are the ones
        /// SetParametrosMedioPagoDocumento later sends through GetStringOrDBNull with a size of 50.
        /// </summary>
        public MedioPagoDocumento BuildMedioPagoDocumento(IDataReader dr)
        {
            MedioPagoDocumento medioPago = new MedioPagoDocumento();
            medioPago.IdMedioPagoDocumento = DataReaderHelper.GetInt(dr, 0);
            medioPago.IdDocumento = DataReaderHelper.GetInt(dr, 1);
            medioPago.IdMedioPago = DataReaderHelper.GetInt(dr, 2);
            medioPago.IdMoneda = DataReaderHelper.GetInt(dr, 3);
            medioPago.Cotizacion = DataReaderHelper.GetDecimal(dr, 4);
            medioPago.Importe = DataReaderHelper.GetDecimal(dr, 5);
            medioPago.ImporteEnMonedaDocumento = DataReaderHelper.GetDecimal(dr, 6);
            medioPago.SobrePago = DataReaderHelper.GetDecimal(dr, 7);
            medioPago.IsPendiente = DataReaderHelper.GetBoolean(dr, 8);
            medioPago.IsBloqueado = DataReaderHelper.GetBoolean(dr, 9);
            medioPago.IdMonedaSobrePago = DataReaderHelper.GetInt(dr, 10);
            medioPago.IdTransaccionElectronica = DataReaderHelper.GetString(dr, 11);
            medioPago.Informacion = DataReaderHelper.GetString(dr, 12);
            return medioPago;
        }

        /// <summary>
        /// Positional copy of an ImpuestoDocumento row from GetSelectImpuestoDocumento's query. The
        /// reader must already be on a row.
        /// </summary>
        public ImpuestoDocumento BuildImpuestoDocumento(IDataReader dr)
        {
            ImpuestoDocumento impuesto = new ImpuestoDocumento();
            impuesto.IdImpuestoDocumento = DataReaderHelper.GetInt(dr, 0);
            impuesto.IdDocumento = DataReaderHelper.GetInt(dr, 1);
            impuesto.IdTipoImpuesto = DataReaderHelper.GetInt(dr, 2);
            impuesto.BaseImponible = DataReaderHelper.GetDecimal(dr, 3);
            impuesto.Porcentaje = DataReaderHelper.GetDecimal(dr, 4);
            impuesto.Importe = DataReaderHelper.GetDecimal(dr, 5);
            return impuesto;
        }

        private string GetInsertDocumento(bool incluirId)
        {
            StringBuilder sql = new StringBuilder();
            if (!incluirId)
            {
                sql.AppendLine("DECLARE @IdDocumento INT;");
                // The new id is MAX+1, worked out in the same batch as the INSERT. COALESCE gives
                // 1 on an empty table. For example, with 41 as the current max the row gets 42.
                sql.AppendLine("SELECT @IdDocumento = COALESCE( MAX(IdDocumento) + 1 , 1 ) FROM Documento;");
            }

            sql.AppendLine(" INSERT INTO Documento ");
            sql.AppendLine(" ([IdDocumento] ,[IdGlobal] ,[TipoDocumento] ,[IdSeccion] ,[NumeroTerminal]");
            sql.AppendLine(" ,[Numero] ,[ImpuestosIncluidos] ,[IdUsuario] ,[IdContacto] ,[IdMoneda]");
            sql.AppendLine(" ,[IdArqueo] ,[Fecha] ,[Hora],[PorcentajeDescuento] ,[TotalBruto],[TotalDescuento]");
            sql.AppendLine(" ,[TotalImpuestos],[TotalNeto],[ImporteCambio],[IdMonedaCambio],[CotizacionCambio]");
            sql.AppendLine(" ,[IsFinalizado],[IdDocumentoAbono],[IdRegistroEntrada],[IdPlantilla],[IsLocal]");
            sql.AppendLine(" ,[IsSincronizado] ,[NumCopias], [IdBalanza], [ModoTraining],[IsCancelado]");
            sql.AppendLine(" ,[Serie],[NumeroSerie])");
            sql.AppendLine(" VALUES");
            sql.AppendLine(" (@IdDocumento ,@IdGlobal ,@TipoDocumento ,@IdSeccion ,@NumeroTerminal");
            sql.AppendLine(" ,@Numero ,@ImpuestosIncluidos ,@IdUsuario ,@IdContacto ,@IdMoneda");
            sql.AppendLine(" ,@IdArqueo ,@Fecha ,@Hora,@PorcentajeDescuento ,@TotalBruto,@TotalDescuento");
            sql.AppendLine(" ,@TotalImpuestos,@TotalNeto,@ImporteCambio,@IdMonedaCambio,@CotizacionCambio");
            sql.AppendLine(" ,@IsFinalizado,@IdDocumentoAbono,@IdRegistroEntrada,@IdPlantilla,@IsLocal");
            sql.AppendLine(" ,@IsSincronizado ,@NumCopias, @IdBalanza,@ModoTraining,@IsCancelado");
            sql.AppendLine(" ,@Serie, @NumeroSerie);");

            if (!incluirId)
            {
                // This trailing SELECT is what returns the assigned id to ExecuteScalar in
                // InsertDocumento. Without it the (int) cast there would fail on a null result.
                sql.AppendLine("SELECT @IdDocumento");
            }

            return sql.ToString();
        }

        /// <summary>
        /// Same two modes as GetInsertDocumento, but without a trailing SELECT. Callers run it with
        /// ExecuteNonQuery and never read the new line id back.
        /// </summary>
        private string GetInsertLineaDocumento(bool incluirId)
        {
            StringBuilder sql = new StringBuilder();
            if (!incluirId)
            {
                sql.AppendLine("DECLARE @IdLineaDocumento INT");
                // MAX is recomputed on every execution, so a loop that inserts lines one by one in
                // the same transaction gets consecutive ids. After a max of 9, three lines become
                // 10, 11 and 12. An empty table starts at 1.
                sql.AppendLine("SELECT @IdLineaDocumento = COALESCE( MAX(IdLineaDocumento) + 1 , 1 ) FROM LineaDocumento;");
            }

            sql.AppendLine(" INSERT INTO LineaDocumento ");
            sql.AppendLine(" ([IdLineaDocumento],[IdDocumento],[IdUsuario],[IdArticulo],[Descripcion]");
            sql.AppendLine(" ,[IdImpuesto],[Unidades],[Peso],[IsVentaPorPeso],[Tara],[PrecioDefecto]");
            sql.AppendLine(" ,[Precio],[Descuento],[Importe],[ImporteConImpuestos],[DtosLinea]");
            sql.AppendLine(" ,[DtosLineaConImpuestos],[DtosCabecera],[DtosCabeceraConImpuestos]");
            sql.AppendLine(" ,[IdFichaTrazabilidad],[Lote],[Orden],[IdLineaAbono],[IdTransaction]");
            sql.AppendLine(" ,[PesoEscurrido],[IdBalanza])");
            sql.AppendLine(" VALUES");
            sql.AppendLine(" (@IdLineaDocumento,@IdDocumento,@IdUsuario,@IdArticulo,@Descripcion");
            sql.AppendLine(" ,@IdImpuesto,@Unidades,@Peso,@IsVentaPorPeso,@Tara,@PrecioDefecto");
            sql.AppendLine(" ,@Precio,@Descuento,@Importe,@ImporteConImpuestos,@DtosLinea");
            sql.AppendLine(" ,@DtosLineaConImpuestos,@DtosCabecera,@DtosCabeceraConImpuestos");
            sql.AppendLine(" ,@IdFichaTrazabilidad,@Lote,@Orden,@IdLineaAbono,@IdTransaction");
            sql.AppendLine(" ,@PesoEscurrido,@IdBalanza)");

            return sql.ToString();
        }

        /// <summary>
        /// Same two-mode pattern for payments. IdDocumento is always a parameter, so each payment
        /// row links to whatever document id the caller put on the object before the insert.
        /// </summary>
        private string GetInsertMedioPagoDocumento(bool incluirId)
        {
            StringBuilder sql = new StringBuilder();
            if (!incluirId)
            {
                sql.AppendLine("DECLARE @IdMedioPagoDocumento INT");
                // As for lines, MAX+1 is worked out on each execution, so payments inserted in
                // sequence get consecutive ids.
                sql.AppendLine("SELECT @IdMedioPagoDocumento = COALESCE( MAX(IdMedioPagoDocumento) + 1 , 1 ) FROM MedioPagoDocumento;");
            }
            sql.AppendLine(" INSERT INTO [MedioPagoDocumento]");
            sql.AppendLine(" ([IdMedioPagoDocumento],[IdDocumento],[IdMedioPago] ,[IdMoneda]");
            sql.AppendLine(" ,[Cotizacion],[Importe] ,[ImporteEnMonedaDocumento],[SobrePago] ");
            sql.AppendLine(" ,[IsPendiente],[IsBloqueado] ,[IdMonedaSobrePago],[IdTransaccionElectronica]");
            sql.AppendLine(" ,[Informacion])");
            sql.AppendLine(" VALUES");
            sql.AppendLine(" (@IdMedioPagoDocumento,@IdDocumento,@IdMedioPago,@IdMoneda");
            sql.AppendLine(" ,@Cotizacion,@Importe,@ImporteEnMonedaDocumento,@SobrePago");
            sql.AppendLine(" ,@IsPendiente,@IsBloqueado,@IdMonedaSobrePago,@IdTransaccionElectronica");
            sql.AppendLine(" ,@Informacion)");

            return sql.ToString();
        }

        /// <summary>
        /// Same two-mode pattern for the document's tax rows. It is also executed with
        /// ExecuteNonQuery and returns nothing.
        /// </summary>
        private string GetInsertImpuestoDocumento(bool incluirId)
        {
            StringBuilder sql = new StringBuilder();
            if (!incluirId)
            {
                sql.AppendLine("DECLARE @IdImpuestoDocumento INT");
                sql.AppendLine("SELECT @IdImpuestoDocumento = COALESCE( MAX(IdImpuestoDocumento) + 1 , 1 ) FROM ImpuestoDocumento;");
            }
            sql.AppendLine(" INSERT INTO [ImpuestoDocumento]");
            sql.AppendLine(" ([IdImpuestoDocumento],[IdDocumento],[IdTipoImpuesto] ,[BaseImponible]");
            sql.AppendLine(" ,[Porcentaje] ,[Importe])");
            sql.AppendLine(" VALUES");
            sql.AppendLine(" (@IdImpuestoDocumento,@IdDocumento,@IdTipoImpuesto ,@BaseImponible");
            sql.AppendLine(" ,@Porcentaje ,@Importe)");

            return sql.ToString();
        }

        public void SetParametrosDocumento(SqlCommand command, Documento documento, bool incluirId)
        {
            // Parameters are created only when the command has none, so a single command object
            // can be reused for every row in a loop. Each later call only overwrites the values.
            // The incluirId flag must stay the same on every call with the same command.
            if (command.Parameters.Count == 0)
            {

                if (incluirId)
                {
                    command.Parameters.Add(new SqlParameter("@IdDocumento", SqlDbType.Int));
                }

                command.Parameters.Add(new SqlParameter("@IdGlobal", SqlDbType.UniqueIdentifier));
                command.Parameters.Add(new SqlParameter("@TipoDocumento", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdSeccion", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@NumeroTerminal", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@Numero", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@ImpuestosIncluidos", SqlDbType.Bit));
                command.Parameters.Add(new SqlParameter("@IdUsuario", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdContacto", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdMoneda", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdArqueo", SqlDbType.UniqueIdentifier));
                command.Parameters.Add(new SqlParameter("@Fecha", SqlDbType.DateTime));
                command.Parameters.Add(new SqlParameter("@Hora", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@PorcentajeDescuento", SqlDbType.Money));
                command.Parameters.Add(new SqlParameter("@TotalBruto", SqlDbType.Money));
                command.Parameters.Add(new SqlParameter("@TotalDescuento", SqlDbType.Money));
                command.Parameters.Add(new SqlParameter("@TotalImpuestos", SqlDbType.Money));
                command.Parameters.Add(new SqlParameter("@TotalNeto", SqlDbType.Money));
                command.Parameters.Add(new SqlParameter("@ImporteCambio", SqlDbType.Money));
                command.Parameters.Add(new SqlParameter("@IdMonedaCambio", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@CotizacionCambio", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@IdDocumentoAbono", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdRegistroEntrada", SqlDbType.UniqueIdentifier));
                command.Parameters.Add(new SqlParameter("@IdPlantilla", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IsFinalizado", SqlDbType.Bit));
                command.Parameters.Add(new SqlParameter("@IsLocal", SqlDbType.Bit));
                command.Parameters.Add(new SqlParameter("@IsSincronizado", SqlDbType.Bit));
                command.Parameters.Add(new SqlParameter("@NumCopias", SqlDbType.SmallInt));
                command.Parameters.Add(new SqlParameter("@IdBalanza", SqlDbType.UniqueIdentifier));
                command.Parameters.Add(new SqlParameter("@ModoTraining", SqlDbType.Bit));
                command.Parameters.Add(new SqlParameter("@IsCancelado", SqlDbType.Bit));
                // The size of 12 also bounds what is sent. SqlParameter cuts a longer string to 12
                // characters instead of failing, so longer Serie values reach the target
                // shortened.
                command.Parameters.Add(new SqlParameter("@Serie", SqlDbType.NVarChar,12));
                command.Parameters.Add(new SqlParameter("@NumeroSerie", SqlDbType.Int));
            }

            if (incluirId)
            {
                command.Parameters["@IdDocumento"].Value = documento.IdDocumento;
            }
            command.Parameters["@IdGlobal"].Value = documento.IdGlobal;
            command.Parameters["@TipoDocumento"].Value = documento.TipoDocumento;
            command.Parameters["@IdSeccion"].Value = documento.IdSeccion;
            command.Parameters["@NumeroTerminal"].Value = documento.NumeroTerminal;
            command.Parameters["@Numero"].Value = documento.Numero;
            command.Parameters["@ImpuestosIncluidos"].Value = documento.ImpuestosIncluidos;
            command.Parameters["@IdUsuario"].Value = documento.IdUsuario;
            command.Parameters["@IdContacto"].Value = documento.IdContacto;
            command.Parameters["@IdMoneda"].Value = documento.IdMoneda;
            // Only these three Guid fields go through GetGuidOrDBNull. IdGlobal is assigned as it
            // is, so the target always receives the source's IdGlobal, and ExisteDocumento uses it
            // to find the copy again.
            command.Parameters["@IdArqueo"].Value = ParamsHelper.GetGuidOrDBNull(documento.IdArqueo);
            command.Parameters["@Fecha"].Value = documento.Fecha;
            command.Parameters["@Hora"].Value = documento.Hora;
            command.Parameters["@PorcentajeDescuento"].Value = documento.PorcentajeDescuento;
            command.Parameters["@TotalBruto"].Value = documento.TotalBruto;
            command.Parameters["@TotalDescuento"].Value = documento.TotalDescuento;
            command.Parameters["@TotalImpuestos"].Value = documento.TotalImpuestos;
            command.Parameters["@TotalNeto"].Value = documento.TotalNeto;
            command.Parameters["@ImporteCambio"].Value = documento.ImporteCambio;
            command.Parameters["@IdMonedaCambio"].Value = documento.IdMonedaCambio;
            command.Parameters["@CotizacionCambio"].Value = documento.CotizacionCambio;
            command.Parameters["@IsFinalizado"].Value = documento.IsFinalizado;
            command.Parameters["@IdDocumentoAbono"].Value = documento.IdDocumentoAbono;
            command.Parameters["@IdRegistroEntrada"].Value = ParamsHelper.GetGuidOrDBNull(documento.IdRegistroEntrada);
            command.Parameters["@IdPlantilla"].Value = documento.IdPlantilla;
            // IsLocal is copied from the source row, so a document created locally on one database
            // keeps IsLocal 1 on the database it is copied to.
            command.Parameters["@IsLocal"].Value = documento.IsLocal;
            // Copied documents are always stored as not yet synchronised, whatever flag the source
            // row had. This lets them be picked up again for forwarding.
            command.Parameters["@IsSincronizado"].Value = 0;
            command.Parameters["@NumCopias"].Value = documento.NumCopias;
            command.Parameters["@IdBalanza"].Value = ParamsHelper.GetGuidOrDBNull(documento.IdBalanza);
            command.Parameters["@ModoTraining"].Value = documento.ModoTraining;
            command.Parameters["@IsCancelado"].Value = documento.IsCancelado;
            command.Parameters["@Serie"].Value = ParamsHelper.GetStringOrDBNull(documento.Serie);
            command.Parameters["@NumeroSerie"].Value = documento.NumeroSerie;
        }

        /// <summary>
        /// Uses the same scheme as SetParametrosDocumento: parameters are created once and filled
        /// on every call. They are added for the first line of a loop, and every later line only
        /// replaces their values. The same incluirId must therefore be used throughout with one
        /// command.
        /// </summary>
        public void SetParametrosLineaDocumento(SqlCommand command, LineaDocumento linea, bool incluirId)
        {
            if (command.Parameters.Count == 0)
            {
                if (incluirId)
                {
                    command.Parameters.Add(new SqlParameter("@IdLineaDocumento", SqlDbType.Int));
                }

                command.Parameters.Add(new SqlParameter("@IdDocumento", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdUsuario", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdArticulo", SqlDbType.Int));
                // Descripcion is limited to 80 characters and Lote to 20, and longer strings are
                // cut to that size when sent. The Decimal parameters carry no precision or scale,
                // so SqlClient works them out from each value.
                command.Parameters.Add(new SqlParameter("@Descripcion", SqlDbType.NVarChar, 80));
                command.Parameters.Add(new SqlParameter("@IdImpuesto", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@Unidades", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@Peso", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@IsVentaPorPeso", SqlDbType.Bit));
                command.Parameters.Add(new SqlParameter("@Tara", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@PrecioDefecto", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@Precio", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@Descuento", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@Importe", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@ImporteConImpuestos", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@DtosLinea", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@DtosLineaConImpuestos", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@DtosCabecera", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@DtosCabeceraConImpuestos", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@IdFichaTrazabilidad", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@Lote", SqlDbType.NVarChar, 20));
                command.Parameters.Add(new SqlParameter("@Orden", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdLineaAbono", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdTransaction", SqlDbType.BigInt));
                command.Parameters.Add(new SqlParameter("@PesoEscurrido", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@IdBalanza", SqlDbType.UniqueIdentifier));
            }

            if (incluirId)
            {
                command.Parameters["@IdLineaDocumento"].Value = linea.IdLineaDocumento;
            }
            command.Parameters["@IdDocumento"].Value = linea.IdDocumento;
            command.Parameters["@IdUsuario"].Value = linea.IdUsuario;
            command.Parameters["@IdArticulo"].Value = linea.IdArticulo;
            command.Parameters["@Descripcion"].Value = ParamsHelper.GetStringOrDBNull(linea.Descripcion);
            command.Parameters["@IdImpuesto"].Value = linea.IdImpuesto;
            command.Parameters["@Unidades"].Value =linea.Unidades;
            command.Parameters["@Peso"].Value = linea.Peso;
            command.Parameters["@IsVentaPorPeso"].Value = linea.IsVentaPorPeso;
            command.Parameters["@Tara"].Value = linea.Tara;
            command.Parameters["@PrecioDefecto"].Value = linea.PrecioDefecto;
            command.Parameters["@Precio"].Value = linea.Precio;
            command.Parameters["@Descuento"].Value = linea.Descuento;
            command.Parameters["@Importe"].Value = linea.Importe;
            command.Parameters["@ImporteConImpuestos"].Value = linea.ImporteConImpuestos;
            command.Parameters["@DtosLinea"].Value = linea.DtosLinea;
            command.Parameters["@DtosLineaConImpuestos"].Value = linea.DtosLineaConImpuestos;
            command.Parameters["@DtosCabecera"].Value = linea.DtosCabecera;
            command.Parameters["@DtosCabeceraConImpuestos"].Value = linea.DtosCabeceraConImpuestos;
            command.Parameters["@IdFichaTrazabilidad"].Value = linea.IdFichaTrazabilidad;
            command.Parameters["@Lote"].Value =ParamsHelper.GetStringOrDBNull(linea.Lote);
            command.Parameters["@Orden"].Value = linea.Orden;
            command.Parameters["@IdLineaAbono"].Value = linea.IdLineaAbono;
            command.Parameters["@IdTransaction"].Value = linea.IdTransaction;
            command.Parameters["@PesoEscurrido"].Value = linea.PesoEscurrido;
            command.Parameters["@IdBalanza"].Value = linea.IdBalanza;
        }

        /// <summary>
        /// Payment version of the same scheme. Amounts use Money, the exchange rate uses Decimal,
        /// and the two strings are limited to 50 characters each.
        /// </summary>
        public void SetParametrosMedioPagoDocumento(SqlCommand command, MedioPagoDocumento medioPago, bool incluirId)
        {
            if (command.Parameters.Count == 0)
            {
                if (incluirId)
                {
                    command.Parameters.Add(new SqlParameter("@IdMedioPagoDocumento", SqlDbType.Int));
                }

                command.Parameters.Add(new SqlParameter("@IdDocumento", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdMedioPago", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdMoneda", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@Cotizacion", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@Importe", SqlDbType.Money));
                command.Parameters.Add(new SqlParameter("@ImporteEnMonedaDocumento", SqlDbType.Money));
                command.Parameters.Add(new SqlParameter("@SobrePago", SqlDbType.Money));
                command.Parameters.Add(new SqlParameter("@IsPendiente", SqlDbType.Bit));
                command.Parameters.Add(new SqlParameter("@IsBloqueado", SqlDbType.Bit));
                command.Parameters.Add(new SqlParameter("@IdMonedaSobrePago", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdTransaccionElectronica", SqlDbType.NVarChar, 50));
                command.Parameters.Add(new SqlParameter("@Informacion", SqlDbType.NVarChar, 50));
            }

            if (incluirId)
            {
                command.Parameters["@IdMedioPagoDocumento"].Value = medioPago.IdMedioPagoDocumento;
            }
            command.Parameters["@IdDocumento"].Value = medioPago.IdDocumento;
            command.Parameters["@IdMedioPago"].Value = medioPago.IdMedioPago;
            command.Parameters["@IdMoneda"].Value = medioPago.IdMoneda;
            command.Parameters["@Cotizacion"].Value = medioPago.Cotizacion;
            command.Parameters["@Importe"].Value = medioPago.Importe;
            command.Parameters["@ImporteEnMonedaDocumento"].Value = medioPago.ImporteEnMonedaDocumento;
            command.Parameters["@SobrePago"].Value = medioPago.SobrePago;
            command.Parameters["@IsPendiente"].Value = medioPago.IsPendiente;
            command.Parameters["@IsBloqueado"].Value = medioPago.IsBloqueado;
            command.Parameters["@IdMonedaSobrePago"].Value = medioPago.IdMonedaSobrePago;
            command.Parameters["@IdTransaccionElectronica"].Value = ParamsHelper.GetStringOrDBNull(medioPago.IdTransaccionElectronica);
            command.Parameters["@Informacion"].Value = ParamsHelper.GetStringOrDBNull(medioPago.Informacion);
        }

        /// <summary>
        /// Tax version of the same scheme. It is static because it touches no instance member.
        /// InsertDocumento and InsertDocumentoWithId call it just like the instance setters.
        /// </summary>
        public static void SetParametrosImpuestoDocumento(SqlCommand command, ImpuestoDocumento impuesto, bool incluirId)
        {
            if (command.Parameters.Count == 0)
            {
                if (incluirId)
                {
                    command.Parameters.Add(new SqlParameter("@IdImpuestoDocumento", SqlDbType.Int));
                }

                command.Parameters.Add(new SqlParameter("@IdDocumento", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdTipoImpuesto", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@BaseImponible", SqlDbType.Money));
                command.Parameters.Add(new SqlParameter("@Porcentaje", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@Importe", SqlDbType.Money));
            }

            if (incluirId)
            {
                command.Parameters["@IdImpuestoDocumento"].Value = impuesto.IdImpuestoDocumento;
            }
            command.Parameters["@IdDocumento"].Value = impuesto.IdDocumento;
            command.Parameters["@IdTipoImpuesto"].Value = impuesto.IdTipoImpuesto;
            command.Parameters["@BaseImponible"].Value = impuesto.BaseImponible;
            command.Parameters["@Porcentaje"].Value = impuesto.Porcentaje;
            command.Parameters["@Importe"].Value = impuesto.Importe;
        }

        /// <summary>
        /// Loads a document with four queries on one open connection: the header first, then lines,
        /// taxes and payments, each filtered by the same IdDocumento. Each reader is closed by its
        /// using block before the next command runs, so the connection never needs two open result
        /// sets at once. If the header row is missing, the child queries are skipped. The child
        /// objects keep the source ids, which InsertDocumentoWithId writes unchanged.
        /// </summary>
        public Documento GetDocumento(int idDocumento, string targetConnection)
        {
            Documento documento = null;
            try
            {
                string sqlDocumento = GetSelectDocumento();
                string sqlLineaDocumento = GetSelectLineaDocumento();
                string sqlImpuestoDocumento = GetSelectImpuestoDocumento();
                string sqlMedioPagoDocumento = GetSelectMedioPagoDocumento();
                using (SqlConnection connection = GetConnection(targetConnection))
                {
                    connection.Open();
                    // Parameters belong to a command, so each of the child commands below binds
                    // @IdDocumento again with the same value.
                    SqlCommand command = new SqlCommand(sqlDocumento, connection);
                    command.Parameters.AddWithValue("@IdDocumento", idDocumento);
                    using (IDataReader dr = command.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            documento = BuildDocumento(dr);
                        }
                    }

                    if (documento != null)
                    {
                        SqlCommand command2 = new SqlCommand(sqlLineaDocumento, connection);
                        command2.Parameters.AddWithValue("@IdDocumento", idDocumento);
                        using (IDataReader dr2 = command2.ExecuteReader())
                        {
                            while (dr2.Read())
                            {
                                LineaDocumento linea = BuildLineaDocumento(dr2);
                                documento.Lineas.Add(linea);
                            }
                        }
                        SqlCommand command3 = new SqlCommand(sqlImpuestoDocumento, connection);
                        command3.Parameters.AddWithValue("@IdDocumento", idDocumento);
                        using (IDataReader dr3 = command3.ExecuteReader())
                        {
                            while (dr3.Read())
                            {
                                ImpuestoDocumento impuesto = BuildImpuestoDocumento(dr3);
                                documento.Impuestos.Add(impuesto);
                            }
                        }

                        SqlCommand command4 = new SqlCommand(sqlMedioPagoDocumento, connection);
                        command4.Parameters.AddWithValue("@IdDocumento", idDocumento);
                        using (IDataReader dr4 = command4.ExecuteReader())
                        {
                            while (dr4.Read())
                            {
                                MedioPagoDocumento medioPago = BuildMedioPagoDocumento(dr4);
                                documento.MediosPago.Add(medioPago);
                            }
                        }    
                    }
                    // This return sits inside the using block, so the connection is closed on the
                    // way out whether documento is filled or null.
                    return documento;
                }
            }
            catch
            {
                // Any error returns null, the same result as a document that does not exist.
                return null;
            }
        }

        /// <summary>
        /// GetIdsDocumentosParaBackup stops at the first open document, but this value can lie past
        /// an open one. With document 5 open and 6 finished, it returns 6.
        /// </summary>
        public int GetLastIdDocumento(string targetConnection)
        {
            StringBuilder sql = new StringBuilder();
            // This ignores unfinished documents. On an empty result it returns whatever
            // ScalarHelper gives for NULL.
            sql.AppendLine("SELECT MAX(IdDocumento) FROM Documento WHERE IsFinalizado=1");
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(sql.ToString(), connection);
                return ScalarHelper.GetInt(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Looks the document up by IdGlobal, which SetParametrosDocumento copies unchanged. It
        /// therefore still finds a copy after InsertDocumento gave it a new IdDocumento. Any count
        /// above zero is reported as present.
        /// </summary>
        public bool ExisteDocumento(Guid idGlobal, string targetConnection)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT COUNT(IdDocumento) FROM Documento WHERE IdGlobal = @idGlobal");
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(sql.ToString(), connection);
                command.Parameters.AddWithValue("@idGlobal", idGlobal);
                return ScalarHelper.GetInt(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Copies a document onto the target with new ids. The header goes first, because only its
        /// INSERT returns the id that the lines, payments and taxes must then carry. Each child
        /// list reuses one command, whose parameters are created for its first item and refilled
        /// for the rest. All inserts share one transaction, so either the whole document with its
        /// children is written or, after a failure, none of it is.
        /// </summary>
        public void InsertDocumento(Documento documento, string targetConnection)
        {
            SqlTransaction trans = null;
            string sqlDocumento = GetInsertDocumento(false);
            string sqlLinea = GetInsertLineaDocumento(false);
            string sqlMedioPago = GetInsertMedioPagoDocumento(false);
            string sqlImpuesto = GetInsertImpuestoDocumento(false);
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                try
                {
                    connection.Open();
                    // Open and BeginTransaction are inside try. A failure to open therefore
                    // reaches the catch with trans still null, skips the rollback and is rethrown.
                    trans = connection.BeginTransaction();

                    // Every command takes trans as well as the connection. SqlClient refuses to
                    // run a command without it while the connection has a pending local
                    // transaction.
                    SqlCommand commandDoc = new SqlCommand(sqlDocumento, connection, trans);
                    SetParametrosDocumento(commandDoc, documento, false);
                    // This relies on the MAX+1 script ending with SELECT @IdDocumento. The id can
                    // differ from the source document's id.
                    int idDocumentoAsignado = (int)commandDoc.ExecuteScalar();
                    
                    SqlCommand commandLinea = new SqlCommand(sqlLinea, connection, trans);
                    foreach (LineaDocumento item in documento.Lineas)
                    {
                        // This overwrites IdDocumento on the caller's objects so the children
                        // point at the id just assigned on the target.
                        item.IdDocumento = idDocumentoAsignado;
                        SetParametrosLineaDocumento(commandLinea, item, false);
                        commandLinea.ExecuteNonQuery();
                    }

                    SqlCommand commandMedioPago = new SqlCommand(sqlMedioPago, connection, trans);
                    foreach (MedioPagoDocumento item in documento.MediosPago)
                    {
                        item.IdDocumento = idDocumentoAsignado;
                        SetParametrosMedioPagoDocumento(commandMedioPago, item, false);
                        commandMedioPago.ExecuteNonQuery();
                    }

                    SqlCommand commandImpuesto = new SqlCommand(sqlImpuesto, connection, trans);
                    foreach (ImpuestoDocumento item in documento.Impuestos)
                    {
                        item.IdDocumento = idDocumentoAsignado;
                        SetParametrosImpuestoDocumento(commandImpuesto, item, false);
                        commandImpuesto.ExecuteNonQuery();
                    }
                    // An empty Lineas, MediosPago or Impuestos list runs no child inserts, and
                    // then only the header is committed.
                    trans.Commit();
                }
                catch
                {
                    // The rollback is attempted only while the transaction still holds its
                    // connection. Once a transaction has been committed or rolled back, Connection
                    // is null and a second Rollback would throw.
                    if (trans != null && trans.Connection != null)
                    {
                        trans.Rollback();
                    }
                    // The exception is rethrown after rollback, so callers of InsertDocumento see
                    // the failure. The WithId variant reports it as false instead.
                    throw;
                }
            }
        }

        /// <summary>
        /// Copies a document keeping every source id. The header, lines, payments and taxes are
        /// inserted with the ids they already carry, so the child objects must already reference
        /// documento.IdDocumento, as they do when they come from GetDocumento. Failures are
        /// reported by the return value instead of an exception.
        /// </summary>
        public bool InsertDocumentoWithId(Documento documento, string targetConnection)
        {
            SqlTransaction trans = null;
            string sqlDocumento = GetInsertDocumento(true);
            string sqlLinea = GetInsertLineaDocumento(true);
            string sqlMedioPago = GetInsertMedioPagoDocumento(true);
            string sqlImpuesto = GetInsertImpuestoDocumento(true);
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                try
                {
                    connection.Open();
                    // The existence check runs on the connection before any transaction begins, so
                    // only the inserts that follow are atomic. It compares IdDocumento only, not
                    // IdGlobal.
                    SqlCommand command = new SqlCommand("SELECT IdDocumento FROM Documento WHERE IdDocumento=@IdDocumento", connection);
                    command.Parameters.AddWithValue("@IdDocumento", documento.IdDocumento);
                    int id = ScalarHelper.GetInt(command.ExecuteScalar());
                    // If a document with the same id already exists, nothing is written and the
                    // call counts as a success. This makes repeated sends harmless.
                    if (id == documento.IdDocumento)
                    {
                        return true;
                    }

                    // The transaction starts only after the check. A document found present
                    // therefore returns without opening one, and trans stays null.
                    trans = connection.BeginTransaction();

                    SqlCommand commandDoc = new SqlCommand(sqlDocumento, connection, trans);
                    SetParametrosDocumento(commandDoc, documento, true);
                    // ExecuteNonQuery is enough here, because the id is supplied rather than
                    // generated and the script has no trailing SELECT.
                    commandDoc.ExecuteNonQuery();

                    SqlCommand commandLinea = new SqlCommand(sqlLinea, connection, trans);
                    foreach (LineaDocumento item in documento.Lineas)
                    {
                        SetParametrosLineaDocumento(commandLinea, item, true);
                        commandLinea.ExecuteNonQuery();
                    }

                    SqlCommand commandMedioPago = new SqlCommand(sqlMedioPago, connection, trans);
                    foreach (MedioPagoDocumento item in documento.MediosPago)
                    {
                        SetParametrosMedioPagoDocumento(commandMedioPago, item, true);
                        commandMedioPago.ExecuteNonQuery();
                    }

                    SqlCommand commandImpuesto = new SqlCommand(sqlImpuesto, connection, trans);
                    foreach (ImpuestoDocumento item in documento.Impuestos)
                    {
                        SetParametrosImpuestoDocumento(commandImpuesto, item, true);
                        commandImpuesto.ExecuteNonQuery();
                    }
                    trans.Commit();
                    return true;
                }
                catch
                {
                    if (trans != null && trans.Connection != null)
                    {
                        trans.Rollback();
                    }
                    // Any failure, including a duplicate key in a child table, rolls back the
                    // whole document and returns false.
                    return false;
                }
            }
        }

        /// <summary>
        /// Sets IsSincronizado on one document. An id that matches no row updates nothing and
        /// raises no error, so calling it twice has the same effect as once.
        /// </summary>
        public void MarcarDocumentoSincronizado(int idDocumento, string targetConnection)
        {
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                string sql = "UPDATE Documento SET IsSincronizado= 1 WHERE IdDocumento= @IdDocumento";
                SqlCommand command = new SqlCommand(sql, connection);
                command.Parameters.AddWithValue("@IdDocumento", idDocumento);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes the header row only. The statement does not touch LineaDocumento,
        /// MedioPagoDocumento or ImpuestoDocumento, so what happens to those rows depends on the
        /// constraints defined in the database. An unknown id deletes nothing.
        /// </summary>
        public void DeleteDocumento(int idDocumento, string targetConnection)
        {
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                string sql = "DELETE FROM Documento WHERE IdDocumento= @IdDocumento";
                SqlCommand command = new SqlCommand(sql, connection);
                command.Parameters.AddWithValue("@IdDocumento", idDocumento);
                command.ExecuteNonQuery();
            }
        }

        #endregion BackupVentas

        #region Sincronizacion

        /// <summary>
        /// Takes the current change-tracking version once, as NewAnchor. Every table is counted
        /// against the same window, after oldAnchor and up to NewAnchor, so all counts describe one
        /// version range. Master tables are always counted, document tables only when
        /// includeDocuments is true, and tables with no changes are left out of Changes. With
        /// oldAnchor 120 and a current version of 120 the summary comes back empty; with 130, each
        /// table is counted. Pass the returned NewAnchor as newAnchor to GetInserts, GetUpdates and
        /// GetDeletes for the same window.
        /// </summary>
        public ChangesSummary GetChangesSummary(string targetConnection,Guid callerId, long oldAnchor,bool includeDocuments)
        {
            ChangesSummary result = new ChangesSummary();

            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                result.OldAnchor = oldAnchor;
                result.NewAnchor = GetNewAnchor(connection);
                // Tables are queried only when the tracking version has moved past the caller's
                // anchor. Otherwise the summary returned holds no changes.
                if (result.NewAnchor > result.OldAnchor)
                {
                    // MasterTables and DocumentTables come from TableMappings.Instance, and their
                    // order sets the order of entries in result.Changes.
                    foreach (string tableName in TableMappings.Instance.MasterTables)
                    {
                        TableChanges changes = this.GetTableChanges(connection, tableName, callerId, oldAnchor, result.NewAnchor);
                        if (changes.TotalChanges > 0)
                        {
                            result.Changes.Add(changes);
                        }
                    }
                    if (includeDocuments)
                    {
                        foreach (string tableName in TableMappings.Instance.DocumentTables)
                        {
                            TableChanges changes = this.GetTableChanges(connection, tableName, callerId, oldAnchor, result.NewAnchor);
                            if (changes.TotalChanges > 0)
                            {
                                result.Changes.Add(changes);
                            }
                        }
                    }
                }
                return result;
            }
            
        }

        /// <summary>
        /// Counts one table's inserts, updates and deletes in separate queries on the caller's open
        /// connection. The three queries use the same operation, version and context filters as
        /// GetInserts, GetUpdates and GetDeletes use for the same anchors and caller.
        /// QuoteIdentifier brackets the table name before it goes into the text.
        /// </summary>
        private TableChanges GetTableChanges(SqlConnection connection, string tableName,Guid callerId,long oldAnchor, long newAnchor)
        {
            TableChanges changes = new TableChanges();
            changes.TableName = tableName;
            string quotedTable = QuoteIdentifier(tableName);
            try
            {
                // An anchor of 0 means an initial sync. Every existing row is counted as an
                // insert, and no updates or deletes are reported.
                if (oldAnchor == 0)
                {
                    // With an anchor of 0 the live table is counted. This is the same set of rows
                    // that GetInserts pages through in its initial-sync branch.
                    string sqlInsert = string.Format( "SELECT COUNT(0) FROM {0}", quotedTable);
                    SqlCommand cmdInsert = new SqlCommand(sqlInsert, connection);
                    changes.InsertCount = ScalarHelper.GetInt( cmdInsert.ExecuteScalar());
                    changes.UpdateCount = 0;
                    changes.DeleteCount = 0;
                }
                else
                {
                    StringBuilder sqlInsert = new StringBuilder();
                    sqlInsert.AppendLine(string.Format("SELECT COUNT(0) FROM CHANGETABLE( CHANGES dbo.{0}, @OldAnchor) CT", quotedTable));
                    sqlInsert.AppendLine( " WHERE");
                    sqlInsert.AppendLine( " (CT.SYS_CHANGE_OPERATION ='U' OR CT.SYS_CHANGE_OPERATION = 'I')");
                    // Rows created after the NewAnchor taken in GetChangesSummary are left out. A
                    // row inserted while the sync runs waits for the next window instead of being
                    // counted now.
                    sqlInsert.AppendLine( " AND CT.SYS_CHANGE_CREATION_VERSION <= @NewAnchor");
                    sqlInsert.AppendLine( " AND ");
                    sqlInsert.AppendLine( " (");
                    sqlInsert.AppendLine( "    CT.SYS_CHANGE_CONTEXT IS NULL OR ");
                    // Rows whose change context equals the caller's id were written by that
                    // caller, and are excluded so they are not echoed back to it.
                    sqlInsert.AppendLine( string.Format( "    CT.SYS_CHANGE_CONTEXT <> CAST('{0}' AS varbinary(128))",callerId));
                    sqlInsert.AppendLine( " )");
                    SqlCommand cmdInsert = new SqlCommand(sqlInsert.ToString(),connection);
                    // The anchors are sent as parameters, while the caller id is written into the
                    // text as the Guid's 36-character string. The context is compared with the
                    // varbinary of that string, so only a change context set from the same text
                    // counts as the caller's own.
                    cmdInsert.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                    cmdInsert.Parameters.AddWithValue("@NewAnchor", newAnchor);
                    changes.InsertCount = ScalarHelper.GetInt(cmdInsert.ExecuteScalar());

                    StringBuilder sqlUpdate = new StringBuilder();
                    sqlUpdate.AppendLine(string.Format("SELECT COUNT(0) FROM CHANGETABLE( CHANGES dbo.{0}, @OldAnchor) CT", quotedTable));
                    sqlUpdate.AppendLine("WHERE CT.SYS_CHANGE_OPERATION = 'U'");
                    sqlUpdate.AppendLine(" AND CT.SYS_CHANGE_VERSION <= @NewAnchor");
                    // Updates count only rows created before the old anchor. A row both created
                    // and modified inside the window is reported once, as an insert, by the query
                    // above.
                    sqlUpdate.AppendLine(" AND (CT.SYS_CHANGE_CREATION_VERSION IS NULL OR CT.SYS_CHANGE_CREATION_VERSION < @OldAnchor)");
                    sqlUpdate.AppendLine(" AND ");
                    sqlUpdate.AppendLine(" (");
                    sqlUpdate.AppendLine("    CT.SYS_CHANGE_CONTEXT IS NULL OR ");
                    sqlUpdate.AppendLine(string.Format("    CT.SYS_CHANGE_CONTEXT <> CAST('{0}' AS varbinary(128))", callerId));
                    sqlUpdate.AppendLine(" )");
                    SqlCommand cmdUpdate = new SqlCommand(sqlUpdate.ToString(), connection);
                    cmdUpdate.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                    cmdUpdate.Parameters.AddWithValue("@NewAnchor", newAnchor);
                    changes.UpdateCount = ScalarHelper.GetInt(cmdUpdate.ExecuteScalar());

                    StringBuilder sqlDelete = new StringBuilder();
                    sqlDelete.AppendLine(string.Format("SELECT COUNT(0) FROM CHANGETABLE( CHANGES dbo.{0}, @OldAnchor) CT", quotedTable));
                    // Deletes are bounded by the version of the delete itself, with no
                    // creation-version filter.
                    sqlDelete.AppendLine("WHERE CT.SYS_CHANGE_OPERATION = 'D'");
                    sqlDelete.AppendLine(" AND CT.SYS_CHANGE_VERSION <= @NewAnchor");
                    sqlDelete.AppendLine(" AND ");
                    sqlDelete.AppendLine(" (");
                    sqlDelete.AppendLine("    CT.SYS_CHANGE_CONTEXT IS NULL OR ");
                    sqlDelete.AppendLine(string.Format("    CT.SYS_CHANGE_CONTEXT <> CAST('{0}' AS varbinary(128))", callerId));
                    sqlDelete.AppendLine(" )");
                    SqlCommand cmdDelete = new SqlCommand(sqlDelete.ToString(), connection);
                    cmdDelete.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                    cmdDelete.Parameters.AddWithValue("@NewAnchor", newAnchor);
                    changes.DeleteCount = ScalarHelper.GetInt(cmdDelete.ExecuteScalar());
                }
            }
            catch
            {
                throw;
            }
            return changes;
        }
        #endregion

        #region Arqueo

        /// <summary>
        /// Lists finished, unsent cash-ups by their Guid key, using the same two flags as the
        /// document lists. Each stays listed until MarcarArqueoSincronizado or
        /// MarcarDocumentosComoSincronizados flags it. The list has no defined order.
        /// </summary>
        public List<Guid> GetIdsArqueosAEnviarACentral(string targetConnection)
        {
            List<Guid> idsArqueos = new List<Guid>();
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                string sql = "SELECT IdArqueo FROM Arqueo WHERE IsSincronizado = 0 AND IsFinalizado = 1";
                SqlCommand command = new SqlCommand(sql, connection);
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        idsArqueos.Add(DataReaderHelper.GetGuid(reader, 0));
                    }
                }
                return idsArqueos;
            }
        }

        /// <summary>
        /// Reads four columns of one cash-up and sets IdArqueo from the argument rather than from
        /// the row. IsFinalizado and IsSincronizado are not read, because InsertArqueo writes both
        /// as 1 on the target.
        /// </summary>
        public Arqueo GetArqueo(Guid idArqueo, string targetConnection)
        {
            Arqueo arqueo = null;
            try
            {
                using (SqlConnection connection = GetConnection(targetConnection))
                {
                    connection.Open();
                    string sql = "SELECT IdBalanza,Numero,FechaInicio,FechaFin FROM Arqueo WHERE IdArqueo=@IdArqueo";
                    SqlCommand command = new SqlCommand(sql, connection);
                    command.Parameters.AddWithValue("@IdArqueo", idArqueo);
                    using (IDataReader dr = command.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            arqueo = new Arqueo();
                            arqueo.IdArqueo = idArqueo;
                            arqueo.IdBalanza = DataReaderHelper.GetGuid(dr, 0);
                            arqueo.Numero = DataReaderHelper.GetInt(dr, 1);
                            arqueo.FechaInicio = DataReaderHelper.GetDateTime(dr, 2);
                            arqueo.FechaFin = DataReaderHelper.GetDateTime(dr, 3);
                        }
                    }
                    return arqueo;
                }
            }
            catch
            {
                // Any error returns null, the same result as a missing cash-up.
                return null;
            }
        }

        /// <summary>
        /// Copies a cash-up. When one with the same IdArqueo is already present it writes nothing
        /// and still returns true, so sending the same cash-up twice leaves a single row. The
        /// existence check and the insert are separate statements with no transaction around them.
        /// </summary>
        public bool InsertArqueo(Arqueo arqueo, string targetConnection)
        {

            StringBuilder sqlExiste = new StringBuilder();
            sqlExiste.AppendLine("SELECT IdArqueo FROM Arqueo WHERE IdArqueo =@IdArqueo");

            StringBuilder sqlInsert = new StringBuilder();
            sqlInsert.AppendLine("INSERT INTO Arqueo (IdArqueo,IdBalanza,Numero,FechaInicio,FechaFin,IsFinalizado,IsSincronizado)");
            // Received cash-ups are stored as finalised and already synchronised, so they are not
            // sent on again.
            sqlInsert.AppendLine("VALUES (@IdArqueo,@IdBalanza,@Numero,@FechaInicio,@FechaFin,1,1)");
            
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                try
                {
                    connection.Open();
                    SqlCommand cmdExiste = new SqlCommand(sqlExiste.ToString(), connection);
                    cmdExiste.Parameters.AddWithValue("@IdArqueo", arqueo.IdArqueo);
                    // The cash-up is treated as present when the returned id matches the one being
                    // inserted.
                    bool existe = ScalarHelper.GetGuid(cmdExiste.ExecuteScalar()) == arqueo.IdArqueo;
                    if (existe)
                    {
                        return true;
                    }

                    // The insert runs on the same connection as the check, just after it. Only
                    // five values come from the object, because the two flags are fixed in the
                    // SQL.
                    SqlCommand command = new SqlCommand(sqlInsert.ToString(), connection);
                    command.Parameters.AddWithValue("@IdArqueo", arqueo.IdArqueo);
                    command.Parameters.AddWithValue("@IdBalanza", arqueo.IdBalanza);
                    command.Parameters.AddWithValue("@Numero", arqueo.Numero);
                    command.Parameters.AddWithValue("@FechaInicio", arqueo.FechaInicio);
                    command.Parameters.AddWithValue("@FechaFin", arqueo.FechaFin);
                    command.ExecuteNonQuery();
                    return true;
                }
                catch
                {
                    // Any failure is reported as false, and no exception reaches the caller.
                    return false;
                }
            }
        }

        /// <summary>
        /// Sets IsSincronizado on one cash-up. An unknown id updates nothing and raises no error.
        /// </summary>
        public void MarcarArqueoSincronizado(Guid idArqueo, string targetConnection)
        {
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                string sql = "UPDATE Arqueo SET IsSincronizado= 1 WHERE IdArqueo= @IdArqueo";
                SqlCommand command = new SqlCommand(sql, connection);
                command.Parameters.AddWithValue("@IdArqueo", idArqueo);
                command.ExecuteNonQuery();
            }
        }
        #endregion Arqueo

        #region Low Level
        
        /// <summary>
        /// Writes a DataTable of rows into tableName on the target by one of two routes. With
        /// useBulkInsert, SqlBulkCopy sends the table as it is and callerId is not used. Otherwise
        /// each row is marked Added and sent through an adapter whose INSERT text and parameters
        /// come from TableMappings for this table and callerId. Both routes run on a connection
        /// opened here and closed when the method returns.
        /// </summary>
        public void ApplyInserts(string targetConnection,Guid callerId, string tableName, DataTable inserts,bool useBulkInsert)
        {
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();

                if (useBulkInsert)
                {
                    this.BulkInsert(connection, tableName, inserts);
                }
                else
                {
                    // attach to inserts so it passes the 'rule'
                    foreach (DataRow row in inserts.Rows)
                    {
                        // SetAdded only works on rows in the Unchanged state. The adapter sends
                        // only Added rows to InsertCommand, so rows arriving in another state are
                        // not inserted.
                        row.SetAdded();
                    }

                    SqlDataAdapter adapter = new SqlDataAdapter();
                    // A failing row gets its RowError set and the remaining rows are still sent.
                    // Errors are not thrown from Update.
                    adapter.ContinueUpdateOnError = true;

                    // The INSERT text is built on each call for this table and callerId, and the
                    // adapter's InsertCommand shares the open connection.
                    String sqlInsert = TableMappings.Instance.GetInsertSQL(connection, tableName, callerId);
                    adapter.InsertCommand = new SqlCommand(sqlInsert, connection);
                    this.SetInsertParameters(connection, adapter, tableName);

                    // After Update, rows that were written are accepted and go back to Unchanged.
                    // Rows that failed keep their RowError, so the caller can find them in the
                    // same inserts table through HasErrors.
                    adapter.Update(inserts);
                }
            }
        }        
      
        private void BulkInsert(SqlConnection connection, string tableName, DataTable inserts)
        {
            // SqlBulkCopy with no column mappings matches columns by ordinal. The DataTable column
            // order must therefore match the destination table.
            using (SqlBulkCopy s = new SqlBulkCopy(connection))
            {
                // WriteToServer runs here with the default settings: no transaction, and the whole
                // DataTable sent in one batch.
                s.DestinationTableName = tableName;

                s.WriteToServer(inserts);
            }
        }

        /// <summary>
        /// Same adapter pattern as ApplyInserts, using the UPDATE text from
        /// TableMappings.GetUpdateSQL. Every row is marked Modified before the connection is
        /// opened. With an empty table, the update text and parameters are still built, but Update
        /// sends nothing.
        /// </summary>
        public void ApplyUpdates(string targetConnection, Guid callerId, string tableName, DataTable updates)
        {
            // attach to updates so it passes the 'rule'
            foreach (DataRow row in updates.Rows)
            {
                // SetModified marks each row for the adapter's UpdateCommand. It only works on
                // Unchanged rows.
                row.SetModified();
            }

            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.ContinueUpdateOnError = true;

                String sqlUpdate = TableMappings.Instance.GetUpdateSQL(connection,tableName, callerId);
                adapter.UpdateCommand = new SqlCommand(sqlUpdate, connection);
                this.SetUpdateParameters(connection, adapter, tableName);

                adapter.Update(updates);
            }
        }

        /// <summary>
        /// Deletes rows one at a time by primary key, using the key columns TableMappings reports
        /// for the table and the DELETE text from GetDeleteSQL for this callerId. There is no
        /// transaction, so if one DELETE throws, rows already deleted stay deleted and the rest are
        /// not tried. For a two-column key, each row fills both parameters before its DELETE runs.
        /// </summary>
        public void ApplyDeletes(string targetConnection, Guid callerId, string tableName, DataTable deletes)
        {
            // An empty table returns before any connection is opened.
            if (deletes.Rows.Count == 0)
            {
                return;
            }

            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();

                // The DELETE text comes from TableMappings for this callerId. No adapter is used,
                // so the key parameters are added by hand below.
                string sqlDelete = TableMappings.Instance.GetDeleteSQL(connection, tableName, callerId);
                SqlCommand cmd = new SqlCommand(sqlDelete, connection);
                List<FieldSchema> lstPrimaryKeys = TableMappings.Instance.GetPrimaryKeysSchema(connection, tableName);
                foreach (FieldSchema field in lstPrimaryKeys)
                {
                    // Each key parameter is created once, with the column's type and size. The
                    // loop below only changes values, so one command serves every row.
                    cmd.Parameters.Add(field.ParameterName,field.Type,field.Size,field.Name);
                }

                foreach (DataRow row in deletes.Rows)
                {
                    // get the pkey from the row
                    foreach (FieldSchema field in lstPrimaryKeys)
                    {
                        // Key values are read from the row by column name, so the deletes table
                        // must carry columns named exactly like the primary key fields.
                        cmd.Parameters[field.ParameterName].Value = row[field.Name];
                    }

                    // execute the delete query
                    cmd.ExecuteNonQuery();
                }
            }
        }
       
        /// <summary>
        /// Adds one parameter to the adapter's InsertCommand for each column of the TableMappings
        /// schema. The column name is the SourceColumn, so the adapter fills each parameter from
        /// the matching DataTable column. InsertCommand must be set before this is called.
        /// </summary>
        private void SetInsertParameters(SqlConnection connection, SqlDataAdapter adapter, string tableName)
        {
            List<FieldSchema> attributes = TableMappings.Instance.GetSchema(connection, tableName);
            foreach (FieldSchema attribute in attributes)
            {
                SqlParameter param = adapter.InsertCommand.Parameters.Add(attribute.ParameterName, attribute.Type, attribute.Size, attribute.Name);
                // Parameters take their values from the Original row version.
                param.SourceVersion = DataRowVersion.Original;
            }
        }
        
        /// <summary>
        /// Same as SetInsertParameters, for the UpdateCommand set in ApplyUpdates. The column names
        /// in the DataTable must match those in the schema.
        /// </summary>
        private void SetUpdateParameters(SqlConnection connection, SqlDataAdapter adapter, string tableName)
        {
            List<FieldSchema> attributes = TableMappings.Instance.GetSchema(connection, tableName);
            foreach (FieldSchema attribute in attributes)
            {
                SqlParameter param = adapter.UpdateCommand.Parameters.Add(attribute.ParameterName, attribute.Type, attribute.Size, attribute.Name);
                param.SourceVersion = DataRowVersion.Original;
            }
        }

        /// <summary>
        /// Adds key parameters only to the adapter's DeleteCommand, which must already be set. The
        /// same key list drives ApplyDeletes.
        /// </summary>
        private void SetDeleteParameters(SqlConnection connection, SqlDataAdapter adapter, string tableName)
        {
            List<FieldSchema> attributes = TableMappings.Instance.GetPrimaryKeysSchema(connection, tableName);
            foreach (FieldSchema attribute in attributes)
            {
                SqlParameter param = adapter.DeleteCommand.Parameters.Add(attribute.ParameterName, attribute.Type, attribute.Size, attribute.Name);
                param.SourceVersion = DataRowVersion.Original;
            }
        }
   

        /// <summary>
        /// Returns one page of rows for tableName. With oldAnchor above 0, the candidates are rows
        /// inserted or updated after it, created up to newAnchor and not written by callerId;
        /// otherwise they are all rows of the table. ROW_NUMBER over the primary key numbers the
        /// candidates, and TOP with RowNumber above PageNumber times RecordsPerPage picks the page.
        /// Reading everything means asking for pages from 0 until one returns fewer than
        /// RecordsPerPage rows. A negative oldAnchor takes the whole-table branch, like 0.
        /// </summary>
        public DataTable GetInserts(string targetConnection, Guid callerId, long oldAnchor, long newAnchor, string tableName, SyncPage page)
        {
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                StringBuilder command = new StringBuilder();
                // The fields are listed with the RESULT alias used on the derived table below, so
                // the outer query selects the table's columns from it.
                string fields = TableMappings.Instance.GetFieldsAsString(connection, tableName, "RESULT");
                String pkey = TableMappings.Instance.GetPrimaryKeysAsString(connection, tableName, "T");
                // innerJoin is used as the ON condition between the table alias T and the change
                // table alias CT, the same aliases passed here.
                string innerJoin = TableMappings.Instance.GetInnerJoinFieldsAsString(connection, tableName, "T", "CT");
                string quotedTable = QuoteIdentifier(tableName);
                if (oldAnchor > 0)
                {
                    // get only those that changed
                    command.AppendLine(string.Format("SELECT TOP({0}) {1} FROM ",page.RecordsPerPage, fields));
                    command.AppendLine("( ");
                    command.AppendLine(string.Format("SELECT ROW_NUMBER() OVER (ORDER BY {0}) AS RowNumber", pkey));
                    command.AppendLine(string.Format(", T.* FROM {0} T ", quotedTable));
                    command.AppendLine(string.Format("INNER JOIN CHANGETABLE(CHANGES dbo.{0},@OldAnchor ) CT", quotedTable));
                    command.AppendLine(string.Format("ON ({0})", innerJoin));
                    command.AppendLine(" WHERE ");
                    command.AppendLine(" (CT.SYS_CHANGE_OPERATION ='U' OR CT.SYS_CHANGE_OPERATION = 'I')");
                    command.AppendLine(" AND CT.SYS_CHANGE_CREATION_VERSION <= @NewAnchor");
                    command.AppendLine(" AND ");
                    command.AppendLine(" (");
                    command.AppendLine("    CT.SYS_CHANGE_CONTEXT IS NULL OR ");
                    command.AppendLine(string.Format("    CT.SYS_CHANGE_CONTEXT <> CAST('{0}' AS varbinary(128))", callerId));
                    command.AppendLine(" )");
                    command.AppendLine(") AS RESULT");
                    // PageNumber counts from zero. With 100 records per page, page 2 returns rows
                    // numbered 201 to 300 in primary key order.
                    command.AppendLine(string.Format("WHERE RESULT.RowNumber > {0} ",page.PageNumber * page.RecordsPerPage));
                    command.AppendLine("ORDER BY RESULT.RowNumber");
                }
                else
                {
                    // get all rows for the initial sync
                    command.AppendLine(string.Format("SELECT TOP({0}) {1} FROM ", page.RecordsPerPage, fields));
                    command.AppendLine("( ");
                    command.AppendLine(string.Format("SELECT ROW_NUMBER() OVER (ORDER BY {0}) AS RowNumber", pkey));
                    command.AppendLine(string.Format(", T.* FROM {0} T ",quotedTable));
                    command.AppendLine(") AS RESULT");
                    // The initial sync pages the whole table in the same way, ordered by primary
                    // key so that pages do not overlap.
                    command.AppendLine(string.Format("WHERE RESULT.RowNumber > {0} ", page.PageNumber * page.RecordsPerPage));
                    command.AppendLine("ORDER BY RESULT.RowNumber");
                }

                SqlDataAdapter adapter = new SqlDataAdapter();

                SqlCommand select = new SqlCommand(command.ToString(), connection);

                // Parameters are added only in the change branch, because the initial-sync text
                // contains neither @OldAnchor nor @NewAnchor.
                if (oldAnchor > 0)
                {
                    select.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                    select.Parameters.AddWithValue("@NewAnchor", newAnchor);
                }

                adapter.SelectCommand = select;

                DataTable data = new DataTable(tableName);
                // The connection is already open, so Fill leaves it open, and the using block
                // closes it on return.
                adapter.Fill(data);
                // GetUpdates repeats this loop; GetDeletes has none.
                foreach (DataColumn col in data.Columns)
                {
                    if (col.DataType == typeof(DateTime))
                    {
                        // With Unspecified mode, the DataTable does not shift dates by time zone
                        // when it is serialised to another machine.
                        col.DateTimeMode = DataSetDateTime.Unspecified; // provides for more generic date handling
                    }
                }


                return data;
            }
        }

        /// <summary>
        /// Pages updated rows the same way GetInserts pages changed rows, with the same page
        /// arithmetic and caller filter. There is no whole-table branch: CHANGETABLE is always
        /// queried, and GetTableChanges reports no updates when oldAnchor is 0.
        /// </summary>
        public DataTable GetUpdates(string targetConnection, Guid callerId, long oldAnchor, long newAnchor, string tableName, SyncPage page)
        {
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                StringBuilder command = new StringBuilder();
                string fields = TableMappings.Instance.GetFieldsAsString(connection, tableName, "RESULT");

                // get the primary keys
                String pkey = TableMappings.Instance.GetPrimaryKeysAsString( connection, tableName,"T");

                // get only those not created by the calling client
                string innerJoin = TableMappings.Instance.GetInnerJoinFieldsAsString( connection, tableName, "T", "CT");
                string quotedTable = QuoteIdentifier(tableName);
                command.AppendLine(string.Format("SELECT TOP({0}) {1} FROM ",page.RecordsPerPage, fields));
                command.AppendLine("( ");
                command.AppendLine(string.Format("SELECT ROW_NUMBER() OVER (ORDER BY {0}) AS RowNumber", pkey));
                command.AppendLine(string.Format(", T.* FROM {0} T ", quotedTable));
                command.AppendLine(string.Format("INNER JOIN CHANGETABLE(CHANGES dbo.{0},@OldAnchor ) CT", quotedTable));
                command.AppendLine(string.Format("ON ({0})", innerJoin));
                // Only rows whose last tracked operation is an update are candidates. Rows
                // inserted in the window come back from the change table as inserts, and
                // GetInserts handles them.
                command.AppendLine(" WHERE CT.SYS_CHANGE_OPERATION = 'U' ");                
                command.AppendLine(" AND CT.SYS_CHANGE_VERSION <= @NewAnchor");
                // Rows created inside the window are left to GetInserts, matching the update count
                // in GetTableChanges.
                command.AppendLine(" AND (CT.SYS_CHANGE_CREATION_VERSION IS NULL OR CT.SYS_CHANGE_CREATION_VERSION < @OldAnchor)");
                command.AppendLine(" AND ");
                command.AppendLine(" (");
                command.AppendLine("    CT.SYS_CHANGE_CONTEXT IS NULL OR ");
                command.AppendLine(string.Format("    CT.SYS_CHANGE_CONTEXT <> CAST('{0}' AS varbinary(128))", callerId));                
                command.AppendLine(" )");
                command.AppendLine(") AS RESULT");
                command.AppendLine(string.Format("WHERE RESULT.RowNumber > {0} ", page.PageNumber * page.RecordsPerPage));
                command.AppendLine("ORDER BY RESULT.RowNumber");


                SqlDataAdapter adapter = new SqlDataAdapter();

                SqlCommand select = new SqlCommand(command.ToString(), connection);

                // Both anchors are always bound here, because this query text always uses them.
                select.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                select.Parameters.AddWithValue("@NewAnchor", newAnchor);
                adapter.SelectCommand = select;

                DataTable data = new DataTable(tableName);
                adapter.Fill(data);
                foreach (DataColumn col in data.Columns)
                {
                    if (col.DataType == typeof(DateTime))
                    {
                        col.DateTimeMode = DataSetDateTime.Unspecified; // provides for more generic date handling
                    }
                }
                return data;
            }
        }
       
        /// <summary>
        /// Returns the primary key values of rows deleted after oldAnchor and up to newAnchor,
        /// leaving out callerId's own deletes. There is no SyncPage, so every delete in the window
        /// comes back in one DataTable. The key columns are selected with the CT prefix, so the
        /// result columns take the key names, which ApplyDeletes reads by name on the other side.
        /// </summary>
        public DataTable GetDeletes(string targetConnection, Guid callerId, long oldAnchor, long newAnchor, string tableName)
        {
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                StringBuilder sql = new StringBuilder();

                String pkcolumns = TableMappings.Instance.GetPrimaryKeysAsString(connection, tableName, "CT");
                // Deleted rows no longer exist in the table, so only their key columns can be read
                // from CHANGETABLE.
                sql.AppendLine(string.Format("SELECT {0} FROM CHANGETABLE(CHANGES dbo.{1}, @OldAnchor) CT", pkcolumns,QuoteIdentifier(tableName)));
                sql.AppendLine("WHERE ");
                sql.AppendLine("(");
                sql.AppendLine("   CT.SYS_CHANGE_OPERATION = 'D' ");                
                sql.AppendLine("   AND CT.SYS_CHANGE_VERSION <= @NewAnchor");
                sql.AppendLine("   AND ");
                sql.AppendLine("   (");
                sql.AppendLine("       CT.SYS_CHANGE_CONTEXT IS NULL OR ");
                sql.AppendLine(string.Format("       CT.SYS_CHANGE_CONTEXT <> CAST('{0}' AS varbinary(128))", callerId));
                sql.AppendLine("   )");
                sql.AppendLine(")");

                SqlDataAdapter adapter = new SqlDataAdapter();

                SqlCommand select = new SqlCommand(sql.ToString(), connection);
                select.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                select.Parameters.AddWithValue("@NewAnchor", newAnchor);
                adapter.SelectCommand = select;

                DataTable data = new DataTable(tableName);
                adapter.Fill(data);
                return data;
            }
        }

        #endregion Low Level

        #region Low Level

        /// <summary>
        /// Returns true without contacting any database.
        /// </summary>
        public bool IsOnLine()
        {
            return true;
        }

        /// <summary>
        /// Lists the names of the stores GestorDataTienda loads. GetConnectionString accepts each
        /// name and resolves it to that store's server and database.
        /// </summary>
        public List<string> GetTargetDatabases()
        {
            List<string> masterDatabases = new List<string>();
            try
            {
                // A new GestorDataTienda is created on each call and its Load result is not kept,
                // so the list reflects the stores at the time of the call.
                GestorDataTienda gestorTienda = new GestorDataTienda();
                List<Tienda> stores = gestorTienda.Load();
                foreach (Tienda store in stores)
                {
                    masterDatabases.Add(store.Nombre);
                }
            }
            catch
            {
                // On any failure the caller receives an empty list, never an exception.
                masterDatabases = new List<string>();
            }
            return masterDatabases;
        }

        /// <summary>
        /// Reads the first Terminal row and reports its connection settings. With no row, both
        /// flags stay false as set in the initialiser and the other fields are left unassigned. For
        /// example, TipoConexion 1 with an empty server IP still reports no client link.
        /// </summary>
        public InfoTerminal GetInfoTerminal(string targetConnection)
        {
            InfoTerminal result = new InfoTerminal{ IsClientConnectedToServer = false, IsServerConnectedToCentral = false };
            using (SqlConnection connection = this.GetConnection(targetConnection))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand("SELECT TOP(1) TipoConexion, DireccionIPServidor ,IsConectadoCentral, DireccionIPCentral, NombreDatabaseCentral, IsBalanzaBackup FROM Terminal", connection))
                {
                    using (IDataReader dr = command.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            // TipoConexion is read as a smallint, and only the value 1 is given
                            // meaning below.
                            short tipoConexion = DataReaderHelper.GetSmallInt(dr, 0);
                            result.IPServer= DataReaderHelper.GetString(dr, 1);
                            // The terminal is treated as a client of a server only when
                            // TipoConexion is 1 and a server IP is set.
                            result.IsClientConnectedToServer = tipoConexion == 1 && !string.IsNullOrEmpty(result.IPServer);
                            bool isConectadoCentral = DataReaderHelper.GetBoolean(dr, 2);
                            result.IPCentral = DataReaderHelper.GetString(dr, 3);
                            result.DatabaseCentral = DataReaderHelper.GetString(dr, 4);
                            // The central link is reported only when the flag is set and a central
                            // IP is present.
                            result.IsServerConnectedToCentral = isConectadoCentral && !string.IsNullOrEmpty(result.IPCentral);
                            // IsBalanzaBackup is copied as read, independent of the other columns.
                            result.IsBalanzaBackUp = DataReaderHelper.GetBoolean(dr, 5);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the IdBalanza of the first Terminal row. SetNewAnchorClient, SetNewAnchorServer,
        /// GetOldAnchorClient and GetOldAnchorServer use it as the key to find this terminal's
        /// Replicacion row. This method opens its own connection, so each of those methods uses two
        /// connections per call.
        /// </summary>
        public Guid GetIdBalanza(string targetConnection)
        {
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand("SELECT TOP(1) IdBalanza FROM Terminal", connection))
                {
                    object result = command.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        // The unboxing cast requires a uniqueidentifier column, and any other type
                        // raises InvalidCastException.
                        return (Guid)result;
                    }
                    // Guid.Empty is returned when the Terminal table is empty. Anchor reads and
                    // writes then use Guid.Empty as the terminal key.
                    return Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Resolves the name to a connection string and hands it to the TruncateTable class. An
        /// unknown store name gives an empty string, and the method then does nothing rather than
        /// open a connection.
        /// </summary>
        public void TruncateTable(string targetConnection, string tableName)
        {
            string connectionString = this.GetConnectionString(targetConnection);
            if (!string.IsNullOrEmpty(connectionString))
            {
                // TruncateTable here is the class of that name, not this method. How the table is
                // emptied is left to TruncarTabla.
                TruncateTable objLimpiador = new TruncateTable();
                objLimpiador.ConnectionString = connectionString;
                objLimpiador.TruncarTabla(tableName);
            }
        }

        #endregion Low Level

        #region Terminal

        /// <summary>
        /// Binds this database to a central system id and reports the outcome. With a stored
        /// Guid.Empty and an incoming X, it writes X and returns 0. With stored X and incoming X,
        /// it returns 0 without writing. With stored Y and incoming X, it returns -1 and writes
        /// nothing. When the stored and incoming values are both Guid.Empty, the equality check
        /// returns 0 and nothing is written.
        /// </summary>
        public int RegistrarRed(string targetConnection, InfoRegistroCentral info)
        {
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                Guid idSistemaEnCentral;
                using (SqlCommand command = new SqlCommand("SELECT TOP(1) IdSistema FROM Central", connection))
                {
                    // ScalarHelper.GetGuid turns the scalar into a Guid. How it treats an empty
                    // Central table decides which of the cases below applies.
                    idSistemaEnCentral = ScalarHelper.GetGuid(command.ExecuteScalar());
                }
                // -1 means this network is already registered to a different system. 0 means it
                // was already registered to this system or has just been registered.
                if (idSistemaEnCentral != Guid.Empty && idSistemaEnCentral != info.IdSistema)
                {
                    return -1;
                }

                if (idSistemaEnCentral == info.IdSistema)
                {
                    return 0;
                }

                StringBuilder sql = new StringBuilder();
                // When Central has rows, they are updated in place. Only an empty Central gains a
                // row.
                sql.AppendLine("IF EXISTS (SELECT TOP(1) IdCentral FROM Central)");
                // This UPDATE has no WHERE, so every Central row takes the new IdSistema.
                sql.AppendLine("  UPDATE Central SET IdSistema = @IdSistema;");
                sql.AppendLine("ELSE ");
                sql.AppendLine("  INSERT INTO Central (IdCentral,IdSistema) ");
                sql.AppendLine("  VALUES (@IdCentral, @IdSistema) ");
                using (SqlCommand command = new SqlCommand(sql.ToString(), connection))
                {
                    command.Parameters.AddWithValue("@IdSistema", info.IdSistema);
                    // A fresh IdCentral is generated, but it is used only when no Central row
                    // exists yet.
                    command.Parameters.AddWithValue("@IdCentral", Guid.NewGuid());
                    // ExecuteNonQuery runs the whole IF/ELSE batch in one round trip, so the
                    // existence test and the write are sent together.
                    command.ExecuteNonQuery();
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns an InfoRegistroCentral with only IdSistema set, taken from the first row of the
        /// Sistema table. That is a different table from the Central table RegistrarRed reads and
        /// writes. Other members keep their defaults.
        /// </summary>
        public InfoRegistroCentral GetInfoRegistroCentral(string targetConnection)
        {
            InfoRegistroCentral info = new InfoRegistroCentral();

            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();

                using (SqlCommand command = new SqlCommand("SELECT TOP(1) IdSistema FROM Sistema", connection))
                {
                    info.IdSistema = ScalarHelper.GetGuid(command.ExecuteScalar());
                }
                return info;
            }
        }

        /// <summary>
        /// Bulk form of MarcarDocumentoSincronizado and MarcarArqueoSincronizado. Afterwards,
        /// GetIdsVentasAEnviarACentral, GetIdsVentasLocalesSinEnviar and
        /// GetIdsArqueosAEnviarACentral return empty lists until more documents or cash-ups are
        /// finished. Open documents keep IsSincronizado 0.
        /// </summary>
        public void MarcarDocumentosComoSincronizados(string targetConnection)
        {
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                // Finished documents and cash-ups are flagged here, each in a separate statement
                // with no transaction around them.
                using (SqlCommand command = new SqlCommand("UPDATE Documento SET IsSincronizado = 1 WHERE IsSincronizado = 0 AND IsFinalizado = 1", connection))
                {
                    command.ExecuteNonQuery();
                }

                // Cash-ups are flagged second, so if the document update throws, this statement
                // does not run.
                using (SqlCommand command = new SqlCommand("UPDATE Arqueo SET IsSincronizado = 1 WHERE IsSincronizado = 0 AND IsFinalizado = 1", connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }
        #endregion Terminal

        #region Support

        /// <summary>
        /// Opens a connection only to read the current change-tracking version. The value can be
        /// stored with SetNewAnchorClient or SetNewAnchorServer and read back as the old anchor by
        /// the matching GetOldAnchor method.
        /// </summary>
        public long GetNewAnchor(string targetConnection)
        {
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                return GetNewAnchor(connection);
            }
        }

        /// <summary>
        /// GetChangesSummary passes its open connection here, so the anchor and the counts that
        /// follow come from one connection.
        /// </summary>
        private long GetNewAnchor(SqlConnection connection)
        {
            string sql = "SELECT CHANGE_TRACKING_CURRENT_VERSION()";
            SqlCommand command = new SqlCommand(sql, connection);
            object result = command.ExecuteScalar();
            // CHANGE_TRACKING_CURRENT_VERSION() returns NULL when change tracking is off. The cast
            // then throws instead of returning an anchor.
            return (long)result;
        }

        /// <summary>
        /// Stores newAnchor as this terminal's LocalAnchor and creates the Replicacion row when it
        /// is missing. When the row exists, ServerAnchor is left as it is. With no row yet and
        /// newAnchor 250, the row becomes (IdBalanza, 250, 0); a later call with 300 changes only
        /// LocalAnchor, to 300. GetOldAnchorClient reads the value back.
        /// </summary>
        public void SetNewAnchorClient(string targetConnection, long newAnchor)
        {
            Guid idBalanza = GetIdBalanza(targetConnection);
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                StringBuilder sql = new StringBuilder();
                sql.AppendLine(" IF EXISTS (SELECT IdBalanza FROM Replicacion WHERE IdBalanza = @IdBalanza )");
                // This UPDATE sets the new LocalAnchor on this terminal's row only.
                sql.AppendLine("    UPDATE Replicacion SET LocalAnchor = @NewAnchor WHERE IdBalanza = @IdBalanza");
                sql.AppendLine(" ELSE");
                sql.AppendLine("    INSERT INTO Replicacion ");
                sql.AppendLine("      (IdBalanza, LocalAnchor, ServerAnchor )");
                sql.AppendLine("    VALUES");
                // A new row starts with ServerAnchor 0, which the sync reads as the initial sync
                // for that direction.
                sql.AppendLine("      (@IdBalanza,@NewAnchor, 0) ");
                using (SqlCommand command = new SqlCommand(sql.ToString(), connection))
                {
                    command.Parameters.AddWithValue("@IdBalanza", idBalanza);
                    command.Parameters.AddWithValue("@NewAnchor", newAnchor);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Mirror of SetNewAnchorClient for ServerAnchor. A new row is (IdBalanza, 0, newAnchor),
        /// and an existing row keeps its LocalAnchor. A new row starts LocalAnchor at 0, so the
        /// next GetOldAnchorClient returns 0. GetOldAnchorServer reads the value back.
        /// </summary>
        public void SetNewAnchorServer(string targetConnection, long newAnchor)
        {
            Guid idBalanza = GetIdBalanza(targetConnection);
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                StringBuilder sql = new StringBuilder();
                sql.AppendLine(" IF EXISTS (SELECT IdBalanza FROM Replicacion WHERE IdBalanza = @IdBalanza )");
                // This UPDATE also touches only this terminal's row.
                sql.AppendLine("    UPDATE Replicacion SET ServerAnchor = @NewAnchor WHERE IdBalanza = @IdBalanza");
                sql.AppendLine(" ELSE");
                sql.AppendLine("    INSERT INTO Replicacion ");
                sql.AppendLine("      (IdBalanza, LocalAnchor, ServerAnchor )");
                sql.AppendLine("    VALUES");
                sql.AppendLine("      (@IdBalanza, 0, @NewAnchor) ");
                using (SqlCommand command = new SqlCommand(sql.ToString(), connection))
                {
                    command.Parameters.AddWithValue("@IdBalanza", idBalanza);
                    command.Parameters.AddWithValue("@NewAnchor", newAnchor);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Reads this terminal's ServerAnchor, as written by SetNewAnchorServer. A value of 0 makes
        /// GetTableChanges count every row as an insert and GetInserts take its whole-table branch.
        /// </summary>
        public long GetOldAnchorServer(string targetConnection)
        {
            Guid idBalanza = GetIdBalanza(targetConnection);
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT ServerAnchor FROM Replicacion WHERE IdBalanza = @IdBalanza");
                using (SqlCommand command = new SqlCommand(sql.ToString(), connection))
                {
                    command.Parameters.AddWithValue("@IdBalanza", idBalanza);
                    // A missing Replicacion row yields whatever ScalarHelper returns for null. The
                    // caller then uses that value as the old anchor.
                    return ScalarHelper.GetLong(command.ExecuteScalar());
                }
            }
        }

        /// <summary>
        /// Reads this terminal's LocalAnchor, as written by SetNewAnchorClient. As with the server
        /// anchor, a LocalAnchor of 0 leads the sync methods into their initial-sync paths.
        /// </summary>
        public long GetOldAnchorClient(string targetConnection)
        {
            Guid idBalanza = GetIdBalanza(targetConnection);
            using (SqlConnection connection = GetConnection(targetConnection))
            {
                connection.Open();
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT LocalAnchor FROM Replicacion WHERE IdBalanza = @IdBalanza");
                using (SqlCommand command = new SqlCommand(sql.ToString(), connection))
                {
                    command.Parameters.AddWithValue("@IdBalanza", idBalanza);
                    return ScalarHelper.GetLong(command.ExecuteScalar());
                }
            }
        }

        private string GetConnectionString(string connectionName)
        {
            // Only these two names, compared without regard to case, are read from the application
            // config. Every other name is looked up as a store.
            if (connectionName.ToLower().Equals("LocalConnection".ToLower()) || connectionName.ToLower().Equals("SharedConnection".ToLower()))
            {
                return ConfigurationManager.ConnectionStrings[connectionName].ConnectionString;
            }

            // Store names are compared in lower case, so "North" and "NORTH" pick the same store.
            // The store list is loaded again on each call, and the first matching store wins.
            GestorDataTienda gestorTienda = new GestorDataTienda();
            List<Tienda> stores = gestorTienda.Load();
            foreach (Tienda store in stores)
            {
                if (store.Nombre.ToLower().Equals(connectionName.ToLower()))
                {
                    StringBuilder sql = new StringBuilder();
                    // With server S and database D, the string starts "Data Source=S;Initial
                    // Catalog=D;" and the authentication settings follow.
                    sql.AppendFormat("Data Source={0};Initial Catalog={1};", store.ServerName, store.DatabaseName);
                    // Windows authentication is used. MultipleActiveResultSets is enabled on store
                    // connections.
                    sql.AppendLine("Integrated Security=true; MultipleActiveResultSets=true");
                    return sql.ToString();
                }
            }
            // An unknown name yields an empty string, which makes GetConnection return null.
            return "";
        }

        /// <summary>
        /// Every table name the sync queries put into SQL text goes through this, including after
        /// the dbo. prefix, so a name with a closing bracket still forms one identifier.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            // This wraps the name in brackets and doubles any closing bracket, so "a]b" becomes
            // "[a]]b]".
            return "[" + name.Replace("]", "]]") + "]";
        }

        private SqlConnection GetConnection(string connectionName)
        {
            // Each call builds a new, unopened SqlConnection. Every caller in this class opens it
            // itself and disposes it with a using block.
            string connectionString = this.GetConnectionString(connectionName);
            if (!String.IsNullOrEmpty(connectionString))
            {
                return new SqlConnection(connectionString);
            }
            // Callers open the returned connection without checking for null, so an unknown name
            // ends in a NullReferenceException.
            return null;
        }
 
        #endregion Support
    }
}
