/*
 * Builds the T-SQL text, the command parameters and the entity objects for a sales document stored
 * across four tables: Documento for the header, and LineaDocumento, MedioPagoDocumento and
 * ImpuestoDocumento for its lines, payments and taxes. Each table has a DataMap factory that lists
 * its key and columns. The select, insert and update builders take their column lists from those
 * maps, and the Build methods read the rows back by column position. The SetParametros methods
 * fill a SqlCommand with the @-named values that the generated text refers to, so a caller pairs
 * each Get...() text with its matching setter before running it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DRADEVO.Base;
using DRADEVO.Entities;
using System.Text;

namespace DRADEVO.DataService
{
    /// <summary>
    /// Every member is static and rebuilds its map or its text on each call, so callers share no
    /// state through this class.
    /// </summary>
    public static class SqlHelperDocumento
    {

        #region Mapeos de datos

        /// <summary>
        /// Returns a new map on every call, describing Documento as the key followed by 32 columns.
        /// The order counts beyond the SQL. BuildDocumento reads ordinals 0 to 32 in this same
        /// order, and SetParametrosDocumento sets one parameter per column. A column added, removed
        /// or moved here needs the same change in both methods.
        /// </summary>
        public static DataMap GetDataMapDocumento()
        {
            DataMap map = new DataMap();

            map.TableName = "Documento";

            map.AddKeyField("IdDocumento", "IdDocumento", false);
            map.AddField("IdGlobal");
            map.AddField("TipoDocumento");
            map.AddField("IdSeccion");
            map.AddField("NumeroTerminal");
            map.AddField("Numero");
            map.AddField("ImpuestosIncluidos");
            map.AddField("IdUsuario");
            map.AddField("IdContacto");
            map.AddField("IdMoneda");
            map.AddField("IdArqueo");
            map.AddField("Fecha");
            map.AddField("Hora");
            map.AddField("PorcentajeDescuento");
            map.AddField("TotalBruto");
            map.AddField("TotalDescuento");
            map.AddField("TotalImpuestos");
            map.AddField("TotalNeto");
            map.AddField("ImporteCambio");
            map.AddField("IdMonedaCambio");
            map.AddField("CotizacionCambio");
            map.AddField("IsFinalizado");
            map.AddField("IdDocumentoAbono");
            map.AddField("IdRegistroEntrada");
            map.AddField("IdPlantilla");
            map.AddField("IsLocal");
            map.AddField("IsSincronizado");
            map.AddField("NumCopias");
            map.AddField("IdBalanza");
            map.AddField("ModoTraining");
            map.AddField("IsCancelado");
            map.AddField("Serie");
            map.AddField("NumeroSerie");

            return map;
        }

        /// <summary>
        /// Maps LineaDocumento as the key plus 25 columns, and BuildLineaDocumento reads them as
        /// ordinals 0 to 25 in this order. IdDocumento holds the header key that ties each line to
        /// its document.
        /// </summary>
        public static DataMap GetDataMapLineaDocumento()
        {
            DataMap map = new DataMap();

            map.TableName = "LineaDocumento";

            map.AddKeyField("IdLineaDocumento", "IdLineaDocumento", false);
            map.AddField("IdDocumento");
            map.AddField("IdUsuario");
            map.AddField("IdArticulo");
            map.AddField("Descripcion");
            map.AddField("IdImpuesto");
            map.AddField("Unidades");
            map.AddField("IsVentaPorPeso");
            map.AddField("PrecioDefecto");
            map.AddField("Precio");
            map.AddField("Descuento");
            map.AddField("Importe");
            map.AddField("ImporteConImpuestos");
            map.AddField("Peso");
            map.AddField("IdFichaTrazabilidad");
            map.AddField("Lote");
            map.AddField("Orden");
            map.AddField("IdLineaAbono");
            map.AddField("IdTransaction");
            map.AddField("DtosLinea");
            map.AddField("DtosLineaConImpuestos");
            map.AddField("DtosCabecera");
            map.AddField("DtosCabeceraConImpuestos");
            map.AddField("PesoEscurrido");
            map.AddField("Tara");
            map.AddField("IdBalanza");

            return map;
        }

        /// <summary>
        /// Maps MedioPagoDocumento as the key plus 12 columns, and BuildMedioPagoDocumento reads
        /// them as ordinals 0 to 12 in this order. IdDocumento links each payment row to its
        /// header.
        /// </summary>
        public static DataMap GetDataMapMedioPagoDocumento()
        {
            DataMap map = new DataMap();

            map.TableName = "MedioPagoDocumento";

            map.AddKeyField("IdMedioPagoDocumento", "IdMedioPagoDocumento", false);
            map.AddField("IdDocumento");
            map.AddField("IdMedioPago");
            map.AddField("IdMoneda");
            map.AddField("Cotizacion");
            map.AddField("Importe");
            map.AddField("ImporteEnMonedaDocumento");
            map.AddField("SobrePago");
            map.AddField("IsPendiente");
            map.AddField("IsBloqueado");
            map.AddField("IdMonedaSobrePago");
            map.AddField("IdTransaccionElectronica");
            map.AddField("Informacion");

            return map;
        }

        /// <summary>
        /// Maps ImpuestoDocumento as the key plus five columns, at ordinals 0 to 5.
        /// GetSelectImpuestosDocumento appends two more columns from a join after these, so this
        /// list must stay at six entries for the tax builder's ordinals 6 and 7 to stay correct.
        /// </summary>
        public static DataMap GetDataMapImpuestoDocumento()
        {
            DataMap map = new DataMap();

            map.TableName = "ImpuestoDocumento";

            map.AddKeyField("IdImpuestoDocumento", "IdImpuestoDocumento", false);
            map.AddField("IdDocumento");
            map.AddField("IdTipoImpuesto");
            map.AddField("BaseImponible");
            map.AddField("Porcentaje");
            map.AddField("Importe");

            return map;
        }

        #endregion

        #region Build sqlcommand

        /// <summary>
        /// Selects a single header row by its key. The column list comes from the map, in the order
        /// that BuildDocumento reads.
        /// </summary>
        public static string GetSelectDocumento()
        {
            DataMap map = GetDataMapDocumento();

            StringBuilder sb = new StringBuilder();

            // The alias passed to GetSelectFields matches the alias in the FROM clause, so the
            // generated column list points at this table.
            sb.AppendLine(string.Format("SELECT {0} FROM Documento D", map.GetSelectFields("D")));
            sb.AppendLine("WHERE d.IdDocumento = @IdDocumento");

            return sb.ToString();
        }

        /// <summary>
        /// Selects every line of one document, filtered by the header key rather than the line's
        /// own key. There is no ORDER BY, so the lines come back in whatever order the server
        /// returns them, and any ordering by the Orden column is left to the caller.
        /// </summary>
        public static string GetSelectLineasDocumento()
        {
            DataMap map = GetDataMapLineaDocumento();

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format("SELECT {0} FROM LineaDocumento L", map.GetSelectFields("L")));
            sb.AppendLine("WHERE L.IdDocumento = @IdDocumento");

            return sb.ToString();
        }

        /// <summary>
        /// Selects all payment rows of one document by the header key. Like the lines query, it
        /// sets no order.
        /// </summary>
        public static string GetSelectMediosPagoDocumento()
        {
            DataMap map = GetDataMapMedioPagoDocumento();

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format("SELECT {0} FROM MedioPagoDocumento M", map.GetSelectFields("M")));
            sb.AppendLine("WHERE M.IdDocumento = @IdDocumento");

            return sb.ToString();
        }

        /// <summary>
        /// Selects all tax rows of one document together with the description and rate of their tax
        /// type.
        /// </summary>
        public static string GetSelectImpuestosDocumento()
        {
            DataMap map = GetDataMapImpuestoDocumento();

            StringBuilder sb = new StringBuilder();

            // The two TipoImpuesto columns are appended after the mapped ones, so they land at
            // ordinals 6 and 7, where BuildImpuestoDocumento reads them.
            sb.AppendLine(string.Format("SELECT {0}, TI.Descripcion,TI.Porcentaje FROM ImpuestoDocumento I", map.GetSelectFields("I")));
            // The LEFT JOIN keeps a tax row even when no TipoImpuesto matches it. In that case the
            // two appended columns come back NULL.
            sb.AppendLine("LEFT JOIN TipoImpuesto TI ON ( I.IdTipoImpuesto = TI.IdTipoImpuesto)");
            sb.AppendLine("WHERE I.IdDocumento = @IdDocumento");

            return sb.ToString();
        }

        /// <summary>
        /// Builds the search query for a document list. It returns ten fixed header columns plus
        /// the seller's name, and only for finalized documents. The optional conditions depend on
        /// filtro, and SetParametrosFiltroDocumento tests the same conditions to add the matching
        /// parameters. The two methods must change together, because running text that names a
        /// parameter the command lacks makes execution fail.
        /// </summary>
        public static string GetSelectDocumentos(FiltroDocumento filtro)
        {
            DataMap map = GetDataMapDocumento();

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("SELECT D.IdDocumento, D.NumeroTerminal, D.Numero, D.TipoDocumento,");
            sb.AppendLine("       D.Fecha, D.Hora, D.TotalNeto, D.IsLocal, D.IdUsuario, U.Nombre");
            sb.AppendLine("FROM Documento D");
            // With a LEFT JOIN, a document whose IdUsuario has no matching USUARIO row is still
            // listed, with U.Nombre NULL.
            sb.AppendLine("LEFT JOIN USUARIO U ON (D.IdUsuario = U.IdUsuario)");
            // SQL Server converts the string 'True' to bit 1, so only rows with IsFinalizado set
            // are listed.
            sb.AppendLine("WHERE D.IsFinalizado = 'True'");
            // A NULL ModoTraining counts as 'False'. Rows with no value therefore appear in normal
            // searches and are left out when @ModoTraining is true.
            sb.AppendLine("      AND IsNull(D.ModoTraining,'False')=@ModoTraining");

            // Count is read without a null check, so filtro.TiposDocumento must not be null here.
            // Lists of one to three types are handled, with placeholders named @TipoDocumento0 to
            // @TipoDocumento2 to match the setter's indexed loop. An empty list hits no case and
            // adds no type condition, so documents of every type are listed.
            switch (filtro.TiposDocumento.Count)
            {
                case 1:
                    sb.AppendLine("   AND D.TipoDocumento = @TipoDocumento0");
                    break;
                case 2:
                    sb.AppendLine("   AND D.TipoDocumento IN (@TipoDocumento0,@TipoDocumento1)");
                    break;
                case 3:
                    sb.AppendLine("   AND D.TipoDocumento IN (@TipoDocumento0,@TipoDocumento1,@TipoDocumento2)");
                    break;
            }

            // A Numero of 0 means no number filter. Any other value must match D.Numero exactly.
            if (filtro.Numero != 0)
            {
                sb.AppendLine("AND D.Numero=@Numero");
            }

            // The date range applies only when both ends differ from their DateTime defaults. If
            // only one end is given, for example FechaInicio set and FechaFin left at
            // DateTime.MaxValue, no date condition is written at all. When the range is used, both
            // ends are inclusive.
            if (filtro.FechaInicio != DateTime.MinValue && filtro.FechaFin != DateTime.MaxValue)
            {
                sb.AppendLine("AND D.Fecha>=@FechaInicio AND D.Fecha<=@FechaFin");
            }

            // Lists newest first: by Fecha, then by Hora within the same date, then by Numero for
            // documents sharing the same date and hour.
            sb.AppendLine("ORDER BY Fecha DESC ,Hora DESC, Numero DESC");

            return sb.ToString();

        }
        /// <summary>
        /// Generates the header key inside the same batch as MAX(IdDocumento) + 1. On an empty
        /// table MAX yields NULL, NULL + 1 stays NULL, and COALESCE supplies 1. For example, if the
        /// highest existing id is 41, the new row gets 42. The closing SELECT returns that id as a
        /// one-row, one-column result, which is how the caller learns the new key.
        /// </summary>
        public static string GetInsertDocumento()
        {
            DataMap map = GetDataMapDocumento();

            StringBuilder sb = new StringBuilder();

            // This batch declares @IdDocumento itself, so the command must not also carry a
            // parameter of that name, since T-SQL rejects the duplicate declaration.
            // SetParametrosDocumento leaves it out when isUpdate is false.
            sb.AppendLine("DECLARE @IdDocumento INT");
            sb.AppendLine("SELECT @IdDocumento = COALESCE( MAX(IdDocumento) + 1 , 1 ) FROM Documento;");
            sb.AppendLine("INSERT INTO Documento");
            sb.AppendLine(map.InsertFields);
            sb.AppendLine("SELECT @IdDocumento");

            return sb.ToString();
        }

        /// <summary>
        /// Uses the same key scheme for lines: MAX + 1, or 1 when the table is empty, returned by
        /// the final SELECT. Each line needs the header's IdDocumento, which only exists after the
        /// header insert has returned its key, so the header has to be inserted first.
        /// </summary>
        public static string GetInsertLineaDocumento()
        {
            DataMap map = GetDataMapLineaDocumento();

            StringBuilder sb = new StringBuilder();

            // Declaring @IdLineaDocumento here is why SetParametrosLineaDocumento adds that
            // parameter only for updates.
            sb.AppendLine("DECLARE @IdLineaDocumento INT");
            sb.AppendLine("SELECT @IdLineaDocumento = COALESCE( MAX(IdLineaDocumento) + 1 , 1 ) FROM LineaDocumento;");
            sb.AppendLine(string.Format(" INSERT INTO {0} ", map.TableName));
            sb.AppendLine(map.InsertFields);
            sb.AppendLine("SELECT @IdLineaDocumento");

            return sb.ToString();
        }

        /// <summary>
        /// Inserts a payment row under a key computed as MAX + 1, or 1 on an empty table, and
        /// returns that key. The row's IdDocumento must already hold the header key returned by
        /// GetInsertDocumento.
        /// </summary>
        public static string GetInsertMedioPagoDocumento()
        {
            DataMap map = GetDataMapMedioPagoDocumento();

            StringBuilder sb = new StringBuilder();

            // This batch declares @IdMedioPagoDocumento, so the payment setter adds that parameter
            // only when isUpdate is true.
            sb.AppendLine("DECLARE @IdMedioPagoDocumento INT");
            sb.AppendLine("SELECT @IdMedioPagoDocumento = COALESCE( MAX(IdMedioPagoDocumento) + 1 , 1 ) FROM MedioPagoDocumento;");
            sb.AppendLine(string.Format(" INSERT INTO {0} ", map.TableName));
            sb.AppendLine(map.InsertFields);
            sb.AppendLine("SELECT @IdMedioPagoDocumento");

            return sb.ToString();
        }

        /// <summary>
        /// Inserts a tax row under the same MAX + 1 key scheme, and returns the generated key
        /// through the final SELECT.
        /// </summary>
        public static string GetInsertImpuestoDocumento()
        {
            DataMap map = GetDataMapImpuestoDocumento();

            StringBuilder sb = new StringBuilder();

            // This batch declares @IdImpuestoDocumento, so an insert command must not carry a
            // parameter of that name.
            sb.AppendLine("DECLARE @IdImpuestoDocumento INT");
            sb.AppendLine("SELECT @IdImpuestoDocumento = COALESCE( MAX(IdImpuestoDocumento) + 1 , 1 ) FROM ImpuestoDocumento;");
            sb.AppendLine(string.Format(" INSERT INTO {0} ", map.TableName));
            sb.AppendLine(map.InsertFields);
            sb.AppendLine("SELECT @IdImpuestoDocumento");

            return sb.ToString();
        }

        /// <summary>
        /// Stores a user and document pair in DocumentoActivo. Unlike the other inserts it
        /// generates no key and returns nothing. Its two values come from
        /// SetParametrosDocumentoActivo.
        /// </summary>
        public static string GetInsertDocumentoActivo()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("INSERT INTO DocumentoActivo ( IdUsuario, IdDocumento ) VALUES (@IdUsuario, @IdDocumento)");

            return sb.ToString();
        }

        public static string GetUpdateDocumento()
        {
            DataMap map = GetDataMapDocumento();

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("UPDATE Documento SET");
            sb.AppendLine(map.UpdateFields);
            sb.AppendLine("WHERE IdDocumento = @IdDocumento");

            return sb.ToString();
        }

        /// <summary>
        /// Updates one line by its own key rather than by the header key. The command must have
        /// been built by SetParametrosLineaDocumento with isUpdate set to true from its first call.
        /// </summary>
        public static string GetUpdateLineaDocumento()
        {
            DataMap map = GetDataMapLineaDocumento();

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("UPDATE LineaDocumento SET");
            sb.AppendLine(map.UpdateFields);
            sb.AppendLine("WHERE IdLineaDocumento = @IdLineaDocumento");

            return sb.ToString();
        }

        /// <summary>
        /// Updates one tax row by its key, which SetParametrosImpuestoDocumento provides only when
        /// isUpdate is true.
        /// </summary>
        public static string GetUpdateImpuestoDocumento()
        {
            DataMap map = GetDataMapImpuestoDocumento();

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("UPDATE ImpuestoDocumento SET");
            sb.AppendLine(map.UpdateFields);
            sb.AppendLine("WHERE IdImpuestoDocumento = @IdImpuestoDocumento");

            return sb.ToString();
        }

        /// <summary>
        /// Updates one payment row by its key, which SetParametrosMedioPagoDocumento provides only
        /// when isUpdate is true.
        /// </summary>
        public static string GetUpdateMedioPagoDocumento()
        {
            DataMap map = GetDataMapMedioPagoDocumento();

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("UPDATE MedioPagoDocumento SET");
            sb.AppendLine(map.UpdateFields);
            sb.AppendLine("WHERE IdMedioPagoDocumento = @IdMedioPagoDocumento");

            return sb.ToString();
        }

        public static string GetDeleteLineaDocumento()
        {
            return "DELETE FROM LineaDocumento WHERE IdLineaDocumento = @IdLineaDocumento";
        }

        /// <summary>
        /// Removes a single payment row by its key.
        /// </summary>
        public static string GetDeleteMedioPagoDocumento()
        {
            return "DELETE FROM MedioPagoDocumento WHERE IdMedioPagoDocumento = @IdMedioPagoDocumento";
        }

        /// <summary>
        /// Removes a single tax row by its key.
        /// </summary>
        public static string GetDeleteImpuestoDocumento()
        {
            return "DELETE FROM ImpuestoDocumento WHERE IdImpuestoDocumento = @IdImpuestoDocumento";
        }


        #endregion

        #region Funciones de negocio

        /// <summary>
        /// Fills a Documento from the current row of a reader over GetSelectDocumento's text,
        /// reading each column by its ordinal in the map's order. The Guid, string and smallint
        /// columns go through their own DataReaderHelper readers, so each property is read with the
        /// type its column is written with.
        /// </summary>
        public static Documento BuildDocumento(IDataReader dr)
        {
            Documento documento = new Documento();

            documento.IdDocumento = DataReaderHelper.GetInt(dr, 0);
            documento.IdGlobal = DataReaderHelper.GetGuid(dr, 1);
            documento.TipoDocumento = DataReaderHelper.GetInt(dr, 2);
            documento.IdSeccion = DataReaderHelper.GetInt(dr, 3);
            documento.NumeroTerminal = DataReaderHelper.GetInt(dr, 4);
            documento.Numero = DataReaderHelper.GetInt(dr, 5);
            documento.ImpuestosIncluidos = DataReaderHelper.GetBoolean(dr, 6);
            documento.IdUsuario = DataReaderHelper.GetInt(dr, 7);
            documento.IdContacto = DataReaderHelper.GetInt(dr, 8);
            documento.IdMoneda = DataReaderHelper.GetInt(dr, 9);
            documento.IdArqueo = DataReaderHelper.GetGuid(dr, 10);
            documento.Fecha = DataReaderHelper.GetDateTime(dr, 11);
            documento.Hora = DataReaderHelper.GetInt(dr, 12);
            documento.PorcentajeDescuento = DataReaderHelper.GetDecimal(dr, 13);
            documento.TotalBruto = DataReaderHelper.GetDecimal(dr, 14);
            documento.TotalDescuento = DataReaderHelper.GetDecimal(dr, 15);
            documento.TotalImpuestos = DataReaderHelper.GetDecimal(dr, 16);
            documento.TotalNeto = DataReaderHelper.GetDecimal(dr, 17);
            documento.ImporteCambio = DataReaderHelper.GetDecimal(dr, 18);
            documento.IdMonedaCambio = DataReaderHelper.GetInt(dr, 19);
            documento.CotizacionCambio = DataReaderHelper.GetDecimal(dr, 20);
            documento.IsFinalizado = DataReaderHelper.GetBoolean(dr, 21);
            documento.IdDocumentoAbono = DataReaderHelper.GetInt(dr, 22);
            documento.IdRegistroEntrada = DataReaderHelper.GetGuid(dr, 23);
            documento.IdPlantilla = DataReaderHelper.GetInt(dr, 24);
            documento.IsLocal = DataReaderHelper.GetBoolean(dr, 25);
            documento.IsSincronizado = DataReaderHelper.GetBoolean(dr, 26);
            // NumCopias is a smallint column. It is read with GetSmallInt here and sent as
            // SmallInt by SetParametrosDocumento.
            documento.NumCopias = DataReaderHelper.GetSmallInt(dr, 27);
            documento.IdBalanza = DataReaderHelper.GetGuid(dr, 28);
            documento.ModoTraining = DataReaderHelper.GetBoolean(dr, 29);
            documento.IsCancelado = DataReaderHelper.GetBoolean(dr, 30);
            documento.Serie = DataReaderHelper.GetString(dr, 31);
            documento.NumeroSerie = DataReaderHelper.GetInt(dr, 32);

            // ClearState runs only after the last assignment, so whatever it resets applies to
            // every value just loaded.
            documento.ClearState();

            return documento;
        }

        /// <summary>
        /// Reads the rows of GetSelectDocumentos rather than a full header, so ordinals 0 to 9
        /// follow that query's SELECT list and not the map. Only these fields are set, and every
        /// other Documento property keeps whatever the constructor gives it.
        /// </summary>
        public static Documento BuildDocumentoCabeceraWithUsuario(IDataReader dr)
        {
            Documento documento = new Documento();

            documento.IdDocumento = DataReaderHelper.GetInt(dr, 0);
            documento.NumeroTerminal = DataReaderHelper.GetInt(dr, 1);
            documento.Numero = DataReaderHelper.GetInt(dr, 2);
            documento.TipoDocumento = DataReaderHelper.GetInt(dr, 3);
            documento.Fecha = DataReaderHelper.GetDateTime(dr, 4);
            documento.Hora = DataReaderHelper.GetInt(dr, 5);
            documento.TotalNeto = DataReaderHelper.GetDecimal(dr, 6);
            documento.IsLocal = DataReaderHelper.GetBoolean(dr, 7);
            documento.IdUsuario = DataReaderHelper.GetInt(dr, 8);

            // Ordinal 8, D.IdUsuario, is read twice: once for the header and once for the attached
            // Usuario. The Usuario's Nombre comes from the joined USUARIO table at ordinal 9.
            documento.Vendedor = new Usuario();
            documento.Vendedor.IdUsuario = DataReaderHelper.GetInt(dr, 8);
            documento.Vendedor.Nombre = DataReaderHelper.GetString(dr, 9);

            return documento;
        }

        /// <summary>
        /// Fills a line from a row of GetSelectLineasDocumento, with ordinals 0 to 25 in the order
        /// of GetDataMapLineaDocumento.
        /// </summary>
        public static LineaDocumento BuildLineaDocumento(IDataReader dr)
        {
            LineaDocumento linea = new LineaDocumento();

            linea.IdLineaDocumento = DataReaderHelper.GetInt(dr, 0);
            linea.IdDocumento = DataReaderHelper.GetInt(dr, 1);
            linea.IdUsuario = DataReaderHelper.GetInt(dr, 2);
            linea.IdArticulo = DataReaderHelper.GetInt(dr, 3);
            linea.Descripcion = DataReaderHelper.GetString(dr, 4);
            linea.IdImpuesto = DataReaderHelper.GetInt(dr, 5);
            linea.Unidades = DataReaderHelper.GetDecimal(dr, 6);
            linea.IsVentaPorPeso = DataReaderHelper.GetBoolean(dr, 7);
            linea.PrecioDefecto = DataReaderHelper.GetDecimal(dr, 8);
            linea.Precio = DataReaderHelper.GetDecimal(dr, 9);
            linea.Descuento = DataReaderHelper.GetDecimal(dr, 10);
            linea.Importe = DataReaderHelper.GetDecimal(dr, 11);
            linea.ImporteConImpuestos = DataReaderHelper.GetDecimal(dr, 12);
            linea.Peso = DataReaderHelper.GetDecimal(dr, 13);
            linea.IdFichaTrazabilidad = DataReaderHelper.GetInt(dr, 14);
            linea.Lote = DataReaderHelper.GetString(dr, 15);
            linea.Orden = DataReaderHelper.GetInt(dr, 16);
            linea.IdLineaAbono = DataReaderHelper.GetInt(dr, 17);
            // IdTransaction is read as a long, matching the BigInt parameter used when it is
            // written.
            linea.IdTransaction = DataReaderHelper.GetLong(dr, 18);
            linea.DtosLinea = DataReaderHelper.GetDecimal(dr, 19);
            linea.DtosLineaConImpuestos = DataReaderHelper.GetDecimal(dr, 20);
            linea.DtosCabecera = DataReaderHelper.GetDecimal(dr, 21);
            linea.DtosCabeceraConImpuestos = DataReaderHelper.GetDecimal(dr, 22);
            linea.PesoEscurrido = DataReaderHelper.GetDecimal(dr, 23);
            linea.Tara = DataReaderHelper.GetDecimal(dr, 24);
            linea.IdBalanza = DataReaderHelper.GetGuid(dr, 25);


            linea.ClearState();

            return linea;
        }

        /// <summary>
        /// Fills a payment from a row of GetSelectMediosPagoDocumento, with ordinals 0 to 12 in the
        /// order of GetDataMapMedioPagoDocumento. The two text columns are read as strings.
        /// </summary>
        public static MedioPagoDocumento BuildMedioPagoDocumento(IDataReader dr)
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

            medioPago.ClearState();

            return medioPago;
        }

        /// <summary>
        /// Reads the six mapped columns of a tax row, then the two joined columns into a new
        /// TipoImpuesto. Porcentaje is read from two places. Ordinal 4 is the rate stored on the
        /// document's tax row, and ordinal 7 is the rate on the TipoImpuesto row. They are separate
        /// columns, so their values can differ.
        /// </summary>
        public static ImpuestoDocumento BuildImpuestoDocumento(IDataReader dr)
        {
            ImpuestoDocumento impuesto = new ImpuestoDocumento();

            impuesto.IdImpuestoDocumento = DataReaderHelper.GetInt(dr, 0);
            impuesto.IdDocumento = DataReaderHelper.GetInt(dr, 1);
            impuesto.IdTipoImpuesto = DataReaderHelper.GetInt(dr, 2);
            impuesto.BaseImponible = DataReaderHelper.GetDecimal(dr, 3);
            impuesto.Porcentaje = DataReaderHelper.GetDecimal(dr, 4);
            impuesto.Importe = DataReaderHelper.GetDecimal(dr, 5);

            TipoImpuesto impTmp = new TipoImpuesto();
            // The tax type takes its id from the document row rather than from the join. It
            // therefore carries an id even when the LEFT JOIN found no matching type.
            impTmp.IdTipoImpuesto = impuesto.IdTipoImpuesto;
            impTmp.Descripcion = DataReaderHelper.GetString(dr, 6);
            impTmp.Porcentaje = DataReaderHelper.GetDecimal(dr, 7);

            impuesto.TipoImpuesto = impTmp;

            impuesto.ClearState();

            return impuesto;
        }

        #endregion

        #region Funciones auxiliares

        public static void SetParametrosFiltroDocumento(SqlCommand command, FiltroDocumento filtro)
        {
            if (filtro.TiposDocumento != null)
            {
                for (int i = 0; i < filtro.TiposDocumento.Count && i < 3; i++)
                {
                    command.Parameters.Add(new SqlParameter("@TipoDocumento" + i, SqlDbType.Int));
                    command.Parameters["@TipoDocumento" + i].Value = filtro.TiposDocumento[i];
                }
            }

            if (filtro.Numero != 0)
            {
                command.Parameters.Add(new SqlParameter("@Numero", SqlDbType.Int));
                command.Parameters["@Numero"].Value = filtro.Numero;
            }

            // The two date parameters are added together or not at all, just as the query uses
            // both bounds or neither.
            if (filtro.FechaInicio != DateTime.MinValue && filtro.FechaFin != DateTime.MaxValue)
            {
                command.Parameters.Add(new SqlParameter("@FechaInicio", SqlDbType.DateTime));
                command.Parameters.Add(new SqlParameter("@FechaFin", SqlDbType.DateTime));

                command.Parameters["@FechaInicio"].Value = filtro.FechaInicio;
                command.Parameters["@FechaFin"].Value = filtro.FechaFin;
            }

            // @ModoTraining is added on every call because the query compares against it without
            // condition.
            command.Parameters.Add(new SqlParameter("@ModoTraining", SqlDbType.Bit));
            command.Parameters["@ModoTraining"].Value = filtro.ModoTraining;
        }


        /// <summary>
        /// Adds a parameter for every mapped Documento column and sets each value from documento.
        /// Parameters are added without checking the collection first, so each call needs a command
        /// that has none yet. Unlike the line, payment and tax setters, this one does not reuse a
        /// command across calls.
        /// </summary>
        public static void SetParametrosDocumento(SqlCommand command, Documento documento, bool isUpdate)
        {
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
            command.Parameters.Add(new SqlParameter("@Serie", SqlDbType.NVarChar, 12));
            command.Parameters.Add(new SqlParameter("@NumeroSerie", SqlDbType.Int));


            // @IdDocumento is added only for updates. The insert batch declares that variable
            // itself and would clash with a parameter of the same name.
            if (isUpdate)
            {
                command.Parameters.Add(new SqlParameter("@IdDocumento", SqlDbType.Int));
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
            // IdArqueo, IdRegistroEntrada, IdBalanza and Serie pass through ParamsHelper, while
            // the other values are assigned as they are.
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
            command.Parameters["@IsLocal"].Value = documento.IsLocal;
            command.Parameters["@IsSincronizado"].Value = documento.IsSincronizado;
            command.Parameters["@NumCopias"].Value = documento.NumCopias;
            command.Parameters["@IdBalanza"].Value = ParamsHelper.GetGuidOrDBNull(documento.IdBalanza);
            command.Parameters["@ModoTraining"].Value = documento.ModoTraining;
            command.Parameters["@IsCancelado"].Value = documento.IsCancelado;
            command.Parameters["@Serie"].Value = ParamsHelper.GetStringOrDBNull(documento.Serie);
            command.Parameters["@NumeroSerie"].Value = documento.NumeroSerie;

        }

        public static void SetParametrosLineaDocumento(SqlCommand command, LineaDocumento linea, bool isUpdate)
        {
            if (command.Parameters.Count == 0)
            {
                if (isUpdate)
                {
                    command.Parameters.Add(new SqlParameter("@IdLineaDocumento", SqlDbType.Int));
                }
                command.Parameters.Add(new SqlParameter("@IdDocumento", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdUsuario", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdArticulo", SqlDbType.Int));
                // The text parameters are sized here: Descripcion at 80 characters and Lote at 20.
                command.Parameters.Add(new SqlParameter("@Descripcion", SqlDbType.NVarChar,80));
                command.Parameters.Add(new SqlParameter("@IdImpuesto", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@Unidades", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@IsVentaPorPeso", SqlDbType.Bit));
                command.Parameters.Add(new SqlParameter("@PrecioDefecto", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@Precio", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@Descuento", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@Importe", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@ImporteConImpuestos", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@Peso", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@IdFichaTrazabilidad", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@Lote", SqlDbType.NVarChar,20));
                command.Parameters.Add(new SqlParameter("@Orden", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdLineaAbono", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdTransaction", SqlDbType.BigInt));
                command.Parameters.Add(new SqlParameter("@DtosLinea", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@DtosLineaConImpuestos", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@DtosCabecera", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@DtosCabeceraConImpuestos", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@PesoEscurrido", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@Tara", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@IdBalanza", SqlDbType.UniqueIdentifier));
            }

            // On an update this sets the key that the WHERE clause of GetUpdateLineaDocumento
            // matches.
            if (isUpdate)
            {
                command.Parameters["@IdLineaDocumento"].Value = linea.IdLineaDocumento;
            }

            command.Parameters["@IdDocumento"].Value = linea.IdDocumento;
            command.Parameters["@IdUsuario"].Value = linea.IdUsuario;
            command.Parameters["@IdArticulo"].Value = linea.IdArticulo;
            command.Parameters["@Descripcion"].Value = ParamsHelper.GetStringOrDBNull(linea.Descripcion);
            command.Parameters["@IdImpuesto"].Value = linea.IdImpuesto;
            command.Parameters["@Unidades"].Value = linea.Unidades;
            command.Parameters["@IsVentaPorPeso"].Value = linea.IsVentaPorPeso;
            command.Parameters["@PrecioDefecto"].Value = linea.PrecioDefecto;
            command.Parameters["@Precio"].Value = linea.Precio;
            command.Parameters["@Descuento"].Value = linea.Descuento;
            command.Parameters["@Importe"].Value = linea.Importe;
            command.Parameters["@ImporteConImpuestos"].Value = linea.ImporteConImpuestos;
            command.Parameters["@Peso"].Value = linea.Peso;
            command.Parameters["@IdFichaTrazabilidad"].Value = linea.IdFichaTrazabilidad;
            command.Parameters["@Lote"].Value = ParamsHelper.GetStringOrDBNull(linea.Lote);
            command.Parameters["@Orden"].Value = linea.Orden;
            command.Parameters["@IdLineaAbono"].Value = linea.IdLineaAbono;
            command.Parameters["@IdTransaction"].Value = linea.IdTransaction;
            command.Parameters["@DtosLinea"].Value = linea.DtosLinea;
            command.Parameters["@DtosLineaConImpuestos"].Value = linea.DtosLineaConImpuestos;
            command.Parameters["@DtosCabecera"].Value = linea.DtosCabecera;
            command.Parameters["@DtosCabeceraConImpuestos"].Value = linea.DtosCabeceraConImpuestos;
            command.Parameters["@PesoEscurrido"].Value = linea.PesoEscurrido;
            command.Parameters["@Tara"].Value = linea.Tara;
            command.Parameters["@IdBalanza"].Value = linea.IdBalanza;
        }

        /// <summary>
        /// Follows the same first-call pattern as the line setter: parameters are created only on
        /// an empty command and then only receive new values. Here the key parameter is added last,
        /// and only if the first call is an update. Order does not matter, because the text refers
        /// to parameters by name.
        /// </summary>
        public static void SetParametrosMedioPagoDocumento(SqlCommand command, MedioPagoDocumento medioPago, bool isUpdate)
        {
            if (command.Parameters.Count == 0)
            {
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

                if (isUpdate)
                {
                    command.Parameters.Add(new SqlParameter("@IdMedioPagoDocumento", SqlDbType.Int));
                }
            }

            // This needs @IdMedioPagoDocumento to exist, which holds only if the call that built
            // the command also passed isUpdate as true.
            if (isUpdate)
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
        /// Creates five data parameters on the first call for a command, plus the key when that
        /// call is an update, and then only assigns values. Calls on one command should keep the
        /// same isUpdate value.
        /// </summary>
        public static void SetParametrosImpuestoDocumento(SqlCommand command, ImpuestoDocumento impuesto, bool isUpdate)
        {
            if (command.Parameters.Count == 0)
            {
                command.Parameters.Add(new SqlParameter("@IdDocumento", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@IdTipoImpuesto", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@BaseImponible", SqlDbType.Money));
                command.Parameters.Add(new SqlParameter("@Porcentaje", SqlDbType.Decimal));
                command.Parameters.Add(new SqlParameter("@Importe", SqlDbType.Money));

                if (isUpdate)
                {
                    command.Parameters.Add(new SqlParameter("@IdImpuestoDocumento", SqlDbType.Int));
                }
            }
            // Sets the key that GetUpdateImpuestoDocumento's WHERE clause matches. The parameter
            // exists only if the command was first built for an update.
            if (isUpdate)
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
        /// Adds both parameters on every call, so each use needs a fresh command. The values come
        /// straight from the arguments, which suit the insert text of GetInsertDocumentoActivo.
        /// </summary>
        public static void SetParametrosDocumentoActivo(SqlCommand command, int idDocumento, int idUsuario)
        {
            command.Parameters.Add(new SqlParameter("@IdDocumento", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdUsuario", SqlDbType.Int));

            command.Parameters["@IdDocumento"].Value = idDocumento;
            command.Parameters["@IdUsuario"].Value = idUsuario;
        }
        #endregion


    }
}
