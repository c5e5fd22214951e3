/*
 * Drives one sale on a scale terminal. ArticuloSeleccionado builds a pending LineaDocumento and
 * sends it to the scale, and PrecioSeleccionado and UnidadesSeleccionadas adjust that line, or
 * keep the value aside when no article is chosen. VendedorSeleccionado then checks labels,
 * document lock and permissions and starts an asynchronous scale sale. Its completion handler
 * fills in weight or units, appends the line to the seller's active document and may print a
 * label. TotalSeleccionado either starts payment or calls FinalizarVenta, which stamps, finalizes
 * and prints the document. The fields lineaDocumento, precioFijado and currentVendedor carry state
 * between these calls, and isVendiendo blocks overlapping seller selections while a scale sale is
 * pending.
 */
using System;
using DRADEVO.Entities;
using EPELSA;
using DRADEVO.Base;
using DRADEVO.Recursos;
using System.ServiceModel;

namespace DRADEVO.Model
{
    /// <summary>
    /// Maneja la creación e impresión de una venta a partir de los datos recibidos desde la balanza y
    /// los datos de configuración del terminal.
    /// El orden en que van llegando los datos es el siguiente:
    ///     - Artículo seleccionado (segura el artículo, los precios anidados y información extra según la configuración del terminal)
    ///     - Precio manual (el precio en la tienda no es excatamente el mismo a la balanza por diferentes motivos)
    ///     - Pulsación botón Total (requiere peso en funcionamiento normal)
    ///     - Transacción completa recibida desde la balanza
    ///     - Mostrar sub total (opcional)
    /// Se construye una transacción que contiene línea articulo.
    /// Crea una transacción mientras llegan mensajes en venta TPV, mantiene un solo documento.
    /// </summary>
    public class ProcesoVentaBalanza : ProcesoVentaBase
    {
        /// <summary>
        /// Document model supplied by the constructor; it receives each completed line, provides
        /// default tax and terminal values, and is finalized on total.
        /// </summary>
        IModelDocumentoVenta modelDocumento = null;
        /// <summary>
        /// Line for the article currently on the scale. Null means no article has been selected,
        /// and then a manual price is kept in precioFijado instead.
        /// </summary>
        LineaDocumento lineaDocumento = null;
        IModelInfoArticulo modelInfoArticulo = null;
        /// <summary>
        /// Manual price typed with no article selected, already converted to a decimal using the
        /// scale's decimals. When it is non-zero and no line exists, VendedorSeleccionado builds a
        /// generic line from it.
        /// </summary>
        decimal precioFijado = 0;
        decimal unidadesFijadas = 1;
        /// <summary>
        /// Seller whose selection started the current sale. The completion handler,
        /// TotalSeleccionado and FinalizarVenta read its id and update its HasDocument and
        /// HasDocumentLocal flags.
        /// </summary>
        Usuario currentVendedor = null;
        /// <summary>
        /// Label template id of the last selected article, passed to GetPlantillaEtiqueta both in
        /// the pre-sale check and when printing after the sale.
        /// </summary>
        int currentPlantillaEtiqueta = 0;
        /// <summary>
        /// Re-entry guard, true from the start of VendedorSeleccionado until the scale reports the
        /// result. Every early return and the completion handler's finally block reset it.
        /// </summary>
        bool isVendiendo = false;

        /// <summary>
        /// Started each time the subtotal and total buttons are shown; its handler switches the
        /// state back to plain VentaBalanza, hiding them again.
        /// </summary>
        TimerEspera timerEspera = null;

        /// <summary>
        /// The base class receives the scale, sale type and cash-count models. The process starts
        /// in the VentaBalanza state with no pending line.
        /// </summary>
        public ProcesoVentaBalanza(IModelScale modelScale, TipoVenta tipoVenta, IModelDocumentoVenta modelDoc, IModelArqueo modelArqueo)
            : base(modelScale, tipoVenta, modelArqueo)
        {
            modelDocumento = modelDoc;
            //registro para los mensajes del timer
            timerEspera = new TimerEspera();
            // Subscribed once here and removed in Free. Removing with a new delegate instance
            // works because delegate equality compares target and method.
            timerEspera.OnTimer += new EventHandler(timerEspera_OnTimer);
            modelInfoArticulo = new ModelInfoArticulo();
            Estado = EstadoVenta.VentaBalanza;
        }

