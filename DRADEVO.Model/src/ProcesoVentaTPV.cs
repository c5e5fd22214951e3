using EPELSA;
using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using System.Windows.Media.Imaging;

namespace DRADEVO.Model
{
    /// <summary>
    /// Drives a point-of-sale sale through the scale. A seller is chosen first, which loads or
    /// locks that seller's active document. Each item, miscellaneous item or price and units entry
    /// is sent to the scale, and an asynchronous scale sale is started. Its completion fills in the
    /// pending line and adds it to the document. Totalling either hands the document to the payment
    /// model or finalizes, prints and clears it directly.
    /// </summary>
    public class ProcesoVentaTPV : ProcesoVentaBase
    {
        /// <summary>
        /// Set only by VendedorSeleccionado and dereferenced without checks by the line-building
        /// and saving methods, so a seller must be selected before any item, barcode or total.
        /// </summary>
        private Usuario currentVendedor;
        private IModelDocumentoVenta modelDocumento;
        /// <summary>
        /// Line being built for the current scale sale. It is created by the item selection methods
        /// and completed in ModelScale_OnSaleCompleted. It is set to null by ClearSeleccionado,
        /// after a barcode line is saved, and after a sale whose item is not fixed.
        /// </summary>
        private LineaDocumento lineaDocumento;

        /// <summary>
        /// Set with precioFijado by PrecioSeleccionado. Every reset puts the pair back to false and
        /// 0, so while it is false precioFijado is 0.
        /// </summary>
        private bool arePrecioFijado = false;
        private decimal precioFijado = 0;

        /// <summary>
        /// unidadesFijadas stays at 1 whenever this flag is false, because every reset writes the
        /// pair together.
        /// </summary>
        private bool areUnidadesFijadas = false;
        private decimal unidadesFijadas = 1;

        /// <summary>
        /// True from the moment a scale sale is launched until its completion handler ends;
        /// TotalSeleccionado refuses to total while it is set.
        /// </summary>
        private bool isPesando = false;
        
        #region Constructores

        /// <summary>
        /// The process starts in seller selection; the scale, sale type and cash count models are
        /// handed to the base class.
        /// </summary>
        public ProcesoVentaTPV(IModelScale modelScale, TipoVenta tipoVenta,IModelDocumentoVenta modelDocumento,IModelArqueo modelArqueo)
            : base(modelScale, tipoVenta,modelArqueo)
        {
            this.Estado = EstadoVenta.SeleccionVendedor;
            this.modelDocumento = modelDocumento;
        }

        #endregion

        #region ProcesoVenta

