/*
 * Keeps one sales document in memory and recalculates its amounts as lines are edited. Each line
 * operation changes price, units, discount or selection, reprices the touched lines with
 * CalcularImportesLinea, rebuilds totals and the per-tax breakdown once with
 * CalcularImportesTotal, then writes the document through GuardarDocumento. Every operation works
 * on the shared documento field, so Documento must be assigned before any of them is called.
 * Finalizar stamps date, time and terminal data, runs ModelCalculoDtoRepercutido when the document
 * has a discount, saves, finalizes and updates stock. Most operations report failures through
 * OnNotificacion instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;
using EPELSA;

namespace DRADEVO.Model
{
    public abstract class ModelDocumento : NotifyPropertyClass, IModelDocumento
    {
        /// <summary>
        /// Supplies the currency (its Decimales drive every rounding) and the ImpuestosIncluidos
        /// flag that decides which line amounts are computed and which are derived.
        /// </summary>
        IValoresDefectoDocumento valoresDefecto;
        IDataServiceDocumento dataService;
        IModelCalculoImportes calculoImportes;
        /// <summary>
        /// Null until Documento is assigned; the public operations use it without a null check.
        /// </summary>
        Documento documento;

        public ModelDocumento()
            : base()
        {            
            // Both helpers are created here rather than resolved from Container, so they exist for
            // the model's whole lifetime.
            calculoImportes = new ModelCalculoImportes();
            valoresDefecto = new ValoresDefectoDocumento();
        }
                
        public Documento Documento
        {
            get { return documento; }
            set 
            {
                // Reference comparison: assigning the same instance again raises no events. On a
                // change, OnDocumentoChanged is raised before PropertyChanged.
                if (documento != value)
                {
                    documento = value;
                    SendOnDocumentoChanged();
                    SendPropertyChanged("Documento");
                }
            }
        }
        
        public IValoresDefectoDocumento ValoresDefecto
        {
            get { return valoresDefecto; }
        }
        
        public IModelCalculoImportes CalculoImportes
        {
            get { return calculoImportes; }
        }

        public IDataServiceDocumento DataService
        {
            get
            {
                // Resolved on first access and cached, so later calls reuse the same service
                // instance.
                if (dataService == null)
                    dataService = Container.Instance.Get<IDataServiceDocumento>();
                return dataService;
            }
        }

        /// <summary>
        /// Read from the scale configuration on every access, so one line recalculation can query
        /// it several times. Any exception while resolving IScale or reading its configuration is
        /// swallowed and yields false, which selects Math.Round with AwayFromZero.
        /// </summary>
        private bool IsModeRoundTo5
        {
            get
            {
                bool isModeRoundTo5 = false;
                try
                {
                    IScale scaleDAL = Container.Instance.Get<IScale>();
                    // Only a CurrencyRounding value of exactly 1 enables the RoundTo5 path.
                    isModeRoundTo5 = (scaleDAL.Configuration.CurrencyRounding == 1);
                }
                catch
                { }
                return isModeRoundTo5;
            }
        }

        /// <summary>
        /// Does nothing when ValoresDefecto.Moneda is null, leaving the line's amounts as they
        /// were. Otherwise it rounds units × price to the currency decimals, takes the percentage
        /// discount from that rounded gross, and subtracts. Example with 2 decimals and normal
        /// rounding: 3 units at 1.255 gives 3.765, which becomes 3.77; a 10% discount gives 0.377,
        /// which becomes 0.38; the net is 3.39.
        /// </summary>
        public void CalcularImportesLinea(LineaDocumento linea)
        {
            if (ValoresDefecto.Moneda != null)
            {
                decimal importeLinea = 0.0M;
                decimal descuento = 0.0M;

                if (IsModeRoundTo5)
                    importeLinea = (linea.UnidadesTotal * linea.Precio).RoundTo5(ValoresDefecto.Moneda.Decimales);
                else
                    importeLinea = Math.Round(linea.UnidadesTotal * linea.Precio, ValoresDefecto.Moneda.Decimales, MidpointRounding.AwayFromZero);
                // With a zero discount the rounding is skipped and descuento stays 0, so the
                // subtraction below leaves the gross unchanged.
                if (linea.Descuento != 0)
                {
                    if (IsModeRoundTo5)
                        descuento = (importeLinea * linea.Descuento / 100).RoundTo5(ValoresDefecto.Moneda.Decimales);
                    else
                        descuento = Math.Round(importeLinea * linea.Descuento / 100, ValoresDefecto.Moneda.Decimales, MidpointRounding.AwayFromZero);
                }
                // The net is the difference of two separately rounded values, not a rounding of
                // the exact net.
                importeLinea = importeLinea - descuento;
                int decimales = ValoresDefecto.Moneda.Decimales;
                // With tax-inclusive prices the computed figures are the with-tax amounts and the
                // tax-free ones are derived from them; otherwise the reverse. Both pairs of fields
                // are always filled.
                if (ValoresDefecto.ImpuestosIncluidos)
                {
                    linea.ImporteConImpuestos = importeLinea;
                    linea.DtosLineaConImpuestos = descuento;
                    linea.Importe = calculoImportes.GetImporteSinImpuestos(importeLinea, linea.IdImpuesto, decimales, IsModeRoundTo5);
                    // A zero discount is stored directly as 0 rather than converted through the
                    // tax calculation.
                    if (descuento != 0)                    
                        linea.DtosLinea = calculoImportes.GetImporteSinImpuestos(descuento, linea.IdImpuesto, decimales, IsModeRoundTo5);
                    else                    
                        linea.DtosLinea = 0;
                }
                else
                {
                    linea.Importe = importeLinea;
                    linea.DtosLinea = descuento;
                    linea.ImporteConImpuestos = calculoImportes.GetImporteConImpuestos(importeLinea, linea.IdImpuesto, decimales, IsModeRoundTo5);
                    if (descuento != 0)
                        linea.DtosLineaConImpuestos = calculoImportes.GetImporteConImpuestos(descuento, linea.IdImpuesto, decimales, IsModeRoundTo5);
                    else
                        linea.DtosLineaConImpuestos = 0;
                }
            }
        }

        /// <summary>
        /// Delegates all summing to CalculoImportes, copies the four totals onto the document and
        /// then reconciles its tax rows. Works on the argument, not the field, although every
        /// caller in this class passes the field.
        /// </summary>
        public void CalcularImportesTotal(Documento documento)
        {
            ResultCalculoImportes result = this.CalculoImportes.Calcular(documento, IsModeRoundTo5);
            documento.TotalBruto = result.TotalBruto;
            documento.TotalDescuento = result.TotalDescuento;
            documento.TotalImpuestos = result.TotalCuotas;
            documento.TotalNeto = result.TotalNeto;
            AsignarImpuestosCalculados(documento, result.Impuestos);
        }

        /// <summary>
        /// Reconciles documento.Impuestos with the computed per-type amounts. Rows whose tax type
        /// no longer appears are removed, and rows that were already persisted (not IsNew) also
        /// have their id queued in ImpuestosBorrados. Each computed type then either updates its
        /// existing row in place or gets a new row marked IsNew.
        /// </summary>
        private void AsignarImpuestosCalculados(Documento documento, ImportesPorTipoImpuesto impuestos)
        {
            // Rows are collected first and removed in a second loop because removing from
            // documento.Impuestos inside its own foreach would break the enumeration.
            List<ImpuestoDocumento> aBorrar = new List<ImpuestoDocumento>();

            foreach (ImpuestoDocumento impuesto in documento.Impuestos)
            {
                if (!impuestos.ContainsTipoImpuesto(impuesto.IdTipoImpuesto))
                {
                    if (!impuesto.IsNew)                    
                        documento.ImpuestosBorrados.Add(impuesto.IdImpuestoDocumento);
                    
                    aBorrar.Add(impuesto);
                }
            }
            foreach (ImpuestoDocumento impuesto in aBorrar)
            {               
                documento.Impuestos.Remove(impuesto);
            }

            foreach (ImportePorTipoImpuesto importePorTipoImpuesto in impuestos)
            {
                ImpuestoDocumento impuestoAsignado = documento.GetImpuestoByTipoImpuesto(importePorTipoImpuesto.IdTipoImpuesto);
                // The tax type is absent from the document, so a new row is built from the
                // computed base, quota and percentage and linked back to the document.
                if (impuestoAsignado == null)
                {
                    ImpuestoDocumento impuesto = new ImpuestoDocumento();
                    impuesto.IsNew = true;
                    impuesto.IdDocumento = documento.IdDocumento;
                    impuesto.IdTipoImpuesto = importePorTipoImpuesto.IdTipoImpuesto;
                    impuesto.BaseImponible = importePorTipoImpuesto.Base;
                    impuesto.Importe = importePorTipoImpuesto.Cuota;
                    impuesto.Porcentaje = importePorTipoImpuesto.Porcentaje;
                    impuesto.Documento = documento;                    
                    documento.Impuestos.Add(impuesto);
                }
                else
                {
                    // An existing row keeps its identity and persistence state; only the
                    // percentage, base and quota are overwritten.
                    impuestoAsignado.Porcentaje = importePorTipoImpuesto.Porcentaje;
                    impuestoAsignado.BaseImponible = importePorTipoImpuesto.Base;
                    impuestoAsignado.Importe = importePorTipoImpuesto.Cuota;
                }
            }
        }

        /// <summary>
        /// Only totals are recomputed, because the percentage applies to the whole document and
        /// line amounts do not change. There is no try/catch here, so exceptions reach the caller.
        /// </summary>
        public void CambiarDescuentoTotal(decimal descuento)
        {
            documento.PorcentajeDescuento = descuento;
            CalcularImportesTotal(documento);
            GuardarDocumento();
        }
        
        /// <summary>
        /// Reprices every line with a nonzero IdArticulo from the new tariff. GetPrecio receives
        /// the line's total units, so the chosen price can depend on quantity. Lines with
        /// IdArticulo 0 keep their price. Exceptions propagate because there is no try/catch.
        /// </summary>
        public void CambiarTarifa(Tarifa tarifa)
        {
            IDataServiceArticulo dataService = Container.Instance.Get<IDataServiceArticulo>();
            foreach (LineaDocumento linea in documento.Lineas)
            {
                if (linea.IdArticulo != 0)
                {
                    PrecioArticulo precioArticulo = dataService.GetPrecioArticulo(linea.IdArticulo, tarifa.IdTarifa);
                    linea.Precio = precioArticulo.GetPrecio(linea.UnidadesTotal);
                    CalcularImportesLinea(linea);
                }
            }
            CalcularImportesTotal(documento);
            GuardarDocumento();
        }        

        /// <summary>
        /// The selected-line operations share this pattern: change each selected line, recompute
        /// it, recompute totals once, save. Any exception becomes an ErrorAccesoDatos notification
        /// and is not rethrown, and lines changed before the failure keep their new values.
        /// </summary>
        public void CambiarPrecioLineasSeleccionadas(decimal nuevoPrecio)
        {
            try
            {
                foreach (LineaDocumento linea in documento.Lineas)
                {
                    if (linea.IsSelected)
                    {
                        linea.Precio = nuevoPrecio;
                        CalcularImportesLinea(linea);
                    }
                }

                CalcularImportesTotal(documento);
                GuardarDocumento();
            }
            catch (Exception ex)
            {
                SendNotificacion(TipoNotificacionVenta.ErrorAccesoDatos, ex.Message);
            }
        }

        public void CambiarUnidadesLineasSeleccionadas(decimal unidades)
        {
            try
            {
                foreach (LineaDocumento linea in documento.Lineas)
                {
                    if (linea.IsSelected)
                    {
                        linea.Unidades = unidades;
                        // Setting units by hand also clears the line's IsVentaPorPeso flag.
                        linea.IsVentaPorPeso = false;
                        CalcularImportesLinea(linea);
                    }
                }

                CalcularImportesTotal(documento);
                GuardarDocumento();
            }
            catch (Exception ex)
            {
                SendNotificacion(TipoNotificacionVenta.ErrorAccesoDatos, ex.Message);
            }
        }

        public void CambiarDescuentoLineasSeleccionadas(decimal descuento)
        {
            try
            {
                foreach (LineaDocumento linea in documento.Lineas)
                {
                    if (linea.IsSelected)
                    {
                        linea.Descuento = descuento;
                        CalcularImportesLinea(linea);
                    }
                }

                CalcularImportesTotal(documento);
                GuardarDocumento();
            }
            catch (Exception ex)
            {
                SendNotificacion(TipoNotificacionVenta.ErrorAccesoDatos, ex.Message);
            }
        }

        /// <summary>
        /// A zero price makes the gross 0, so the line amount and its discount both become 0 after
        /// recalculation when a currency is configured.
        /// </summary>
        public void InvitarLineasSeleccionadas()
        {
            try
            {
                foreach (LineaDocumento linea in documento.Lineas)
                {
                    if (linea.IsSelected)
                    {
                        linea.Precio = 0.0M;
                        CalcularImportesLinea(linea);
                    }
                }

                CalcularImportesTotal(documento);
                GuardarDocumento();
            }
            catch (Exception ex)
            {
                SendNotificacion(TipoNotificacionVenta.ErrorAccesoDatos, ex.Message);
            }
        }

        /// <summary>
        /// Returns the first line whose IdLineaAbono equals the given id, or null if none does.
        /// </summary>
        private LineaDocumento GetLineaAbono(int idLineaDocumento)
        {
            foreach (LineaDocumento linea in documento.Lineas)
            {
                if (linea.IdLineaAbono == idLineaDocumento)
                    return linea;
            }
            return null;
        }

        private LineaDocumento GetLinea(int idLineaDocumento)
        {
            foreach (LineaDocumento linea in documento.Lineas)
            {
                if (linea.IdLineaDocumento == idLineaDocumento)
                    return linea;
            }
            return null;
        }

        /// <summary>
        /// IdLineaAbono links credits. -1 marks a line that has been credited (set in
        /// AbonarLineasSeleccionadas), a positive value is the id of the line being credited, and 0
        /// means neither. Deleting a credited line also deletes its linked line. Deleting a line
        /// whose IdLineaAbono is positive resets that referenced line to 0, so it can be credited
        /// again.
        /// </summary>
        public void BorrarLineasSeleccionadas()
        {
            try
            {
                // The selection is materialized with ToList so that lines can later be removed
                // from documento.Lineas while this list is iterated.
                IList<LineaDocumento> lineasSeleccionadas = documento.Lineas.Where<LineaDocumento>(l => l.IsSelected).ToList();
                IList<LineaDocumento> lineasAbono = new List<LineaDocumento>();
                foreach (LineaDocumento linea in lineasSeleccionadas)
                {
                    if (linea.IdLineaAbono == -1)
                    {
                        LineaDocumento lineaAbono = GetLineaAbono(linea.IdLineaDocumento);
                        if (lineaAbono != null)
                            lineasAbono.Add(lineaAbono);
                    }
                    else if (linea.IdLineaAbono > 0)
                    {
                        LineaDocumento lineaAbonada = GetLinea(linea.IdLineaAbono);
                        if (lineaAbonada != null)
                            lineaAbonada.IdLineaAbono = 0;
                    }

                }
                // Linked lines are appended after the scan, so they are removed in the same pass
                // as the user's selection.
                foreach (LineaDocumento linea in lineasAbono)
                {
                    lineasSeleccionadas.Add(linea);
                }

                foreach (LineaDocumento linea in lineasSeleccionadas)
                {                    
                    documento.Lineas.Remove(linea);
                    // Only lines with a nonzero IdLineaDocumento are queued in LineasBorradas;
                    // lines with id 0 are just dropped from the collection.
                    if (linea.IdLineaDocumento != 0)
                        documento.LineasBorradas.Add(linea.IdLineaDocumento);
                }               

                CalcularImportesTotal(documento);
                GuardarDocumento();
            }
            catch (Exception ex)
            {
                SendNotificacion(TipoNotificacionVenta.ErrorAccesoDatos, ex.Message);
            }
        }

        /// <summary>
        /// Works all-or-nothing. If any selected line already has a nonzero IdLineaAbono, it
        /// returns false before changing anything. Otherwise it marks each selected line -1 and
        /// appends the line built by CreateLineaAbono. It also returns false, after notifying, when
        /// an exception occurs.
        /// </summary>
        public bool AbonarLineasSeleccionadas()
        {
            try
            {
                IList<LineaDocumento> lineasSeleccionadas = documento.Lineas.Where<LineaDocumento>(l => l.IsSelected).ToList();
                foreach (LineaDocumento lineaSeleccionada in lineasSeleccionadas)
                {
                    if (lineaSeleccionada.IdLineaAbono != 0)
                        return false;
                }


                foreach (LineaDocumento lineaOriginal in lineasSeleccionadas)
                {                    
                    lineaOriginal.IdLineaAbono = -1;
                    LineaDocumento lineaAbono = lineaOriginal.CreateLineaAbono();
                    // New lines go into documento.Lineas while the loop iterates the separate
                    // snapshot list, so the enumeration is not disturbed.
                    Documento.Lineas.Add(lineaAbono);
                }

                CalcularImportesTotal(documento);
                GuardarDocumento();
                return true;
            }
            catch (Exception ex)
            {
                SendNotificacion(TipoNotificacionVenta.ErrorAccesoDatos, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Passes IsLoadedOnLine as the second argument, so the data service is told where the
        /// document was loaded from.
        /// </summary>
        public void GuardarDocumento()
        {
            this.DataService.UpdateDocumento(documento, documento.IsLoadedOnLine);
        }

        /// <summary>
        /// Order matters: stamping and the discount distribution must happen before the save, and
        /// stock is updated only when both the save and FinalizarDocumento return without throwing.
        /// If either throws, the remaining steps are skipped and a notification is sent.
        /// </summary>
        public void Finalizar()
        {
            try
            {
                documento.Fecha = DateTime.Today;
                documento.Hora = HelperHora.TimeToIdHora(DateTime.Now);
                documento.NumeroTerminal = valoresDefecto.Terminal.Numero;
                documento.IdSeccion = valoresDefecto.Terminal.IdSeccion;
                documento.IdBalanza = valoresDefecto.Terminal.IdBalanza;
                documento.IsSincronizado = false;
                // IsLocal is set only for network clients working on a document not loaded online;
                // in all other cases it keeps its current value.
                if (ControlConexion.Instance.IsClienteRed && !documento.IsLoadedOnLine)
                    documento.IsLocal = true; 

                if (documento.HayDescuento)
                {
                    ModelCalculoDtoRepercutido calculoDtoRepercutido = new ModelCalculoDtoRepercutido();
                    calculoDtoRepercutido.Calcular(documento);
                }
                
                GuardarDocumento();
                this.DataService.FinalizarDocumento(documento, documento.IsLoadedOnLine);
                ActualizarStockArticulos(documento);
            }
            catch (Exception ex)
            {
                SendNotificacion(TipoNotificacionVenta.ErrorAccesoDatos, ex.Message);
            }
        }

        /// <summary>
        /// Encodes a time as hour × 100 + minute; for example, 14:05 gives 1405.
        /// </summary>
        protected int TimeToHora(DateTime hora)
        {
            return hora.Hour * 100 + hora.Minute;
        }

        /// <summary>
        /// Skips null documents. Because &amp;&amp; binds tighter than ||, it also skips
        /// training-mode documents unless HasModeTrainingStock is set. Units are summed per article
        /// id; for example, two lines of article 7 with 1.5 and 2 units send 7 → 3.5. Lines with
        /// IdArticulo 0 are summed under key 0 as well.
        /// </summary>
        protected void ActualizarStockArticulos(Documento documento)
        {
            if (documento == null || documento.ModoTraining && !HelperConfigManager.HasModeTrainingStock)
                return;

            Dictionary<int, decimal> diccionario = new Dictionary<int, decimal>();
            foreach (LineaDocumento linea in documento.Lineas)
            {
                if (!diccionario.ContainsKey(linea.IdArticulo))
                    diccionario.Add(linea.IdArticulo, 0.0M);
                diccionario[linea.IdArticulo] += linea.UnidadesTotal;
            }

            IDataServiceStock dataServiceStock = Container.Instance.Get<IDataServiceStock>();
            dataServiceStock.ActualizarUnidadesVendidas(diccionario);
        }

        public event NotificacionVentaEventHandler OnNotificacion;
        /// <summary>
        /// No-op when nothing is subscribed to OnNotificacion.
        /// </summary>
        private void SendNotificacion(TipoNotificacionVenta tipo, string message)
        {
            if (OnNotificacion != null)
            {
                OnNotificacion(this, new NotificacionVentaEventArgs(tipo, message));
            }
        }

        public event EventHandler OnDocumentoChanged;
        private void SendOnDocumentoChanged()
        {
            if (OnDocumentoChanged != null)
            {
                OnDocumentoChanged(this, new EventArgs());
            }
        }

    }
}
