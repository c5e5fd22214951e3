/*
 * Drives a sale on the scale. Choosing an article, price or units prepares a document line and
 * configures the scale. Choosing the seller checks the printers and document locks, then starts
 * the scale sale asynchronously. When the scale reports completion, the line takes the
 * transaction's units or weight, is added to the seller's active document, and the document is
 * finalised and printed as configured. A price or units entered with no article are kept in
 * precioFijado and unidadesFijadas and later become a generic line.
 */
using System;
using System.Windows.Media.Imaging;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using EPELSA;

namespace DRADEVO.Model
{
    public class ProcesoSuper : ProcesoVentaBase
    {
        IModelDocumentoVenta modelDocumento;
        /// <summary>
        /// The line being prepared. It is null until an article is chosen, or until a seller
        /// confirms a price with no article, and it is replaced or cleared after each completed
        /// sale.
        /// </summary>
        LineaDocumento lineaDocumento;
        
        //Variables para almacenar el precio y las unidades hasta que se seleccione el vendedor
        decimal precioFijado = 0;        
        /// <summary>
        /// Starts at 1 so a bare price sells one unit. After a completed sale without a fixed item
        /// it drops to 0, and ClearSeleccionado sets it back to 1.
        /// </summary>
        decimal unidadesFijadas = 1;

        /// <summary>
        /// Set when the sale starts; the completion handler and GuardarDocumentoSuper read it.
        /// </summary>
        Usuario currentVendedor;

        public ProcesoSuper(IModelScale modelScale, TipoVenta tipoVenta, IModelArqueo modelArqueo)
            : base(modelScale, tipoVenta, modelArqueo)
        {
            // Each process owns its own document model and starts in the scale-sale state.
            modelDocumento = new ModelDocumentoVenta();
            this.Estado = EstadoVenta.VentaBalanza;
        }

        /// <summary>
        /// Weight articles get their price from the current scale weight, with price type 0. Unit
        /// articles use GetPrecio(0) with type 1. Weight, units, user and transaction are filled in
        /// later, when the scale reports the sale.
        /// </summary>
        public override void ArticuloSeleccionado(Articulo articulo, PrecioArticulo precio, bool tieneTrazabilidad)
        {
            EPELSA.SaleType saleType = (articulo.TipoVenta == Articulo.TIPOVENTA_PORPESO) ? EPELSA.SaleType.Weight : EPELSA.SaleType.Units;
            decimal precioVenta = 0;
            int tipoPrecio = 0;

            if (saleType == EPELSA.SaleType.Weight)
            {
                decimal peso= ModelScale.CurrentWeight;                 
                precioVenta = precio.GetPrecio(peso);
                tipoPrecio = 0;
            }
            else
            {
                precioVenta = precio.GetPrecio(0);
                tipoPrecio = 1;
            }
            

            lineaDocumento = new Entities.LineaDocumento();
            lineaDocumento.IdArticulo = articulo.IdArticulo;
            lineaDocumento.Descripcion = articulo.Descripcion;
            lineaDocumento.IdImpuesto = articulo.IdImpuestoVenta;
            lineaDocumento.IsVentaPorPeso = (saleType == EPELSA.SaleType.Weight) ? true : false;
            lineaDocumento.Descuento = 0;
            lineaDocumento.PrecioDefecto = precioVenta;
            lineaDocumento.Precio = precioVenta;
            lineaDocumento.Tara = articulo.TaraVenta;
            lineaDocumento.Merma = articulo.Merma;
            
            var bInventory = articulo != null && articulo.ArticuloImagen != null ? articulo.ArticuloImagen.BitmapImage : null;
            ModelScale.SetItem(articulo.IdArticulo, bInventory, saleType, precioVenta, tipoPrecio, articulo.Descripcion, articulo.TaraVenta);
        }