        /// <summary>
        /// Leaves the state untouched and returns when IsDocumentoBloqueado reports the seller's
        /// document as locked. Any exception is reported through SendException instead of being
        /// thrown.
        /// </summary>
        public override void VendedorSeleccionado(Usuario vendedor)
        {
            try
            {
                if (IsDocumentoBloqueado(vendedor.IdUsuario, vendedor.HasDocumentLocal))
                {
                    return;
                }

                this.currentVendedor = vendedor;
                this.Estado = EstadoVenta.VentaTPV;
                // The loaded document may still be null; in that case GuardarDocumentoTPV creates
                // it when the first line is saved.
                modelDocumento.LoadDocumentoActivo(currentVendedor, ControlConexion.Instance.IsOnLine);

                if (modelDocumento.Documento != null)
                {
                    // Locks only when an existing document was found; a new document is locked
                    // when it is created.
                    BloquearDocumento(vendedor.IdUsuario, this.currentVendedor.HasDocumentLocal);
                }

                this.Estado = EstadoVenta.VentaTPV;

            }
            catch (Exception exc)
            {
                this.SendException(exc, Recursos.Strings.Get("sErrorInesperado"));
            }

        }

        
        /// <summary>
        /// Sells a miscellaneous item with article id 0. The sale type comes from the scale's
        /// current item, not from the article. articuloVarios may be null, in which case no image
        /// is shown.
        /// </summary>
        public override void ArticulosVariosSeleccionado(Articulo articuloVarios )
        {
                     
            SaleType saleType = ModelScale.Scale.CurrentItem.SaleType;
            BitmapImage bitmap = articuloVarios != null && articuloVarios.ArticuloImagen != null ? articuloVarios.ArticuloImagen.BitmapImage : null;
            // With no fixed price, the scale is set to a price of 0 and PriceZero is notified, and
            // no sale is started. precioFijado is always 0 here.
            if (!this.arePrecioFijado)
            {
                //si no está fijado el precio no hace falta guardar la linea, ponemos el precio y salimos
                this.ModelScale.SetItem(0, bitmap,saleType, this.precioFijado, saleType == SaleType.Unit ? (int)this.unidadesFijadas : 0, Recursos.Strings.Get("sArticulosVarios"), 0.00M);
                this.SendNotificacion(TipoNotificacionVenta.PriceZero, "");
                return;
            }

            // The tax comes from the document's default values because a miscellaneous item has no
            // tax of its own.
            lineaDocumento = new LineaDocumento();
            lineaDocumento.IsNew = true;
            lineaDocumento.IdArticulo = 0;
            lineaDocumento.Descripcion = Recursos.Strings.Get("sArticulosVarios");
            lineaDocumento.IdUsuario = currentVendedor.IdUsuario;
            lineaDocumento.IdImpuesto = modelDocumento.ValoresDefecto.IdImpuestoDefecto;
            lineaDocumento.Descuento = 0.00M;
            lineaDocumento.Merma = 0.00M;

            int originalUnits;
            if (saleType == SaleType.Unit)
            {
                // guardamos linea de unidades
                lineaDocumento.IsVentaPorPeso = false;
                // The cast to int truncates fractional units, for example 2.7 becomes 2.
                originalUnits = (int)unidadesFijadas;

            }
            else //venta en peso
            {
                //guardamos linea de peso
                lineaDocumento.IsVentaPorPeso = true;
                originalUnits = 0;
            }

            lineaDocumento.PrecioDefecto = precioFijado;
            lineaDocumento.Precio = precioFijado;

            //informar en pantalla balanza en modo venta
            this.ModelScale.SetItem(0, bitmap, saleType, lineaDocumento.Precio, originalUnits, lineaDocumento.Descripcion, 0.00M);
            this.SendNotificacion(TipoNotificacionVenta.VentaEnCurso, "");
            this.isPesando = true;
            // Removing before adding keeps exactly one subscription even if an earlier sale never
            // completed; the handler also unsubscribes itself.
            this.ModelScale.OnSaleCompleted -= ModelScale_OnSaleCompleted;
            this.ModelScale.OnSaleCompleted += ModelScale_OnSaleCompleted;
            // Returns before the sale ends; the outcome arrives in ModelScale_OnSaleCompleted.
            this.ModelScale.ExecuteSaleAsync(this.currentVendedor.IdUsuario);
        }



