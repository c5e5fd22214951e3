using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    /// <summary>
    /// Documentos (tiquets, facturas, envasado, autoservicio) con sus líneas, medios de pago e
    /// impuestos, el documento activo de cada vendedor y la numeración. Los métodos con isOnLine
    /// trabajan contra el servidor (true) o la base de datos local (false); los filtros lo indican
    /// con su Ubicacion.
    /// </summary>
    public class DataServiceDocumento : DataServiceShared, IDataServiceDocumento
    {
        #region Métodos de Documento

        public InfoDocumentoActivo GetInfoDocumentoActivo(int idUsuario, bool isOnLine)
        {
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                return GetInfoDocumentoActivo(idUsuario, connection, null);
            }
        }

        private InfoDocumentoActivo GetInfoDocumentoActivo(int idUsuario, SqlConnection connection, SqlTransaction transaction)
        {
            InfoDocumentoActivo info = new InfoDocumentoActivo();
            info.IdUsuario = idUsuario;

            SqlCommand command = new SqlCommand("SELECT TOP(1) IdDocumento FROM DocumentoActivo WHERE IdUsuario = @IdUsuario", connection, transaction);
            command.Parameters.AddWithValue("@IdUsuario", idUsuario);
            object result = command.ExecuteScalar();
            if (result != null && result != DBNull.Value)
            {
                info.ExisteDocumentoActivo = true;
                info.IdDocumento = (int)result;
            }
            return info;
        }

        /// <summary>
        /// Vendedores que tienen un documento activo (venta sin finalizar).
        /// </summary>
        public IList<int> GetUsuariosConVentas(bool isOnLine)
        {
            List<int> usuarios = new List<int>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand("SELECT IdUsuario FROM DocumentoActivo", connection);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        usuarios.Add(DataReaderHelper.GetInt(dr, 0));
                    }
                }
            }
            return usuarios;
        }

        public bool ExisteUsuario(int idUsuario, bool isOnLine)
        {
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand("SELECT COUNT(IdUsuario) FROM Usuario WHERE IdUsuario = @IdUsuario", connection);
                command.Parameters.AddWithValue("@IdUsuario", idUsuario);
                return ScalarHelper.GetInt(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Cabecera y líneas; los impuestos y medios de pago se cargan con AsociarImpuestosYMediosPago.
        /// Devuelve null si no existe.
        /// </summary>
        public Documento GetDocumento(int idDocumento, bool isOnLine)
        {
            Documento documento = null;
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();

                SqlCommand command = new SqlCommand(SqlHelperDocumento.GetSelectDocumento(), connection);
                command.Parameters.AddWithValue("@IdDocumento", idDocumento);
                using (IDataReader dr = command.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        documento = SqlHelperDocumento.BuildDocumento(dr);
                    }
                }

                if (documento != null)
                {
                    command = new SqlCommand(SqlHelperDocumento.GetSelectLineasDocumento(), connection);
                    command.Parameters.AddWithValue("@IdDocumento", idDocumento);
                    using (IDataReader dr = command.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            LineaDocumento linea = SqlHelperDocumento.BuildLineaDocumento(dr);
                            linea.Documento = documento;
                            documento.Lineas.Add(linea);
                        }
                    }
                    documento.IsLoadedOnLine = isOnLine;
                    documento.ClearState();
                }
            }
            return documento;
        }

        /// <summary>
        /// Carga los impuestos y medios de pago del documento desde donde se cargó (IsLoadedOnLine).
        /// Cada medio de pago lleva su MedioPago y su Moneda, leídos de la base de datos local.
        /// </summary>
        public void AsociarImpuestosYMediosPago(Documento documento)
        {
            if (documento == null)
                return;

            using (SqlConnection connection = GetConnection(documento.IsLoadedOnLine))
            {
                connection.Open();

                documento.Impuestos.Clear();
                SqlCommand command = new SqlCommand(SqlHelperDocumento.GetSelectImpuestosDocumento(), connection);
                command.Parameters.AddWithValue("@IdDocumento", documento.IdDocumento);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        ImpuestoDocumento impuesto = SqlHelperDocumento.BuildImpuestoDocumento(dr);
                        impuesto.Documento = documento;
                        documento.Impuestos.Add(impuesto);
                    }
                }

                documento.MediosPago.Clear();
                command = new SqlCommand(SqlHelperDocumento.GetSelectMediosPagoDocumento(), connection);
                command.Parameters.AddWithValue("@IdDocumento", documento.IdDocumento);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        MedioPagoDocumento medioPago = SqlHelperDocumento.BuildMedioPagoDocumento(dr);
                        medioPago.Documento = documento;
                        medioPago.MedioPago = new DataServiceMedioPago().GetMedioPago(medioPago.IdMedioPago);
                        medioPago.Moneda = new DataServiceMoneda().GetMoneda(medioPago.IdMoneda);
                        documento.MediosPago.Add(medioPago);
                    }
                }
            }
        }

        /// <summary>
        /// El documento activo del vendedor, completo, o null si no tiene.
        /// </summary>
        public Documento GetDocumentoActivo(int idUsuario, bool isOnLine)
        {
            InfoDocumentoActivo info = GetInfoDocumentoActivo(idUsuario, isOnLine);
            if (!info.ExisteDocumentoActivo)
                return null;

            Documento documento = GetDocumento(info.IdDocumento, isOnLine);
            AsociarImpuestosYMediosPago(documento);
            return documento;
        }

        public void AddLineaToDocumento(int idDocumento, LineaDocumento linea, bool isOnLine)
        {
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                linea.IdDocumento = idDocumento;
                InsertLinea(linea, connection, null);
            }
        }

        /// <summary>
        /// Inserta un documento sin finalizar con sus líneas, medios de pago e impuestos y lo deja
        /// como documento activo de su vendedor.
        /// </summary>
        public void InsertDocumento(Documento documento, bool isOnLine)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    InsertDocumentoCompleto(documento, transaction);

                    SqlCommand command = new SqlCommand(SqlHelperDocumento.GetInsertDocumentoActivo(), connection, transaction);
                    SqlHelperDocumento.SetParametrosDocumentoActivo(command, documento.IdDocumento, documento.IdUsuario);
                    command.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
            documento.IsLoadedOnLine = isOnLine;
        }

        /// <summary>
        /// Inserta un documento ya cerrado: toma su número y lo guarda finalizado.
        /// </summary>
        public void InsertDocumentoFinalizado(Documento documento, bool isOnLine)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    documento.Numero = GetNumeroDocumento(documento, transaction);
                    AsignarSerie(documento, transaction, isOnLine);
                    documento.IsFinalizado = true;
                    InsertDocumentoCompleto(documento, transaction);

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
            documento.IsLoadedOnLine = isOnLine;
        }

        /// <summary>
        /// Numera y cierra el documento y lo quita de los documentos activos.
        /// </summary>
        public void FinalizarDocumento(Documento documento, bool isOnLine)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    documento.Numero = GetNumeroDocumento(documento, transaction);
                    AsignarSerie(documento, transaction, isOnLine);
                    documento.IsFinalizado = true;

                    SqlCommand command = new SqlCommand("UPDATE Documento SET Numero = @Numero, Serie = @Serie, NumeroSerie = @NumeroSerie, IsFinalizado = 1 WHERE IdDocumento = @IdDocumento", connection, transaction);
                    command.Parameters.AddWithValue("@Numero", documento.Numero);
                    command.Parameters.AddWithValue("@Serie", ParamsHelper.GetStringOrDBNull(documento.Serie));
                    command.Parameters.AddWithValue("@NumeroSerie", documento.NumeroSerie);
                    command.Parameters.AddWithValue("@IdDocumento", documento.IdDocumento);
                    command.ExecuteNonQuery();

                    command = new SqlCommand("DELETE FROM DocumentoActivo WHERE IdDocumento = @IdDocumento", connection, transaction);
                    command.Parameters.AddWithValue("@IdDocumento", documento.IdDocumento);
                    command.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
            documento.ClearState();
        }

        public void CancelarDocumento(Documento documento, bool isOnLine)
        {
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand("UPDATE Documento SET IsCancelado = @IsCancelado WHERE IdDocumento = @IdDocumento", connection);
                command.Parameters.AddWithValue("@IsCancelado", documento.IsCancelado);
                command.Parameters.AddWithValue("@IdDocumento", documento.IdDocumento);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Guarda la cabecera si ha cambiado y las líneas, medios de pago e impuestos nuevos,
        /// modificados o borrados.
        /// </summary>
        public void UpdateDocumento(Documento documento, bool isOnLine)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    if (documento.IsModified)
                    {
                        SqlCommand command = new SqlCommand(SqlHelperDocumento.GetUpdateDocumento(), connection, transaction);
                        SqlHelperDocumento.SetParametrosDocumento(command, documento, true);
                        command.ExecuteNonQuery();
                    }

                    foreach (LineaDocumento linea in documento.Lineas)
                    {
                        linea.IdDocumento = documento.IdDocumento;
                        if (linea.IsNew || linea.IdLineaDocumento == 0)
                            InsertLinea(linea, connection, transaction);
                        else if (linea.IsModified)
                        {
                            SqlCommand command = new SqlCommand(SqlHelperDocumento.GetUpdateLineaDocumento(), connection, transaction);
                            SqlHelperDocumento.SetParametrosLineaDocumento(command, linea, true);
                            command.ExecuteNonQuery();
                        }
                    }
                    foreach (MedioPagoDocumento medioPago in documento.MediosPago)
                    {
                        medioPago.IdDocumento = documento.IdDocumento;
                        if (medioPago.IsNew || medioPago.IdMedioPagoDocumento == 0)
                            InsertMedioPago(medioPago, transaction);
                        else if (medioPago.IsModified)
                        {
                            SqlCommand command = new SqlCommand(SqlHelperDocumento.GetUpdateMedioPagoDocumento(), connection, transaction);
                            SqlHelperDocumento.SetParametrosMedioPagoDocumento(command, medioPago, true);
                            command.ExecuteNonQuery();
                        }
                    }
                    foreach (ImpuestoDocumento impuesto in documento.Impuestos)
                    {
                        impuesto.IdDocumento = documento.IdDocumento;
                        if (impuesto.IsNew || impuesto.IdImpuestoDocumento == 0)
                            InsertImpuesto(impuesto, transaction);
                        else if (impuesto.IsModified)
                        {
                            SqlCommand command = new SqlCommand(SqlHelperDocumento.GetUpdateImpuestoDocumento(), connection, transaction);
                            SqlHelperDocumento.SetParametrosImpuestoDocumento(command, impuesto, true);
                            command.ExecuteNonQuery();
                        }
                    }

                    ExecuteDeletes(SqlHelperDocumento.GetDeleteLineaDocumento(), "@IdLineaDocumento", documento.LineasBorradas, transaction);
                    ExecuteDeletes(SqlHelperDocumento.GetDeleteMedioPagoDocumento(), "@IdMedioPagoDocumento", documento.MediosPagoBorrados, transaction);
                    ExecuteDeletes(SqlHelperDocumento.GetDeleteImpuestoDocumento(), "@IdImpuestoDocumento", documento.ImpuestosBorrados, transaction);

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }

            documento.LineasBorradas.Clear();
            documento.MediosPagoBorrados.Clear();
            documento.ImpuestosBorrados.Clear();
            ClearStateDocumento(documento);
        }

        public void AsignarAbonoDocumento(int idDocumento, int idAbono, bool isOnLine)
        {
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand("UPDATE Documento SET IdDocumentoAbono = @IdDocumentoAbono WHERE IdDocumento = @IdDocumento", connection);
                command.Parameters.AddWithValue("@IdDocumentoAbono", idAbono);
                command.Parameters.AddWithValue("@IdDocumento", idDocumento);
                command.ExecuteNonQuery();
            }
        }

        #endregion

        #region Consultas

        /// <summary>
        /// Número de documentos por día y tipo entre las fechas del filtro.
        /// </summary>
        public IList<ResumenVentaDia> GetResumenVentasDia(FiltroDocumento filtro)
        {
            List<ResumenVentaDia> resumen = new List<ResumenVentaDia>();
            using (SqlConnection connection = GetConnection(filtro.Ubicacion == UbicacionDocumento.Servidor))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(SqlHelperConsultaDocumentos.GetSelectResumenVentasDia(filtro), connection);
                command.Parameters.AddWithValue("@FechaInicio", filtro.FechaInicio);
                command.Parameters.AddWithValue("@FechaFin", filtro.FechaFin);
                using (IDataReader dr = command.ExecuteReader())
                {
                    ResumenVentaDia dia = null;
                    while (dr.Read())
                    {
                        DateTime fecha = DataReaderHelper.GetDateTime(dr, 0);
                        if (dia == null || dia.Fecha != fecha)
                        {
                            dia = new ResumenVentaDia { Fecha = fecha };
                            resumen.Add(dia);
                        }
                        int count = DataReaderHelper.GetInt(dr, 2);
                        switch ((TipoDocumento)DataReaderHelper.GetInt(dr, 1))
                        {
                            case TipoDocumento.Factura: dia.VentasCount += count; break;
                            case TipoDocumento.Tiquet: dia.TiquetsCount += count; break;
                            case TipoDocumento.Envasado: dia.EnvasadoCount += count; break;
                            case TipoDocumento.AutoServicio: dia.AutoServicioCount += count; break;
                        }
                    }
                }
            }
            return resumen;
        }

        public IList<Documento> GetDocumentos(FiltroDocumento filtro)
        {
            using (SqlConnection connection = GetConnection(filtro.Ubicacion == UbicacionDocumento.Servidor))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(SqlHelperDocumento.GetSelectDocumentos(filtro), connection);
                SqlHelperDocumento.SetParametrosFiltroDocumento(command, filtro);
                return ReadCabeceras(command, filtro.Ubicacion == UbicacionDocumento.Servidor);
            }
        }

        /// <summary>
        /// Los últimos documentos finalizados de una balanza (0: todas), los más recientes primero.
        /// </summary>
        public IList<Documento> GetUltimosDocumentos(FiltroUltimosDocumentos filtro)
        {
            bool isOnLine = filtro.Ubicacion == UbicacionDocumento.Servidor;
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand();
                command.Connection = connection;

                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT TOP(@NumeroDocumentos) D.IdDocumento, D.NumeroTerminal, D.Numero, D.TipoDocumento,");
                sql.AppendLine("       D.Fecha, D.Hora, D.TotalNeto, D.IsLocal, D.IdUsuario, U.Nombre");
                sql.AppendLine("FROM Documento D");
                sql.AppendLine("LEFT JOIN Usuario U ON (D.IdUsuario = U.IdUsuario)");
                sql.AppendLine("WHERE D.IsFinalizado = 'True' AND IsNull(D.ModoTraining,'False') = @ModoTraining");
                command.Parameters.AddWithValue("@NumeroDocumentos", filtro.NumeroDocumentos);
                command.Parameters.AddWithValue("@ModoTraining", filtro.ModoTraining);
                if (filtro.NumeroBalanza != 0)
                {
                    sql.AppendLine("AND D.NumeroTerminal = @NumeroTerminal");
                    command.Parameters.AddWithValue("@NumeroTerminal", filtro.NumeroBalanza);
                }
                if (filtro.TiposDocumento != null && filtro.TiposDocumento.Count > 0)
                {
                    List<string> nombres = new List<string>();
                    for (int i = 0; i < filtro.TiposDocumento.Count; i++)
                    {
                        nombres.Add("@TipoDocumento" + i);
                        command.Parameters.AddWithValue("@TipoDocumento" + i, filtro.TiposDocumento[i]);
                    }
                    sql.AppendLine(string.Format("AND D.TipoDocumento IN ({0})", string.Join(",", nombres.ToArray())));
                }
                sql.AppendLine("ORDER BY D.IdDocumento DESC");
                command.CommandText = sql.ToString();

                return ReadCabeceras(command, isOnLine);
            }
        }

        private IList<Documento> ReadCabeceras(SqlCommand command, bool isOnLine)
        {
            List<Documento> documentos = new List<Documento>();
            using (IDataReader dr = command.ExecuteReader())
            {
                while (dr.Read())
                {
                    Documento documento = SqlHelperDocumento.BuildDocumentoCabeceraWithUsuario(dr);
                    documento.IsLoadedOnLine = isOnLine;
                    documentos.Add(documento);
                }
            }
            return documentos;
        }

        #endregion

        #region Métodos de NumeracionDocumentos

        /// <summary>
        /// Últimos números de cada tipo de documento en el ámbito del tipo de numeración.
        /// </summary>
        public NumeracionDocumentos GetNumeracionDocumentos(short tipoNumeracion, int idMostrador, int numeroBalanza, bool isOnLine)
        {
            NumeracionDocumentos numeracion = new NumeracionDocumentos();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                numeracion.NumeroFactura = GetNumeracion(TipoDocumento.Factura, tipoNumeracion, idMostrador, numeroBalanza, connection);
                numeracion.NumeroTiquet = GetNumeracion(TipoDocumento.Tiquet, tipoNumeracion, idMostrador, numeroBalanza, connection);
                numeracion.NumeroEnvasado = GetNumeracion(TipoDocumento.Envasado, tipoNumeracion, idMostrador, numeroBalanza, connection);
                numeracion.NumeroAutoServicio = GetNumeracion(TipoDocumento.AutoServicio, tipoNumeracion, idMostrador, numeroBalanza, connection);
            }
            numeracion.ClearState();
            return numeracion;
        }

        private int GetNumeracion(TipoDocumento tipoDocumento, short tipoNumeracion, int idMostrador, int numeroBalanza, SqlConnection connection)
        {
            SqlCommand command = new SqlCommand("SELECT Numero FROM NumeracionDocumento WHERE TipoDocumento = @TipoDocumento AND IdSeccion = @IdSeccion AND NumeroTerminal = @NumeroTerminal", connection);
            SetParametrosAmbitoNumeracion(command, tipoDocumento, tipoNumeracion, idMostrador, numeroBalanza);
            return ScalarHelper.GetInt(command.ExecuteScalar());
        }

        public void SetNumeracionDocumentos(short tipoNumeracion, TipoDocumento tipoDocumento, int nuevoNumero, int idMostrador, int numeroBalanza, bool isOnLine)
        {
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("IF EXISTS (SELECT Numero FROM NumeracionDocumento WHERE TipoDocumento = @TipoDocumento AND IdSeccion = @IdSeccion AND NumeroTerminal = @NumeroTerminal)");
                sql.AppendLine("  UPDATE NumeracionDocumento SET Numero = @Numero");
                sql.AppendLine("  WHERE TipoDocumento = @TipoDocumento AND IdSeccion = @IdSeccion AND NumeroTerminal = @NumeroTerminal");
                sql.AppendLine("ELSE");
                sql.AppendLine("  INSERT INTO NumeracionDocumento (TipoDocumento, IdSeccion, NumeroTerminal, Numero, IsBloqueado)");
                sql.AppendLine("  VALUES (@TipoDocumento, @IdSeccion, @NumeroTerminal, @Numero, 0)");
                SqlCommand command = new SqlCommand(sql.ToString(), connection);
                SetParametrosAmbitoNumeracion(command, tipoDocumento, tipoNumeracion, idMostrador, numeroBalanza);
                command.Parameters.AddWithValue("@Numero", nuevoNumero);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Guarda el nuevo tipo de numeración del sistema.
        /// </summary>
        public void CambiarTipoNumeracionDocumentos(short idTipoNumeracion, int idMostrador, int numeroTerminal, bool isOnLine)
        {
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand("UPDATE Sistema SET TipoNumeracionTiquets = @TipoNumeracion", connection);
                command.Parameters.AddWithValue("@TipoNumeracion", idTipoNumeracion);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Mismo ámbito que SqlHelperNumeracion: por sistema (0, 0), por mostrador (mostrador, 0) o
        /// por terminal (mostrador, terminal).
        /// </summary>
        private static void SetParametrosAmbitoNumeracion(SqlCommand command, TipoDocumento tipoDocumento, short tipoNumeracion, int idMostrador, int numeroBalanza)
        {
            command.Parameters.AddWithValue("@TipoDocumento", (int)tipoDocumento);
            command.Parameters.AddWithValue("@IdSeccion", tipoNumeracion == (short)TipoNumeracionTiquets.PorSistema ? 0 : idMostrador);
            command.Parameters.AddWithValue("@NumeroTerminal", tipoNumeracion == (short)TipoNumeracionTiquets.PorTerminal ? numeroBalanza : 0);
        }

        private int GetNumeroDocumento(Documento documento, SqlTransaction transaction)
        {
            SqlCommand command = new SqlCommand("SELECT TOP(1) TipoNumeracionTiquets FROM Sistema", transaction.Connection, transaction);
            short tipoNumeracion = ScalarHelper.GetSmallInt(command.ExecuteScalar());

            command = new SqlCommand(SqlHelperNumeracion.GetSelectNumeroDocumento(), transaction.Connection, transaction);
            SqlHelperNumeracion.SetParametrosNumeroDocumento(command, documento, tipoNumeracion);
            int numero = ScalarHelper.GetInt(command.ExecuteScalar());
            if (numero < 0)
                throw new DataServiceException(TipoDataServiceException.Generico);
            return numero;
        }

        /// <summary>
        /// Los tiquets reales toman la serie activa y su siguiente número.
        /// La serie se fija y se comprueba en la base de datos local (DataServiceSerieDocumento): en
        /// línea, con el documento en el servidor, se lee y se avanza en la local, en su transacción.
        /// </summary>
        private void AsignarSerie(Documento documento, SqlTransaction transaction, bool isOnLine)
        {
            if (documento.ModoTraining || documento.TipoDocumento != (int)TipoDocumento.Tiquet)
                return;

            if (isOnLine)
            {
                using (SqlConnection connection = GetConnection(false))
                {
                    connection.Open();
                    SqlTransaction transactionLocal = connection.BeginTransaction();
                    AsignarSerie(documento, transactionLocal, false);
                    transactionLocal.Commit();
                }
                return;
            }

            SerieDocumento serie = DataServiceSerieDocumento.GetSerieActiva(transaction.Connection, transaction);
            if (serie == null)
                return;

            documento.Serie = serie.Serie;
            documento.NumeroSerie = serie.SiguienteNumero;
            SqlCommand command = new SqlCommand("UPDATE SerieDocumento SET SiguienteNumero = SiguienteNumero + 1 WHERE Serie = @Serie", transaction.Connection, transaction);
            command.Parameters.AddWithValue("@Serie", serie.Serie);
            command.ExecuteNonQuery();
        }

        #endregion

        #region Otros Métodos

        public bool IsDocumentoActivoDirty(long anchor)
        {
            using (SqlConnection connection = GetConnection(true))
            {
                connection.Open();
                SqlCommand command = new SqlCommand("SELECT COUNT(CT.IdUsuario) FROM CHANGETABLE(CHANGES dbo.DocumentoActivo, @OldAnchor) CT", connection);
                command.Parameters.AddWithValue("@OldAnchor", anchor);
                return ScalarHelper.GetInt(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Marca (o libera) el documento activo del vendedor como en uso por una balanza.
        /// </summary>
        public void BloquearDocumentoActivo(int idUsuario, int numeroBalanza, bool value)
        {
            using (SqlConnection connection = GetConnection(true))
            {
                connection.Open();
                SqlCommand command = new SqlCommand("UPDATE DocumentoActivo SET IsBloqueado = @IsBloqueado, NumeroBalanza = @NumeroBalanza WHERE IdUsuario = @IdUsuario", connection);
                command.Parameters.AddWithValue("@IsBloqueado", value);
                command.Parameters.AddWithValue("@NumeroBalanza", numeroBalanza);
                command.Parameters.AddWithValue("@IdUsuario", idUsuario);
                command.ExecuteNonQuery();
            }
        }

        public BloqueoBalanza GetBloqueoDocumento(int idUsuario)
        {
            BloqueoBalanza bloqueo = new BloqueoBalanza();
            bloqueo.IdUsuario = idUsuario;
            using (SqlConnection connection = GetConnection(true))
            {
                connection.Open();
                SqlCommand command = new SqlCommand("SELECT TOP(1) IsBloqueado, NumeroBalanza FROM DocumentoActivo WHERE IdUsuario = @IdUsuario", connection);
                command.Parameters.AddWithValue("@IdUsuario", idUsuario);
                using (IDataReader dr = command.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        bloqueo.IsBloqueado = DataReaderHelper.GetBoolean(dr, 0);
                        bloqueo.NumeroBalanza = DataReaderHelper.GetInt(dr, 1);
                    }
                }
            }
            return bloqueo;
        }

        /// <summary>
        /// Último documento finalizado del servidor.
        /// </summary>
        public int GetLastIdDocumento()
        {
            using (SqlConnection connection = GetConnection(true))
            {
                connection.Open();
                SqlCommand command = new SqlCommand("SELECT MAX(IdDocumento) FROM Documento WHERE IsFinalizado=1", connection);
                return ScalarHelper.GetInt(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Guarda en la base de datos local el documento desde el que sigue la copia de ventas.
        /// </summary>
        public void SetUltimoDocumentoBackup(int id)
        {
            using (SqlConnection connection = GetConnection(false))
            {
                connection.Open();
                SqlCommand command = new SqlCommand("UPDATE Replicacion SET IdDocumentoBackup = @Id WHERE IdBalanza = (SELECT TOP(1) IdBalanza FROM Terminal)", connection);
                command.Parameters.AddWithValue("@Id", id);
                command.ExecuteNonQuery();
            }
        }

        #endregion

        #region Auxiliares

        private void InsertDocumentoCompleto(Documento documento, SqlTransaction transaction)
        {
            SqlCommand command = new SqlCommand(SqlHelperDocumento.GetInsertDocumento(), transaction.Connection, transaction);
            SqlHelperDocumento.SetParametrosDocumento(command, documento, false);
            documento.IdDocumento = ScalarHelper.GetInt(command.ExecuteScalar());

            foreach (LineaDocumento linea in documento.Lineas)
            {
                linea.IdDocumento = documento.IdDocumento;
                InsertLinea(linea, transaction.Connection, transaction);
            }
            foreach (MedioPagoDocumento medioPago in documento.MediosPago)
            {
                medioPago.IdDocumento = documento.IdDocumento;
                InsertMedioPago(medioPago, transaction);
            }
            foreach (ImpuestoDocumento impuesto in documento.Impuestos)
            {
                impuesto.IdDocumento = documento.IdDocumento;
                InsertImpuesto(impuesto, transaction);
            }
            ClearStateDocumento(documento);
        }

        private void InsertLinea(LineaDocumento linea, SqlConnection connection, SqlTransaction transaction)
        {
            SqlCommand command = new SqlCommand(SqlHelperDocumento.GetInsertLineaDocumento(), connection, transaction);
            SqlHelperDocumento.SetParametrosLineaDocumento(command, linea, false);
            linea.IdLineaDocumento = ScalarHelper.GetInt(command.ExecuteScalar());
            linea.ClearState();
        }

        private void InsertMedioPago(MedioPagoDocumento medioPago, SqlTransaction transaction)
        {
            SqlCommand command = new SqlCommand(SqlHelperDocumento.GetInsertMedioPagoDocumento(), transaction.Connection, transaction);
            SqlHelperDocumento.SetParametrosMedioPagoDocumento(command, medioPago, false);
            medioPago.IdMedioPagoDocumento = ScalarHelper.GetInt(command.ExecuteScalar());
            medioPago.ClearState();
        }

        private void InsertImpuesto(ImpuestoDocumento impuesto, SqlTransaction transaction)
        {
            SqlCommand command = new SqlCommand(SqlHelperDocumento.GetInsertImpuestoDocumento(), transaction.Connection, transaction);
            SqlHelperDocumento.SetParametrosImpuestoDocumento(command, impuesto, false);
            impuesto.IdImpuestoDocumento = ScalarHelper.GetInt(command.ExecuteScalar());
            impuesto.ClearState();
        }

        private void ExecuteDeletes(string sql, string parametro, List<int> ids, SqlTransaction transaction)
        {
            foreach (int id in ids)
            {
                SqlCommand command = new SqlCommand(sql, transaction.Connection, transaction);
                command.Parameters.AddWithValue(parametro, id);
                command.ExecuteNonQuery();
            }
        }

        private void ClearStateDocumento(Documento documento)
        {
            documento.ClearState();
            foreach (LineaDocumento linea in documento.Lineas)
                linea.ClearState();
            foreach (MedioPagoDocumento medioPago in documento.MediosPago)
                medioPago.ClearState();
            foreach (ImpuestoDocumento impuesto in documento.Impuestos)
                impuesto.ClearState();
        }

        #endregion
    }
}
