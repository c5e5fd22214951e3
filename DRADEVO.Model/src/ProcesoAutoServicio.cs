/*
 * Drives a self-service sale on a scale. Selecting an article checks label printing, builds a
 * document line, shows the item on the scale and starts an asynchronous sale. The scale's
 * completion event fills the line with the units or weight actually sold, saves it for the current
 * cash count, and prints the label only if the save worked. lineaDocumento and currentIdPlantilla
 * carry state from selection to completion, so a new selection replaces what a pending sale will
 * use.
 */
using System;
using EPELSA;
using DRADEVO.Entities;
using DRADEVO.Base;
using System.Windows.Media.Imaging;
using DRADEVO.Recursos;


namespace DRADEVO.Model
{
    public class ProcesoAutoServicio : ProcesoVentaBase
    {
        private IModelDocumentoAutoServicio modelDocumento;
        /// <summary>
        /// The line being sold; it is created at selection time and completed in
        /// OnScaleSaleCompleted.
        /// </summary>
        private LineaDocumento lineaDocumento;
        /// <summary>
        /// Label template resolved for the current article; 0 means no label is printed.
        /// </summary>
        private int currentIdPlantilla;
        /// <summary>
        /// Set by GuardarDocumentoAutoServicio, which reports errors instead of throwing, so the
        /// caller knows whether to print.
        /// </summary>
        private bool lineaGuardada;

        public ProcesoAutoServicio(IModelScale modelScale, TipoVenta tipoVenta, IModelArqueo modelArqueo)
            : base(modelScale, tipoVenta, modelArqueo)
        {
            this.modelDocumento = new ModelDocumentoAutoServicio();

            this.Estado = EstadoVenta.AutoServicio;           
        }

        public override void ArticuloSeleccionado(Articulo articulo, PrecioArticulo precio, bool tieneTrazabilidad)
        {
            // Reset first so a previous article's template is never reused.
            this.currentIdPlantilla = 0;
            if (this.TipoVenta.Venta_ImprimirEtiqueta)
            {
                if (!this.ComprobarImpresora(TipoImpresion.EtiquetaLinea))
                {
                    return;
                }

                // With label printing enabled, the sale does not start unless the printer check
                // passes and a template resolves to a nonzero id.
                this.currentIdPlantilla = this.GetPlantillaEtiqueta(articulo.IdPlantillaEtiqueta, this.TipoVenta.Venta_FormatoEtiqueta, articulo.IdArticulo);
                if (this.currentIdPlantilla == 0)
                {
                    this.SendNotificacion(TipoNotificacionVenta.EtiquetaNotConfigured, "");                    
                    return;
                }
            }

            int unidadesVenta = 0;
            // TipoVenta 0 means a weight sale; any other value is a unit sale of 1 unit.
            SaleType saleType = (articulo.TipoVenta == 0) ? SaleType.Weight : SaleType.Unit;
            if (saleType == SaleType.Unit)
            {
                unidadesVenta = 1;
            }
            decimal pesoActual = this.ModelScale.CurrentWeight;
            // Price at the current weight. If it is zero, the item is still shown on the scale,
            // but the method notifies and returns before any sale starts.
            decimal claveWeight = precio.GetPrecio(pesoActual);
            
            this.lineaDocumento = new LineaDocumento();
            this.lineaDocumento.IdArticulo = articulo.IdArticulo;
            this.lineaDocumento.Descripcion = articulo.Descripcion;
            this.lineaDocumento.IdImpuesto = articulo.IdImpuestoVenta;
            this.lineaDocumento.IsVentaPorPeso = (articulo.TipoVenta == 0);
            this.lineaDocumento.Descuento = 0;
            this.lineaDocumento.PrecioDefecto = precio.GetPrecio(pesoActual);
            this.lineaDocumento.Precio = this.lineaDocumento.PrecioDefecto;
            this.lineaDocumento.Tara = articulo.TaraVenta;
            this.lineaDocumento.Merma = articulo.Merma;
            if (saleType == SaleType.Unit)
            {
                this.lineaDocumento.Unidades = 1;
            }
            BitmapImage articuloImage = (articulo != null && articulo.ArticuloImagen != null) ? articulo.ArticuloImagen.BitmapImage : null;
            this.ModelScale.SetItem(this.lineaDocumento.IdArticulo, articuloImage, saleType, this.lineaDocumento.Precio, unidadesVenta, this.lineaDocumento.Descripcion, this.lineaDocumento.Tara);
            if (claveWeight == 0.0m)
            {
                this.SendNotificacion(TipoNotificacionVenta.PriceZero, "");                
                return;
            }

            this.SendNotificacion(TipoNotificacionVenta.HideMessagePopup, "");
            // A weight sale starts only with nonzero weight on the scale; a unit sale always
            // starts. The handler is removed and then added so it stays attached once even after
            // repeated selections.
            if (pesoActual != 0.0m || saleType == SaleType.Unit)
            {
                this.ModelScale.OnSaleCompleted -= new EventHandler<SaleCompletedEventArgs>(this.OnScaleSaleCompleted);
                this.ModelScale.OnSaleCompleted += new EventHandler<SaleCompletedEventArgs>(this.OnScaleSaleCompleted);
                this.ModelScale.ExecuteSaleAsync(0);
            }
        }