        /// <summary>
        /// Prepares a line for a catalogue article from the fixed price and units or the article's
        /// price table, shows it on the scale and starts an asynchronous sale.
        /// </summary>
        public override void ArticuloSeleccionado(Articulo articulo, PrecioArticulo precio,bool tieneTrazabilidad)
        {

            // An article TipoVenta of 0 means sale by weight; any other value means sale by units.
            SaleType saleType = articulo.TipoVenta == 0 ? SaleType.Weight : SaleType.Unit;

            // When the article differs from the one on the scale, the previous article's numeric
            // tare is dropped so it does not carry over.
            if (articulo.IdArticulo != this.ModelScale.Scale.CurrentItem.IdItem)
            {
                if (this.ModelScale.HayTaraNumericaArticulo)
                {
                    this.ModelScale.RemoveNumericTare();
                }
            }

            // Switching from a unit sale to a weighed article turns the scale back to weight mode
            // and discards fixed units. Sellers with the permission to sell weighed items as unit
            // items keep the unit mode.
            if ((saleType == SaleType.Weight) && (this.ModelScale.Scale.CurrentItem.SaleType == SaleType.Unit))
            {
                if (!ModelPermisos.GetPermiso(ModelPermisosVenta.VenderPesadosComoNoPesados))
                {
                    this.ModelScale.ChangeSaleType();
                    this.areUnidadesFijadas = false;
                    this.unidadesFijadas = 1;
                }
            }

            decimal originalPrice = 0;
            int originalUnits = 0;
            Decimal tara = 0;

            // For weight, the price is either the fixed price or the table price for the current
            // scale weight, for example GetPrecio(0.750) for 750 g on the scale.
            if (saleType == SaleType.Weight)
            {
                if (arePrecioFijado)
                {
                    originalPrice = precioFijado;
                }
                else
                {
                    decimal peso = this.ModelScale.CurrentWeight;
                    originalPrice = precio.GetPrecio(peso);
                }
                
                // Units survive only with the permission; otherwise the line is weighed and the
                // article's sale tare is applied.
                if (areUnidadesFijadas && ModelPermisos.GetPermiso(ModelPermisosVenta.VenderPesadosComoNoPesados))
                {
                    originalUnits = (int)unidadesFijadas;
                }
                else
                {
                    originalUnits = 0;
                    tara = articulo.TaraVenta;
                }
            }
            else
            {
                // For units, the quantity is the fixed units or 1. The table price is then looked
                // up for that quantity, for example GetPrecio(3) for three units.
                if (areUnidadesFijadas)
                    originalUnits = (int)unidadesFijadas;
                else
                    originalUnits = 1;

                if (arePrecioFijado)
                {
                    originalPrice = precioFijado;
                }
                else
                {
                    originalPrice = precio.GetPrecio((decimal)originalUnits);
                }

                tara = 0;
            }

            lineaDocumento = new LineaDocumento();
            lineaDocumento.IsNew = true;
            lineaDocumento.IdArticulo = articulo.IdArticulo;
            lineaDocumento.Descripcion = articulo.Descripcion;
            lineaDocumento.IdUsuario = currentVendedor.IdUsuario;
            lineaDocumento.IdImpuesto = articulo.IdImpuestoVenta;
            lineaDocumento.Descuento = 0.00M;
            lineaDocumento.IsVentaPorPeso = articulo.TipoVenta == 0;
            lineaDocumento.PrecioDefecto = originalPrice;
            lineaDocumento.Precio = originalPrice;
            lineaDocumento.Tara = tara;
            lineaDocumento.Merma = articulo.Merma;

            double potencia = (double)this.ModelScale.DecimalesBalanza;
            int precioCentecimos = (int)(originalPrice * ((int)Math.Pow(10, potencia)));
           
            BitmapImage bitmap = articulo != null && articulo.ArticuloImagen != null ? articulo.ArticuloImagen.BitmapImage : null;
             //informar en pantalla balanza
            this.ModelScale.SetItem(lineaDocumento.IdArticulo, bitmap ,saleType, lineaDocumento.Precio, originalUnits, lineaDocumento.Descripcion,lineaDocumento.Tara);
            
            // Fixed units are pushed to the scale after SetItem so the scale shows the entered
            // quantity.
            if (this.areUnidadesFijadas)
                this.ModelScale.Scale.SetUnits(originalUnits);

            this.SendNotificacion(TipoNotificacionVenta.VentaEnCurso, "");

            this.isPesando = true;
            this.ModelScale.OnSaleCompleted -= ModelScale_OnSaleCompleted;
            this.ModelScale.OnSaleCompleted += ModelScale_OnSaleCompleted;

            this.ModelScale.ExecuteSaleAsync(this.currentVendedor.IdUsuario);

        }

        
        /// <summary>
        /// Completes the pending line from the scale transaction and saves it. On failure, it maps
        /// the scale error to a sale notification.
        /// </summary>
        private void ModelScale_OnSaleCompleted(object sender, SaleCompletedEventArgs e)
        {

            // Unsubscribes first so that each launched sale is handled once.
            this.ModelScale.OnSaleCompleted -= ModelScale_OnSaleCompleted;

            if (e.SaleResult.Ok)
            {
                // The line can be null here, for example after ClearSeleccionado ran while the
                // scale was selling.
                if (lineaDocumento == null)
                {
                    this.SendNotificacion(TipoNotificacionVenta.ErrorNoPrevisto, Recursos.Strings.Get("sLineaDocumentoNoValida"));
                    return;
                }

                // A non-zero unit count turns the line into a unit line and zeroes every weight
                // field, whatever the original sale type was.
                if (e.SaleResult.Transaction.Units != 0)
                {
                    lineaDocumento.Unidades = e.SaleResult.Transaction.Units;
                    lineaDocumento.IsVentaPorPeso = false;
                    lineaDocumento.Peso = 0;
                    lineaDocumento.PesoEscurrido = 0;
                    lineaDocumento.Tara = 0;
                    // A negative transaction price is carried as a negative quantity on the line.
                    if (e.SaleResult.Transaction.Price < 0)
                    {
                        lineaDocumento.Unidades *= -1;
                    }
                }
                else
                {
                    lineaDocumento.Peso = e.SaleResult.Transaction.Weight;
                    // Net weight after waste, for example Peso 2.000 and Merma 10 give 2.000 ×
                    // 0.90 = 1.800, then rounded by the scale's rules.
                    decimal temp = lineaDocumento.Peso * (1 - (lineaDocumento.Merma / 100));
                    lineaDocumento.PesoEscurrido = this.ModelScale.RedondearPeso(temp);
                    lineaDocumento.IsVentaPorPeso = true;
                    // A negative price makes both the weight and the net weight negative.
                    lineaDocumento.Tara = e.SaleResult.Transaction.Tare;
                    if (e.SaleResult.Transaction.Price < 0)
                    {
                        lineaDocumento.Peso *= -1;
                        lineaDocumento.PesoEscurrido *= -1;
                    }
                }

                lineaDocumento.IdTransaction = e.SaleResult.Transaction.IdTransaction;

                if (this.modelDocumento.ValoresDefecto.Terminal != null)
                {
                    this.lineaDocumento.IdBalanza = this.modelDocumento.ValoresDefecto.Terminal.IdBalanza;
                }

                GuardarDocumentoTPV();
                // A network client working offline has its document kept locally, so the local
                // flag is set instead of the central one.
                if (ControlConexion.Instance.IsClienteRed && !ControlConexion.Instance.IsOnLine)
                {
                    currentVendedor.HasDocumentLocal = true;
                }
                else
                {
                    currentVendedor.HasDocument = true;
                }

                // With a fixed item, the line and fixed price and units stay in place for the next
                // weighing. Otherwise all of them are reset, the numeric tare is removed after
                // DoSleep, and the display is cleared.
                if (!this.ModelScale.Scale.IsItemFixed)
                {
                    lineaDocumento = null;
                    this.areUnidadesFijadas = false;
                    this.unidadesFijadas = 1;
                    this.arePrecioFijado = false;
                    this.precioFijado = 0;
                    if (this.ModelScale.HayTaraNumericaArticulo)
                    {
                        this.ModelScale.DoSleep();
                        this.ModelScale.RemoveNumericTare();
                    }

                    this.ModelScale.Scale.ClearDisplay();
                }
            }
            else
            {
                // PriceNotCero becomes PriceZero and WeightNotCero becomes WeightZero. Every other
                // scale error is reported as ScaleException with the scale's message.
                TypeScaleError scaleError = e.SaleResult.Error;
                string message = this.ModelScale.GetExceptionMessage(e.SaleResult.Error);
                switch (scaleError)
                {
                    case TypeScaleError.PriceNotCero:
                        this.SendNotificacion(TipoNotificacionVenta.PriceZero,message);
                        break;
                    case TypeScaleError.WeightNotCero:
                        this.SendNotificacion(TipoNotificacionVenta.WeightZero,message);
                        break;
                    default:
                        this.SendNotificacion(TipoNotificacionVenta.ScaleException,message);
                        break;
                }
            }

            this.isPesando = false;
        }