        /// <summary>
        /// Returns without starting a sale when a required printer check fails, when labels are on
        /// but the label format is 0, or when a document is locked for this seller. The seller is
        /// stored only after these checks pass.
        /// </summary>
        public override void VendedorSeleccionado(DRADEVO.Entities.Usuario vendedor)
        {
            if (this.TipoVenta.Total_ImprimirEtiqueta)
            {
                if (!ComprobarImpresora(TipoImpresion.EtiquetaTotal))
                {
                    return;
                }

                if (this.TipoVenta.Total_FormatoEtiqueta == 0)
                {
                    SendNotificacion(TipoNotificacionVenta.EtiquetaNotConfigured, "");
                    return;
                }
            }

            if (this.TipoVenta.Total_ImprimirTiquet)
            {
                if (!ComprobarImpresora(TipoImpresion.Tiquet))
                {
                    return;
                }
            }

            //Si está bloqueado un documento para este cliente o para este usuario no se puede iniciar una nueva venta.
            if (this.IsDocumentoBloqueado(vendedor.IdUsuario, vendedor.HasDocumentLocal)) return;



            currentVendedor = vendedor;

           
            // Example: price 3.50 entered with no article gives an "various articles" line at 3.50
            // with the default tax and unidadesFijadas units, or 1 unit when that is 0. With
            // neither a line nor a price, no sale starts.
            if (lineaDocumento == null && precioFijado != 0)
            {
                lineaDocumento = new Entities.LineaDocumento();

                lineaDocumento.IdArticulo = 0;
                lineaDocumento.Descripcion = Strings.Get("sArticulosVarios");
                lineaDocumento.IdImpuesto = modelDocumento.ValoresDefecto.IdImpuestoDefecto;
                lineaDocumento.IsVentaPorPeso = false;
                lineaDocumento.Descuento = 0;
                lineaDocumento.PrecioDefecto = precioFijado;
                lineaDocumento.Precio = precioFijado;
                lineaDocumento.Unidades = (unidadesFijadas != 0) ? unidadesFijadas : 1;
            }

            if (lineaDocumento != null)
            {
                SendNotificacion(TipoNotificacionVenta.VentaEnCurso, "");

                // Subscribed for each sale. The handler unsubscribes first, so each completion is
                // handled once. The seller's id goes to the scale as the sale's user.
                ModelScale.OnSaleCompleted += this.ModelScale_OnSaleCompleted;
                ModelScale.ExecuteSaleAsync(vendedor.IdUsuario);
            }
        }

