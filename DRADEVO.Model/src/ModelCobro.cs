/*
 * Manages the payment lines of a sale document. InicializarCobro loads the available payment
 * methods and the document's lines, reduces the lines to one covering TotalNeto, resolves their
 * currencies and selects the last line. Later calls change the selected line's method, currency or
 * amount. Each keeps the pending amount (TotalNeto minus what the lines cover after overpayment)
 * balanced by adding a default line, recording change, or reverting. Every line holds an amount in
 * its own currency (Importe) and one in the document's currency (ImporteEnMonedaDocumento),
 * converted through ModelCambioMoneda, and the selection decides which currency pieces are loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    /// <summary>
    /// Clase que se encarga de gestionar las operaciones relacionadas con el cobro en una venta.
    /// </summary>
    public class ModelCobro : NotifyPropertyClass, IModelCobro
    {
        #region Campos
        /// <summary>
        /// Holds the document being charged; every calculation reads and writes its Documento
        /// directly.
        /// </summary>
        private ModelDocumentoVenta modelDocumento;
        /// <summary>
        /// Used for every conversion between the document currency and a line currency, and for
        /// exchange rate factors.
        /// </summary>
        private ModelCambioMoneda cambioMoneda;
        private SourceMediosPagoDisponibles mediosPagoDisponibles;
        /// <summary>
        /// Selectable view of the payment lines; its Current line is what the Cambiar methods,
        /// SetImporteSinConfirmar and ImporteChanged act on.
        /// </summary>
        private SourceMediosPagoDocumento mediosPagoDocumento;
        /// <summary>
        /// Holds the pieces of the selected line's currency, which are reloaded only when that
        /// currency changes.
        /// </summary>
        private SourcePiezasMoneda piezasMoneda;
        #endregion

        #region Constructores
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="modelDocumento">Documento que se esta situando en una venta.</param>
        public ModelCobro(ModelDocumentoVenta modelDocumento)
        {
            this.modelDocumento = modelDocumento;
            mediosPagoDisponibles = new SourceMediosPagoDisponibles();
            mediosPagoDocumento = new SourceMediosPagoDocumento();
            // This handler keeps the available method list pointed at the selected line's method;
            // InicializarCobro adds a second handler for currency pieces.
            mediosPagoDocumento.CurrentChanged += mediosPagoDocumento_CurrentChanged;
            cambioMoneda = new ModelCambioMoneda();
            piezasMoneda = new SourcePiezasMoneda();
        }
        #endregion

        #region Propiedades
        /// <summary>
        /// Obtiene la lista de medios de pago de venta disponibles.
        /// </summary>
        public SourceMediosPagoDisponibles MediosPagoDisponibles
        {
            get { return mediosPagoDisponibles; }
        }

        /// <summary>
        /// Obtiene o establece la lista de lineas de medio de pago que estan situadas en la venta.
        /// </summary>
        public SourceMediosPagoDocumento MediosPagoDocumento
        {
            get { return mediosPagoDocumento; }
            set
            {
                mediosPagoDocumento = value;
                SendPropertyChanged("MediosPagoDocumento");
            }
        }

        /// <summary>
        /// Obtiene o establece el fuente que contiene las posibles piezas de una moneda que pueden ser utilizadas al introducir un medio de pago.
        /// </summary>
        public SourcePiezasMoneda PiezasMoneda
        {
            get { return piezasMoneda; }
            set
            {
                piezasMoneda = value;
                SendPropertyChanged("PiezasMoneda");
            }
        }

        /// <summary>
        /// Obtiene el documento que se esta situando en una venta.
        /// </summary>
        private Documento CurrentDocumento
        {
            get { return modelDocumento.Documento; }
        }

        /// <summary>
        /// Obtiene o establece la linea de medio de pago que esta seleccionada en la vista de la venta.
        /// </summary>
        public MedioPagoDocumento CurrentLineaMedioPago
        {
            // Null when nothing is selected or when Current is not a MedioPagoDocumento, because
            // of the as cast.
            get { return MediosPagoDocumento.Current as MedioPagoDocumento; }
            set { MediosPagoDocumento.Current = value; }
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Inicializa el modelo de cobro con los datos del documento que se esta situando en la venta.
        /// </summary>
        public void InicializarCobro()
        {
            // Without a document there is nothing to load, so the model stays as the constructor
            // left it.
            if (modelDocumento.Documento == null)
            {
                return;
            }
            // The order matters: available methods are loaded first because default lines and the
            // method lookup per line read them. Amounts are normalized before the last line is
            // selected, and pieces are loaded for that final selection.
            MediosPagoDisponibles.Load();
            MediosPagoDocumento.SetValues(modelDocumento.Documento.MediosPago);
            MediosPagoDocumento.CurrentChanged += MediosPagoDocumento_CurrentChanged;
            
            InicializarMediosPago();
            AsignarMonedaYMedioPagoALineasMedioPagoDoc();
            AsignarMonedaCambio();

            MediosPagoDocumento.MoveCurrentToLast();

            LoadPiezasMonedaCurrentMedioPago();
        }

        /// <summary>
        /// There are three cases by line count. No lines gets a default line for TotalNeto; one
        /// line is reset to cover TotalNeto; several keep only the first, reset the same way.
        /// Change is cleared in every case.
        /// </summary>
        private void InicializarMediosPago()
        {
            if (modelDocumento.Documento.MediosPago.Count == 0)
            {
                AddMedioPagoPorDefecto(modelDocumento.Documento.TotalNeto);
                ClearCambio();
            }
            else if (modelDocumento.Documento.MediosPago.Count == 1)
            {
                MedioPagoDocumento medioPago = modelDocumento.Documento.MediosPago[0];
                medioPago.ImporteEnMonedaDocumento = modelDocumento.Documento.TotalNeto;
                // Importe is recomputed in the line's own currency from the document-currency
                // amount, so both figures stay consistent for a foreign-currency line.
                medioPago.Importe = cambioMoneda.GetImporteEnOtraMoneda(medioPago.ImporteEnMonedaDocumento, modelDocumento.Documento.IdMoneda, medioPago.IdMoneda);
                ClearCambio();
            }
            else if (modelDocumento.Documento.MediosPago.Count > 1)
            {
                List<MedioPagoDocumento> mediosPagoBorrados = new List<MedioPagoDocumento>();
                // Starts at index 1 so the first line survives; lines are collected first so
                // MediosPago is not altered while it is being iterated.
                for (int i = 1; i < modelDocumento.Documento.MediosPago.Count; i++)
                {
                    mediosPagoBorrados.Add(modelDocumento.Documento.MediosPago[i]);
                }
                foreach (MedioPagoDocumento mpd in mediosPagoBorrados)
                {
                    modelDocumento.Documento.MediosPago.Remove(mpd);
                    // A line with IdMedioPagoDocumento 0 has no stored id, so only nonzero ids are
                    // recorded in MediosPagoBorrados.
                    if (mpd.IdMedioPagoDocumento != 0)
                    {
                        modelDocumento.Documento.MediosPagoBorrados.Add(mpd.IdMedioPagoDocumento);
                    }
                }
                MedioPagoDocumento medioPago = modelDocumento.Documento.MediosPago[0];
                medioPago.ImporteEnMonedaDocumento = modelDocumento.Documento.TotalNeto;
                medioPago.Importe = cambioMoneda.GetImporteEnOtraMoneda(medioPago.ImporteEnMonedaDocumento, modelDocumento.Documento.IdMoneda, medioPago.IdMoneda);
                ClearCambio();
            }
        }
        

        /// <summary>
        /// Removes each line whose IdMedioPagoDocumento is 0; they are gathered first so the
        /// foreach never runs over a collection that is changing.
        /// </summary>
        public void DeleteMediosPagoVirtuales()
        {
            List<MedioPagoDocumento> medios = new List<MedioPagoDocumento>();
            foreach (MedioPagoDocumento medio in modelDocumento.Documento.MediosPago)
            {
                if (medio.IdMedioPagoDocumento == 0)
                {
                    medios.Add(medio);
                }
            }

            foreach (MedioPagoDocumento medio in medios)
            {
                modelDocumento.Documento.MediosPago.Remove(medio);
            }
        }
        

        /// <summary>
        /// Funcion que se ejecuta cuando cambias la linea de medio de pago actual.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediosPagoDocumento_CurrentChanged(object sender, EventArgs e)
        {
            LoadPiezasMonedaCurrentMedioPago();
        }

        /// <summary>
        /// Crea el medio de pago por defecto.
        /// </summary>
        /// <param name="importe">Importe a cubrir por el medio de pago.</param>
        private void AddMedioPagoPorDefecto(decimal importe)
        {
            MedioPagoDocumento medioPagoDoc = new MedioPagoDocumento();
            medioPagoDoc.IdDocumento = modelDocumento.Documento.IdDocumento;
            medioPagoDoc.MedioPago = MediosPagoDisponibles.MedioPagoDefecto;
            medioPagoDoc.IdMedioPago = MediosPagoDisponibles.MedioPagoDefecto.IdMedioPago;
            medioPagoDoc.IdMoneda = modelDocumento.Documento.Moneda.IdMoneda;
            medioPagoDoc.Moneda = modelDocumento.Documento.Moneda;
            medioPagoDoc.ImporteEnMonedaDocumento = importe;
            medioPagoDoc.SobrePago = 0m;
            medioPagoDoc.IdMonedaSobrePago = medioPagoDoc.IdMoneda;
            medioPagoDoc.Importe = importe;
            medioPagoDoc.IsNew = true;
            MediosPagoDocumento.Add(medioPagoDoc);
            MediosPagoDocumento.Current = medioPagoDoc;
        }

        /// <summary>
        /// A nonzero gap, positive or negative, is absorbed by the last unlocked line, or by a new
        /// default line when none is unlocked; for example, with a total of 100 and lines covering
        /// 70, the last unlocked line grows by 30.
        /// </summary>
        private void SincronizarMediosPagoConImporteTotal()
        {
            decimal importePendiente = modelDocumento.Documento.TotalNeto - GetImporteCubiertoPorMediosPago();
            if (importePendiente != 0)
            {
                MedioPagoDocumento lineaMedioPago = GetUltimaLineaMedioPagoNoBloqueada();
                if (lineaMedioPago == null)
                {
                    AddMedioPagoPorDefecto(importePendiente);
                }
                else
                {
                    // The gap is added in document currency, then the line's own-currency Importe
                    // is recomputed and its overpayment dropped.
                    lineaMedioPago.ImporteEnMonedaDocumento = importePendiente + lineaMedioPago.ImporteEnMonedaDocumento;
                    lineaMedioPago.Importe = cambioMoneda.GetImporteEnOtraMoneda(lineaMedioPago.ImporteEnMonedaDocumento, modelDocumento.Documento.IdMoneda, lineaMedioPago.IdMoneda);
                    lineaMedioPago.SobrePago = 0m;
                }
            }
        }

        /// <summary>
        /// Elimina una linea de medio de pago del documento.
        /// </summary>
        /// <param name="medioPago">Linea de medio de pago.</param>
        public void BorrarLinea(MedioPagoDocumento medioPago)
        {
            // Locked lines cannot be deleted; the exception carries the reason type.
            if (medioPago.IsBloqueado)
            {
                throw new ExceptionDocumento(TipoExceptionDocumento.LineaMedioPagoBloqueda);
            }
            int numero = GetNumeroLineasNoBloqueadas();

            // The only line, or the only unlocked one, is kept and set to cover whatever is
            // pending; for example, with a total of 100, a locked line of 50 and this line at 40,
            // the pending 10 makes it 50.
            if (CurrentDocumento.MediosPago.Count == 1 || numero == 1)
            {
                medioPago.SobrePago = 0;
                medioPago.ImporteEnMonedaDocumento = (CurrentDocumento.TotalNeto - GetImporteCubiertoPorMediosPago()) + medioPago.ImporteEnMonedaDocumento; 
                medioPago.Importe = cambioMoneda.GetImporteEnOtraMoneda(medioPago.ImporteEnMonedaDocumento, CurrentDocumento.IdMoneda, medioPago.IdMoneda);
                ClearCambio();
            }
            else
            {
                // The last unlocked line then absorbs TotalNeto minus the covered amount,
                // converted to its own currency, and change is cleared.
                MediosPagoDocumento.Remove(medioPago);
                MedioPagoDocumento mpd = GetUltimaLineaMedioPagoNoBloqueada();
                mpd.ImporteEnMonedaDocumento = (CurrentDocumento.TotalNeto - GetImporteCubiertoPorMediosPago()) + mpd.ImporteEnMonedaDocumento; 
                mpd.Importe = cambioMoneda.GetImporteEnOtraMoneda(mpd.ImporteEnMonedaDocumento, CurrentDocumento.IdMoneda, mpd.IdMoneda);
                ClearCambio();
            }
        }

        /// <summary>
        /// Carga las piezas de la moneda actual del medio de pago actual.
        /// </summary>
        public void LoadPiezasMonedaCurrentMedioPago()
        {
            // Pieces load only when the selected line's currency differs from the loaded one, so
            // moving between lines of the same currency skips the load.
            MedioPagoDocumento medioPago = MediosPagoDocumento.Current as MedioPagoDocumento;
            if (medioPago != null)
            {
                if (PiezasMoneda.CurrentMoneda != medioPago.IdMoneda)
                {
                    PiezasMoneda.CurrentMoneda = medioPago.IdMoneda;
                    PiezasMoneda.Load(medioPago.IdMoneda);
                }
            }
        }

        /// <summary>
        /// Cambia el medio de pago de la linea actual del medio de pago.
        /// </summary>
        /// <param name="medioPago">Medio de pago.</param>
        /// <returns></returns>
        public bool CambiarMedioPago(MedioPago medioPago)
        {
            // Returns false, changing nothing, when no line is selected or the selected line is
            // locked.
            if (CurrentLineaMedioPago == null || CurrentLineaMedioPago.IsBloqueado)
            {
                return false;
            }
            CurrentLineaMedioPago.IdMedioPago = medioPago.IdMedioPago;
            CurrentLineaMedioPago.MedioPago = medioPago;
            // A method that does not accept change cannot keep an overpayment, so both the
            // overpayment and the document's change are reset.
            if (!CurrentLineaMedioPago.MedioPago.AdmiteCambio && CurrentLineaMedioPago.SobrePago != 0)
            {
                CurrentLineaMedioPago.SobrePago = 0;
                ClearCambio();
            }

            return true;
        }

        /// <summary>
        /// Cambia la moneda de la linea de medio de pago actual.
        /// </summary>
        /// <param name="moneda">Moneda.</param>
        public void CambiarMonedaCurrentMedioPago(Moneda moneda)
        {
            // Pieces are refreshed because the selected line's currency may now differ.
            if (CurrentLineaMedioPago != null)
            {
                CambiarMoneda(CurrentLineaMedioPago, moneda);
                LoadPiezasMonedaCurrentMedioPago();
            }
        }

        /// <summary>
        /// Cambia la moneda de la linea de medio de pago que se pasa como parametro.
        /// </summary>
        /// <param name="lineaMedioPago">Linea de medio de pago.</param>
        /// <param name="moneda">Moneda.</param>
        public void CambiarMoneda(MedioPagoDocumento lineaMedioPago, Moneda moneda)
        {
            // Does nothing for a null line, an unchanged currency or a locked line.
            // ImporteEnMonedaDocumento stays fixed, and only Importe and Cotizacion follow the new
            // currency.
            if (lineaMedioPago != null && lineaMedioPago.IdMoneda != moneda.IdMoneda && !lineaMedioPago.IsBloqueado)
            {
                lineaMedioPago.IdMoneda = moneda.IdMoneda;
                lineaMedioPago.Moneda = moneda;
                if (moneda.IdMoneda == CurrentDocumento.IdMoneda)
                {
                    lineaMedioPago.Importe = lineaMedioPago.ImporteEnMonedaDocumento;
                    lineaMedioPago.Cotizacion = 1.0m;
                }
                else
                {
                    lineaMedioPago.Importe = cambioMoneda.GetImporteEnOtraMoneda(lineaMedioPago.ImporteEnMonedaDocumento, CurrentDocumento.IdMoneda, moneda.IdMoneda);
                    lineaMedioPago.Cotizacion = cambioMoneda.GetCotizacion(moneda.IdMoneda).Factor;
                }
                // When several lines share one non-document currency, separately converted amounts
                // may not sum to the converted total, so they are nudged by rounding units.
                if (CurrentDocumento.MediosPago.Count > 1 && AreTodosLosMediosPagoEnUnaMonedaSecundaria())
                {
                    ReajustarImportesEnMonedaSecundaria();
                }
            }
        }
        

        /// <summary>
        /// Devuelve un booelano que indica si todas las lineas de medio de pago estan situadas en moneda secundaria.
        /// </summary>
        /// <returns>True si todas las lineas no estan en la moneda del documento.</returns>
        public bool AreTodosLosMediosPagoEnUnaMonedaSecundaria()
        {
            // False for no lines, for lines in different currencies, or when the shared currency
            // is the document's; for example, two lines in currency 2 on a document in currency 1
            // give true.
            if (CurrentDocumento.MediosPago.Count == 0)
            {
                return false;
            }
            int idMonedaMedioPago = CurrentDocumento.MediosPago[0].IdMoneda;
            foreach (MedioPagoDocumento mpd in CurrentDocumento.MediosPago)
            {
                if (mpd.IdMoneda != idMonedaMedioPago)
                {
                    return false;
                }
            }
            if (idMonedaMedioPago == CurrentDocumento.IdMoneda)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Spreads the difference between the converted TotalNeto and the sum of Importe over the
        /// unlocked lines, one smallest unit at a time, going from the last line backwards.
        /// </summary>
        private void ReajustarImportesEnMonedaSecundaria()
        {
            int numero = GetNumeroLineasNoBloqueadas();
            // With every line locked nothing can take the difference, so the method returns early.
            if (numero == 0)
            {
                return;
            }


            int idMoneda = CurrentDocumento.MediosPago[0].IdMoneda;

            decimal total = cambioMoneda.GetImporteEnOtraMoneda(CurrentDocumento.TotalNeto, CurrentDocumento.IdMoneda, idMoneda);
            decimal cubierto = CurrentDocumento.MediosPago.Sum(m => m.Importe);
            decimal result = total - cubierto;
            // This is one unit of the line currency's last decimal: Decimales 2 gives 0.01. It is
            // negated when the lines cover too much.
            decimal aumento = (Decimal)(1.0 / Math.Pow(10, CurrentDocumento.MediosPago[0].Moneda.Decimales));
            if (result < 0)
            {
                aumento = -aumento;
            }
            decimal dif = 0;
            // For example, a total of 50.00 with lines of 24.99 and 24.99 gives a result of 0.02,
            // so the last unlocked line gets 0.01 and the one before it another 0.01.
            while (dif != result)
            {
                for (int i = (CurrentDocumento.MediosPago.Count - 1); i >= 0; i--)
                {
                    if (!CurrentDocumento.MediosPago[i].IsBloqueado)
                    {
                        CurrentDocumento.MediosPago[i].Importe = CurrentDocumento.MediosPago[i].Importe + aumento;
                        dif = dif + aumento;
                        if (dif == result)
                        {
                            break;
                        }
                    }
                }
            }   
        }

        /// <summary>
        /// A selected line is required. A shortfall is covered by a new default line, while an
        /// excess is left unchanged.
        /// </summary>
        public void CambiarImporte(decimal importe)
        {
            CurrentLineaMedioPago.Importe = importe;
            CurrentLineaMedioPago.ImporteEnMonedaDocumento = cambioMoneda.GetImporteEnOtraMoneda(importe, CurrentLineaMedioPago.IdMoneda, CurrentDocumento.IdMoneda);
            decimal importePendiente = modelDocumento.Documento.TotalNeto - GetImporteCubiertoPorMediosPago();
            if (importePendiente > 0)
            {
                AddMedioPagoPorDefecto(importePendiente);
            }
        }

        /// <summary>
        /// The prior Importe is saved in OldImporte so ImporteChanged can restore it. The full
        /// rebalance runs at once only when the lines already cover the total, and the focus event
        /// is raised whenever a line is selected.
        /// </summary>
        public void SetImporteSinConfirmar(decimal importe)
        {
            if (CurrentLineaMedioPago != null)
            {
                CurrentLineaMedioPago.OldImporte = CurrentLineaMedioPago.Importe;
                CurrentLineaMedioPago.Importe = importe;
                CurrentLineaMedioPago.ImporteEnMonedaDocumento = cambioMoneda.GetImporteEnOtraMoneda(importe, CurrentLineaMedioPago.IdMoneda, CurrentDocumento.IdMoneda);
                decimal importePendiente = modelDocumento.Documento.TotalNeto - GetImporteCubiertoPorMediosPago();
                if (importePendiente <= 0)
                {
                    ImporteChanged();
                }
                SendFijarFocoEntrada();
            }
        }

        /// <summary>
        /// Cambia el valor del importe de la linea de medio de pago actual.
        /// </summary>
        /// <returns></returns>
        public bool ImporteChanged()
        {
            // Returns true when the gap was filled by a new line or recorded as change. Returns
            // false when an overpayment was rejected or nothing was pending.
            bool result = false;
            decimal oldimporte = CurrentLineaMedioPago.OldImporte;

            // Overpayments are zeroed and document-currency amounts are recomputed from Importe
            // first, so the pending figure reflects the raw amounts.
            foreach (MedioPagoDocumento medio in modelDocumento.Documento.MediosPago)
            {
                medio.SobrePago = 0;
                medio.ImporteEnMonedaDocumento = cambioMoneda.GetImporteEnOtraMoneda(medio.Importe, medio.IdMoneda, CurrentDocumento.IdMoneda);
            }

            decimal importePendiente = modelDocumento.Documento.TotalNeto - GetImporteCubiertoPorMediosPago();
            if (importePendiente > 0)
            {
                // The new line becomes Current, so the following SobrePago reset applies to it.
                AddMedioPagoPorDefecto(importePendiente);
                CurrentLineaMedioPago.SobrePago = 0m;
                ClearCambio();
                result = true;
            }
            else if (importePendiente < 0)
            {
                // For example, with a total of 100 and a line of 120, the pending -20 becomes both
                // that line's overpayment and the document's change, bringing the covered amount
                // back to 100.
                if (CurrentLineaMedioPago.MedioPago.AdmiteCambio)
                {
                    CurrentLineaMedioPago.SobrePago = -importePendiente; 
                    FijarCambio(-importePendiente);
                    result = true;
                }
                else
                {
                    // Without change support, the line reverts to OldImporte and a notification
                    // gives the reason.
                    CurrentLineaMedioPago.Importe = oldimporte;
                    CurrentLineaMedioPago.ImporteEnMonedaDocumento = cambioMoneda.GetImporteEnOtraMoneda(oldimporte, CurrentLineaMedioPago.IdMoneda, CurrentDocumento.IdMoneda);
                    SendNotificacion(TipoNotificacionVenta.MedioPagoNoAdmiteCambio, "");
                    result = false;
                }
            }
            else
            {
                ClearCambio();
            }
            return result;
        }

        /// <summary>
        /// Resets change to zero in the document currency at rate 1 and clears every line's
        /// overpayment.
        /// </summary>
        private void ClearCambio()
        {
            modelDocumento.Documento.ImporteCambio = 0;
            modelDocumento.Documento.IdMonedaCambio = modelDocumento.Documento.IdMoneda;
            modelDocumento.Documento.MonedaCambio = modelDocumento.Documento.Moneda;
            modelDocumento.Documento.CotizacionCambio = 1;
            foreach (MedioPagoDocumento medio in modelDocumento.Documento.MediosPago)
            {
                medio.SobrePago = 0;
            }
        }

        /// <summary>
        /// Only the amount is set; the change currency and rate keep their current values.
        /// </summary>
        public void FijarCambio(decimal cambio)
        {
            modelDocumento.Documento.ImporteCambio = cambio;
        }

        /// <summary>
        /// Obtiene el importe cubierto por los medios de pago del documento.
        /// </summary>
        /// <returns>Importe cubierto.</returns>
        private decimal GetImporteCubiertoPorMediosPago()
        {
            // Each line counts its document-currency amount minus its overpayment; for example,
            // lines of 60 and 50 with 10 overpaid on the second cover 100.
            decimal result = 0;
            foreach (MedioPagoDocumento lmpd in modelDocumento.Documento.MediosPago)
            {
                result += lmpd.ImporteEnMonedaDocumento - lmpd.SobrePago;
            }
            return result;
        }

        /// <summary>
        /// Runs after MediosPagoDisponibles.Load in InicializarCobro, since each line's MedioPago
        /// is looked up there. Lines in the document currency reuse the document's Moneda instead
        /// of fetching it.
        /// </summary>
        private void AsignarMonedaYMedioPagoALineasMedioPagoDoc()
        {
            IDataServiceMoneda dataMoneda = Container.Instance.Get<IDataServiceMoneda>();
            foreach (MedioPagoDocumento medio in modelDocumento.Documento.MediosPago)
            {
                medio.MedioPago = MediosPagoDisponibles.GetMedioPago(medio.IdMedioPago);
                if (medio.IdMoneda == modelDocumento.Documento.IdMoneda)
                {
                    medio.Moneda = modelDocumento.Documento.Moneda;
                }
                else
                {
                    medio.Moneda = dataMoneda.GetMoneda(medio.IdMoneda);
                }
            }
        }

        private void AsignarMonedaCambio()
        {
            // An IdMonedaCambio of 0 is treated as unset and defaults to the document currency.
            if (modelDocumento.Documento.IdMonedaCambio == 0)
            {
                modelDocumento.Documento.IdMonedaCambio = modelDocumento.Documento.IdMoneda;
            }
            if (modelDocumento.Documento.IdMonedaCambio == modelDocumento.Documento.IdMoneda)
            {
                modelDocumento.Documento.MonedaCambio = modelDocumento.Documento.Moneda;
            }
            else
            {
                IDataServiceMoneda dataMoneda = Container.Instance.Get<IDataServiceMoneda>();
                modelDocumento.Documento.MonedaCambio = dataMoneda.GetMoneda(modelDocumento.Documento.IdMonedaCambio);
            }
        }

        /// <summary>
        /// Returns the last unlocked line in list order, or null when there are no lines or every
        /// line is locked.
        /// </summary>
        private MedioPagoDocumento GetUltimaLineaMedioPagoNoBloqueada()
        {
            MedioPagoDocumento lineaMedioPago = null;
            foreach(MedioPagoDocumento mpd in modelDocumento.Documento.MediosPago)
            {
                if (!mpd.IsBloqueado)
                {
                    lineaMedioPago = mpd;
                }
            }
            return lineaMedioPago;
        }
    
        private int GetNumeroLineasNoBloqueadas()
        {
            return CurrentDocumento.MediosPago.Count(mp => !mp.IsBloqueado);
        }
        #endregion

        #region Eventos
        /// <summary>
        /// Registered in the constructor; moves the available methods' current item to the selected
        /// line's method.
        /// </summary>
        private void mediosPagoDocumento_CurrentChanged(object sender, EventArgs e)
        {
            if (MediosPagoDocumento.Current != null)
            {
                int idMedioPago = (MediosPagoDocumento.Current as MedioPagoDocumento).IdMedioPago;
                MediosPagoDisponibles.SetCurrentById(idMedioPago);
            }
        }

        /// <summary>
        /// Evento que permite notificar incidencias producidas durante el cobro.
        /// </summary>
        public event NotificacionVentaEventHandler OnNotificacion;

        /// <summary>
        /// Skips raising the event when no handler is attached.
        /// </summary>
        private void SendNotificacion(TipoNotificacionVenta tipo, string message)
        {
            if (OnNotificacion != null)
            {
                OnNotificacion(this, new NotificacionVentaEventArgs(tipo, message));
            }
        }

        public event EventHandler OnFijarFocoEntrada;
        /// <summary>
        /// Raised by SetImporteSinConfirmar after it handles a selected line; does nothing when
        /// there are no subscribers.
        /// </summary>
        private void SendFijarFocoEntrada()
        {
            if (OnFijarFocoEntrada != null)
            {
                OnFijarFocoEntrada(this, new EventArgs());
            }
        }
        #endregion
    }
}