        /// <summary>
        /// Tears down the timer. If the timer is still running, the buttons are hidden first so the
        /// state does not remain VentaBalanzaConTotalVisible. Errors during teardown are swallowed,
        /// and base.Free always runs through the finally block.
        /// </summary>
        public override void Free()
        {
            try
            {
                if (timerEspera != null)
                {
                    if (timerEspera.IsEnabled)
                    {
                        OcultarBotonesSubTotalyTotal();
                    }

                    timerEspera.OnTimer -= new EventHandler(timerEspera_OnTimer);
                    timerEspera.Dispose();
                    timerEspera = null;
                }
            }
            catch
            {
            }
            finally
            {
                base.Free();
            }
        }

        /// <summary>
        /// Artículo seleccionado
        /// </summary>
        public override void ArticuloSeleccionado(Articulo articulo, PrecioArticulo precio, bool tieneTrazabilidad)
        {
            // preparar la línea
            EPELSA.SaleType saleType = articulo.TipoVenta == Articulo.TIPOVENTA_PORPESO ? EPELSA.SaleType.ByWeight : EPELSA.SaleType.ByUnits;

            // Weight articles ask GetPrecio for the price at the weight currently on the scale and
            // send zero units. Unit articles ask with weight 0 and send one unit.
            decimal precioVenta = 0;
            int unidadesVenta = 0;

            if (saleType == SaleType.ByWeight)
            {
                decimal peso = ModelScale.CurrentWeight;
                precioVenta = precio.GetPrecio(peso);
                unidadesVenta = 0;
            }
            else
            {
                precioVenta = precio.GetPrecio(0);
                unidadesVenta = 1;
            }

            // Any earlier pending line is replaced. Precio and PrecioDefecto start equal, so a
            // later PrecioSeleccionado changes only Precio and the default stays recorded.
            lineaDocumento = new LineaDocumento();
            lineaDocumento.IdArticulo = articulo.IdArticulo;
            lineaDocumento.Descripcion = articulo.Descripcion;
            lineaDocumento.IdImpuesto = articulo.IdImpuestoVenta;
            lineaDocumento.IsVentaPorPeso = saleType == SaleType.ByWeight;
            lineaDocumento.Descuento = 0;
            lineaDocumento.PrecioDefecto = precioVenta;
            lineaDocumento.Precio = precioVenta;
            lineaDocumento.Tara = articulo.TaraVenta;
            lineaDocumento.Merma = articulo.Merma;
            // Kept so that the label template chosen later matches the article that was selected.
            currentPlantillaEtiqueta = articulo.IdPlantillaEtiqueta;
            // The image is null when the article has none, and the scale is then given no picture.
            System.Windows.Media.Imaging.BitmapImage bitmapImage = articulo != null && articulo.ArticuloImagen != null ? articulo.ArticuloImagen.BitmapImage : null;
            //enviar a la balanza
            ModelScale.SetItem(lineaDocumento.IdArticulo, bitmapImage, saleType, lineaDocumento.Precio, unidadesVenta, lineaDocumento.Descripcion, lineaDocumento.Tara);
        }