        /// <summary>
        /// On failure, PriceZero and WeightZero get their own notices and every other error becomes
        /// ScaleException; the prepared line is left as it was.
        /// </summary>
        void ModelScale_OnSaleCompleted(object sender, SaleCompletedEventArgs e)
        {
            ModelScale.OnSaleCompleted -= this.ModelScale_OnSaleCompleted;

            if (e.SaleResult.Ok)
            {
                // Covers a completion with no prepared line: only units, price and a zero article
                // id are set.
                if (lineaDocumento == null)
                {
                    lineaDocumento = new Entities.LineaDocumento();
                    lineaDocumento.Unidades = unidadesFijadas;
                    lineaDocumento.Precio = precioFijado;
                    lineaDocumento.IdArticulo = 0;

                }

                int idUserCashier =currentVendedor == null ? 0 : currentVendedor.IdUsuario;
                lineaDocumento.IdUsuario = idUserCashier;

                lineaDocumento.IdTransaction = e.SaleResult.Transaction.IdTransaction;

                // The transaction decides the line type. Non-zero Units means a unit sale with
                // weight and tare cleared; otherwise it is a weight sale.
                if (e.SaleResult.Transaction.Units != 0)
                {
                    lineaDocumento.IsVentaPorPeso = false;
                    lineaDocumento.Peso = 0;
                    lineaDocumento.Tara = 0;
                    lineaDocumento.Unidades = e.SaleResult.Transaction.Units;

                    if (e.SaleResult.Transaction.Price < 0)
                    {
                        //Si el precio es negativo son unidades negativos.
                        lineaDocumento.Unidades = lineaDocumento.Unidades * -1;
                    }
                }
                else
                {
                    lineaDocumento.IsVentaPorPeso = true;
                    lineaDocumento.Unidades = 0;
                    lineaDocumento.Peso = e.SaleResult.Transaction.Weight;
                    lineaDocumento.Tara = e.SaleResult.Transaction.Tare;
                    // The drained weight removes Merma percent. Example: Peso 2.000 with Merma 10
                    // gives 2.000 × (1 − 0.10) = 1.800, then the scale rounds it.
                    decimal escurrido = lineaDocumento.Peso * (1 - (lineaDocumento.Merma / 100));
                    lineaDocumento.PesoEscurrido = ModelScale.RedondearPeso(escurrido);

                    // A negative transaction price flips the signs. Example: weight 1.200 at price
                    // −5 gives Peso −1.200 and a negated drained weight.
                    if (e.SaleResult.Transaction.Price < 0)
                    {
                        //Si el precio es negativo son peso negativos.
                        lineaDocumento.Peso = lineaDocumento.Peso * -1;
                        lineaDocumento.PesoEscurrido = lineaDocumento.PesoEscurrido * -1;
                    }
                }

                // The line is saved before printing, because the ticket prints
                // modelDocumento.Documento as GuardarDocumentoSuper left it.
                GuardarDocumentoSuper();

                if (this.TipoVenta.Total_ImprimirEtiqueta)
                {
                    ImprimirEtiqueta(lineaDocumento, this.TipoVenta.Total_FormatoEtiqueta);
                }

                if (this.TipoVenta.Total_ImprimirTiquet)
                {
                    ImprimirTiquet(modelDocumento.Documento);
                }

                // Clears the seller's open-document flags now that the sale is finalised.
                currentVendedor.HasDocumentLocal = false;
                currentVendedor.HasDocument = false;

                

                if (ModelScale.Scale.IsItemFixed)
                {
                
                    //Si se queda el artículo fijado mantenemos el mismo artículo pero para que no tenga IdTransaction
                    //ya que he cobrado esta venta.
                    LineaDocumento newLinea = new LineaDocumento();

                    // Besides the transaction id, the user, weight, tare, drained weight and
                    // discount are also left out, so the fixed article starts the next sale clean.
                    newLinea.IdArticulo = lineaDocumento.IdArticulo;
                    newLinea.Descripcion = lineaDocumento.Descripcion;
                    newLinea.IdImpuesto = lineaDocumento.IdImpuesto;
                    newLinea.IsVentaPorPeso = lineaDocumento.IsVentaPorPeso;
                    newLinea.PrecioDefecto = lineaDocumento.PrecioDefecto;
                    newLinea.Precio = lineaDocumento.Precio;
                    newLinea.Unidades = lineaDocumento.Unidades;
                    newLinea.Merma = lineaDocumento.Merma;

                    lineaDocumento = newLinea;
                }
                else
                {
                    lineaDocumento = null;
                    // Here the units go to 0, not 1. A later bare price still sells one unit
                    // because of the guard in VendedorSeleccionado.
                    unidadesFijadas = 0;
                    precioFijado = 0;

                    if (ModelScale.HayTaraNumericaArticulo)
                    {
                        // Waits using DoSleep before the numeric article tare is removed.
                        ModelScale.DoSleep();

                        ModelScale.RemoveNumericTare();
                    }
                }

                if (modelDocumento != null)
                {
                    SendInformacionTotal(modelDocumento.Documento, 3);
                }
            }
            else
            {
                TypeScaleError typeScaleError = e.SaleResult.Error;
                String message = ModelScale.GetExceptionMessage(e.SaleResult.Error);
                switch (typeScaleError)
                {
                    case TypeScaleError.PriceZero:
                        SendNotificacion(TipoNotificacionVenta.PriceZero, message);
                        break;
                    case TypeScaleError.WeightZero:
                        SendNotificacion(TipoNotificacionVenta.WeightZero, message);
                        break;
                    default:
                        SendNotificacion(TipoNotificacionVenta.ScaleException, message);
                        break;
                }
            }
        }