        private void OnScaleSaleCompleted(object sender, SaleCompletedEventArgs e)
        {
            // Detached first so each started sale is handled once.
            this.ModelScale.OnSaleCompleted -= new EventHandler<SaleCompletedEventArgs>(this.OnScaleSaleCompleted);
            if (e.SaleResult.Ok)
            {
                // Nonzero units from the scale make this a unit line and clear all weight fields;
                // otherwise it becomes a weight line.
                if (e.SaleResult.Transaction.Units != 0.0m)
                {
                    this.lineaDocumento.IsVentaPorPeso = false;
                    this.lineaDocumento.Peso = 0;
                    this.lineaDocumento.PesoEscurrido = 0;
                    this.lineaDocumento.Tara = 0;                    
                    this.lineaDocumento.Unidades = e.SaleResult.Transaction.Units;
                }
                else
                {
                    this.lineaDocumento.IsVentaPorPeso = true;
                    this.lineaDocumento.Unidades = 0;
                    this.lineaDocumento.Peso = e.SaleResult.Transaction.Weight;
                    this.lineaDocumento.Tara = e.SaleResult.Transaction.Tare;
                    // Merma is a percentage. Example: a weight of 2.000 with Merma 10 gives 2.000
                    // × 0.9 = 1.800 before the scale's rounding.
                    decimal pesoEscurrido = this.lineaDocumento.Peso * (1 - this.lineaDocumento.Merma / 100);
                    this.lineaDocumento.PesoEscurrido = this.ModelScale.RedondearPeso(pesoEscurrido);
                }

                this.lineaDocumento.IdTransaction = e.SaleResult.Transaction.IdTransaction;

                this.lineaGuardada = false;
                this.GuardarDocumentoAutoServicio();
                if (this.lineaGuardada)
                {
                    this.ImprimirEtiqueta(this.lineaDocumento, this.currentIdPlantilla);
                }

                // A numeric tare set for the article is removed after a pause, and then the
                // display is cleared.
                if (this.ModelScale.HayTaraNumericaArticulo)
                {
                    this.ModelScale.DoSleep();
                    this.ModelScale.RemoveNumericTare();
                }
                this.ModelScale.Scale.ClearDisplay();
            }
            else
            {
                string message = this.ModelScale.GetExceptionMessage(e.SaleResult.Error);
                this.SendNotificacion(TipoNotificacionVenta.ScaleException, message);
            }
        }

        private void GuardarDocumentoAutoServicio()
        {
            try
            {
                Guid idArqueo = this.ModelArqueo.CurrentArqueo.IdArqueo;
                this.modelDocumento.GuardarDocumentoAutoServicio(this.lineaDocumento, TipoVenta.Venta_FormatoEtiqueta, idArqueo, ControlConexion.Instance.IsOnLine);
                this.lineaGuardada = true;
            }
            catch (Exception exception)
            {
                // A connection error while online switches to offline and retries. Because
                // IsOnLine is then false, a second failure goes to SendException rather than
                // recursing again.
                if (ControlConexion.Instance.IsOnLine && SqlExceptionHelper.IsConnectionException(exception))
                {
                    ControlConexion.Instance.IsOnLine = false;
                    this.GuardarDocumentoAutoServicio();
                }
                else
                {
                    this.SendException(exception, "");
                }
            }
        }

        /// <summary>
        /// Intentionally does nothing in self-service mode.
        /// </summary>
        public override void VendedorSeleccionado(Usuario vendedor)
        {
        }

        /// <summary>
        /// Only forwards the chosen price to the scale.
        /// </summary>
        public override void PrecioSeleccionado(int precio)
        {
            this.ModelScale.SetPrice(precio);
        }

        /// <summary>
        /// Intentionally does nothing; units come from the scale's sale result.
        /// </summary>
        public override void UnidadesSeleccionadas(int unidades)
        {
        }  
    }
}