        /// <summary>
        /// Vendedor seleccionado
        /// </summary>
        public override void VendedorSeleccionado(Usuario vendedor)
        {
            // A second seller selection while a scale sale is still pending is ignored.
            if (isVendiendo)
            {
                return;
            }

            try
            {
                isVendiendo = true;
                // The buttons are hidden at the start of every sale attempt; they are shown again
                // only by a completed sale or when there is nothing to sell.
                OcultarBotonesSubTotalyTotal();

                //comprobar que exista el fichero de etiquetas
                if (lineaDocumento != null || precioFijado != 0)
                {
                    // Label checks apply only in MODO_VENTA with label printing enabled. They run
                    // before the scale sale starts, so a missing printer or template aborts before
                    // anything is sold. A fixed-price sale without a line looks up article id 0.
                    if (TipoVenta.IdTipoVenta == Entities.TipoVenta.MODO_VENTA && TipoVenta.Venta_ImprimirEtiqueta)
                    {
                        int idArticulo = lineaDocumento == null ? 0 : lineaDocumento.IdArticulo;
                        //informacion de la etiqueta del articulo
                        short tipoEtiquetaArticulo = modelInfoArticulo.GetTipoEtiquetaArticulo(idArticulo);
                        // A label type of 0 means the article prints no label, so neither the
                        // printer nor the template is required.
                        if (tipoEtiquetaArticulo != 0)
                        {
                            //comprobar que hay impresora generica
                            if (!ComprobarImpresora(TipoImpresion.EtiquetaLinea))
                            {
                                isVendiendo = false;
                                return;
                            }
                        }
                        if (tipoEtiquetaArticulo != 0)
                        {
                            // The template comes from the article's template, the sale type's
                            // label format and the article id. A result of 0 means no usable
                            // template, and the sale is aborted with EtiquetaNotConfigured.
                            int idPlantillaEtiqueta = GetPlantillaEtiqueta(currentPlantillaEtiqueta, TipoVenta.Venta_FormatoEtiqueta, idArticulo);
                            if (idPlantillaEtiqueta == 0)
                            {
                                 SendNotificacion(TipoNotificacionVenta.EtiquetaNotConfigured, "");
                                 isVendiendo = false;
                                 return;
                            }
                        }
                    }
                }

                //ponemos esto antes para tener la seguridad que se enviar el evento que con el nombre del vendedor para mostrar
                //el texto "Cobrando" o similar.
                currentVendedor = vendedor;

                //si es el mismo vendedor y el documento está en uso en otro terminal continuamos añadiendo lineas al mismo documento,
                //si no está en uso lo bloqueamos dentro de addlinea
                if (IsDocumentoBloqueado(vendedor.IdUsuario, vendedor.HasDocumentLocal))
                {
                    // A document locked elsewhere ends the attempt here. currentVendedor has
                    // already been set to this seller, and the guard is released so a later
                    // selection can retry.
                    isVendiendo = false;
                    return;
                }

                //si documento no está bloqueado también podemos añadir lineas

                // caso de precio fijado
                if (lineaDocumento == null && precioFijado != 0)
                {
                    // Selling at a typed price with no article requires the FijarPrecioVenta
                    // permission. Without it the user is notified and nothing is sent to the
                    // scale.
                    if (!ModelPermisos.GetPermiso(ModelPermisosVenta.FijarPrecioVenta))
                    {
                        SendNotificacion(TipoNotificacionVenta.ActionNotAuthorized, "");
                        isVendiendo = false;
                        return;
                    }

                    // A generic line is built with article id 0, the resources'
                    // miscellaneous-articles text and the document's default tax. Its sale type
                    // and units are read back from the scale's current item and sent again with
                    // zero tare.
                    lineaDocumento = new LineaDocumento();
                    lineaDocumento.IdArticulo = 0;
                    lineaDocumento.Descripcion = DRADEVO.Recursos.Strings.Get("sArticulosVarios");
                    lineaDocumento.IdImpuesto = modelDocumento.ValoresDefecto.IdImpuestoDefecto;
                    lineaDocumento.Descuento = 0;
                    lineaDocumento.PrecioDefecto = precioFijado;
                    lineaDocumento.Precio = precioFijado;
                    SaleType saleType = ModelScale.Scale.CurrentItem.SaleType;
                    int unidades = ModelScale.Scale.CurrentItem.Units;
                    ModelScale.SetItem(0, null, saleType, lineaDocumento.Precio, unidades, lineaDocumento.Descripcion, 0.00M);
                }

                // The completion handler is subscribed before ExecuteSaleAsync so the result
                // cannot be missed. isVendiendo stays true until that handler runs.
                if (lineaDocumento != null)
                {
                    SendNotificacion(TipoNotificacionVenta.VentaEnCurso, "");

                    //iniciar el proceso de cobro
                    ModelScale.OnSaleCompleted += new EventHandler<SaleCompletedEventArgs>(ModelScale_OnSaleCompleted);
                    ModelScale.ExecuteSaleAsync(vendedor.IdUsuario);
                }
                else
                {
                    // With no line and no fixed price there is nothing to sell, so the buttons for
                    // an existing document are shown instead.
                    isVendiendo = false;
                    MostrarBotonesSubTotalyTotal();
                }
            }
            catch (Exception ex)
            {
                // Any exception releases the guard so the next seller selection is not blocked.
                isVendiendo = false;
                SendException(ex, "Error");
            }
        }