        /// <summary>
        /// Adds lineaDocumento to the seller's document. When no document is held, it first loads
        /// the active document, or creates a new one owned by the seller, and marks it as loaded
        /// online or offline.
        /// </summary>
        private void GuardarDocumentoTPV()
        {
            bool ventaOnline = ControlConexion.Instance.IsOnLine;
            try
            {
                if (modelDocumento.Documento == null)
                {
                    this.modelDocumento.LoadDocumentoActivo(currentVendedor, ControlConexion.Instance.IsOnLine);
                    if (this.modelDocumento.Documento == null)
                    {
                        this.modelDocumento.CrearNuevoDocumento(null, currentVendedor.IdUsuario, ControlConexion.Instance.IsOnLine);
                        this.modelDocumento.Documento.Vendedor = currentVendedor;
                        this.modelDocumento.Documento.IsLoadedOnLine = ControlConexion.Instance.IsOnLine;
                    }

                    // The seller's flag follows where the document was loaded, not the current
                    // connection state.
                    if (this.modelDocumento.Documento.IsLoadedOnLine)
                    {
                        this.currentVendedor.HasDocument = true;
                    }
                    else
                    {
                        this.currentVendedor.HasDocumentLocal = true;
                    }
                    
                    // Offline the lock is requested as a local lock.
                    bool isLocked = !ControlConexion.Instance.IsOnLine;
                    // If the lock fails, the process goes back to seller selection and the line is
                    // not added.
                    if (!this.BloquearDocumento(currentVendedor.IdUsuario, isLocked))
                    {
                        this.Estado = EstadoVenta.SeleccionVendedor;
                        return;
                    }
                }

                this.modelDocumento.AddLineaToDocumento(modelDocumento.Documento,this.lineaDocumento);
            }
            catch (Exception exc)
            {
                // A connection error while online switches the application offline and returns to
                // seller selection without an error message.
                if (ControlConexion.Instance.IsOnLine && SqlExceptionHelper.IsConnectionException(exc))
                {
                    ControlConexion.Instance.IsOnLine = false;
                    //si es conexión con BBDD central y no estamos en tienda cambiamos a vendedor
                    this.Estado = EstadoVenta.SeleccionVendedor;
                }
                else //si no lo hemos guardado online tenemos que lanzar errores
                    if (ventaOnline == ControlConexion.Instance.IsOnLine)
                    {
                        this.SendNotificacion(TipoNotificacionVenta.ErrorAccesoDatos, exc.Message);
                    }
            }
        }

