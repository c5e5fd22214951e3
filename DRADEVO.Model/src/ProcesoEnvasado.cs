/*
 * Runs a packaging sale on a scale. A seller is chosen, then an article, whose price, tare and
 * sale type are sent to the scale. Each article label builds a document line, starts an
 * asynchronous scale sale and, when the sale completes, fills in weight or units, saves a
 * packaging document and, if configured, prints the label. Finishing a label can trigger further
 * copies for non-weighed products and an automatic total label when a preset count, weight or
 * amount is reached. The total aggregates the accumulated article labels and then clears them. The
 * sale-completed and print-end handlers are attached just before each step and detach themselves
 * when they run.
 */
using System;
using EPELSA;
using DRADEVO.Base;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    public class ProcesoEnvasado : ProcesoVentaBase
    {
        /// <summary>
        /// Units last chosen in UnidadesSeleccionadas. RepetirEtiqueta passes them again for every
        /// extra copy.
        /// </summary>
        private int currentUnidades = 1;
        private IModelDocumentoEnvasado modelDocumento;
        private IModelLoteOrden modelLote;
        private Usuario currentVendedor;
        private Articulo currentArticulo;
        private Moneda currentMoneda;
        private IModelInfoArticulo modelInfoArticulo;
        private decimal currentPrecioDefecto;
        private decimal currentPrecio;
        private int currentPlantillaEtiqueta;
        /// <summary>
        /// numeroCopias is the number of copies requested. copiasRestantes counts the copies still
        /// owed after the first: it is set in GenerarEtiquetaArticulo and lowered by one in
        /// RepetirEtiqueta.
        /// </summary>
        private int numeroCopias;
        private int copiasRestantes;
        private string labelPesoUnidades;

        private Impresora impresora;
        /// <summary>
        /// Line of the sale in progress. GenerarEtiquetaArticulo creates it and
        /// OnScaleSaleCompleted completes it, so the two must run in that order. RepetirEtiqueta
        /// reuses the same object.
        /// </summary>
        private LineaDocumento lineaDocumento;
        private FichaTrazabilidad fichaTrazabilidad;

        private SourceEtiquetasArticulo sourceEtiquetasArticulo;
        private SourceEtiquetasTotal sourceEtiquetasTotal;

        /// <summary>
        /// The system currency is read once and shared with the article totals. The process starts
        /// in seller selection, and the weight subscription made here is released in Free.
        /// </summary>
        public ProcesoEnvasado(IModelScale modelScale, IModelLoteOrden modelLote, TipoVenta tipoVenta, IModelArqueo modelArqueo)
            : base(modelScale, tipoVenta, modelArqueo)
        {
            IDataServiceSistema svcSistema = Container.Instance.Get<IDataServiceSistema>();
            this.currentMoneda = svcSistema.GetMonedaSistema();
            this.modelDocumento = new ModelDocumentoEnvasado();
            this.modelLote = modelLote;
            this.sourceEtiquetasArticulo = new SourceEtiquetasArticulo();
            this.SourceEtiquetasArticulo.Totales.Moneda = currentMoneda;
            this.sourceEtiquetasTotal = new SourceEtiquetasTotal();
            this.modelInfoArticulo = new ModelInfoArticulo();
            this.Estado = EstadoVenta.SeleccionVendedor;
            this.ModelScale.OnPesoChanged += ModelScale_OnPesoChanged;
            LabelPesoUnidades = Strings.Get("sPesoTotal");
        }

        private void ModelScale_OnPesoChanged(object sender, EventArgs e)
        {
            // In auto-packaging mode, every weight-change event with a weight above zero produces
            // an article label with no key press.
            if (IsModoAutoEnvasado == true && ModelScale != null && ModelScale.CurrentWeight > 0)
            {
                this.GenerarEtiquetaArticulo();
            }
        }
        public override void Free()
        {
            ModelScale.OnPesoChanged -= ModelScale_OnPesoChanged;
            base.Free();
        }
       
        
        /// <summary>
        /// Changing seller empties both label lists and moves on to article selection.
        /// </summary>
        public override void VendedorSeleccionado(Usuario vendedor)
        {
            this.currentVendedor = vendedor;
            this.SourceEtiquetasArticulo.Clear();
            this.SourceEtiquetasTotal.Clear();
            this.Estado = EstadoVenta.SeleccionArticuloEnvasado;
        }

        public override void ArticuloSeleccionado(Articulo articulo, PrecioArticulo precio, bool tieneTrazabilidad)
        {
            this.CurrentArticulo = articulo;
            // The price at index 0 becomes both the default price kept on the line and the current
            // price sent to the scale.
            this.currentPrecioDefecto = precio.GetPrecio(0);
            this.CurrentPrecio = currentPrecioDefecto;
            this.currentPlantillaEtiqueta = articulo.IdPlantillaEtiqueta;
            this.EnviarArticuloALaBalanza();
            this.SourceEtiquetasArticulo.Clear();
            this.SourceEtiquetasArticulo.Totales.IsPorPeso = articulo.TipoVenta == Articulo.TIPOVENTA_PORPESO;

            LabelPesoUnidades = SourceEtiquetasArticulo.Totales.IsPorPeso == true ?
                Strings.Get("sPesoTotal") : Strings.Get("sTotalUnidades");
            this.SourceEtiquetasTotal.Clear();
            this.Estado = EstadoVenta.Envasado;
            
            // The record itself arrives later through FichaTrazabilidadSeleccionada. Until then,
            // any record chosen earlier stays in use.
            if (tieneTrazabilidad == true)
            {
                this.SendNotificacion(TipoNotificacionVenta.MustSelectFichaTrazabilidad);
            }
        }

        /// <summary>
        /// Price and label template are reset to 0. Until a price is keyed through
        /// PrecioSeleccionado, labels for this article take the zero-price sale path.
        /// </summary>
        public override void ArticulosVariosSeleccionado(Articulo articuloVarios)
        {
            this.CurrentArticulo = articuloVarios;
            this.currentPrecioDefecto = 0;
            this.currentPrecio = 0;
            this.currentPlantillaEtiqueta = 0;
            this.EnviarArticuloALaBalanza();
        }

        public string LabelPesoUnidades
        {
            get { return this.labelPesoUnidades; }
            set
            {
                this.labelPesoUnidades = value;
                this.SendPropertyChanged("LabelPesoUnidades");
            }
        }

        private void EnviarArticuloALaBalanza()
        {
            // A numeric tare left from the previous article is removed before the new article is
            // loaded.
            if (ModelScale.HayTaraNumericaArticulo == true)
            {
                ModelScale.DoSleep();
                ModelScale.RemoveNumericTare();
            }

            SaleType tipoVenta = this.CurrentArticulo.TipoVenta == Articulo.TIPOVENTA_PORPESO ?
                SaleType.PriceValue_Weight : SaleType.PriceValue_Units;
            // For a sale by units this sends 1 in the position where UnidadesSeleccionadas sends
            // the unit count.
            int decimales = tipoVenta == SaleType.PriceValue_Weight ?
                0 : 1;
            System.Windows.Media.Imaging.BitmapImage imagenArticulo = (this.CurrentArticulo != null && this.CurrentArticulo.ArticuloImagen != null) ?
                this.CurrentArticulo.ArticuloImagen.BitmapImage : null;
            
           
            this.ModelScale.SetItem(CurrentArticulo.IdArticulo, imagenArticulo, tipoVenta, CurrentPrecio, decimales, CurrentArticulo.Descripcion,CurrentArticulo.TaraEnvasado);
        }
        public override void TotalSeleccionado()
        {
            // A total needs at least one article label to add up.
            if (SourceEtiquetasArticulo.NumeroTotalRegistros == 0)
            {
                this.SendNotificacion(TipoNotificacionVenta.NoHayEtiquetasATotalizar);
                return;
            }
            this.GenerarEtiquetaTotal();
        }

        /// <summary>
        /// The price arrives as an integer in the scale's smallest unit and is stored only if the
        /// scale accepts it. Example: 1250 with 2 scale decimals gives 1250 / 10^2 = 12.50.
        /// </summary>
        public override void PrecioSeleccionado(int precio)
        {
            ResultFunction resultSetPrice = this.ModelScale.Scale.SetPrice(precio);
            if (resultSetPrice.Ok == true)
            {
                CurrentPrecio = (decimal)precio / (decimal)Math.Pow(10, this.ModelScale.DecimalesBalanza);
            }
        }

        /// <summary>
        /// Switches to a sale by units. It leaves auto mode, removes any numeric tare, turns the
        /// article totals to units (clearing the total labels when SetVentaPorUnidades returns
        /// true) and reloads the article on the scale with the unit count. It also updates a line
        /// already in progress, and RepetirEtiqueta calls it again for each extra copy.
        /// </summary>
        public override void UnidadesSeleccionadas(int unidades)
        {
            base.IsModoAutoEnvasado = false;
            this.currentUnidades = unidades;
            if (this.ModelScale.HayTaraNumericaArticulo == true
                || this.ModelScale.HayTaraNumerica == true)
            {
                this.ModelScale.RemoveNumericTare();
            }

            if (this.SourceEtiquetasArticulo.SetVentaPorUnidades())
            {
                this.SourceEtiquetasTotal.Clear();
            }

            this.LabelPesoUnidades = Strings.Get("sTotalUnidades");

            int id = this.CurrentArticulo == null ? 0 : this.currentArticulo.IdArticulo;
            System.Windows.Media.Imaging.BitmapImage imagenArticulo =
                (this.CurrentArticulo != null && this.CurrentArticulo.ArticuloImagen != null) ? this.CurrentArticulo.ArticuloImagen.BitmapImage
                : null;
            
            this.ModelScale.SetItem(id, imagenArticulo, EPELSA.SaleType.PriceValue_Units, this.CurrentPrecio, unidades, CurrentArticulo.Descripcion,0);
            if (this.lineaDocumento != null)
            {
                this.lineaDocumento.Unidades = (decimal)unidades;
                this.lineaDocumento.IsVentaPorPeso = false;
            }
        }

        public override void ModoAutoEnvasadoChanged(bool value)
        {
            // Only turning the mode on acts. For a product that isn't weighed, the scale's sale
            // type is changed so it can weigh. Turning the mode off does nothing here.
            if (value == true)
            {
                if (this.ModelScale.Scale.State.IsProductoNoPesado == true)
                {
                    this.ModelScale.Scale.ChangeSaleType();
                }
            }
        }

        public override void KSeleccionada()
        {
            // The scale state is read before base.KSeleccionada runs. A weighed product leaves
            // auto mode and switches the label lists to units, and a non-weighed one switches them
            // back to weight.
            if (this.ModelScale.Scale.State.IsProductoNoPesado == false && IsModoAutoEnvasado == true)
            {
                IsModoAutoEnvasado = false;
            }

            if (this.ModelScale.Scale.State.IsProductoNoPesado == false)
            {
                if (this.SourceEtiquetasArticulo.SetVentaPorUnidades())
                {
                    this.SourceEtiquetasTotal.Clear();
                }

                this.LabelPesoUnidades = Strings.Get("sTotalUnidades");
            }
            else
            {
                if (this.SourceEtiquetasArticulo.SetVentaPorPeso())
                {
                    this.SourceEtiquetasTotal.Clear();
                }
                this.LabelPesoUnidades = Strings.Get("sPesoTotal");
            }
            base.KSeleccionada();
        }

        public override void GenerarEtiquetaArticulo()
        {
            // The printer and template checks apply only when the sale type prints article labels.
            // Otherwise the sale and the document go ahead without a label.
            if (this.TipoVenta.Venta_ImprimirEtiqueta == true && !this.ComprobarImpresora(TipoImpresion.EtiquetaLinea))
            {
                return;
            }

            int idPlantilla = this.GetPlantillaEtiqueta(this.currentPlantillaEtiqueta,
                this.TipoVenta.Venta_FormatoEtiqueta, this.currentArticulo.IdArticulo);
            if (this.TipoVenta.Venta_ImprimirEtiqueta == true && idPlantilla == 0)
            {
                this.SendNotificacion(TipoNotificacionVenta.EtiquetaNotConfigured);
                return;
            }

            this.lineaDocumento = new LineaDocumento();
            this.lineaDocumento.IdArticulo = this.CurrentArticulo.IdArticulo;
            this.lineaDocumento.Descripcion = this.CurrentArticulo.Descripcion;
            this.lineaDocumento.IdImpuesto = this.CurrentArticulo.IdImpuestoVenta;
            this.lineaDocumento.Descuento = 0;
            this.lineaDocumento.PrecioDefecto = currentPrecioDefecto;
            this.lineaDocumento.Precio = CurrentPrecio;//el que se ha establecido en la báscula
            this.lineaDocumento.IdUsuario = this.currentVendedor.IdUsuario;
            this.lineaDocumento.Merma = this.CurrentArticulo.Merma;
            if (!string.IsNullOrEmpty(this.modelLote.Lote))
            {
                this.lineaDocumento.Lote = this.modelLote.Lote;
                this.lineaDocumento.Orden = this.modelLote.Orden;
            }
            if (this.fichaTrazabilidad != null)
            {
                this.lineaDocumento.IdFichaTrazabilidad = this.fichaTrazabilidad.IdFicha;
            }
            // Extra copies apply only to non-weighed products. Example: NumeroCopias 3 gives
            // copiasRestantes 2 for a non-weighed product, and 0 for a weighed one.
            if (this.NumeroCopias > 1 && this.ModelScale.Scale.State.IsProductoNoPesado == true)
            {
                this.copiasRestantes = this.NumeroCopias - 1;
            }
            else
            {
                this.copiasRestantes = 0;
            }

            this.IsImpresionCancelada = false;
            if (this.NumeroCopias > 1)
            {
                this.SendNotificacion(TipoNotificacionVenta.InicioImpresionCopias);
                
            }
            else
            {
                this.SendNotificacion(TipoNotificacionVenta.FinImpresionCopias);
            }

            // Removing the handler before adding it keeps a single subscription even if an earlier
            // sale never raised its completion event.
            this.ModelScale.OnSaleCompleted -= OnScaleSaleCompleted;
            this.ModelScale.OnSaleCompleted += OnScaleSaleCompleted;
            //se permite la impresión de etiquetas con precios a 0, en ese caso se ejecuta
            // la impresión en otro hilo, por sus propias características de duración
            bool priceZero = (this.CurrentPrecio == 0 ||
                (this.ModelScale.Scale.State.IsProductoNoPesado == false && this.ModelScale.CurrentWeight <= 0.1M));

           
           
            if (priceZero == true)
            {
                this.ModelScale.ExecuteSalePriceZeroAsync(this.currentVendedor.IdUsuario);
            }
            else
            {
                this.ModelScale.ExecuteSaleAsync(this.currentVendedor.IdUsuario);
            }
        }

        /// <summary>
        /// Removes the last article label and cancels its document. On a connection error while
        /// online, the connection is marked offline and the cancellation is retried once. If it
        /// still fails, or on any other error, IsCancelado is reset to false and the exception is
        /// reported.
        /// </summary>
        public override void CancelarEtiquetaArticulo()
        {
            if (this.SourceEtiquetasArticulo == null)
            {
                return;
            }

            Documento doc = this.SourceEtiquetasArticulo.CancelarUltimaEtiqueta();
            if (doc != null)
            {
                try
                {
                    this.modelDocumento.CancelarDocumentoEnvasado(doc);
                }
                catch (Exception ex)
                {
                    if (ControlConexion.Instance.IsOnLine == true &&
                        SqlExceptionHelper.IsConnectionException(ex) == true)
                    {
                        ControlConexion.Instance.IsOnLine = false;
                        try
                        {
                            this.modelDocumento.CancelarDocumentoEnvasado(doc);
                        }
                        catch (Exception ex2)
                        {
                            doc.IsCancelado = false;
                            this.SendException(ex2);
                        }
                    }
                    else
                    {
                        doc.IsCancelado = false;
                        this.SendException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Prints one more copy of the same line. The lot order is read again because
        /// GuardarDocumentoEtiquetaArticulo advanced it after the previous copy. The article is
        /// re-sent with the saved units, and a single += is enough because OnScaleSaleCompleted
        /// detaches itself when it runs. Example: copiasRestantes 2 goes to 1, then 0, which also
        /// sets NumeroCopias to 0.
        /// </summary>
        private void RepetirEtiqueta()
        {
            if (this.copiasRestantes > 0)
            {
                this.copiasRestantes--;
                if (this.copiasRestantes == 0)
                {
                    this.NumeroCopias = 0;
                }
                if (!string.IsNullOrEmpty(this.modelLote.Lote))
                {
                    this.lineaDocumento.Orden = this.modelLote.Orden;
                }
                this.UnidadesSeleccionadas(this.currentUnidades);
                this.ModelScale.OnSaleCompleted += OnScaleSaleCompleted;

                //se permite la impresión de etiquetas con precios a 0, en ese caso se ejecuta
                // la impresión en otro hilo, por sus propias características de duración
                bool priceZero = (this.CurrentPrecio == 0 ||
                    (this.ModelScale.Scale.State.IsProductoNoPesado == false && this.ModelScale.CurrentWeight <= 0.1M));
                if (priceZero == true)
                {
                    this.ModelScale.ExecuteSalePriceZeroAsync(this.currentVendedor.IdUsuario);
                }
                else
                {
                    this.ModelScale.ExecuteSaleAsync(this.currentVendedor.IdUsuario);
                }
            }
        }

        /// <summary>
        /// Compares the running article totals with the article's preset, using the measure named
        /// by TipoPreseleccion. Example: a preset of 10 by units issues a total once the 10th
        /// package is counted. GenerarEtiquetaTotal then clears the article labels, so counting
        /// starts again.
        /// </summary>
        private void ComprobarPreseleccion()
        {
            if (this.CurrentArticulo != null &&
                this.CurrentArticulo.UnidadesPreseleccion > 0)
            {
                switch (this.CurrentArticulo.TipoPreseleccion)
                {
                    case Articulo.TIPOPRESELECCION_UNIDADES:
                        if (this.sourceEtiquetasArticulo.Totales.Paquetes >= this.CurrentArticulo.UnidadesPreseleccion)
                        {
                            this.GenerarEtiquetaTotal();
                        }
                        break;

                    case Articulo.TIPOPRESELECCION_PESO:
                        if (this.sourceEtiquetasArticulo.Totales.Peso >= this.CurrentArticulo.UnidadesPreseleccion)
                        {
                            this.GenerarEtiquetaTotal();
                        }
                        break;

                    case Articulo.TIPOPRESELECCION_IMPORTE:
                        if (this.sourceEtiquetasArticulo.Totales.Importe >= this.CurrentArticulo.UnidadesPreseleccion)
                        {
                            this.GenerarEtiquetaTotal();
                        }
                        break;
                }
            }
        }

        private void OnScaleSaleCompleted(object sender, SaleCompletedEventArgs e)
        {
            // Detached first so that each started sale is handled exactly once.
            this.ModelScale.OnSaleCompleted -= this.OnScaleSaleCompleted;
        
            if (e.SaleResult.Ok == true)
            {
                // A nonzero unit count means a sale by units, so weight is zeroed. A negative
                // price flips the sign of units, or of weight and drained weight, so the line
                // records a return.
                if (e.SaleResult.Transaction.Units != 0)
                {
                    this.lineaDocumento.IsVentaPorPeso = false;
                    this.lineaDocumento.Peso = 0;
                    this.lineaDocumento.PesoEscurrido = 0;

                    this.lineaDocumento.Unidades = e.SaleResult.Transaction.Units;
                    if (e.SaleResult.Transaction.Price < 0)
                    {
                        this.lineaDocumento.Unidades *= -1;
                    }
                }
                else
                {
                    this.lineaDocumento.IsVentaPorPeso = true;
                    this.lineaDocumento.Peso = e.SaleResult.Transaction.Weight;
                    // Drained weight removes the Merma percentage and is rounded by the scale.
                    // Example: 2.000 with Merma 10 gives 2.000 × 0.9 = 1.800.
                    decimal pesoEscurrido = lineaDocumento.Peso *
                        (1 - this.lineaDocumento.Merma / 100);

                    this.lineaDocumento.PesoEscurrido = this.ModelScale.RedondearPeso(pesoEscurrido);
                    if (e.SaleResult.Transaction.Price < 0)
                    {
                        this.lineaDocumento.Peso *= -1;
                        this.lineaDocumento.PesoEscurrido *= -1;
                    }
                }

                this.lineaDocumento.IdTransaction = e.SaleResult.Transaction.IdTransaction;
                this.lineaDocumento.Tara = e.SaleResult.Transaction.Tare;
                int idPlantilla = this.GetPlantillaEtiqueta(this.currentPlantillaEtiqueta,
                            this.TipoVenta.Venta_FormatoEtiqueta,lineaDocumento.IdArticulo);
                // The document is saved before any printing, so a print failure leaves the sale
                // recorded.
                this.GuardarDocumentoEtiquetaArticulo(idPlantilla);
                if (this.TipoVenta.Venta_ImprimirEtiqueta == true)
                {//comprobar  que hay impresora como paso anterior y no dentro de reintentos
                    try
                    {
                        //para tipo de etiqueta de artículo 0 no se imprime
                         if (modelInfoArticulo.GetTipoEtiquetaArticulo(this.lineaDocumento.IdArticulo)!=0)
                             this.StartImpresionEtiqueta(this.lineaDocumento, idPlantilla);
                         else
                             this.EndImpresionEtiqueta();
                       
                    }
                    catch (Exception exEtiqueta)
                    {
                        this.SendNotificacion(TipoNotificacionVenta.ErrorImpresion, exEtiqueta.Message);
                    }
                }
                else
                {
                    this.EndImpresionEtiqueta();
                }
            }
            else
            {
                TypeScaleError error = e.SaleResult.Error;
                string message = this.ModelScale.GetExceptionMessage(e.SaleResult.Error);
                // A failed sale ends the copy sequence. TooLow, PriceZero and WeightZero get their
                // own notifications, and any other error passes the scale's message on.
                if (this.NumeroCopias > 0)
                {
                    this.SendNotificacion(TipoNotificacionVenta.FinImpresionCopias);
                }
                switch (error)
                {
                    case TypeScaleError.NetWeight_TooLow:
                        this.SendNotificacion(TipoNotificacionVenta.PesoDebajoMinimoPermitido);
                        break;

                    case TypeScaleError.PriceZero:
                        this.SendNotificacion(TipoNotificacionVenta.PriceZero);
                        break;

                    case TypeScaleError.WeightZero:
                        this.SendNotificacion(TipoNotificacionVenta.WeightZero);
                        break;

                    default:
                        this.SendNotificacion(TipoNotificacionVenta.ScaleException, message);
                        break;
                }
            }
        }

        /// <summary>
        /// Template 0 stops here with a notification. Otherwise the print-end handler is attached
        /// before printing, and the rest of the label flow continues in
        /// ControlImpresion_OnPrintEnd.
        /// </summary>
        private void StartImpresionEtiqueta(LineaDocumento linea, int idFormatoEtiqueta)
        {
            if (idFormatoEtiqueta == 0)
            {
                this.SendNotificacion(TipoNotificacionVenta.EtiquetaNotConfigured);
                return;
            }
            this.impresora = this.GetImpresoraConfigurada(TipoImpresion.EtiquetaLinea);
            if ((this.impresora) != null)
            {
                ImpresorEtiqueta docPrinter = new ImpresorEtiqueta();
                try
                {
                    this.impresora.ControlImpresion.OnPrintEnd += this.ControlImpresion_OnPrintEnd;
                    docPrinter.ImprimirEtiquetaArticulo(idFormatoEtiqueta, linea.IdLineaDocumento, this.impresora);
                }
                catch (Exception ex)
                {
                    this.SendNotificacion(TipoNotificacionVenta.ErrorImpresion, ex.Message);
                }
            }
            else
            {
                this.SendNotificacion(TipoNotificacionVenta.PrinterNotConfigured);
            }
        }

        private void ControlImpresion_OnPrintEnd(object sender, DRADEVO.Base.Dispositivos.PrintStatusEventArgs e)
        {
            this.impresora.ControlImpresion.OnPrintEnd -= this.ControlImpresion_OnPrintEnd;
            // A failed print cancels the remaining copies. A successful one carries on as if no
            // printing had been needed.
            if (e.IsOk == true)
            {
                this.EndImpresionEtiqueta();
            }
            else
            {
                this.NumeroCopias = 0;
                this.SendNotificacion(TipoNotificacionVenta.FinImpresionCopias);
            }
        }

        /// <summary>
        /// Presets are checked first, so a total label can come out between copies. The next copy
        /// runs only while copies remain, printing hasn't been cancelled and the label printer
        /// still passes its check. Any other outcome resets NumeroCopias and signals the end of the
        /// copies.
        /// </summary>
        private void EndImpresionEtiqueta()
        {
            if (this.CurrentArticulo != null && this.CurrentArticulo.UnidadesPreseleccion > 0)
            {
                this.ComprobarPreseleccion();
            }
            if (this.copiasRestantes > 0 && this.IsImpresionCancelada == false)
            {
                if (this.ComprobarImpresora(TipoImpresion.EtiquetaLinea) == false)
                {
                    this.NumeroCopias = 0;
                    this.SendNotificacion(TipoNotificacionVenta.FinImpresionCopias);
                    return;
                }
                this.RepetirEtiqueta();
            }
            else
            {
                this.NumeroCopias = 0;
                this.SendNotificacion(TipoNotificacionVenta.FinImpresionCopias);
            }
        }

        private void GuardarDocumentoEtiquetaArticulo(int idPlantilla)
        {
            try
            {
                // Guid.Empty is used when the seller has no active entry record.
                Guid idRegistroEntrada = this.currentVendedor.RegistroEntradaActivo == null ? Guid.Empty
                    : this.currentVendedor.RegistroEntradaActivo.IdRegistroEntrada;
                Guid idArqueo = this.ModelArqueo.CurrentArqueo.IdArqueo;
                Documento doc = this.modelDocumento.GuardarDocumentoEnvasado(
                    this.lineaDocumento, idRegistroEntrada, idArqueo, idPlantilla, ControlConexion.Instance.IsOnLine);
                doc.Moneda = this.currentMoneda;
                this.lineaDocumento.Documento = doc;
                this.SourceEtiquetasArticulo.AddEtiqueta(doc);

                // The lot order moves forward only when a lot is set, and only after the document
                // has been saved.
                if (!string.IsNullOrEmpty(this.modelLote.Lote))
                {
                    this.modelLote.IncrementarOrden(ControlConexion.Instance.IsOnLine);
                }
            }
            catch (Exception ex)
            {
                // On a connection error while online, the connection is marked offline and the
                // save runs again. Because IsOnLine is now false, a second failure goes to
                // SendException, so this recurses at most once.
                if (ControlConexion.Instance.IsOnLine == true &&
                    DRADEVO.Base.SqlExceptionHelper.IsConnectionException(ex) == true)
                {
                    //Se desconecta
                    ControlConexion.Instance.IsOnLine = false;
                    this.GuardarDocumentoEtiquetaArticulo(idPlantilla);
                }
                else
                {
                    this.SendException(ex);
                }

                return;
            }
        }

        private void GenerarEtiquetaTotal()
        {
            if (this.TipoVenta.Total_ImprimirEtiqueta == true && !this.ComprobarImpresora(TipoImpresion.EtiquetaTotal))
            {
                return;
            }

            if (this.TipoVenta.Total_ImprimirEtiqueta == true &&
                this.TipoVenta.Total_FormatoEtiqueta == 0)
            {
                this.SendNotificacion(TipoNotificacionVenta.EtiquetaNotConfigured);
                return;
            }
            // The total carries the selected traceability record's id, or 0 when none is chosen.
            int idFicha = this.fichaTrazabilidad == null ? 0 : this.fichaTrazabilidad.IdFicha;
            EtiquetaTotal total = this.sourceEtiquetasTotal.AddEtiquetaTotal(this.CurrentArticulo,
                this.SourceEtiquetasArticulo.Totales, idFicha);

            if (this.TipoVenta.Total_ImprimirEtiqueta == true)
            {
                this.ImprimirEtiquetaTotalEnvasado(total, this.TipoVenta.Total_FormatoEtiqueta);
            }

            // Article labels are cleared after every total, whether or not it was printed, so the
            // next total and preset check start from zero.
            this.SourceEtiquetasArticulo.Clear();
        }

        public override void FichaTrazabilidadSeleccionada(FichaTrazabilidad ficha)
        {
            // The record stays in use for every later line and total until another one is chosen.
            this.fichaTrazabilidad = ficha;
        }

        public override void NumeroCopiasEnvasadoSeleccionado(int numeroCopias)
        {
            this.NumeroCopias = numeroCopias;
        }

        #region Propiedades

        public SourceEtiquetasArticulo SourceEtiquetasArticulo
        {
            get { return this.sourceEtiquetasArticulo; }
        }

        public SourceEtiquetasTotal SourceEtiquetasTotal
        {
            get { return this.sourceEtiquetasTotal; }
        }

        public Articulo CurrentArticulo
        {
            get { return this.currentArticulo; }
            set
            {
                this.currentArticulo = value;
                this.SendPropertyChanged("CurrentArticulo");
            }
        }

        public int NumeroCopias
        {
            get { return this.numeroCopias; }
            set
            {
                this.numeroCopias = value;
                this.SendPropertyChanged("NumeroCopias");
                this.SendPropertyChanged("LabelNumeroCopias");
            }
        }

        public string LabelNumeroCopias
        {
            // Blank for 0 or 1 copies. Example: 3 shows "3".
            get { return this.numeroCopias < 2 ? "" : this.numeroCopias.ToString(); }
        }

        public decimal CurrentPrecio
        {
            get { return this.currentPrecio; }
            set
            {
                this.currentPrecio = value;
                this.SendPropertyChanged("CurrentPrecio");
                this.SendPropertyChanged("LabelPrecio");
            }
        }

        public string LabelPrecio
        {
            get
            {
                // Uses the mask of the document's default currency. Without a currency, "#0" shows
                // no decimals, so 12.40 shows as "12".
                Moneda moneda = this.modelDocumento.ValoresDefecto.Moneda;
                if (moneda != null)
                {
                    string mask = moneda.GetMascara(false, true);
                    decimal precio = this.CurrentPrecio;
                    return precio.ToString(mask);
                }
                return this.CurrentPrecio.ToString("#0");
            }
        }

        #endregion
    }
}