        /// <summary>
        /// Handles the scale's answer to ExecuteSaleAsync. It unsubscribes first so each started
        /// sale is processed once, and the finally block always clears isVendiendo.
        /// </summary>
        void ModelScale_OnSaleCompleted(object sender, SaleCompletedEventArgs e)
        {
            try
            {
                ModelScale.OnSaleCompleted -= new EventHandler<SaleCompletedEventArgs>(ModelScale_OnSaleCompleted);
                if (e.SaleResult.Ok)
                {
                    try
                    {
                        //transfiere el número de transacción a linea factura para poder cuadrar los descuadres en caso necesario
                        lineaDocumento.IdTransaction = e.SaleResult.Transaction.IdTransaction;

                        // The scale id is copied only when the document defaults know the
                        // terminal.
                        if (modelDocumento.ValoresDefecto.Terminal != null)
                        {
                            lineaDocumento.IdBalanza = modelDocumento.ValoresDefecto.Terminal.IdBalanza;
                        }
                        // A sale with no current seller is recorded with seller id 0.
                        int idVendedor = currentVendedor == null ? 0 : currentVendedor.IdUsuario;
                        lineaDocumento.IdUsuario = idVendedor;

                        // Non-zero units in the transaction mean the scale sold by units, even if
                        // the article was weighed, so weight, drained weight and tare are cleared.
                        // A negative price marks a withdrawn article and negates the units; for
                        // example, 2 units at price -3.50 gives Unidades -2.
                        if (e.SaleResult.Transaction.Units != 0)
                        {
                            lineaDocumento.IsVentaPorPeso = false;
                            lineaDocumento.Peso = 0;
                            lineaDocumento.PesoEscurrido = 0;
                            lineaDocumento.Unidades = (decimal)e.SaleResult.Transaction.Units;
                            lineaDocumento.Tara = 0.00M;

                            //cuando se retira un artículo
                            if (e.SaleResult.Transaction.Price < 0)
                            {
                                lineaDocumento.Unidades = lineaDocumento.Unidades * -1;
                            }
                        }
                        else
                        {
                            // A weight sale stores the gross weight. Drained weight is Peso × (1 −
                            // Merma/100), rounded by the scale; for example, 1.200 with Merma 10
                            // gives 1.080 before rounding. A withdrawal negates both weights.
                            lineaDocumento.IsVentaPorPeso = true;
                            lineaDocumento.Peso = e.SaleResult.Transaction.Weight;
                            decimal peso = lineaDocumento.Peso * (1 - lineaDocumento.Merma / 100);
                            lineaDocumento.PesoEscurrido = ModelScale.RedondearPeso(peso);
                            lineaDocumento.Tara = e.SaleResult.Transaction.Tare;

                            //cuando se retira un artículo
                            if (e.SaleResult.Transaction.Price < 0)
                            {
                                lineaDocumento.Peso = lineaDocumento.Peso * -1;
                                lineaDocumento.PesoEscurrido = lineaDocumento.PesoEscurrido * -1;
                            }
                        }

                        //enviar la línea al documento
                        try
                        {
                            // The local-system flag starts as the online state and is forced to
                            // false when the seller already holds a local document.
                            bool isLocalSystem = ControlConexion.Instance.IsOnLine;
                            if (currentVendedor.HasDocumentLocal)
                            {
                                isLocalSystem = false;
                            }

                            modelDocumento.AddLineaToDocumentoActivo(lineaDocumento, idVendedor, isLocalSystem);
                        }
                        catch (Exception ex)
                        {
                            //error al añadir linea nos salimos sin poner el documento del vendedor y sin enviar el mensaje DocumentCompleted
                            SendNotificacion(TipoNotificacionVenta.DataServiceException, ex.Message);
                            // If the line cannot be added, the handler returns without touching
                            // the seller flags, buttons or label. The finally block still clears
                            // isVendiendo.
                            return;
                        }

                        //actualiazar información vendedor
                        if (currentVendedor != null)
                        {
                            //el vendedor ha de saber si el doc está en local o en red
                            if (ControlConexion.Instance.IsClienteRed && !ControlConexion.Instance.IsOnLine)
                            {
                                // A network client that is offline marks the seller as holding a
                                // local document; otherwise the seller holds a network document.
                                // FinalizarVenta clears both flags.
                                currentVendedor.HasDocumentLocal = true;
                            }
                            else
                            {
                                currentVendedor.HasDocument = true;
                            }

                            //mostrar el total del cliente
                            MostrarBotonesSubTotalyTotal();
                        }

                        //imprimir etiqueta, se busca el tipo de etiqueta asignada al artículo
                        if (TipoVenta.IdTipoVenta == Entities.TipoVenta.MODO_VENTA && 
                            TipoVenta.Venta_ImprimirEtiqueta && 
                            modelInfoArticulo.GetTipoEtiquetaArticulo(lineaDocumento.IdArticulo) != 0)
                        {
                            // The label is printed only after the line was added, using the same
                            // template selection that was validated before the sale.
                            int idPlantillaEtiqueta = GetPlantillaEtiqueta(currentPlantillaEtiqueta, TipoVenta.Venta_FormatoEtiqueta, lineaDocumento.IdArticulo);
                            ImprimirEtiqueta(lineaDocumento, idPlantillaEtiqueta);
                        }

                        //sigue la venta con el precio fijado
                        if (!ModelScale.Scale.IsItemFixed)
                        {
                            //si es la última unidad o peso del producto
                            //se prepara para nueva venta
                            lineaDocumento = null;
                            // When the scale item is not fixed, the pending line and fixed price
                            // are reset, any numeric article tare is removed after DoSleep, and
                            // the display is cleared. When it is fixed, the same LineaDocumento
                            // instance stays pending for the next seller selection.
                            precioFijado = 0;
                            unidadesFijadas = 0;

                            if (ModelScale.HayTaraNumericaArticulo)
                            {
                                ModelScale.DoSleep();
                                ModelScale.RemoveNumericTare();
                            }
                            ModelScale.Scale.ClearDisplay();
                        }
                    }
                    catch (Exception ex) 
                    {
                        SendException(ex, DRADEVO.Recursos.Strings.Get("sErrorInesperado"));
                    }

                    // The final button state follows the seller's document flags, so a failed add
                    // with no earlier document leaves the buttons hidden.
                    if (currentVendedor.HasDocument || currentVendedor.HasDocumentLocal)
                    {
                        MostrarBotonesSubTotalyTotal();
                    }
                    else
                    {
                        OcultarBotonesSubTotalyTotal();
                    }
                }
                else
                {
                    // A failed sale is mapped to a notification: zero price and zero weight get
                    // their own types, and every other error is reported as ScaleException with
                    // the scale's message. The buttons are then hidden.
                    TypeScaleError error = e.SaleResult.Error;

                    string msg = ModelScale.GetExceptionMessage(e.SaleResult.Error);
                    switch (error)
                    {
                        case TypeScaleError.PriceIsZero:
                            SendNotificacion(TipoNotificacionVenta.PriceZero, msg);
                            break;
                        case TypeScaleError.WeightIsZero:
                            SendNotificacion(TipoNotificacionVenta.WeightZero, msg);
                            break;
                        default:
                            SendNotificacion(TipoNotificacionVenta.ScaleException, msg);
                            break;
                    }

                    OcultarBotonesSubTotalyTotal();
                }
            }
            finally
            {
                isVendiendo = false;
            }
        }