        /// <summary>
        /// Refuses while a scale sale is in progress. It sends the total information with code 0,
        /// then either starts payment or finalizes directly, depending on the sale type.
        /// </summary>
        public override void TotalSeleccionado()
        {
            if (this.isPesando)
            {
                this.SendNotificacion(TipoNotificacionVenta.DocumentoBloqueado,Recursos.Strings.Get("sBalanzaOcupada"));
                return;
            }

            if (this.modelDocumento != null)
            {
                base.SendInformacionTotal(this.modelDocumento.Documento,0);
            }

            if (this.TipoVenta.CobrarVenta == true)
            {
                //llamada a InicializarCobro para que el modelo del documento de inicio
                //a su Model de ViewModelCobro, que es el que llevará desde ese 
                //momento el proceso
                this.modelDocumento.ModelCobro.InicializarCobro();
            }
            else
            { 
                this.FinalizarVenta();
            }
        }

        /// <summary>
        /// Returns false without finalizing in several cases: the ticket printer check fails, no
        /// default template exists for format 0, no active series exists for a non-training ticket,
        /// or saving throws. It returns true after the document is finalized, printed when
        /// configured, and released.
        /// </summary>
        public override bool FinalizarVenta()
        {

            if (modelDocumento != null)
            {
                // Sends the total information with code 3 before any check, so it is sent even
                // when finalizing is refused.
                base.SendInformacionTotal(this.modelDocumento.Documento,3);
            }

            if (this.TipoVenta.Total_ImprimirTiquet == true)
            {
                if (ComprobarImpresora(TipoImpresion.Tiquet) == false)
                    return false;

                // A format of 0 means the default template is used, so one must exist.
                if (this.TipoVenta.Total_FormatoTiquet == 0)
                {
                    IDataServicePlantillasTiquet dataPlantillas = Container.Instance.Get<IDataServicePlantillasTiquet>();
                    PlantillaTiquet plantillaActiva = dataPlantillas.GetPlantillaPorDefecto();

                    if (plantillaActiva == null)
                    {
                        this.SendNotificacion(TipoNotificacionVenta.TiquetNotConfigured, "");
                        return false;
                    }
                }
            }

            try
            {
                this.modelDocumento.Documento.IdPlantilla = TipoVenta.Total_FormatoTiquet;
                modelDocumento.Documento.IdArqueo = this.ModelArqueo.CurrentArqueo.IdArqueo;
                // As in the scale process: a charged sale is a ticket, one not charged a Factura.
                modelDocumento.Documento.TipoDocumento = (int)(this.TipoVenta.CobrarVenta ? Entities.TipoDocumento.Tiquet : Entities.TipoDocumento.Factura);
                
                // The active series is required only for tickets outside training mode; a Factura
                // skips the check.
                if (modelDocumento.Documento.TipoDocumento == (int)Entities.TipoDocumento.Tiquet &&
                    !modelDocumento.Documento.ModoTraining)
                {
                    SerieDocumento serie = new ModelSerieDocumento().GetSerieActiva();
                    if (serie == null || string.IsNullOrEmpty(serie.Serie))
                    {
                        this.SendNotificacion(TipoNotificacionVenta.SerieNumeroNotDefined, "");
                        return false;
                    }
                }
                
                if (currentVendedor.RegistroEntradaActivo != null)
                    modelDocumento.Documento.IdRegistroEntrada = currentVendedor.RegistroEntradaActivo.IdRegistroEntrada;
                
                if (this.TipoVenta.Total_ImprimirTiquet)
                    modelDocumento.Documento.NumCopias = 1;
                
                //finalizamos la venta
                modelDocumento.Finalizar();
            } 
            catch (Exception ex)
            {
                // A connection error while online switches to offline and returns false without a
                // notification. Any other error is reported through SendException.
                if (ControlConexion.Instance.IsOnLine && SqlExceptionHelper.IsConnectionException(ex))
                {
                    ControlConexion.Instance.IsOnLine = false;
                    return false;
                }

                this.SendException(ex,"");
                return false;
            }

            // en TPV se imprimen los documentos desde el modelo
            if (this.TipoVenta.Total_ImprimirTiquet)
            {
                // Printing happens after Finalizar. Clearing the document and both seller flags
                // afterwards makes the next sale load or create a new document.
                this.ImprimirTiquet(modelDocumento.Documento);
            }
            this.modelDocumento.Documento = null;

            currentVendedor.HasDocumentLocal = false;
            currentVendedor.HasDocument = false;
            return true;
        }

