/*
 * Builds the figures of a cash-closing report: money collected per payment method and currency, a
 * per-method breakdown into sales, change and refunds, sales per seller, per tax type and per
 * product family, and an overall sales summary. Each report has two overloads, one keyed by a
 * closing-session Guid and one by an inclusive date range. Every method opens its own connection
 * and builds its SQL with StringBuilder. It appends the document-type clause from
 * GetFiltroTiposDocumentoArqueo, runs one or more queries in a fixed order, and maps columns by
 * position into entity objects through DataReaderHelper. In some methods a later query adjusts or
 * completes what an earlier one produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;

using DRADEVO.Base;
using static DRADEVO.Entities.DataInformeArqueo;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    /// <summary>
    /// The class keeps no fields, so each call works only with its own connection and local
    /// variables, and the public methods can be called in any order and from separate calls without
    /// affecting each other.
    /// </summary>
    public class DataServiceInformeArqueo : DataServiceShared, IDataServiceInformeArqueo
    {
        /// <summary>
        /// Totals collected per payment method for one closing session in one currency, net of the
        /// change given back. The first query fills the list and the second adjusts it in place, so
        /// the order of the two steps matters: the second one can only update rows the first has
        /// created.
        /// </summary>
        public List<DetalleMedioPago> GetResumenMediosPago(int idMoneda, Guid idArqueo, List<TipoDocumento> tiposDocumento)
        {
            // The list starts empty and is returned as it is when no payment line matches, so
            // callers get an empty list rather than null for a session with no sales in this
            // currency.
            List<DetalleMedioPago> lstMediosPago = new List<DetalleMedioPago>();

            // The connection belongs to this call alone; the using block disposes it even when a
            // query or a DataReaderHelper read throws, so no connection is left open on failure.
            using (SqlConnection oConn = GetConnection(true))
            {
                oConn.Open();
                // The filter is built once and reused by both queries. This keeps the change
                // subtracted in the second step within the same document types as the amounts
                // summed in the first; different filters would subtract change from documents
                // whose amounts were never added.
                string strFiltro = GetFiltroTiposDocumentoArqueo(tiposDocumento);

                StringBuilder oSB = new StringBuilder();
                // The column order of this SELECT is the contract with the reads below:
                // IdMedioPago at 0, Descripcion at 1, IsACredito at 2 and the summed Importe at 3.
                // Adding or moving a column means updating every DataReaderHelper index in the
                // loop.
                oSB.AppendLine("SELECT mp.IdMedioPago,");
                oSB.AppendLine("       mp.Descripcion,");
                oSB.AppendLine("       mp.IsACredito,");
                oSB.AppendLine("       SUM(mpd.Importe) as Importe");
                oSB.AppendLine("FROM MedioPagoDocumento mpd");
                // LEFT JOIN keeps payment lines whose method row is missing; they group under a
                // null id and description.
                oSB.AppendLine("LEFT JOIN MedioPago mp ON mpd.IdMedioPago = mp.IdMedioPago");
                oSB.AppendLine("INNER JOIN Documento d ON mpd.IdDocumento = d.IdDocumento");
                // Every query in this class uses the same base: only finalised documents that are
                // neither training nor cancelled. ModoTraining and IsCancelado are wrapped in
                // IsNull so that a null flag counts as false and the document is kept.
                oSB.AppendLine("WHERE d.IsFinalizado = 'True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                // Amounts are restricted by the document currency, so a payment taken on a
                // document in another currency is not summed here, even if it was paid with the
                // same method.
                oSB.AppendLine("      AND d.IdMoneda=@IdMoneda");
                oSB.AppendLine("      AND d.IdArqueo=@IdArqueo");
                // The clause is appended after the last WHERE condition and before GROUP BY; it
                // begins with AND, so it must stay in this position for the SQL to parse.
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                // The three grouped columns all come from the same MedioPago row, so the grouping
                // still yields one row per payment method, and the extra columns are listed only
                // so they can be selected.
                oSB.AppendLine("GROUP BY mp.IdMedioPago, mp.Descripcion, mp.IsACredito");
                // The list keeps this order by description; the change pass below only edits
                // entries in place and never reorders, adds or removes them.
                oSB.AppendLine("ORDER BY mp.Descripcion");
                SqlCommand oSqlCmd = oConn.CreateCommand();
                oSqlCmd.CommandText = oSB.ToString();
                // Both values are sent as parameters, not written into the SQL text; only the
                // document-type clause is formatted into the text.
                oSqlCmd.Parameters.AddWithValue("IdMoneda", idMoneda);
                oSqlCmd.Parameters.AddWithValue("IdArqueo", idArqueo);
                IDataReader oReader = oSqlCmd.ExecuteReader();

                DetalleMedioPago oInfoMedioPago;
                while (oReader.Read())
                {
                    oInfoMedioPago = new DetalleMedioPago();
                    // Reads follow the SELECT order above; index 3 is the gross sum before change
                    // is deducted.
                    oInfoMedioPago.IdMedioPago = DataReaderHelper.GetInt(oReader, 0);
                    oInfoMedioPago.Descripcion = DataReaderHelper.GetString(oReader, 1);
                    oInfoMedioPago.IsACredito = DataReaderHelper.GetBoolean(oReader, 2);
                    // At this point Calculado is the gross amount taken with the method, change
                    // included; it becomes the net figure only after the second pass below
                    // subtracts the change.
                    oInfoMedioPago.Calculado = DataReaderHelper.GetDecimal(oReader, 3);
                    lstMediosPago.Add(oInfoMedioPago);
                }

                // Sobrepagos. Modificamos los datos de la lista anterior.
                oSB = new StringBuilder();
                // Only two columns come back: the method id at index 0 and the summed change at
                // index 1, read in that order in the loop below.
                oSB.AppendLine("SELECT mpd.IdMedioPago,");
                oSB.AppendLine("       SUM(mpd.SobrePago) as SobrePago");
                oSB.AppendLine("FROM MedioPagoDocumento mpd");
                oSB.AppendLine("INNER JOIN Documento d ON mpd.IdDocumento = d.IdDocumento");
                oSB.AppendLine("WHERE d.IsFinalizado = 'True'");
                // Change is matched by the currency it was given in (IdMonedaSobrePago), not by
                // the document currency as in the first query, so change returned in this currency
                // is subtracted even when the sale was in another one.
                oSB.AppendLine("      AND mpd.IdMonedaSobrePago=@IdMoneda");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                oSB.AppendLine("      AND d.IdArqueo=@IdArqueo");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                // Grouping is on the raw id from MedioPagoDocumento with no join to MedioPago, so
                // each method id yields at most one row and is looked up once in the list.
                oSB.AppendLine("GROUP BY mpd.IdMedioPago");
                oSqlCmd = oConn.CreateCommand();
                oSqlCmd.CommandText = oSB.ToString();
                oSqlCmd.Parameters.AddWithValue("IdMoneda", idMoneda);
                oSqlCmd.Parameters.AddWithValue("IdArqueo", idArqueo);
                oReader = oSqlCmd.ExecuteReader();

                decimal sobrePago;
                DetalleMedioPago oDetMedioPago;
                // Each row carries the total change of one method, so the lookup below finds at
                // most one entry and each entry is adjusted at most once per call.
                while (oReader != null && oReader.Read())
                {
                    int idMedioPago = DataReaderHelper.GetInt(oReader, 0);
                    // Overpayment is stored as a positive amount handed back as change, so it is
                    // negated here to subtract it from the collected total. Example: 50.00 paid in
                    // cash against a 42.00 sale gives Importe 50.00 and SobrePago 8.00, so
                    // Calculado becomes 50.00 + (-8.00) = 42.00.
                    sobrePago = -DataReaderHelper.GetDecimal(oReader, 1);
                    // Change is only applied to payment methods that already appeared in the first
                    // query; a method that only shows up here, with no amount in this currency, is
                    // left out of the result.
                    oDetMedioPago = lstMediosPago.FirstOrDefault(m => m.IdMedioPago == idMedioPago);
                    if (oDetMedioPago != null)
                    {
                        // SobrePago stores the already negated value, so after the example above
                        // the entry holds -8.00 in SobrePago and 42.00 in Calculado.
                        oDetMedioPago.SobrePago = sobrePago;
                        // A method with change but none in the first result keeps nothing from
                        // this row; a method in the first result with no change row keeps its
                        // gross Calculado and its SobrePago is not set here.
                        oDetMedioPago.Calculado = oDetMedioPago.Calculado + sobrePago;
                    }
                }

                oConn.Close();
            }

            // The returned entries are the objects built above; the method keeps no reference to
            // them after it returns.
            return lstMediosPago;
        }

        /// <summary>
        /// Breakdown of one payment method for one session: sales, change given and refunds, each
        /// as a document count and an amount. A concept is only added when its query returns a row,
        /// so the list can have from zero to three entries, always in the order sales, change,
        /// refunds.
        /// </summary>
        public DetalleDesgloseMedioPago GetDesgloseMedioPago(int idMedioPago, int idMoneda, Guid idArqueo, List<TipoDocumento> tiposDocumento)
        {
            // If none of the three queries returns a row, this object is returned with nothing
            // added to its Conceptos, which is how a method with no activity shows up.
            DetalleDesgloseMedioPago oDetalleDesglose = new DetalleDesgloseMedioPago();
            using (SqlConnection oConn = GetConnection(true))
            {
                oConn.Open();
                string strFiltro = GetFiltroTiposDocumentoArqueo(tiposDocumento);

                StringBuilder oSB = new StringBuilder();
                oSB.AppendLine("SELECT mpd.IdMedioPago,");
                // Documents are counted once each, however many payment lines of this method they
                // carry. Example: one ticket paid with two cash lines of 10.00 and 15.00 gives
                // Ventas 1 and Importe 25.00.
                oSB.AppendLine("       COUNT(DISTINCT(d.IdDocumento)) AS Ventas,");
                oSB.AppendLine("       SUM(mpd.Importe) As Importe");
                oSB.AppendLine("FROM MedioPagoDocumento mpd");
                oSB.AppendLine("LEFT JOIN MedioPago mp ON mpd.IdMedioPago = mp.IdMedioPago");
                oSB.AppendLine("INNER JOIN Documento d ON mpd.IdDocumento = d.IdDocumento");
                oSB.AppendLine("WHERE d.IsFinalizado = 'True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                // Strictly positive totals only, so documents with a zero total fall into neither
                // sales nor refunds in this breakdown.
                oSB.AppendLine("      AND d.TotalNeto>0");
                oSB.AppendLine("      AND d.IdMoneda=@IdMoneda ");
                oSB.AppendLine("      AND d.IdArqueo=@IdArqueo ");
                // Fixing the method id, together with GROUP BY on the same column, makes the query
                // return either exactly one row or none, which is why each result is read with a
                // single if instead of a loop.
                oSB.AppendLine("      AND mpd.IdMedioPago=@IdMedioPago ");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                oSB.AppendLine("GROUP BY mpd.IdMedioPago");

                SqlCommand oSqlCmd = oConn.CreateCommand();

                oSqlCmd.CommandText = oSB.ToString();
                // The three values are bound again for each of the three commands, because each
                // command carries its own parameter collection.
                oSqlCmd.Parameters.AddWithValue("IdMedioPago", idMedioPago);
                oSqlCmd.Parameters.AddWithValue("IdMoneda", idMoneda);
                oSqlCmd.Parameters.AddWithValue("IdArqueo", idArqueo);
                IDataReader oReader = oSqlCmd.ExecuteReader();
                // No row means no finalised document with a positive total in this session and
                // currency was paid with this method, so the sales concept is left out instead of
                // added with zeros.
                if (oReader.Read())
                {
                    ConceptoMedioPago oConcepto = new ConceptoMedioPago();
                    // The Concepto values look like resource keys read elsewhere, so changing
                    // these strings changes what the caller looks up.
                    oConcepto.Concepto = "sVentas";
                    // Unidades is a document count here, not a quantity of goods; index 1 is the
                    // COUNT DISTINCT column and index 2 the summed amount.
                    oConcepto.Unidades = DataReaderHelper.GetInt(oReader, 1);
                    oConcepto.Importe = DataReaderHelper.GetDecimal(oReader, 2);
                    oDetalleDesglose.Conceptos.Add(oConcepto);
                }

                oSB = new StringBuilder();
                oSB.AppendLine(" SELECT mpd.IdMedioPago,");
                oSB.AppendLine("        COUNT(DISTINCT(d.IdDocumento)) AS Ventas,");
                oSB.AppendLine("        SUM(mpd.SobrePago) as SobrePago");
                oSB.AppendLine("FROM MedioPagoDocumento mpd");
                oSB.AppendLine("INNER JOIN Documento d ON mpd.IdDocumento = d.IdDocumento");
                oSB.AppendLine("WHERE d.IsFinalizado = 'True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                // As in GetResumenMediosPago, change is matched by its own currency and there is
                // no d.IdMoneda or TotalNeto condition, so change given on any finalised document
                // of the session in this currency is counted, whatever the sign of its total.
                oSB.AppendLine("      AND mpd.IdMonedaSobrePago=@IdMoneda");
                oSB.AppendLine("      AND d.IdArqueo=@IdArqueo");
                oSB.AppendLine("      AND mpd.IdMedioPago=@IdMedioPago");
                // Only documents that actually gave change, so the count below is the number of
                // sales with change, not of all sales.
                oSB.AppendLine("      AND SobrePago>0");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                oSB.AppendLine("GROUP BY mpd.IdMedioPago");

                oSqlCmd = oConn.CreateCommand();
                oSqlCmd.CommandText = oSB.ToString();
                oSqlCmd.Parameters.AddWithValue("IdMedioPago", idMedioPago);
                oSqlCmd.Parameters.AddWithValue("IdMoneda", idMoneda);
                oSqlCmd.Parameters.AddWithValue("IdArqueo", idArqueo);
                oReader = oSqlCmd.ExecuteReader();
                if (oReader.Read())
                {
                    ConceptoMedioPago oConcepto = new ConceptoMedioPago();
                    oConcepto.Concepto = "sCambio";
                    // The count is of documents with change greater than zero for this method, so
                    // it can be lower than the sales count above.
                    oConcepto.Unidades = DataReaderHelper.GetInt(oReader, 1);
                    // Negated so that change shows as a deduction next to the sales amount,
                    // matching the sign used in GetResumenMediosPago.
                    oConcepto.Importe = -DataReaderHelper.GetDecimal(oReader, 2);
                    oDetalleDesglose.Conceptos.Add(oConcepto);
                }

                oSB = new StringBuilder();
                oSB.AppendLine("SELECT mpd.IdMedioPago,");
                oSB.AppendLine("       COUNT(DISTINCT(d.IdDocumento)) AS Ventas,");
                oSB.AppendLine("        SUM(mpd.Importe) As Importe");
                oSB.AppendLine("FROM MedioPagoDocumento mpd");
                oSB.AppendLine("LEFT JOIN MedioPago mp ON mpd.IdMedioPago = mp.IdMedioPago");
                oSB.AppendLine("INNER JOIN Documento d ON mpd.IdDocumento = d.IdDocumento");
                oSB.AppendLine("WHERE d.IsFinalizado = 'True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                // Negative totals are refunds; their amount is kept with its negative sign.
                oSB.AppendLine("      AND d.TotalNeto<0");
                oSB.AppendLine("      AND d.IdMoneda=@IdMoneda");
                oSB.AppendLine("      AND d.IdArqueo=@IdArqueo");
                oSB.AppendLine("      AND mpd.IdMedioPago=@IdMedioPago");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                oSB.AppendLine("GROUP BY mpd.IdMedioPago");
                oSqlCmd = oConn.CreateCommand();
                oSqlCmd.CommandText = oSB.ToString();
                oSqlCmd.Parameters.AddWithValue("IdMedioPago", idMedioPago);
                oSqlCmd.Parameters.AddWithValue("IdMoneda", idMoneda);
                oSqlCmd.Parameters.AddWithValue("IdArqueo", idArqueo);
                oReader = oSqlCmd.ExecuteReader();
                if (oReader.Read())
                {
                    ConceptoMedioPago oConcepto = new ConceptoMedioPago();
                    // The refund concept is always added last, after sales and change, so the
                    // order of Conceptos is fixed even when some concepts are missing.
                    oConcepto.Concepto = "sDevoluciones";
                    // Index 1 counts refund documents paid with this method; index 2 keeps the
                    // negative sum, so for two refunds of -5.00 and -7.50 the entry shows 2 and
                    // -12.50.
                    oConcepto.Unidades = DataReaderHelper.GetInt(oReader, 1);
                    oConcepto.Importe = DataReaderHelper.GetDecimal(oReader, 2);
                    oDetalleDesglose.Conceptos.Add(oConcepto);
                }

                oConn.Close();
            }
            return oDetalleDesglose;
        }

        /// <summary>
        /// Sales per seller for one session, highest amount first. The seller is taken from each
        /// line (LD.IdUsuario), so a document whose lines were rung up by two sellers counts as one
        /// operation for each of them.
        /// </summary>
        public List<DataVendedor> GetResumenVendedor(Guid idArqueo, List<TipoDocumento> tiposDocumento)
        {
            // Empty when the session has no matching lines; every entry comes from one grouped row
            // of the query.
            List<DataVendedor> lstDataVendedor = new List<DataVendedor>();

            using (SqlConnection oConn = GetConnection(true))
            {
                oConn.Open();
                // Unlike the payment reports, there is no currency condition here, so line amounts
                // from documents in different currencies are added together.
                string strFiltro = GetFiltroTiposDocumentoArqueo(tiposDocumento);

                StringBuilder oSB = new StringBuilder();

                // The outer SELECT sets the column order the reads rely on: Unidades comes before
                // Importe here, even though the inner query lists Importe first. Reordering either
                // SELECT without the other changes what ends up in each field.
                oSB.AppendLine("SELECT  T.IdUsuario, T.Operaciones, T.Unidades, T.Peso, T.Importe, U.Nombre");
                oSB.AppendLine("FROM");
                oSB.AppendLine("( ");
                oSB.AppendLine("     SELECT LD.IdUsuario,");
                // COUNT DISTINCT over the seller's lines gives documents, not lines. Example: a
                // seller with three lines on one ticket and one line on another gets Operaciones
                // 2.
                oSB.AppendLine("            COUNT (DISTINCT d.IdDocumento) AS Operaciones,");
                // The header discount share is subtracted from each line so the amount is net of
                // both line and header discounts. Example: a line of 20.00 with 2.00 of header
                // discount counts as 18.00.
                oSB.AppendLine("            SUM(LD.ImporteConImpuestos - LD.DtosCabeceraConImpuestos) AS Importe,");
                oSB.AppendLine("            SUM(LD.Unidades) AS Unidades,");
                // Units and weight are summed with their signs, so return lines with negative
                // quantities lower the seller's totals.
                oSB.AppendLine("            SUM(LD.Peso) AS Peso");
                oSB.AppendLine("     FROM LineaDocumento LD");
                oSB.AppendLine("     INNER JOIN Documento d ON (d.IdDocumento = LD.IdDocumento)");
                oSB.AppendLine("     WHERE d.IsFinalizado='True'");
                oSB.AppendLine("           AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("           AND IsNull(d.IsCancelado,'False')='False'");
                oSB.AppendLine("           AND d.IdArqueo=@IdArqueo");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                // Lines with no user id fall into one group whose id is null; that group still
                // produces a row and goes through the same reads below.
                oSB.AppendLine("     GROUP BY LD.IdUsuario");
                oSB.AppendLine(" ) AS T");
                // LEFT JOIN keeps sellers with no Usuario row; their name comes back empty or
                // null.
                oSB.AppendLine("LEFT JOIN Usuario U ON (U.IdUsuario = T.IdUsuario)");
                // SQL Server sorts NULL as the lowest value, so a group whose Importe sum is null
                // comes last in this descending order.
                oSB.AppendLine("ORDER BY T.Importe DESC");


                SqlCommand oSqlCmd = oConn.CreateCommand();

                oSqlCmd.CommandText = oSB.ToString();
                oSqlCmd.Parameters.AddWithValue("IdArqueo", idArqueo);

                IDataReader oReader = oSqlCmd.ExecuteReader();

                while (oReader.Read())
                {
                    DataVendedor oInfoVendedor = new DataVendedor();
                    // IdVendedor is filled from the line's IdUsuario column, the value grouped on
                    // in the inner query.
                    oInfoVendedor.IdVendedor = DataReaderHelper.GetInt(oReader, 0);
                    oInfoVendedor.NumOperaciones = DataReaderHelper.GetInt(oReader, 1);
                    oInfoVendedor.Unidades = DataReaderHelper.GetDecimal(oReader, 2);
                    oInfoVendedor.Peso = DataReaderHelper.GetDecimal(oReader, 3);
                    oInfoVendedor.Importe = DataReaderHelper.GetDecimal(oReader, 4);
                    // The name comes from the outer join on Usuario at index 5, after the numeric
                    // columns.
                    oInfoVendedor.Nombre = DataReaderHelper.GetString(oReader, 5);

                    lstDataVendedor.Add(oInfoVendedor);
                }
                oConn.Close();

            }
            return lstDataVendedor;
        }

        /// <summary>
        /// Tax bases and amounts per tax type for one session, ordered by description. Refund
        /// documents are included here, so their negative bases reduce the totals.
        /// </summary>
        public List<DataImpuesto> GetResumenImpuesto(Guid idArqueo, List<TipoDocumento> tiposDocumento)
        {
            // Empty when no tax rows belong to matching documents of the session.
            List<DataImpuesto> lstDataImpuesto = new List<DataImpuesto>();

            using (SqlConnection oConn = GetConnection(true))
            {
                oConn.Open();
                // There is no currency condition, so tax bases and amounts from documents in
                // different currencies are summed together.
                string strFiltro = GetFiltroTiposDocumentoArqueo(tiposDocumento);

                StringBuilder oSB = new StringBuilder();

                oSB.AppendLine("SELECT i.IdImpuesto,");
                oSB.AppendLine("       i.Descripcion,");
                // Each ImpuestoDocumento row of a matching document is added in full, so the
                // totals follow whatever rows are stored per document, with their signs.
                oSB.AppendLine("       SUM(id.BaseImponible) as BaseImponible,");
                oSB.AppendLine("       SUM(id.Importe) as Importe");
                oSB.AppendLine("FROM ImpuestoDocumento id");
                oSB.AppendLine("INNER JOIN Documento d ON d.IdDocumento = id.IdDocumento");
                // ImpuestoDocumento is joined by IdTipoImpuesto against Impuesto.IdImpuesto; rows
                // whose tax type has no Impuesto row group under a null id and description, and
                // SQL Server sorts that null description first in the ascending order.
                oSB.AppendLine("LEFT JOIN Impuesto i ON i.IdImpuesto=id.IdTipoImpuesto");
                oSB.AppendLine("WHERE d.IsFinalizado = 'True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                oSB.AppendLine("      AND d.IdArqueo=@IdArqueo");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                // Grouping by id and description together gives one row per tax type, as the
                // description comes from the same Impuesto row.
                oSB.AppendLine("GROUP BY i.IdImpuesto, i.Descripcion");
                oSB.AppendLine("ORDER BY i.Descripcion");

                SqlCommand oSqlCmd = oConn.CreateCommand();

                oSqlCmd.CommandText = oSB.ToString();
                oSqlCmd.Parameters.AddWithValue("IdArqueo", idArqueo);

                IDataReader oReader = oSqlCmd.ExecuteReader();

                while (oReader.Read())
                {
                    DataImpuesto oInfoImpuesto = new DataImpuesto();
                    // Reads follow the SELECT order: id, description, base at 2 and tax amount at
                    // 3.
                    oInfoImpuesto.IdImpuesto = DataReaderHelper.GetInt(oReader, 0);
                    oInfoImpuesto.Descripcion = DataReaderHelper.GetString(oReader, 1);
                    oInfoImpuesto.BaseImponible = DataReaderHelper.GetDecimal(oReader, 2);
                    oInfoImpuesto.Importe = DataReaderHelper.GetDecimal(oReader, 3);

                    lstDataImpuesto.Add(oInfoImpuesto);
                }
                oConn.Close();

            }
            return lstDataImpuesto;
        }

        /// <summary>
        /// Sales per product family for one session, highest amount first. Unlike the seller
        /// summary, Operaciones counts document lines, not documents. Articles with no family group
        /// under a null family id.
        /// </summary>
        public List<DataFamilia> GetResumenFamilia(Guid idArqueo, List<TipoDocumento> tiposDocumento)
        {
            // Empty when the session has no matching document lines.
            List<DataFamilia> lstDataFamilia = new List<DataFamilia>();

            using (SqlConnection oConn = GetConnection(true))
            {
                oConn.Open();
                string strFiltro = GetFiltroTiposDocumentoArqueo(tiposDocumento);

                StringBuilder oSB = new StringBuilder();

                // The reads below depend on this outer column order, where Unidades and Peso come
                // before Importe and the description is last at index 5.
                oSB.AppendLine("SELECT T.IdFamilia, T.Operaciones, T.Unidades, T.Peso, T.Importe, F.Descripcion");
                oSB.AppendLine("FROM");
                oSB.AppendLine(" ( ");
                oSB.AppendLine("     SELECT AF.IdFamilia,");
                oSB.AppendLine("            F.Codigo,");
                // Every line is counted, so a ticket with five lines of one family counts 5 for
                // it, while the seller report would count that ticket once.
                oSB.AppendLine("            COUNT(LD.IdLineaDocumento) AS Operaciones,");
                // Amounts are net of the header discount share in the same way as the seller
                // report, so both reports add up a line to the same value.
                oSB.AppendLine("            SUM(LD.ImporteConImpuestos-LD.DtosCabeceraConImpuestos) AS Importe,");
                oSB.AppendLine("            SUM(LD.Unidades) AS Unidades,");
                oSB.AppendLine("            SUM(LD.Peso) AS Peso");
                oSB.AppendLine("     FROM LineaDocumento LD");
                oSB.AppendLine("     INNER JOIN Documento d ON (d.IdDocumento = LD.IdDocumento)");
                // If an article belongs to more than one family, its line joins once per family
                // and is counted and summed in each of them.
                oSB.AppendLine("     LEFT JOIN ArticulosFamilia AF ON (AF.IdArticulo = LD.IdArticulo)");
                // This inner join to Familia supplies only Codigo for the grouping; the
                // description shown comes from the second join on Familia in the outer query.
                oSB.AppendLine("     LEFT JOIN Familia F ON AF.IdFamilia=F.IdFamilia");
                oSB.AppendLine("     WHERE d.IdArqueo=@IdArqueo");
                oSB.AppendLine("           AND d.IsFinalizado='True'");
                oSB.AppendLine("           AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("           AND IsNull(d.IsCancelado,'False')='False'");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                // Grouping by family id and code gives one row per family; all lines without a
                // family, or whose family has no Familia row, share the null group.
                oSB.AppendLine("     GROUP BY AF.IdFamilia, F.Codigo ");
                oSB.AppendLine(" ) AS T ");
                // The outer join on Familia adds Descripcion after the sums are computed, so the
                // text column does not take part in the inner grouping.
                oSB.AppendLine("LEFT JOIN Familia F ON (F.IdFamilia = T.IdFamilia) ");
                oSB.AppendLine("ORDER BY T.Importe DESC ");

                SqlCommand oSqlCmd = oConn.CreateCommand();

                oSqlCmd.CommandText = oSB.ToString();
                oSqlCmd.Parameters.AddWithValue("IdArqueo", idArqueo);

                IDataReader oReader = oSqlCmd.ExecuteReader();

                while (oReader.Read())
                {
                    DataFamilia oInfoFamilia = new DataFamilia();
                    // Index 0 is AF.IdFamilia, which is null for the group of articles with no
                    // family.
                    oInfoFamilia.IdFamilia = DataReaderHelper.GetInt(oReader, 0);
                    oInfoFamilia.NumOperaciones = DataReaderHelper.GetInt(oReader, 1);
                    oInfoFamilia.Unidades = DataReaderHelper.GetDecimal(oReader, 2);
                    oInfoFamilia.Peso = DataReaderHelper.GetDecimal(oReader, 3);
                    oInfoFamilia.Importe = DataReaderHelper.GetDecimal(oReader, 4);
                    oInfoFamilia.Descripcion = DataReaderHelper.GetString(oReader, 5);

                    lstDataFamilia.Add(oInfoFamilia);
                }
                oConn.Close();

            }
            return lstDataFamilia;
        }

        /// <summary>
        /// Sales summary for one session: counts and totals of sales and refunds, returned goods,
        /// discounts, the average ticket and the production amount.
        /// </summary>
        public BloqueResumenVentas GetResumenVentas(Guid idArqueo, List<TipoDocumento> tiposDocumento)
        {
            // Counts and amounts stay at their default values when a query supplies none; the
            // method returns this object in every case.
            BloqueResumenVentas info = new BloqueResumenVentas();
            // Kept as locals instead of fields of info, since they only feed the average and the
            // net sales total computed at the end.
            decimal importeVentas = 0;
            decimal importeAbonos = 0;
            using (SqlConnection oConn = GetConnection(true))
            {
                oConn.Open();
                // As in the other reports, the same clause is added to all four queries so every
                // figure in the block covers the same document types.
                string strFiltro = GetFiltroTiposDocumentoArqueo(tiposDocumento);

                StringBuilder oSB = new StringBuilder();
                // With no GROUP BY this aggregate query always returns exactly one row: COUNT
                // gives 0 and SUM gives NULL when no document matches, so the Read below succeeds
                // even for an empty session.
                oSB.AppendLine("SELECT COUNT(DISTINCT(IdDocumento)),");
                oSB.AppendLine("       SUM(TotalNeto) As TotalNeto");
                oSB.AppendLine("FROM Documento d");
                oSB.AppendLine("WHERE d.IsFinalizado='True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                oSB.AppendLine("      AND d.IdArqueo=@IdArqueo");
                // Zero-total documents are counted as sales here, while the payment breakdown
                // needs TotalNeto>0, so the two reports can differ in their counts.
                oSB.AppendLine("      AND d.TotalNeto>=0");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }

                SqlCommand oSqlCmd = oConn.CreateCommand();
                oSqlCmd.CommandText = oSB.ToString();
                oSqlCmd.Parameters.AddWithValue("IdArqueo", idArqueo);
                IDataReader oReader = oSqlCmd.ExecuteReader();
                if (oReader.Read())
                {
                    // Sales are counted from the Documento table alone, so a document is counted
                    // once however many lines or payments it has.
                    info.NumVentas = DataReaderHelper.GetInt(oReader, 0);
                    importeVentas = DataReaderHelper.GetDecimal(oReader, 1);
                }

                oSB = new StringBuilder();
                oSB.AppendLine("SELECT COUNT(DISTINCT(IdDocumento)),");
                oSB.AppendLine("       SUM(TotalNeto) As TotalNeto");
                oSB.AppendLine("FROM Documento d");
                oSB.AppendLine("WHERE d.IsFinalizado='True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                oSB.AppendLine("      AND d.IdArqueo=@IdArqueo");
                // With >=0 in the first query and <0 here, every matching document falls into
                // exactly one of the two counts, and NumVentas plus NumAbonos is the total number
                // of documents.
                oSB.AppendLine("      AND d.TotalNeto<0");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }

                oSqlCmd = oConn.CreateCommand();
                oSqlCmd.CommandText = oSB.ToString();
                oSqlCmd.Parameters.AddWithValue("IdArqueo", idArqueo);
                oReader = oSqlCmd.ExecuteReader();
                if (oReader.Read())
                {
                    info.NumAbonos = DataReaderHelper.GetInt(oReader, 0);
                    // importeAbonos holds the summed negative totals, so adding it to
                    // importeVentas below subtracts the refunds.
                    importeAbonos = DataReaderHelper.GetDecimal(oReader, 1);
                }

                oSB = new StringBuilder();
                // Column order is units at 0, weight at 1 and net amount at 2, matching the three
                // reads below.
                oSB.AppendLine("SELECT SUM(ld.Unidades) Unidades,");
                oSB.AppendLine("       SUM(ld.Peso) Peso,");
                oSB.AppendLine("       SUM(ld.ImporteConImpuestos - ld.DtosCabeceraConImpuestos)");
                oSB.AppendLine("FROM Documento d");
                oSB.AppendLine("INNER JOIN LineaDocumento ld ON d.IdDocumento = ld.IdDocumento");
                // Returned goods are taken from negative lines, so they can come from a normal
                // sale that contains a return line, not only from refund documents.
                oSB.AppendLine("WHERE ld.ImporteConImpuestos < 0");
                oSB.AppendLine("      AND d.IsFinalizado='True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                oSB.AppendLine("      AND d.IdArqueo=@IdArqueo");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }

                oSqlCmd = oConn.CreateCommand();
                oSqlCmd.CommandText = oSB.ToString();
                oSqlCmd.Parameters.AddWithValue("IdArqueo", idArqueo);
                oReader = oSqlCmd.ExecuteReader();
                if (oReader.Read())
                {
                    // Units are summed as negatives and flipped to a positive count; the int cast
                    // drops any fraction, so 2.5 units returned show as 2.
                    info.UnidadesDevueltas = -(int)DataReaderHelper.GetDecimal(oReader, 0);
                    // Weight is stored as summed, without the sign change applied to units, so it
                    // keeps the sign of the stored line weights.
                    info.PesoDevuelto = DataReaderHelper.GetDecimal(oReader, 1);
                    info.ImporteDevuelto = DataReaderHelper.GetDecimal(oReader, 2);
                }

                oSB = new StringBuilder();
                // Line and header discounts together, negated because they are stored as positive
                // amounts.
                oSB.AppendLine("SELECT SUM(ld.DtosCabeceraConImpuestos + ld.DtosLineaConImpuestos)");
                oSB.AppendLine("FROM LineaDocumento ld");
                oSB.AppendLine("INNER JOIN Documento d on (d.IdDocumento = ld.IdDocumento)");
                // This query has no sign condition, so discounts on every line count, including
                // return lines and lines of refund documents.
                oSB.AppendLine("WHERE d.IsFinalizado = 'True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                oSB.AppendLine("      AND d.IdArqueo=@IdArqueo");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }

                oSqlCmd = oConn.CreateCommand();
                oSqlCmd.CommandText = oSB.ToString();
                oSqlCmd.Parameters.AddWithValue("IdArqueo", idArqueo);
                oReader = oSqlCmd.ExecuteReader();
                if (oReader.Read())
                {
                    info.ImporteDescuentos = -DataReaderHelper.GetDecimal(oReader, 0);
                }

                // Average per sale = net amount / (sales - refunds). Example: 10 sales totalling
                // 500.00 and 2 refunds totalling -60.00 give 440.00 / 8 = 55.00. The guard avoids
                // a division by zero when refunds equal or exceed sales, and the result is then 0.
                if ((info.NumVentas - info.NumAbonos) > 0)
                {
                    // Decimal division is not rounded here. Example: 100.00 over 3 sales gives
                    // 33.3333… with full decimal precision, and any rounding is left to whoever
                    // displays it.
                    info.MediaPorVenta = (importeVentas + importeAbonos) / (info.NumVentas - info.NumAbonos);
                }
                else
                {
                    info.MediaPorVenta = 0;
                }

                // Net sales: the sum of non-negative totals plus the negative refund totals, e.g.
                // 500.00 + (-60.00) = 440.00.
                info.ImporteVentas = importeVentas + importeAbonos;
                // Production = net sales minus returned goods minus discounts. ImporteDevuelto and
                // ImporteDescuentos are negative at this point, so subtracting them adds them
                // back. Example: 440.00 - (-30.00) - (-15.00) = 485.00.
                info.ImporteProduccion = info.ImporteVentas - info.ImporteDevuelto - info.ImporteDescuentos;
                oConn.Close();
            }
            // The connection is already closed and disposed here; the returned block holds only
            // computed values.
            return info;
        }

        /// <summary>
        /// Same as the session overload but over a date range, with both ends inclusive. If
        /// fechaFin carries midnight, documents later that day fall outside the range.
        /// </summary>
        public List<DetalleMedioPago> GetResumenMediosPago(int idMoneda, DateTime fechaIni, DateTime fechaFin, List<TipoDocumento> tiposDocumento)
        {
            // Empty when no payment line falls in the date range for this currency.
            List<DetalleMedioPago> lstMediosPago = new List<DetalleMedioPago>();

            using (SqlConnection oConn = GetConnection(true))
            {
                oConn.Open();

                // Built once and shared by both queries so that change is only subtracted within
                // the document types whose amounts were summed.
                string strFiltro = GetFiltroTiposDocumentoArqueo(tiposDocumento);

                StringBuilder oSB = new StringBuilder();
                oSB.AppendLine("SELECT mp.IdMedioPago,");
                oSB.AppendLine("       mp.Descripcion,");
                oSB.AppendLine("       mp.IsACredito,");
                oSB.AppendLine("       SUM(mpd.Importe) as Importe");
                oSB.AppendLine("FROM MedioPagoDocumento mpd");
                oSB.AppendLine("LEFT JOIN MedioPago mp ON mpd.IdMedioPago = mp.IdMedioPago");
                oSB.AppendLine("INNER JOIN Documento d ON mpd.IdDocumento = d.IdDocumento");
                oSB.AppendLine("WHERE d.IsFinalizado = 'True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                oSB.AppendLine("      AND d.IdMoneda=@IdMoneda");
                // Both bounds compare the full Fecha value, time included, against the parameters.
                oSB.AppendLine("      AND d.Fecha>=@FechaIni AND d.Fecha<=@FechaFin");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                oSB.AppendLine("GROUP BY mp.IdMedioPago, mp.Descripcion, mp.IsACredito");
                oSB.AppendLine("ORDER BY mp.Descripcion");

                // The command is built directly from the text and the connection, which has the
                // same effect as CreateCommand followed by setting CommandText in the session
                // overloads.
                SqlCommand oSqlCmd = new SqlCommand(oSB.ToString(), oConn);
                // Parameter names here carry the @ prefix that the SQL text uses.
                oSqlCmd.Parameters.AddWithValue("@IdMoneda", idMoneda);
                oSqlCmd.Parameters.AddWithValue("@FechaIni", fechaIni);
                oSqlCmd.Parameters.AddWithValue("@FechaFin", fechaFin);

                // The using block closes this reader before the change query runs on the same
                // connection.
                using (IDataReader oReader = oSqlCmd.ExecuteReader())
                {
                    while (oReader != null && oReader.Read())
                    {
                        DetalleMedioPago oInfoMedioPago = new DetalleMedioPago();
                        oInfoMedioPago.IdMedioPago = DataReaderHelper.GetInt(oReader, 0);
                        oInfoMedioPago.Descripcion = DataReaderHelper.GetString(oReader, 1);
                        oInfoMedioPago.IsACredito = DataReaderHelper.GetBoolean(oReader, 2);
                        oInfoMedioPago.Calculado = DataReaderHelper.GetDecimal(oReader, 3);
                        lstMediosPago.Add(oInfoMedioPago);
                    }
                }
                // Sobrepagos. Modificamos los datos de la lista anterior.
                oSB = new StringBuilder();
                oSB.AppendLine("SELECT mpd.IdMedioPago,");
                oSB.AppendLine("       SUM(mpd.SobrePago) as SobrePago");
                oSB.AppendLine("FROM MedioPagoDocumento mpd");
                oSB.AppendLine("INNER JOIN Documento d ON mpd.IdDocumento = d.IdDocumento");
                oSB.AppendLine("WHERE d.IsFinalizado='True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                // As in the session overload, change is selected by the currency it was given in,
                // with no condition on the document currency.
                oSB.AppendLine("      AND mpd.IdMonedaSobrePago=@IdMoneda");
                oSB.AppendLine("      AND d.Fecha>=@FechaIni AND d.Fecha<=@FechaFin");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                 // One row per raw method id, so each entry in the list is adjusted at most once.
                 oSB.AppendLine("GROUP BY mpd.IdMedioPago ");

                oSqlCmd = new SqlCommand(oSB.ToString(), oConn);
                oSqlCmd.Parameters.AddWithValue("@IdMoneda", idMoneda);
                oSqlCmd.Parameters.AddWithValue("@FechaIni", fechaIni);
                oSqlCmd.Parameters.AddWithValue("@FechaFin", fechaFin);

                using (IDataReader oReader = oSqlCmd.ExecuteReader())
                {
                    decimal sobrePago;
                    DetalleMedioPago oDetMedioPago;
                    while (oReader != null && oReader.Read())
                    {
                        int idMedioPago = DataReaderHelper.GetInt(oReader, 0);
                        // Change is stored positive and is subtracted from the total collected, as
                        // in the session overload.
                        sobrePago = -DataReaderHelper.GetDecimal(oReader, 1);
                        // Only methods already in the list receive change; a change row for a
                        // method that is not there is dropped.
                        oDetMedioPago = lstMediosPago.FirstOrDefault(m => m.IdMedioPago == idMedioPago);
                        if (oDetMedioPago != null)
                        {
                            oDetMedioPago.SobrePago = sobrePago;
                            // Example: a method with 120.00 collected and 15.00 of change ends
                            // with SobrePago -15.00 and Calculado 105.00.
                            oDetMedioPago.Calculado = oDetMedioPago.Calculado + sobrePago;
                        }
                    }
                }
            }

            // The connection is disposed by the using block above without an explicit Close.
            return lstMediosPago;
        }

        /// <summary>
        /// Date-range version of the sales summary; the calculations and signs match the session
        /// overload.
        /// </summary>
        public BloqueResumenVentas GetResumenVentas(DateTime fechaIni, DateTime fechaFin, List<TipoDocumento> tiposDocumento)
        {
            // Same layout as the session version; every figure below is filtered by the same
            // inclusive date range.
            BloqueResumenVentas info = new BloqueResumenVentas();
            decimal importeVentas = 0;
            decimal importeAbonos = 0;
            using (SqlConnection oConn = GetConnection(true))
            {
                oConn.Open();

                // Reused by all four queries so the counts, returns and discounts cover the same
                // document types.
                string strFiltro = GetFiltroTiposDocumentoArqueo(tiposDocumento);

                StringBuilder oSB = new StringBuilder();
                oSB.AppendLine("SELECT COUNT(DISTINCT(IdDocumento)),");
                oSB.AppendLine("       SUM(TotalNeto) As TotalNeto");
                oSB.AppendLine("FROM Documento d");
                oSB.AppendLine("WHERE d.IsFinalizado='True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                oSB.AppendLine("      AND d.Fecha>=@FechaIni AND d.Fecha<=@FechaFin");
                // Zero-total documents count as sales, and with the <0 query below every document
                // falls into exactly one count.
                oSB.AppendLine("      AND d.TotalNeto>=0");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                SqlCommand oSqlCmd = new SqlCommand(oSB.ToString(), oConn);
                oSqlCmd.Parameters.AddWithValue("@FechaIni", fechaIni);
                oSqlCmd.Parameters.AddWithValue("@FechaFin", fechaFin);

                // Each reader is closed by its using block before the next command runs on the
                // connection.
                using (IDataReader oReader = oSqlCmd.ExecuteReader())
                {
                    if (oReader != null && oReader.Read())
                    {
                        // The aggregate query always returns one row, so NumVentas is set even
                        // when no documents fall in the range.
                        info.NumVentas = DataReaderHelper.GetInt(oReader, 0);
                        importeVentas = DataReaderHelper.GetDecimal(oReader, 1);
                    }
                }

                oSB = new StringBuilder();
                oSB.AppendLine("SELECT COUNT(DISTINCT(IdDocumento)),");
                oSB.AppendLine("       SUM(TotalNeto) As TotalNeto");
                oSB.AppendLine("FROM Documento d");
                oSB.AppendLine("WHERE d.IsFinalizado='True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                oSB.AppendLine("      AND d.Fecha>=@FechaIni AND d.Fecha<=@FechaFin");
                // Refund totals are negative, so importeAbonos is zero or less after this read.
                oSB.AppendLine("      AND d.TotalNeto<0");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }

                oSqlCmd = new SqlCommand(oSB.ToString(), oConn);
                oSqlCmd.Parameters.AddWithValue("@FechaIni", fechaIni);
                oSqlCmd.Parameters.AddWithValue("@FechaFin", fechaFin);

                using (IDataReader oReader = oSqlCmd.ExecuteReader())
                {
                    if (oReader != null && oReader.Read())
                    {
                        info.NumAbonos = DataReaderHelper.GetInt(oReader, 0);
                        importeAbonos = DataReaderHelper.GetDecimal(oReader, 1);
                    }
                }

                oSB = new StringBuilder();
                oSB.AppendLine("SELECT SUM(ld.Unidades) Unidades,");
                oSB.AppendLine("       SUM(ld.Peso) Peso,");
                oSB.AppendLine("       SUM(ld.ImporteConImpuestos - ld.DtosCabeceraConImpuestos)");
                oSB.AppendLine("FROM Documento d");
                oSB.AppendLine("INNER JOIN LineaDocumento ld ON d.IdDocumento = ld.IdDocumento");
                // Only negative lines are taken, from any kind of document, as in the session
                // version.
                oSB.AppendLine("WHERE ld.ImporteConImpuestos<0");
                oSB.AppendLine("      AND d.IsFinalizado='True'");
                // The order of the AND conditions has no effect on the result; they match the
                // session query.
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND d.Fecha>=@FechaIni AND d.Fecha<=@FechaFin");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                oSqlCmd = new SqlCommand(oSB.ToString(), oConn);
                oSqlCmd.Parameters.AddWithValue("@FechaIni", fechaIni);
                oSqlCmd.Parameters.AddWithValue("@FechaFin", fechaFin);

                using (IDataReader oReader = oSqlCmd.ExecuteReader())
                {
                    if (oReader != null && oReader.Read())
                    {
                        // Returned units are negated into a positive count and truncated to int by
                        // the cast.
                        info.UnidadesDevueltas = -(int)DataReaderHelper.GetDecimal(oReader, 0);
                        info.PesoDevuelto = DataReaderHelper.GetDecimal(oReader, 1);
                        info.ImporteDevuelto = DataReaderHelper.GetDecimal(oReader, 2);
                    }
                }

                oSB = new StringBuilder();
                // Both discount kinds are summed over every matching line with no sign condition.
                oSB.AppendLine("SELECT SUM(ld.DtosCabeceraConImpuestos + ld.DtosLineaConImpuestos)");
                oSB.AppendLine("FROM LineaDocumento ld");
                oSB.AppendLine("INNER JOIN Documento d on d.IdDocumento = ld.IdDocumento");
                oSB.AppendLine("WHERE d.IsFinalizado='True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                oSB.AppendLine("      AND d.Fecha>=@FechaIni AND d.Fecha<=@FechaFin");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }

                oSqlCmd = new SqlCommand(oSB.ToString(), oConn);
                oSqlCmd.Parameters.AddWithValue("@FechaIni", fechaIni);
                oSqlCmd.Parameters.AddWithValue("@FechaFin", fechaFin);

                using (IDataReader oReader = oSqlCmd.ExecuteReader())
                {
                    if (oReader != null && oReader.Read())
                    {
                        // Negated, so stored positive discounts appear as a negative amount in the
                        // block.
                        info.ImporteDescuentos = -DataReaderHelper.GetDecimal(oReader, 0);

                    }
                }

                // Average per sale, with refunds subtracted from the sales count; it stays 0 when
                // that count is zero or less.
                if ((info.NumVentas - info.NumAbonos) > 0)
                {
                    // Example: 12 sales totalling 600.00 and 2 refunds totalling -40.00 give
                    // 560.00 / 10 = 56.00.
                    info.MediaPorVenta = (importeVentas + importeAbonos) / (info.NumVentas - info.NumAbonos);
                }
                else
                {
                    info.MediaPorVenta = 0;
                }

                info.ImporteVentas = importeVentas + importeAbonos;
                // Example: 560.00 net sales, -20.00 returned and -10.00 of discounts give 560.00 -
                // (-20.00) - (-10.00) = 590.00.
                info.ImporteProduccion = info.ImporteVentas - info.ImporteDevuelto - info.ImporteDescuentos;
            }
            return info;
        }

        /// <summary>
        /// Sales per seller over a date range, highest amount first; a document counts once for
        /// each seller on its lines.
        /// </summary>
        public List<DataVendedor> GetResumenVendedor(DateTime fechaIni, DateTime fechaFin, List<TipoDocumento> tiposDocumento)
        {
            // Empty when no document line falls in the range.
            List<DataVendedor> lstDataVendedor = new List<DataVendedor>();
            using (SqlConnection oConn = GetConnection(true))
            {
                oConn.Open();

                string strFiltro = GetFiltroTiposDocumentoArqueo(tiposDocumento);

                StringBuilder oSB = new StringBuilder();

                // The reads below depend on this outer column order, not on the inner query's
                // order.
                oSB.AppendLine("SELECT  T.IdUsuario, T.Operaciones, T.Unidades, T.Peso, T.Importe, U.Nombre");
                oSB.AppendLine("FROM");
                oSB.AppendLine(" ( ");
                oSB.AppendLine("     SELECT LD.IdUsuario,");
                oSB.AppendLine("            COUNT (DISTINCT d.IdDocumento) AS Operaciones,");
                oSB.AppendLine("            SUM(LD.ImporteConImpuestos-LD.DtosCabeceraConImpuestos) AS Importe,");
                oSB.AppendLine("            SUM(LD.Unidades) AS Unidades,");
                oSB.AppendLine("            SUM(LD.Peso) AS Peso");
                oSB.AppendLine("     FROM LineaDocumento LD");
                oSB.AppendLine("     INNER JOIN Documento d ON (d.IdDocumento = LD.IdDocumento)");
                oSB.AppendLine("     WHERE d.IsFinalizado='True'");
                oSB.AppendLine("           AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("           AND IsNull(d.IsCancelado,'False')='False'");
                // No currency condition, so amounts across currencies are added together.
                oSB.AppendLine("           AND d.Fecha>=@FechaIni AND d.Fecha<=@FechaFin");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                // Sellers are grouped by the user on each line, so one ticket can count once for
                // each seller on it.
                oSB.AppendLine("     GROUP BY LD.IdUsuario");
                oSB.AppendLine(" ) AS T");
                oSB.AppendLine("LEFT JOIN Usuario U ON (U.IdUsuario = T.IdUsuario)");
                oSB.AppendLine("ORDER BY T.Importe DESC");

                // The two date parameters are the only values bound; the type clause is part of
                // the text.
                SqlCommand oSqlCmd = new SqlCommand(oSB.ToString(), oConn);
                oSqlCmd.Parameters.AddWithValue("@FechaIni", fechaIni);
                oSqlCmd.Parameters.AddWithValue("@FechaFin", fechaFin);

                using (IDataReader oReader = oSqlCmd.ExecuteReader())
                {
                    while (oReader != null && oReader.Read())
                    {
                        DataVendedor oInfoVendedor = new DataVendedor();
                        oInfoVendedor.IdVendedor = DataReaderHelper.GetInt(oReader, 0);
                        oInfoVendedor.NumOperaciones = DataReaderHelper.GetInt(oReader, 1);
                        oInfoVendedor.Unidades = DataReaderHelper.GetDecimal(oReader, 2);
                        oInfoVendedor.Peso = DataReaderHelper.GetDecimal(oReader, 3);
                        oInfoVendedor.Importe = DataReaderHelper.GetDecimal(oReader, 4);
                        oInfoVendedor.Nombre = DataReaderHelper.GetString(oReader, 5);

                        lstDataVendedor.Add(oInfoVendedor);
                    }
                }
            }
            return lstDataVendedor;
        }

        /// <summary>
        /// Tax bases and amounts per tax type over a date range; refunds reduce the totals.
        /// </summary>
        public List<DataImpuesto> GetResumenImpuesto(DateTime fechaIni, DateTime fechaFin, List<TipoDocumento> tiposDocumento)
        {
            // Empty when no tax rows belong to documents in the range.
            List<DataImpuesto> lstDataImpuesto = new List<DataImpuesto>();
            using (SqlConnection oConn = GetConnection(true))
            {
                oConn.Open();

                string strFiltro = GetFiltroTiposDocumentoArqueo(tiposDocumento);

                StringBuilder oSB = new StringBuilder();
                oSB.AppendLine("SELECT i.IdImpuesto,");
                oSB.AppendLine("       i.Descripcion,");
                oSB.AppendLine("       SUM(id.BaseImponible) as BaseImponible,");
                oSB.AppendLine("       SUM(id.Importe) as Importe");
                oSB.AppendLine("FROM ImpuestoDocumento id");
                oSB.AppendLine("INNER JOIN Documento d ON d.IdDocumento = id.IdDocumento");
                // Tax rows with no matching Impuesto row group under a null id and description.
                oSB.AppendLine("LEFT JOIN Impuesto i ON i.IdImpuesto=id.IdTipoImpuesto");
                oSB.AppendLine("WHERE d.IsFinalizado = 'True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                // No currency condition, so bases from different currencies are summed together.
                oSB.AppendLine("      AND d.Fecha>=@FechaIni AND d.Fecha<=@FechaFin");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                oSB.AppendLine("GROUP BY i.IdImpuesto, i.Descripcion");
                oSB.AppendLine("ORDER BY i.Descripcion");

                SqlCommand oSqlCmd = new SqlCommand(oSB.ToString(), oConn);
                oSqlCmd.Parameters.AddWithValue("@FechaIni", fechaIni);
                oSqlCmd.Parameters.AddWithValue("@FechaFin", fechaFin);

                using (IDataReader oReader = oSqlCmd.ExecuteReader())
                {
                    while (oReader != null && oReader.Read())
                    {
                        DataImpuesto oInfoImpuesto = new DataImpuesto();
                        oInfoImpuesto.IdImpuesto = DataReaderHelper.GetInt(oReader, 0);
                        oInfoImpuesto.Descripcion = DataReaderHelper.GetString(oReader, 1);
                        oInfoImpuesto.BaseImponible = DataReaderHelper.GetDecimal(oReader, 2);
                        oInfoImpuesto.Importe = DataReaderHelper.GetDecimal(oReader, 3);

                        lstDataImpuesto.Add(oInfoImpuesto);
                    }
                }
            }
            return lstDataImpuesto;
        }

        /// <summary>
        /// Family sales over a date range. Operaciones counts lines, and articles with no family
        /// group under a null id.
        /// </summary>
        public List<DataFamilia> GetResumenFamilia(DateTime fechaIni, DateTime fechaFin, List<TipoDocumento> tiposDocumento)
        {
            // Empty when no document line falls in the range.
            List<DataFamilia> lstDataFamilia = new List<DataFamilia>();

            using (SqlConnection oConn = GetConnection(true))
            {
                oConn.Open();

                string strFiltro = GetFiltroTiposDocumentoArqueo(tiposDocumento);

                StringBuilder oSB = new StringBuilder();

                // Reads rely on this outer order, with the description last at index 5.
                oSB.AppendLine("SELECT T.IdFamilia, T.Operaciones, T.Unidades, T.Peso, T.Importe, F.Descripcion ");
                oSB.AppendLine("FROM ");
                oSB.AppendLine(" (");
                oSB.AppendLine("   SELECT AF.IdFamilia,");
                oSB.AppendLine("          F.Codigo,");
                // Counts lines, not documents, as in the session version.
                oSB.AppendLine("          COUNT(LD.IdLineaDocumento) AS Operaciones,");
                oSB.AppendLine("          SUM(LD.ImporteConImpuestos-LD.DtosCabeceraConImpuestos) AS Importe,");
                oSB.AppendLine("          SUM(LD.Unidades) AS Unidades,");
                oSB.AppendLine("          SUM(LD.Peso) AS Peso");
                oSB.AppendLine("    FROM LineaDocumento LD");
                oSB.AppendLine("    INNER JOIN Documento d ON d.IdDocumento = LD.IdDocumento");
                // An article in several families adds its line to each of them.
                oSB.AppendLine("    LEFT JOIN ArticulosFamilia AF ON AF.IdArticulo = LD.IdArticulo");
                oSB.AppendLine("    LEFT JOIN Familia F ON AF.IdFamilia=F.IdFamilia");
                // Written as 1 instead of 'True'; SQL Server reads both the same way for a bit
                // column.
                oSB.AppendLine("    WHERE d.IsFinalizado=1");
                oSB.AppendLine("          AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("          AND IsNull(d.IsCancelado,'False')='False'");
                oSB.AppendLine("          AND d.Fecha>=@FechaIni AND d.Fecha<=@FechaFin");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                // Articles without a family share the null group.
                oSB.AppendLine("    GROUP BY AF.IdFamilia, F.Codigo");
                oSB.AppendLine("  ) AS T");
                // Descripcion is joined after grouping so the text does not split the sums.
                oSB.AppendLine("LEFT JOIN Familia F ON F.IdFamilia = T.IdFamilia");
                oSB.AppendLine("ORDER BY T.Importe DESC");

                SqlCommand oSqlCmd = new SqlCommand(oSB.ToString(), oConn);
                oSqlCmd.Parameters.AddWithValue("@FechaIni", fechaIni);
                oSqlCmd.Parameters.AddWithValue("@FechaFin", fechaFin);

                using (IDataReader oReader = oSqlCmd.ExecuteReader())
                {
                    while (oReader != null && oReader.Read())
                    {
                        DataFamilia oInfoFamilia = new DataFamilia();
                        oInfoFamilia.IdFamilia = DataReaderHelper.GetInt(oReader, 0);
                        oInfoFamilia.NumOperaciones = DataReaderHelper.GetInt(oReader, 1);
                        oInfoFamilia.Unidades = DataReaderHelper.GetDecimal(oReader, 2);
                        oInfoFamilia.Peso = DataReaderHelper.GetDecimal(oReader, 3);
                        oInfoFamilia.Importe = DataReaderHelper.GetDecimal(oReader, 4);
                        oInfoFamilia.Descripcion = DataReaderHelper.GetString(oReader, 5);

                        lstDataFamilia.Add(oInfoFamilia);
                    }
                }
            }
            return lstDataFamilia;
        }

        /// <summary>
        /// Payment-method breakdown over a date range: sales, change given and refunds, each added
        /// only when its query returns a row.
        /// </summary>
        public DetalleDesgloseMedioPago GetDesgloseMedioPago(int idMedioPago, int idMoneda, DateTime fechaInicio, DateTime fechaFin, List<TipoDocumento> tiposDocumento)
        {
            // If none of the three queries returns a row, the object comes back with no concepts
            // added.
            DetalleDesgloseMedioPago oDetalleDesglose = new DetalleDesgloseMedioPago();
            using (SqlConnection oConn = GetConnection(true))
            {
                oConn.Open();

                string strFiltro = GetFiltroTiposDocumentoArqueo(tiposDocumento);

                StringBuilder oSB = new StringBuilder();
                oSB.AppendLine("SELECT mpd.IdMedioPago,");
                // A document counts once even with several payment lines of this method.
                oSB.AppendLine("       COUNT(DISTINCT(d.IdDocumento)) AS Ventas,");
                oSB.AppendLine("       SUM(mpd.Importe) As Importe");
                oSB.AppendLine("FROM MedioPagoDocumento mpd");
                oSB.AppendLine("LEFT JOIN MedioPago mp ON mpd.IdMedioPago = mp.IdMedioPago");
                oSB.AppendLine("INNER JOIN Documento d ON mpd.IdDocumento = d.IdDocumento");
                oSB.AppendLine("WHERE d.IsFinalizado = 'True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                // Positive totals only; zero-total documents are in neither sales nor refunds
                // here.
                oSB.AppendLine("      AND d.TotalNeto>0");
                oSB.AppendLine("      AND d.IdMoneda=@IdMoneda");
                // The method parameter fechaInicio is bound as @FechaIni below.
                oSB.AppendLine("      AND d.Fecha>=@FechaIni AND d.Fecha<=@FechaFin");
                oSB.AppendLine("      AND mpd.IdMedioPago=@IdMedioPago");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                oSB.AppendLine("GROUP BY mpd.IdMedioPago");

                SqlCommand oSqlCmd = new SqlCommand(oSB.ToString(), oConn);
                // Each of the three commands gets its own copy of the four parameters.
                oSqlCmd.Parameters.AddWithValue("@IdMedioPago", idMedioPago);
                oSqlCmd.Parameters.AddWithValue("@IdMoneda", idMoneda);
                oSqlCmd.Parameters.AddWithValue("@FechaIni", fechaInicio);
                oSqlCmd.Parameters.AddWithValue("@FechaFin", fechaFin);

                using (IDataReader oReader = oSqlCmd.ExecuteReader())
                {
                    // A single if is enough, since the fixed method id and the grouping give at
                    // most one row.
                    if (oReader != null && oReader.Read())
                    {
                        ConceptoMedioPago oConcepto = new ConceptoMedioPago();
                        oConcepto.Concepto = "sVentas";
                        oConcepto.Unidades = DataReaderHelper.GetInt(oReader, 1);
                        oConcepto.Importe = DataReaderHelper.GetDecimal(oReader, 2);
                        oDetalleDesglose.Conceptos.Add(oConcepto);
                    }
                }

                oSB = new StringBuilder();
                oSB.AppendLine(" SELECT mpd.IdMedioPago,");
                oSB.AppendLine("       COUNT(DISTINCT(d.IdDocumento)) AS Ventas,");
                oSB.AppendLine("       SUM(mpd.SobrePago) as SobrePago");
                oSB.AppendLine("FROM MedioPagoDocumento mpd");
                oSB.AppendLine("INNER JOIN Documento d ON mpd.IdDocumento = d.IdDocumento");
                oSB.AppendLine("WHERE d.IsFinalizado = 'True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                // Change is selected by its own currency with no document-currency or total
                // condition, as in the session version.
                oSB.AppendLine("      AND mpd.IdMonedaSobrePago=@IdMoneda");
                oSB.AppendLine("      AND d.Fecha>=@FechaIni AND d.Fecha<=@FechaFin");
                oSB.AppendLine("      AND mpd.IdMedioPago=@IdMedioPago");
                // Only documents with change are counted; the amount is negated below to show as a
                // deduction.
                oSB.AppendLine("      AND SobrePago>0");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                oSB.AppendLine("GROUP BY mpd.IdMedioPago");

                oSqlCmd = new SqlCommand(oSB.ToString(), oConn);
                oSqlCmd.Parameters.AddWithValue("@IdMedioPago", idMedioPago);
                oSqlCmd.Parameters.AddWithValue("@IdMoneda", idMoneda);
                oSqlCmd.Parameters.AddWithValue("@FechaIni", fechaInicio);
                oSqlCmd.Parameters.AddWithValue("@FechaFin", fechaFin);

                using (IDataReader oReader = oSqlCmd.ExecuteReader())
                {
                    if (oReader != null && oReader.Read())
                    {
                        ConceptoMedioPago oConcepto = new ConceptoMedioPago();
                        oConcepto.Concepto = "sCambio";
                        oConcepto.Unidades = DataReaderHelper.GetInt(oReader, 1);
                        // Example: change of 3.00 and 4.50 on two tickets gives Unidades 2 and
                        // Importe -7.50.
                        oConcepto.Importe = -DataReaderHelper.GetDecimal(oReader, 2);
                        oDetalleDesglose.Conceptos.Add(oConcepto);
                    }
                }

                oSB = new StringBuilder();
                oSB.AppendLine("SELECT mpd.IdMedioPago,");
                oSB.AppendLine("       COUNT(DISTINCT(d.IdDocumento)) AS Ventas,");
                // Same shape as the sales query, so index 1 is the refund document count and index
                // 2 the summed amount.
                oSB.AppendLine("       SUM(mpd.Importe) As Importe");
                oSB.AppendLine("FROM MedioPagoDocumento mpd");
                oSB.AppendLine("LEFT JOIN MedioPago mp ON mpd.IdMedioPago = mp.IdMedioPago");
                oSB.AppendLine("INNER JOIN Documento d ON mpd.IdDocumento = d.IdDocumento");
                oSB.AppendLine("WHERE d.IsFinalizado = 'True'");
                oSB.AppendLine("      AND IsNull(d.ModoTraining,'False')='False'");
                oSB.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");
                // Refund documents only; the amount keeps its negative sign.
                oSB.AppendLine("      AND d.TotalNeto<0");
                oSB.AppendLine("      AND d.IdMoneda=@IdMoneda");
                oSB.AppendLine("      AND d.Fecha>=@FechaIni AND d.Fecha<=@FechaFin");
                oSB.AppendLine("      AND mpd.IdMedioPago=@IdMedioPago");
                if (!string.IsNullOrEmpty(strFiltro))
                {
                    oSB.AppendLine(strFiltro);
                }
                oSB.AppendLine("GROUP BY mpd.IdMedioPago");
                oSqlCmd = new SqlCommand(oSB.ToString(), oConn);
                oSqlCmd.Parameters.AddWithValue("@IdMedioPago", idMedioPago);
                oSqlCmd.Parameters.AddWithValue("@IdMoneda", idMoneda);
                oSqlCmd.Parameters.AddWithValue("@FechaIni", fechaInicio);
                oSqlCmd.Parameters.AddWithValue("@FechaFin", fechaFin);

                using (IDataReader oReader = oSqlCmd.ExecuteReader())
                {
                    if (oReader != null && oReader.Read())
                    {
                        ConceptoMedioPago oConcepto = new ConceptoMedioPago();
                        oConcepto.Concepto = "sDevoluciones";
                        oConcepto.Unidades = DataReaderHelper.GetInt(oReader, 1);
                        // The refund amount stays negative, next to the negated change amount.
                        oConcepto.Importe = DataReaderHelper.GetDecimal(oReader, 2);
                        oDetalleDesglose.Conceptos.Add(oConcepto);
                    }
                }
            }
            return oDetalleDesglose;
        }

        /// <summary>
        /// Builds the extra WHERE clause that restricts queries to the requested document types.
        /// Only counts of 1, 2 or 3 produce a filter; an empty list or four or more types return an
        /// empty string, so the callers then apply no type restriction at all and every document
        /// type is included. The values are the enum's integer codes written straight into the SQL
        /// text, which is possible because they are ints and not user strings. A null list throws
        /// on the Count access before any query runs.
        /// </summary>
        private string GetFiltroTiposDocumentoArqueo(List<TipoDocumento> tiposDocumento)
        {
            // Starts empty, so any count outside 1 to 3 returns an empty clause and adds no
            // restriction.
            string sFiltro = "";
            // Example: types with codes 1 and 3 yield "AND d.TipoDocumento IN (1,3)". The clause
            // always starts with AND, so every caller must append it after a WHERE that already
            // has at least one condition.
            switch (tiposDocumento.Count)
            {
                case 1:
                    // The enum is cast to its integer code. Example: one type with code 2 gives
                    // "AND d.TipoDocumento = 2", which works only because every caller aliases
                    // Documento as d.
                    sFiltro = string.Format("AND d.TipoDocumento = {0}", (int)tiposDocumento[0]);
                    break;
                case 2:
                    // Codes keep the list order; a type given twice, as in IN (1,1), acts the same
                    // as listing it once.
                    sFiltro = string.Format("AND d.TipoDocumento IN ({0},{1})", (int)tiposDocumento[0], (int)tiposDocumento[1]);
                    break;
                case 3:
                    sFiltro = string.Format("AND d.TipoDocumento IN ({0},{1},{2})", (int)tiposDocumento[0], (int)tiposDocumento[1], (int)tiposDocumento[2]);
                    break;
                // Covers both an empty list and four or more types; in both cases the caller
                // queries all document types.
                default:
                    sFiltro = "";
                    break;
            }

            return sFiltro;
        }
    }
}