        /// <summary>
        /// Shows the subtotal and total buttons by changing the state, and restarts the timer with
        /// 7 so that timerEspera_OnTimer hides them again.
        /// </summary>
        private void MostrarBotonesSubTotalyTotal()
        {
            Estado = EstadoVenta.VentaBalanzaConTotalVisible;
            timerEspera.Start(7);
        }

        private void OcultarBotonesSubTotalyTotal()
        {
            Estado = EstadoVenta.VentaBalanza;
        }

        /// <summary>
        /// Timer callback; it only resets the state, leaving the pending line and seller untouched.
        /// </summary>
        void timerEspera_OnTimer(object sender, EventArgs e)
        {
            OcultarBotonesSubTotalyTotal();
        }

        /// <summary>
        /// Sub total seleccioinado
        /// </summary>
        public override void SubTotalSeleccionado()
        {
            //restaurar el estado del terminal a venta balanza
            Estado = EstadoVenta.VentaBalanza;
        }

        /// <summary>
        /// Total seleccionado
        /// </summary>
        public override void TotalSeleccionado()
        {
            // The total information is sent before deciding between payment and immediate
            // finalization.
            if (modelDocumento != null)
            {
                SendInformacionTotal(modelDocumento.Documento, (int)TipoLineaDocumento.Total);
            }

            ///control de modos e impresion
            if (TipoVenta.CobrarVenta)
            {
                // Sale types that charge hand over to the payment model, which is not finalized
                // here.
                modelDocumento.ModelCobro.InicializarCobro();
            }
            else
            {
                // If immediate finalization fails, the seller's document lock is released. In both
                // cases the state returns to VentaBalanza.
                if (!FinalizarVenta())
                {
                    //si no se finaliza la venta quitamos el bloqueo de venta
                    DesbloquearDocumento(currentVendedor.IdUsuario, currentVendedor.HasDocumentLocal);
                }
            }

            ///restaurar el estado del terminal a venta balanza
            Estado = EstadoVenta.VentaBalanza;
        }