        #region Precio
        /// <summary>
        /// precio is an integer in the scale's smallest units. For example, with DecimalesBalanza
        /// 2, 1250 becomes 1250 / 100 = 12.50. It is stored only when the scale accepts it.
        /// </summary>
        public override void PrecioSeleccionado(int precio)
        {
            ResultFunction resultado = this.ModelScale.SetPrice(precio);
            if (resultado.Ok)
            {
                this.precioFijado = ((decimal)precio) / ((int)Math.Pow(10, ((double)this.ModelScale.DecimalesBalanza)));
                this.arePrecioFijado = true;
            }
        }

        /// <summary>
        /// Range prices are shown on the scale only while no price is fixed, and they never change
        /// the fixed price state.
        /// </summary>
        public override void PrecioPorRangoChanged(int precio)
        {
            if (this.arePrecioFijado == false)
            {
                // se está mostrando el precio según su valor si está en un rango
                this.ModelScale.SetPrice(precio);
            }
        }
        #endregion

        /// <summary>
        /// Sellers without permission cannot set units on a line that is sold by weight. Units are
        /// stored as fixed only when the scale accepts them.
        /// </summary>
        public override void UnidadesSeleccionadas(int unidades)
        {
            if (lineaDocumento != null && 
                lineaDocumento.IsVentaPorPeso &&
                !ModelPermisos.GetPermiso(ModelPermisosVenta.VenderPesadosComoNoPesados))
            {
                this.SendNotificacion(TipoNotificacionVenta.ActionNotAuthorized, "");
                return;
            }

            //Comprobamos si hay tara numérica y la quitamos porque no tiene sentido para las Unidades
            if (this.ModelScale.HayTaraNumericaArticulo || this.ModelScale.HayTaraNumerica)
            {
                this.ModelScale.RemoveNumericTare();
            }

            ResultFunction resultado = this.ModelScale.SetUnits(unidades);
            if (resultado.Ok)
            {
                this.areUnidadesFijadas = true;
                this.unidadesFijadas = unidades;
            }
        }

