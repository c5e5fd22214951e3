/*
 * Creates a refund document that mirrors an existing document with negated quantities and amounts.
 * It stores the refund, links the original to it and gives the sold units back to stock. Editar
 * builds on this: after a successful refund it inserts an unfinished, positive copy of the
 * original so the sale can be changed. Services and the view manager are taken from
 * Container.Instance at the moment they are needed.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    public class ModelAbono
    {
        /// <summary>
        /// Resolved from the container on every access rather than stored in a field.
        /// </summary>
        private IViewManager ViewManager
        {
            get {return Container.Instance.Get<IViewManager>(); }
        }

        /// <summary>
        /// Returns true only after the refund is inserted, linked and stock is updated. On a null
        /// document, a missing series or any exception it returns false; in the last two cases it
        /// first shows a message.
        /// </summary>
        public bool Abonar(Documento documento)
        {
            if (documento == null)
            {
                return false;
            }
            try
            {
                // Only a real, non-training ticket needs an active series with a non-empty Serie.
                if (documento.TipoDocumento == (int)TipoDocumento.Tiquet)
                {
                    if (!documento.ModoTraining)
                    {
                        SerieDocumento serieActiva = new ModelSerieDocumento().GetSerieActiva();
                        if (serieActiva == null || string.IsNullOrEmpty(serieActiva.Serie))
                        {
                            ViewManager.ShowMessageBox(MessageType.Info, Strings.Get("sSerieNumeroDocumentoNoDefinido"));
                            return false;
                        }
                    }
                }


                Documento abono = new Documento();
                abono.IdGlobal = Guid.NewGuid();
                abono.TipoDocumento = documento.TipoDocumento;
                // The refund is dated today at the current time, not at the original's date, and
                // belongs to the current cash count.
                abono.Fecha = DateTime.Today;
                abono.Hora = HelperHora.TimeToIdHora(DateTime.Now);
                abono.IdArqueo = GetCurrentIdArqueo();
                abono.IdSeccion = documento.IdSeccion;
                abono.NumeroTerminal = documento.NumeroTerminal;
                abono.IdBalanza = documento.IdBalanza;
                abono.ImpuestosIncluidos = documento.ImpuestosIncluidos;
                abono.IdContacto = documento.IdContacto;
                abono.IdUsuario = documento.IdUsuario;
                abono.IdMoneda = documento.IdMoneda;
                // The discount rate keeps its sign, like the lines' discount rates.
                abono.PorcentajeDescuento = documento.PorcentajeDescuento;
                // Totals are negated so that the original and its refund add up to zero; for
                // example, a TotalNeto of 12.50 becomes -12.50.
                abono.TotalBruto = -documento.TotalBruto;
                abono.TotalDescuento = -documento.TotalDescuento;
                abono.TotalImpuestos = -documento.TotalImpuestos;
                abono.TotalNeto = -documento.TotalNeto;
                abono.ImporteCambio = -documento.ImporteCambio;
                abono.IdMonedaCambio = documento.IdMonedaCambio;
                abono.CotizacionCambio = documento.CotizacionCambio;
                // The refund points back to the original through the original's id negated; for
                // example, 731 is stored as -731.
                abono.IdDocumentoAbono = -documento.IdDocumento;
                // Stored as already finished, unlike the copy built in Editar.
                abono.IsFinalizado = true;
                abono.ModoTraining = documento.ModoTraining;

                foreach (LineaDocumento lineaDocumento in documento.Lineas)
                {
                    LineaDocumento lineaAbono = new LineaDocumento();
                    lineaAbono.IdUsuario = lineaDocumento.IdUsuario;
                    lineaAbono.IdArticulo = lineaDocumento.IdArticulo;
                    lineaAbono.Descripcion = lineaDocumento.Descripcion;
                    lineaAbono.IdImpuesto = lineaDocumento.IdImpuesto;
                    // Quantities and money amounts on each line are negated, while unit price and
                    // tare keep their sign. For example, a line of 3 units at 2.00 with Importe
                    // 6.00 becomes -3 units at 2.00 with Importe -6.00.
                    lineaAbono.Unidades = -lineaDocumento.Unidades;
                    lineaAbono.Peso = -lineaDocumento.Peso;
                    lineaAbono.Tara = lineaDocumento.Tara;
                    lineaAbono.IsVentaPorPeso = lineaDocumento.IsVentaPorPeso;
                    lineaAbono.PrecioDefecto = lineaDocumento.PrecioDefecto;
                    lineaAbono.Precio = lineaDocumento.Precio;
                    lineaAbono.Descuento = lineaDocumento.Descuento;
                    lineaAbono.Importe = -lineaDocumento.Importe;
                    lineaAbono.ImporteConImpuestos = -lineaDocumento.ImporteConImpuestos;
                    lineaAbono.DtosLinea = -lineaDocumento.DtosLinea;
                    lineaAbono.DtosLineaConImpuestos = -lineaDocumento.DtosLineaConImpuestos;
                    lineaAbono.DtosCabecera = -lineaDocumento.DtosCabecera;
                    lineaAbono.DtosCabeceraConImpuestos = -lineaDocumento.DtosCabeceraConImpuestos;
                    lineaAbono.IdFichaTrazabilidad = lineaDocumento.IdFichaTrazabilidad;
                    lineaAbono.Lote = lineaDocumento.Lote;
                    lineaAbono.Orden = lineaDocumento.Orden;
                    lineaAbono.IdTransaction = lineaDocumento.IdTransaction;
                    lineaAbono.PesoEscurrido = lineaDocumento.PesoEscurrido;
                    lineaAbono.IdBalanza = lineaDocumento.IdBalanza;
                    // Each copied line, tax and payment entry is attached to the refund both
                    // through its Documento property and through the refund's collection.
                    lineaAbono.Documento = abono;
                    abono.Lineas.Add(lineaAbono);
                }

                foreach (ImpuestoDocumento impuestos in documento.Impuestos)
                {
                    ImpuestoDocumento impuestoAbono = new ImpuestoDocumento();
                    impuestoAbono.IdTipoImpuesto = impuestos.IdTipoImpuesto;
                    impuestoAbono.Porcentaje = impuestos.Porcentaje;
                    // The tax rate stays, while the tax amount and the taxable base are negated.
                    impuestoAbono.Importe = -impuestos.Importe;
                    impuestoAbono.BaseImponible = -impuestos.BaseImponible;
                    impuestoAbono.Documento = abono;
                    abono.Impuestos.Add(impuestoAbono);
                }

                foreach (MedioPagoDocumento medio in documento.MediosPago)
                {
                    MedioPagoDocumento medioAbono = new MedioPagoDocumento();
                    medioAbono.IdMedioPago = medio.IdMedioPago;
                    medioAbono.IdMoneda = medio.IdMoneda;
                    medioAbono.Cotizacion = medio.Cotizacion;
                    // Payment amounts and overpayment are negated; the pending and blocked flags
                    // and the electronic transaction id are carried over unchanged.
                    medioAbono.Importe = -medio.Importe;
                    medioAbono.ImporteEnMonedaDocumento = -medio.ImporteEnMonedaDocumento;
                    medioAbono.SobrePago = -medio.SobrePago;
                    medioAbono.IsPendiente = medio.IsPendiente;
                    medioAbono.IsBloqueado = medio.IsBloqueado;
                    medioAbono.IdMonedaSobrePago = medio.IdMonedaSobrePago;
                    medioAbono.IdTransaccionElectronica = medio.IdTransaccionElectronica;
                    medioAbono.Informacion = medio.Informacion;
                    medioAbono.Documento = abono;
                    abono.MediosPago.Add(medioAbono);
                }

                IDataServiceDocumento service = Container.Instance.Get<IDataServiceDocumento>();
                // abono.IdDocumento is read right after this insert and stored on the original as
                // its refund id, then persisted through AsignarAbonoDocumento.
                service.InsertDocumentoFinalizado(abono, true);
                documento.IdDocumentoAbono = abono.IdDocumento;
                service.AsignarAbonoDocumento(documento.IdDocumento, documento.IdDocumentoAbono, true);
				
                // Stock is adjusted from the original document's lines, not from the refund's.
                ActualizarStockArticulos(documento);

                return true;
            }
            catch (Exception ex)
            {
                // Steps that ran before an exception are not undone here, so a failure after the
                // insert leaves the refund stored while false is returned.
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns Guid.Empty when no cash count is current.
        /// </summary>
        private Guid GetCurrentIdArqueo()
        {
            IDataServiceSistema service = Container.Instance.Get<IDataServiceSistema>();
            Arqueo arqueo = service.GetCurrentArqueo();
            if (arqueo != null)
            {
                return arqueo.IdArqueo;                
            }
            else
            { return Guid.Empty; }
        }

        /// <summary>
        /// Training documents change stock only when HasModeTrainingStock is set. Units are summed
        /// per article and negated before being passed on; for example, two lines of article 7 with
        /// 2 and 3 total units give {7: -5}.
        /// </summary>
        private void ActualizarStockArticulos(Documento documento)
        {
            if (documento == null)
            {
                return;
            }
            if (documento.ModoTraining && !HelperConfigManager.HasModeTrainingStock)
            {
                return;
            }

            Dictionary<int, decimal> unidadesVendidas = new Dictionary<int, decimal>();
            foreach (LineaDocumento linea in documento.Lineas)
            {
                if (!unidadesVendidas.ContainsKey(linea.IdArticulo))
                {
                    unidadesVendidas.Add(linea.IdArticulo, 0.0M);
                }
                unidadesVendidas[linea.IdArticulo] -= linea.UnidadesTotal;
            }

            IDataServiceStock service = Container.Instance.Get<IDataServiceStock>();
            service.ActualizarUnidadesVendidas(unidadesVendidas);
        }

        /// <summary>
        /// Refuses when the user already has an active or waiting sale, or when a real ticket has
        /// no series; otherwise it refunds the original and, once the refund is stored, inserts an
        /// unfinished copy for editing.
        /// </summary>
        public ResultEditarDocumento Editar(Documento documento)
        {
            IDataServiceDocumento service = Container.Instance.Get<IDataServiceDocumento>();
            // Any active document of the same user blocks editing before anything is written.
            InfoDocumentoActivo infoDocumentoActivo = service.GetInfoDocumentoActivo(documento.IdUsuario, true);
            if (infoDocumentoActivo.ExisteDocumentoActivo)
            {
                return ResultEditarDocumento.ExisteVentaEsperaUsuario;
            }

            // Repeats the series check of Abonar so the caller gets a specific result code instead
            // of a message box.
            if (documento.TipoDocumento == (int)TipoDocumento.Tiquet)
            {
                if (!documento.ModoTraining)
                {
                    SerieDocumento serieActiva = new ModelSerieDocumento().GetSerieActiva();
                    if (serieActiva == null || string.IsNullOrEmpty(serieActiva.Serie))
                    {
                        return ResultEditarDocumento.SerieNumeroNoDefinido;
                    }
                }
            }

            // The editable copy is inserted only once the refund is stored; Abonar shows its error.
            if (!Abonar(documento))
            {
                return ResultEditarDocumento.AbonoNoRealizado;
            }

            // The copy keeps the original's positive amounts, is left unfinished and is always out
            // of training mode. It has no refund link, and IdArqueo is not set here.
            Documento recargo = new Documento();
            recargo.IdGlobal = Guid.NewGuid();
            recargo.TipoDocumento = documento.TipoDocumento;
            recargo.Fecha = DateTime.Today;
            recargo.Hora = HelperHora.TimeToIdHora(DateTime.Now);
            recargo.IdSeccion = documento.IdSeccion;
            recargo.NumeroTerminal = documento.NumeroTerminal;
            recargo.ImpuestosIncluidos = documento.ImpuestosIncluidos;
            recargo.IdContacto = documento.IdContacto;
            recargo.IdUsuario = documento.IdUsuario;
            recargo.IdMoneda = documento.IdMoneda;
            recargo.PorcentajeDescuento = documento.PorcentajeDescuento;
            recargo.TotalBruto = documento.TotalBruto;
            recargo.TotalDescuento = documento.TotalDescuento;
            recargo.TotalImpuestos = documento.TotalImpuestos;
            recargo.TotalNeto = documento.TotalNeto;
            recargo.ImporteCambio = documento.ImporteCambio;
            recargo.IdMonedaCambio = documento.IdMonedaCambio;
            recargo.CotizacionCambio = documento.CotizacionCambio;
            recargo.IdDocumentoAbono = 0;
            recargo.IsFinalizado = false;
            recargo.ModoTraining = false;

            // Copied lines leave out IdTransaction, PesoEscurrido and IdBalanza, which the refund
            // lines do carry.
            foreach (LineaDocumento lineaDocumento in documento.Lineas)
            {
                LineaDocumento lineaRecargo = new LineaDocumento();
                lineaRecargo.IdUsuario = lineaDocumento.IdUsuario;
                lineaRecargo.IdArticulo = lineaDocumento.IdArticulo;
                lineaRecargo.Descripcion = lineaDocumento.Descripcion;
                lineaRecargo.IdImpuesto = lineaDocumento.IdImpuesto;
                lineaRecargo.Unidades = lineaDocumento.Unidades;
                lineaRecargo.Peso = lineaDocumento.Peso;
                lineaRecargo.Tara = lineaDocumento.Tara;
                lineaRecargo.IsVentaPorPeso = lineaDocumento.IsVentaPorPeso;
                lineaRecargo.PrecioDefecto = lineaDocumento.PrecioDefecto;
                lineaRecargo.Precio = lineaDocumento.Precio;
                lineaRecargo.Descuento = lineaDocumento.Descuento;
                lineaRecargo.Importe = lineaDocumento.Importe;
                lineaRecargo.ImporteConImpuestos = lineaDocumento.ImporteConImpuestos;
                lineaRecargo.DtosLinea = lineaDocumento.DtosLinea;
                lineaRecargo.DtosLineaConImpuestos = lineaDocumento.DtosLineaConImpuestos;
                lineaRecargo.DtosCabecera = lineaDocumento.DtosCabecera;
                lineaRecargo.DtosCabeceraConImpuestos = lineaDocumento.DtosCabeceraConImpuestos;
                lineaRecargo.IdFichaTrazabilidad = lineaDocumento.IdFichaTrazabilidad;
                lineaRecargo.Lote = lineaDocumento.Lote;
                lineaRecargo.Orden = lineaDocumento.Orden;
                lineaRecargo.Documento = recargo;
                recargo.Lineas.Add(lineaRecargo);
            }

            // Taxes keep type, rate and amount but no taxable base, and no payment entries are
            // copied, so the copy starts with no payments.
            foreach (ImpuestoDocumento impuestos in documento.Impuestos)
            {
                ImpuestoDocumento impuestoAbono = new ImpuestoDocumento();
                impuestoAbono.IdTipoImpuesto = impuestos.IdTipoImpuesto;
                impuestoAbono.Porcentaje = impuestos.Porcentaje;
                impuestoAbono.Importe = impuestos.Importe;
                impuestoAbono.Documento = recargo;
                recargo.Impuestos.Add(impuestoAbono);
            }

            // This insert is outside any try block, so an exception here reaches the caller after
            // the refund has already been stored and linked.
            service.InsertDocumento(recargo, true);

            return ResultEditarDocumento.OK;
        }
    }
}