        /// <summary>
        /// Finalizar: se pueden producir 3 configuraciones: mostrar cobro, imprimir directamente y comprobar impresion
        /// o ninguna impresion (solo cobrar)
        /// </summary>
        public override bool FinalizarVenta()
        {
            // Returns true only when the document was finalized and printed. Missing printers, a
            // missing series, data errors or any other exception return false and leave the
            // document and seller flags as they were.
            try
            {
                if (modelDocumento != null)
                {

                    SendInformacionTotal(modelDocumento.Documento, (int)TipoLineaDocumento.Fin);
                }
                
                //comprobar impresoras
                if (TipoVenta.Total_ImprimirTiquet && !ComprobarImpresora(TipoImpresion.Tiquet))
                {
                    return false;
                }
                if (TipoVenta.IdTipoVenta == Entities.TipoVenta.MODO_VENTA && 
                    TipoVenta.Total_ImprimirEtiqueta && 
                    !ComprobarImpresora(TipoImpresion.EtiquetaTotal))
                {
                    return false;
                }

                DRADEVO.Base.SerieDocumento serie;
                try
                {
                    //venta por tipo
                    if (TipoVenta.CobrarVenta)
                    {
                        // Charging sale types produce a Ticket document; the others produce a
                        // Factura.
                        modelDocumento.Documento.TipoDocumento = (int)TipoDocumento.Ticket;
                    }
                    else
                    {
                        modelDocumento.Documento.TipoDocumento = (int)TipoDocumento.Factura;
                    }
                    //asignar arqueo
                    modelDocumento.Documento.IdPlantilla = TipoVenta.Total_FormatoTiquet;
                    // The document is tied to the ticket template of the sale type and to the
                    // currently open cash count.
                    modelDocumento.Documento.IdArqueo = ModelArqueo.CurrentArqueo.IdArqueo;

                    //comprobar la serie en venta real
                    if (modelDocumento.Documento.TipoDocumento == (int)TipoDocumento.Ticket && !modelDocumento.Documento.ModoTraining)
                    {
                        // Only real tickets, not training ones, need an active series with a
                        // non-empty Serie; without it SerieNumeroNotDefined is sent and
                        // finalization stops.
                        ModelSerieDocumento modelSerie = new ModelSerieDocumento();
                        serie = modelSerie.GetSerieActiva();
                        if ((serie == null) || String.IsNullOrEmpty(serie.Serie))
                        {
                            SendNotificacion(TipoNotificacionVenta.SerieNumeroNotDefined, "");
                            return false;
                        }
                    }

                    // se envia al documento la referencia a registro de entrada
                    if (currentVendedor.RegistroEntradaActivo != null)
                    {
                        modelDocumento.Documento.IdRegistroEntrada = currentVendedor.RegistroEntradaActivo.IdRegistroEntrada;
                    }

                    // When a ticket is printed, one copy is recorded on the document.
                    if (TipoVenta.Total_ImprimirTiquet)
                    {
                        modelDocumento.Documento.NumCopias = 1;
                    }

                    // Finalizar runs only after type, template, cash count, entry registration and
                    // copy count are set; printing follows afterwards.
                    modelDocumento.Finalizar();
                }
                catch (Exception e)
                {
                    //comprobar excepción
                    if (ControlConexion.Instance.IsOnLine)
                    {
                        // While online, a connection exception switches ControlConexion offline
                        // and returns false without reporting the exception. Other errors are
                        // reported through SendException.
                        if (SqlExceptionHelper.IsConnectionException(e))
                        {
                            ControlConexion.Instance.IsOnLine = false;
                            return false;
                        }
                    }
                    SendException(e, "");
                    return false;
                }

                //imprimir el tiquet del documento
                if (TipoVenta.Total_ImprimirTiquet)
                {
                    // Printing uses the document as finalized, so any numbering done by Finalizar
                    // is already present.
                    ImprimirTiquet(modelDocumento.Documento);
                }

                if (TipoVenta.IdTipoVenta == Entities.TipoVenta.MODO_VENTA)
                {
                    // imprimir Etiqueta
                    if (TipoVenta.Total_ImprimirEtiqueta)
                    {
                        ImprimirEtiquetaTotal(modelDocumento.Documento, TipoVenta.Total_FormatoEtiqueta);
                    }
                }

                // The document reference and the seller's document flags are cleared, so the
                // seller no longer shows an open document.
                modelDocumento.Documento = null;
                //vaciar datos del vendedor
                currentVendedor.HasDocumentLocal = false;
                currentVendedor.HasDocument = false;
                return true;
            }
            catch (Exception ex)
            {
                SendException(ex, "");
                return false;
            }
        }