        /// <summary>
        /// Returning to weight mode discards any fixed units.
        /// </summary>
        public override void KSeleccionada()
        {
            base.KSeleccionada();
            this.areUnidadesFijadas = false;
            this.unidadesFijadas = 1;
        }

        public override void ArticuloFijado()
        {
            base.ArticuloFijado();
            // When the base call leaves the item unfixed, the fixed price and units are reset as
            // well.
            if (this.ModelScale.Scale.IsItemFixed == false)
            {
                this.areUnidadesFijadas = false;
                this.unidadesFijadas = 1;
                this.arePrecioFijado = false;
                this.precioFijado = 0;
            }
        }

        /// <summary>
        /// Clears the pending line, so a scale sale completing afterwards reports an invalid line
        /// instead of saving.
        /// </summary>
        public override void ClearSeleccionado()
        {
            base.ClearSeleccionado();
            this.lineaDocumento = null;
            this.areUnidadesFijadas = false;
            this.unidadesFijadas = 1;
            this.arePrecioFijado = false;
            this.precioFijado = 0;
        }

        #endregion

        /// <summary>
        /// Saves a barcode article line directly to the document without a scale sale. Barcodes
        /// without an article are ignored.
        /// </summary>
        public override void CodigoBarrasCapturado(ResultCodigoBarrasDecoder codBarras,int idTarifa) 
        {

            if (codBarras.Articulo != null)
            {
                //nos han puesto un artículo en un código de barras
                //ya tenemos un documento al que añadirlo en caso de que el documento exista
                //de lo contrario se creará
                bool isVentaPorPeso = false;
                decimal unidades = 0;
                decimal peso = 0;
                decimal precio = codBarras.Articulo.Precio;

                // A zero price in the barcode falls back to the article's price for the given
                // tariff at quantity 0.
                if (precio == 0)
                {
                    ModelInfoArticulo modelInfo = new ModelInfoArticulo();
                    PrecioArticulo precioArticulo = modelInfo.GetPrecioArticulo(codBarras.Articulo.IdArticulo, idTarifa);
                    precio = precioArticulo.GetPrecio(0);
                }

                // Units take precedence, then weight, then the encoded amount.
                if (codBarras.Unidades != 0)
                {
                    //la venta es por unidades
                    isVentaPorPeso = false;
                    unidades = codBarras.Unidades;
                }
                else if (codBarras.Peso != 0)
                {
                    // venta por peso
                    if (codBarras.Articulo.TipoVenta == 0)
                    {
                        isVentaPorPeso = true;
                        peso = codBarras.Peso;
                    }
                    else
                    {
                        isVentaPorPeso = false;
                        // A non-weighed article that is encoded by weight takes the weight value
                        // as its unit count.
                        unidades = codBarras.Peso;
                    }
                }
                else //imoporte
                {
                    // An amount barcode becomes one unit priced at that amount, for example one
                    // unit at 3.40 for an amount of 3.40.
                    unidades = 1;
                    precio = codBarras.Importe;
                    isVentaPorPeso = false;
                }

                lineaDocumento = new LineaDocumento();
                lineaDocumento.IsNew = true;
                lineaDocumento.IdArticulo = codBarras.Articulo.IdArticulo;
                lineaDocumento.Descripcion = codBarras.Articulo.Descripcion;
                lineaDocumento.IdUsuario = currentVendedor.IdUsuario;
                lineaDocumento.IdImpuesto = codBarras.Articulo.IdImpuestoVenta;
                lineaDocumento.Descuento = 0.00M;
                lineaDocumento.IsVentaPorPeso = isVentaPorPeso;
                lineaDocumento.Unidades = unidades;
                lineaDocumento.Peso = peso;
                lineaDocumento.PrecioDefecto = precio;
                lineaDocumento.Precio = precio;
                
                lineaDocumento.Tara = 0;

                this.GuardarDocumentoTPV();
               
                // The line is dropped after saving so it cannot be reused by a later scale
                // completion.
                lineaDocumento = null;

            }
        
        }

    }
}