        /// <summary>
        /// Adds the line for its user, reloads the seller's active document, then sets the ticket
        /// template, entry record, cash count and copies before finalising. A connection error
        /// while online sets the flag offline and runs the whole save again. Any other error, or a
        /// connection error while the flag reads offline, goes to SendException.
        /// </summary>
        private void GuardarDocumentoSuper()
        {
            try
            {
                // The line's IdUsuario, set in the completion handler, selects whose document
                // receives it.
                modelDocumento.AddLineaToDocumentoActivo(lineaDocumento, lineaDocumento.IdUsuario, ControlConexion.Instance.IsOnLine);

                modelDocumento.LoadDocumentoActivo(currentVendedor, ControlConexion.Instance.IsOnLine);

                modelDocumento.Documento.IdPlantilla = TipoVenta.Total_FormatoTiquet;

                if (currentVendedor.RegistroEntradaActivo != null)
                {
                    modelDocumento.Documento.IdRegistroEntrada = currentVendedor.RegistroEntradaActivo.IdRegistroEntrada;
                }
                // The current cash count must exist here; if it is null, the exception reaches the
                // catch below.
                modelDocumento.Documento.IdArqueo = ModelArqueo.CurrentArqueo.IdArqueo;

                //Si se a seleccionado imprimir una etiqueta o tiquet siempre se pondrá 1 cómo encabezado
                if (TipoVenta.Total_ImprimirEtiqueta || TipoVenta.Total_ImprimirTiquet)
                {
                    modelDocumento.Documento.NumCopias = 1;
                }

                modelDocumento.Finalizar();             
            }
            catch (Exception ex)
            {
                if (ControlConexion.Instance.IsOnLine
                    && SqlExceptionHelper.IsConnectionException(ex))
                {
                    ControlConexion.Instance.IsOnLine = false;
                    GuardarDocumentoSuper();
                }
                else
                {
                    SendException(ex, "");
                }
            }
        }


        /// <summary>
        /// The scale receives the raw integer, and the decimal price is stored only if the scale
        /// accepts it. With no line yet, the price waits in precioFijado for VendedorSeleccionado.
        /// </summary>
        public override void PrecioSeleccionado(int precio)
        {
            ResultFunction resultSetPrice = ModelScale.Scale.SetPrice(precio);

            if (resultSetPrice.Ok)
            {
                // Example: 1250 with 2 scale decimals gives 1250 / 10² = 12.50.
                decimal dPrecio = (decimal)precio / (decimal)Math.Pow(10, ModelScale.DecimalesBalanza);

                if (lineaDocumento != null)
                {
                    lineaDocumento.Precio = dPrecio;
                }
                else
                {
                    precioFijado = dPrecio;
                }
            }
        }

        /// <summary>
        /// Any numeric tare is removed before units are set on the scale. On success, a prepared
        /// line becomes a unit sale; with no line, the count waits in unidadesFijadas.
        /// </summary>
        public override void UnidadesSeleccionadas(int unidades)
        {
			if(ModelScale.HayTaraNumericaArticulo||ModelScale.HayTaraNumerica)
			{
				ModelScale.RemoveNumericTare();
				
			}
            ResultFunction resultSetUnits = ModelScale.SetUnits(unidades);

            if (resultSetUnits.Ok)
            {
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
        }

        /// <summary>
        /// Drops the prepared line and restores the starting defaults: price 0, units 1.
        /// </summary>
        public override void ClearSeleccionado()
        {
            base.ClearSeleccionado();
            lineaDocumento = null;
            precioFijado = 0;
            unidadesFijadas = 1;
        }
    }

}