        /// <summary>
        /// Precio seleccionado
        /// </summary>
        public override void PrecioSeleccionado(int precio)
        {
            // The scale receives the price first, and the line or fixed price changes only if the
            // scale accepted it.
            ResultFunction r = this.ModelScale.SetPrice(precio);
            if (r.Ok)
            {
                // The price arrives as an integer in the scale's smallest unit; for example, 1250
                // with DecimalesBalanza 2 gives 1250 / 10² = 12.50.
                decimal newPrecio = ((decimal)precio) / ((decimal)Math.Pow(10, ModelScale.DecimalesBalanza));

                if (lineaDocumento != null)
                {
                    lineaDocumento.Precio = newPrecio;
                }
                else
                {
                    precioFijado = newPrecio;
                }
            }
        }

        /// <summary>
        /// Unidades seleccionadas
        /// </summary>
        public override void UnidadesSeleccionadas(int unidades)
        {
            // Turning a weighed line into a unit sale requires the VenderPesadosComoNoPesados
            // permission; without it nothing reaches the scale.
            if (lineaDocumento != null && lineaDocumento.IsVentaPorPeso && !ModelPermisos.GetPermiso(ModelPermisosVenta.VenderPesadosComoNoPesados))
            {
                SendNotificacion(TipoNotificacionVenta.ActionNotAuthorized, "");
                return;
            }
            try
            {
                // Any numeric tare, whether the article's or a manual one, is removed before units
                // are set.
                if (this.ModelScale.HayTaraNumericaArticulo || this.ModelScale.HayTaraNumerica)
                {
                    this.ModelScale.RemoveNumericTare();
                }

                ResultFunction r = this.ModelScale.SetUnits(unidades);
                if (r.Ok)
                {
                    // Once the scale accepts the units, an existing line becomes a unit sale with
                    // that count; with no line the count is kept in unidadesFijadas.
                    if (lineaDocumento != null)
                    {
                        lineaDocumento.Unidades = unidades;
                        lineaDocumento.IsVentaPorPeso = false;
                    }
                    else
                    {
                        unidadesFijadas = unidades;
                    }
                }
                else
                {
                    SendNotificacion(TipoNotificacionVenta.ScaleException, this.ModelScale.GetExceptionMessage(r.Error));
                }
            }
            catch (Exception e)
            {
                SendException(e, null);
            }
        }

        /// <summary>
        /// Clear
        /// </summary>
        public override void ClearSeleccionado()
        {
            // The base class clears its part first, and then the pending line, fixed price and
            // fixed units return to their starting values of null, 0 and 1.
            base.ClearSeleccionado();
            
            lineaDocumento = null;
            precioFijado = 0;
            unidadesFijadas = 1;
        }
    }
}
