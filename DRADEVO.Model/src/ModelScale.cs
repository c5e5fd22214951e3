/*
 * Wraps the scale library's IScale, taken from the service container, so the rest of the
 * application can weigh, tare, zero, set items and record sales through one object. Each refresh
 * from the scale updates the cached weight and stability, raises OnPesoChanged once per stable
 * weight, and drives the secondary description display and the item image. SetItem sends the scale
 * an item whose description has no accents and is cut to 17 characters, and keeps the accented
 * form so later refreshes can show it again. SendInformacionTotal shows a total on the scale and
 * on the description display until a DispatcherTimer expires or a price, units or sign change
 * stops it. Sales go through the scale's own asynchronous sale or, for price-zero sales, through a
 * background worker that waits for a stable weight. Both kinds of sale report through
 * OnSaleCompleted, and refused operations are reported through OnNotificacion.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using EPELSA;
using RefreshEventArgs = EPELSA.RefreshEventArgs;
using Container = DRADEVO.Base.Container;
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    //Wrapper de la libreria de balanza... de esta manera con una instancia de esta clase
    //ya podemos usar la balanza
    public class ModelScale: IModelScale
    {
        #region Variables
        /// <summary>
        /// Last weight reported by a scale refresh. CurrentWeight returns it, and the stability
        /// threshold is measured from it.
        /// </summary>
        private decimal currentWeight;
        /// <summary>
        /// Weight at the moment OnPesoChanged was last raised. Later readings are compared with it
        /// to decide whether the weight has really moved.
        /// </summary>
        private decimal lastWeightStable;
        /// <summary>
        /// Armed flag for OnPesoChanged. It starts true, so the first stable reading after
        /// construction raises the event. It is cleared when the event fires and is set again only
        /// when the weight drifts past the minimum variation.
        /// </summary>
        private bool weightChangedFromLastStability = true;
        /// <summary>
        /// Text shown on the description display while the total timer runs. Scale_Refresh shows it
        /// in place of the scale's own description.
        /// </summary>
        private string descripcionTotal = "";
        private bool isCurrentWeightStable;

        /// <summary>
        /// Secondary display whose Description is rewritten on every refresh, every item change and
        /// every total.
        /// </summary>
        private IDescriptionDisplay descriptionDisplay;
        /// <summary>
        /// Maps the accent-free description sent to the scale to the accented text, both cut to 17
        /// characters. Refreshes that echo the scale's description can then show the accented form
        /// again.
        /// </summary>
        private Dictionary<string, string> descripcionesNormalizadas;

        /// <summary>
        /// Limits how long a total stays visible. While it is enabled, refreshes keep showing
        /// descripcionTotal, and its tick restores the normal display.
        /// </summary>
        private DispatcherTimer timerTotal;
        /// <summary>
        /// Most recent DisplayInfo from a refresh. The refresh handler writes it and the price-zero
        /// sale worker polls it from another thread.
        /// </summary>
        private DisplayInfo lastDisplayInfo;
        /// <summary>
        /// Set while a price-zero sale is in progress, so a second request is ignored until the
        /// worker completes.
        /// </summary>
        private bool isExecutingSalePriceZero;
        #endregion

        #region Constructores
        public ModelScale()
            : base()
        {
            this.HayTaraNumericaArticulo = false;
            // Captures the dispatcher of the thread that builds the model and exposes it through
            // the Dispatcher property.
            this.Dispatcher = Dispatcher.CurrentDispatcher;
            // The timer is a DispatcherTimer created on the constructing thread, so its Tick runs
            // on that thread's dispatcher. It stays disabled until SendInformacionTotal starts it.
            this.timerTotal = new DispatcherTimer();
            this.timerTotal.IsEnabled = false;
            this.timerTotal.Tick += new EventHandler(timerTotal_Tick);
            this.descriptionDisplay = Container.Instance.Get<IDescriptionDisplay>();
            this.descripcionesNormalizadas = new Dictionary<string, string>();

            // Scale is resolved from the container on every access. These handlers are attached to
            // whatever instance the container returns at construction, and the class never
            // detaches them.
            this.Scale.Refresh += new EventHandler<RefreshEventArgs>(Scale_Refresh);
            this.Scale.SaleCompleted += new EventHandler<SaleCompletedEventArgs>(Scale_SaleCompleted);
        }

        /// <summary>
        /// Handles each scale refresh in four steps. It caches the reading, tracks weight stability
        /// for OnPesoChanged, updates the secondary description, and clears the item image when no
        /// item is assigned.
        /// </summary>
        private void Scale_Refresh(object sender, RefreshEventArgs e)
        {
            this.lastDisplayInfo = e.DisplayInfo;
            if (this.currentWeight != e.DisplayInfo.Weight)
                //Si ha cambiado el peso
                this.currentWeight = e.DisplayInfo.Weight;
            // Stability is copied on every refresh, so IsCurrentWeightStable always reflects the
            // latest reading.
            this.isCurrentWeightStable = e.DisplayInfo.Flags.HayPesoEstable;
            //Control estabilidad de pesos
            if (this.weightChangedFromLastStability && this.isCurrentWeightStable)
            {
                //Se ha producido un cambio de peso y se ha estabilizado el dato del peso de la balanza
                weightChangedFromLastStability = false;
                // The event fires once per stable weight. With the flag armed and the reading
                // stable, the flag is cleared and the stable weight stored before OnPesoChanged is
                // raised, so handlers already see the new state.
                lastWeightStable = e.DisplayInfo.Weight;
                this.SendPesoChanged();
            }
            else if (!this.weightChangedFromLastStability)
            {
                //Si no se ha producido un cambio de peso, controlamos si el peso de la balanza 
                //ha cambiado en una cantidad superior a la variación mínima
                decimal variacionMinima = this.GetVariacionMinimaPeso() / 1000;
                // GetVariacionMinimaPeso gives 25 for Capacity_30, which becomes 0.025 after the
                // division by 1000. With a last stable weight of 1.000, a reading of 1.020 leaves
                // the flag cleared and 1.030 re-arms it. For a capacity outside the switch the
                // threshold is 0, so any change re-arms it.
                decimal variacion = Math.Abs(this.currentWeight - lastWeightStable);
                // The comparison is strict, so a difference exactly equal to the threshold does
                // not re-arm the event.
                if (variacion > variacionMinima)
                    weightChangedFromLastStability = true;
            }
            //Totales en display secundario
            if (e.DisplayInfo.IsEnabled)
            {
                // While the total timer runs, the scale's description is ignored and the total
                // text is kept on the display.
                if (!this.timerTotal.IsEnabled)
                {
                    if (string.IsNullOrEmpty(e.DisplayInfo.Description))
                    {
                        this.descriptionDisplay.Description = "";
                    }
                    else
                    {
                        // The description is trimmed at the end because GetNormalizedString
                        // trimmed the dictionary keys. A hit restores the accented form saved by
                        // SetItem; otherwise the scale text is shown as received.
                        string desc = e.DisplayInfo.Description.TrimEnd();
                        if (this.descripcionesNormalizadas.ContainsKey(desc))
                            this.descriptionDisplay.Description = this.descripcionesNormalizadas[desc];
                        else
                            this.descriptionDisplay.Description = desc;
                    }
                }
                else
                {
                    this.descriptionDisplay.Description = descripcionTotal;
                }
            }
            else
            {
                // When the display info reports the display as not enabled, a fixed text replaces
                // any description or total.
                this.descriptionDisplay.Description = "Disabled";
            }
            //Imagen de artículo en pumico
            if (!this.Scale.CurrentItem.IsAssigned)
            {
                // The presentation controller is looked up on each such refresh. Its image is
                // cleared only when one is set, so repeated refreshes with no item do not assign
                // null again.
                IControllerPresentacion presentation = Container.Instance.Get<IControllerPresentacion>();
                if (presentation.ImagenArticulo != null)
                    presentation.ImagenArticulo = null;
            }
        }
        #endregion

        #region Peso
        /// <summary>
        /// Returns the minimum weight change, as a multiple of 5 chosen by capacity, that re-arms
        /// OnPesoChanged. For example, Capacity_60_x_2 gives 5 * 5 = 25. Capacities not listed
        /// return 0. The caller divides the result by 1000 before comparing it with weights.
        /// </summary>
        private decimal GetVariacionMinimaPeso()
        {
            int peso = 5;
            switch (this.Scale.Configuration.Capacity)
            {
                case TypeCapacity.Capacity_15:
                    return 2 * peso;
                case TypeCapacity.Capacity_30:
                    return 5 * peso;
                case TypeCapacity.Capacity_30_X_2:
                    return 10 * peso;
                case TypeCapacity.Capacity_60:
                    return 2 * peso;
                case TypeCapacity.Capacity_60_x_2:
                    return 5 * peso;
                case TypeCapacity.Capacity_1_5:
                    return 2 * peso;
                case TypeCapacity.Capacity_3:
                    return 5 * peso;
                case TypeCapacity.Capacity_6:
                    return 1 * peso;
                case TypeCapacity.Capacity_6_2:
                    return 1 * peso;
                case TypeCapacity.Capacity_15_5:
                    return 1 * peso;
            }
            return 0;
        }
        #endregion

        #region Ajuste del precio de los artículos
        /// <summary>
        /// Ajusta el peso para obtener el coste haciéndolo coincidir con el peso más cercano divisible por el escalón
        /// que corresponde a la capacidad de la balanza
        /// </summary>
        public decimal RedondearPeso(decimal peso)
        {
            decimal resultado = peso;
            int divisibleEntre = 1;
            // Selects the step in whole grams for the configured capacity. The default step of 1
            // means no snapping is done.
            switch (this.Scale.Configuration.Capacity)
            {
                case TypeCapacity.Capacity_15:
                        divisibleEntre = 2;
                    break;
                case TypeCapacity.Capacity_30:
                        divisibleEntre = 5;
                    break;
                case TypeCapacity.Capacity_30_X_2:
                        divisibleEntre = 10;
                    break;
                case TypeCapacity.Capacity_60:
                        divisibleEntre = 5;
                    break;
                case TypeCapacity.Capacity_60_x_2:
                        divisibleEntre = 10;
                    break;
                case TypeCapacity.Capacity_1_5:
                        divisibleEntre = 2;
                    break;
                case TypeCapacity.Capacity_3:
                        divisibleEntre = 5;
                    break;
                case TypeCapacity.Capacity_6:
                        divisibleEntre = 1;
                    break;
                case TypeCapacity.Capacity_6_2:
                        divisibleEntre = 1;
                    break;
                case TypeCapacity.Capacity_15_5:
                        divisibleEntre = 2;
                    break;
                default:
                    divisibleEntre = 1;
                    break;
            }
            // Weight is taken to grams and rounded to a whole gram before snapping to the step.
            // Example for Capacity_30 (step 5): 1.2374 kg becomes 1237 g, the remainder is 2,
            // which is below half the step (2.5), so it rounds down to 1235 g, giving 1.235.
            decimal peso2 = Math.Round(peso * 1000, 0);
            // Snapping happens only when the step is above 1, the gram value is not zero and it is
            // not already a multiple. In every other case the original weight is returned as
            // given, not the gram-rounded value, so 1.2351 with step 5 stays 1.2351.
            if (divisibleEntre > 1 && peso2 != 0 && (peso2 % divisibleEntre) != 0)
            {
                decimal resto = (peso2 % divisibleEntre);
                // Halves round up. With step 10, 457 g leaves a remainder of 7, and 7 * 2 >= 10,
                // so factor = 45 * 10 + 10 = 460 and the result is 0.460. A remainder of exactly
                // half the step, such as 1 with step 2, also rounds up.
                int factor = (resto * 2 >= divisibleEntre)
                    ? ((int)(peso2 / divisibleEntre)) * divisibleEntre + divisibleEntre
                    : ((int)(peso2 / divisibleEntre)) * divisibleEntre;
                resultado = Math.Round(((decimal)factor) / 1000, 3);
            }
            else
            {
                resultado = peso;
            }
            return resultado;

        }
        #endregion

        /// <summary>
        /// Set once in the constructor to the dispatcher of the creating thread.
        /// </summary>
        public Dispatcher Dispatcher { get; private set; }
        /// <summary>
        /// Looked up in the container on each get, so callers see whatever IScale is registered at
        /// that moment.
        /// </summary>
        public IScale Scale
        {
            get
            {
                return Container.Instance.Get<IScale>();
            }
        }
        public IConfiguration ScaleConfiguration
        {
            get
            {
                return Container.Instance.Get<IConfiguration>();
            }
        }
        /// <summary>
        /// Number of decimals the scale uses for prices. SetItem scales prices by 10 to this power
        /// before sending them.
        /// </summary>
        public int DecimalesBalanza
        {
            get
            {
                return this.Scale.Configuration.DecimalPoint;
            }
        }
        #region Peso
        public decimal CurrentWeight
        {
            get { return currentWeight; }
        }
        public bool IsCurrentWeightStable
        {
            get { return isCurrentWeightStable; }
        }
        #endregion
        #region Tara
        public bool HayTaraNumerica
        {
            get { return this.Scale.State.IsTaraNumerica; }
        }
        /// <summary>
        /// Set when SetItem applies an item's own tare and cleared by a successful
        /// RemoveNumericTare. The next item without a tare uses it to know that the old tare must
        /// be removed.
        /// </summary>
        public bool HayTaraNumericaArticulo
        {
            get;
            set;
        }
        /// <summary>
        /// Runs the tare on a thread-pool thread so the caller does not wait. No result or error is
        /// reported back.
        /// </summary>
        public void TareAsync()
        {
            ThreadPool.QueueUserWorkItem(DoTare);
        }
        public void DoTare(object state)
        {
            this.Scale.Tare();
        }
        public void RemoveTare()
        {
            this.Scale.RemoveTare(false);
        }
        /// <summary>
        /// The value goes straight to the scale's numeric tare. The fixed-item state is read first
        /// and written back after the call, so the tare leaves it as it was. When the scale
        /// refuses, the method raises OnNotificacion with the scale's error and returns false.
        /// </summary>
        public bool SetNumericTare(int value)
        {
            bool balanzaFijada = this.Scale.IsItemFixed;
            TareResult res = this.Scale.Tare(value, false);
            this.Scale.IsItemFixed = balanzaFijada;
            if (!res.Ok)
            {
                this.SendNotificacion(res.Error);
                return false;
            }
            else
                return true;
        }
        /// <summary>
        /// Uses the same save-and-restore of the fixed-item state as SetNumericTare. Success clears
        /// HayTaraNumericaArticulo; on failure the method only notifies and the flag stays set.
        /// </summary>
        public void RemoveNumericTare()
        {
            bool balanzaFijada = this.Scale.IsItemFixed;
            TareResult res = this.Scale.RemoveTare(true);
            this.Scale.IsItemFixed = balanzaFijada;
            if (!res.Ok)
                this.SendNotificacion(res.Error);
            else
                this.HayTaraNumericaArticulo = false;
        }
        #endregion
        /// <summary>
        /// Blocks the calling thread for 900, 1800 or 2700 ms in Fast, Slow or VerySlow mode. Any
        /// other mode returns at once.
        /// </summary>
        public void DoSleep()
        {
            switch (this.Scale.Configuration.ModeSold)
            {
                case TypeSellingMode.Fast:
                    Thread.Sleep(900);
                    break;
                case TypeSellingMode.Slow:
                    Thread.Sleep(900 * 2);
                    break;
                case TypeSellingMode.VerySlow:
                    Thread.Sleep(900 * 3);
                    break;
            }
        }
        #region Cero
        /// <summary>
        /// Runs zeroing on a thread-pool thread, like TareAsync, with no result reported back.
        /// </summary>
        public void ZeroAsync()
        {
            ThreadPool.QueueUserWorkItem(DoZero);
        }
        public void DoZero(object state)
        {
            this.Scale.DoZero();
        }
        #endregion
        #region Venta
        public void ChangeSaleType()
        {
            this.Scale.ChangeSaleType();
        }

        /// <summary>
        /// ChangeSign, SetPrice and SetUnits each stop the total timer first. Any edit therefore
        /// ends the total display early and refreshes go back to the scale's description, while
        /// descripcionTotal itself keeps its value.
        /// </summary>
        public void ChangeSign()
        {
            StopTimerTotal();
            this.Scale.ChangePriceSign();
        }
        public ResultFunction SetPrice(int value)
        {
            StopTimerTotal();
            ResultFunction result = this.Scale.SetPrice(value);
            return result;
        }
        public ResultFunction SetUnits(int value)
        {
            StopTimerTotal();
            ResultFunction result = this.Scale.SetUnits(value);
            return result;
        }
        public bool IsItemAssigned()
        {
            return this.Scale.CurrentItem.IsAssigned;
        }
        /// <summary>
        /// The scale carries out this sale. Its result arrives through Scale_SaleCompleted and is
        /// re-raised as OnSaleCompleted.
        /// </summary>
        public void ExecuteSaleAsync(int idUsuario)
        {
            this.Scale.SaleAsync(idUsuario);
        }
        /// <summary>
        /// The guard is checked and set on the calling thread and cleared only in
        /// RunWorkerCompleted. A call made while a sale is pending therefore returns without
        /// raising any event.
        /// </summary>
        public void ExecuteSalePriceZeroAsync(int idUsuario)
        {
            if (this.isExecutingSalePriceZero)
                return;
            this.isExecutingSalePriceZero = true;
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (sender, e) =>
            {
                // Takes a local snapshot so the checks below all test one reading, even though
                // refreshes keep replacing lastDisplayInfo.
                DisplayInfo displayInfo = this.lastDisplayInfo;
                DateTime inicio = DateTime.Now;
                bool timeExceeded = false;
                this.Scale.DoBeep(TypeBeep.Warning);//Sonido error para indicar que hay que asegurarse de que el peso está estable.
                // Polls every 250 ms, re-reading lastDisplayInfo, until a stable reading appears
                // or 3000 ms have passed since the start. For example, a reading that becomes
                // stable at 700 ms is seen on the check at 750 ms.
                while ((displayInfo == null || !displayInfo.Flags.HayPesoEstable) && !timeExceeded)
                {
                    Thread.Sleep(250);
                    displayInfo = this.lastDisplayInfo;
                    timeExceeded = (HelperDateTime.GetMilliseconds(inicio, DateTime.Now) >= 3000);
                }
                // The checks run in order and the first match wins: no reading at all, a reading
                // with an error, a reading still unstable, a sale already accumulating, or a kilo
                // item below the scale's minimum weight. For that last check, a MinimumWeight of
                // 40 becomes 0.04, so a reading of 0.035 is refused.
                if (displayInfo == null)
                    e.Result = new SaleResult(TypeScaleError.W51_PesoNoHaVariado);
                else if (!displayInfo.Ok)
                    e.Result = new SaleResult(this.lastDisplayInfo);
                else if (!displayInfo.Flags.HayPesoEstable)//Si no ha estado estable pues lo rechazamos
                    e.Result = new SaleResult(TypeScaleError.W27_PesoInestable);
                else if (displayInfo.Flags.IsModoVenta)//Control del modo acumular que con precio 0 no se puede vender
                    e.Result = new SaleResult(TypeScaleError.W16_ExisteVenta);
                else if (this.Scale.CurrentItem.SaleType == SaleType.Kilos && this.Scale.MinimumWeight > 0 && displayInfo.Weight < (decimal)(this.Scale.MinimumWeight / 1000.0))
                    e.Result = new SaleResult(TypeScaleError.W02_PesoDebajoMinimoRequerido);
                else if (!timeExceeded)
                {
                    // The transaction is built only when the stable reading came before the time
                    // ran out. If the reading arrives on the pass where 3000 ms are reached, the
                    // sale is refused as WX_VentaNoAcumulada. The transaction fields come from the
                    // snapshot, but the SaleResult wraps the current lastDisplayInfo, which may be
                    // newer.
                    SaleResult result = new SaleResult(this.lastDisplayInfo);
                    result.Transaction = new Transaction();
                    result.Transaction.IdItem = this.Scale.CurrentItem.IdItem;
                    result.Transaction.Date = DateTime.Now;
                    result.Transaction.IdTransaction = 0;
                    result.Transaction.IdSeller = idUsuario;
                    result.Transaction.Import = 0.0M;//de momento ponermos el importe a 0 y luego en el modelSale ya se pondrá el importe realmente cuando se integre con el TPV
                    result.Transaction.Price = displayInfo.Price;
                    result.Transaction.Tare = displayInfo.Tara;
                    result.Transaction.Units = displayInfo.Units;
                    result.Transaction.Weight = displayInfo.Weight;
                    e.Result = result;
                }
                else//pasado el tiempo y finalmente no se ha obtenido el displayInfo
                    e.Result = new SaleResult(TypeScaleError.WX_VentaNoAcumulada);

                //Beep de la balanza de fin de venta, se hace aquí porque es donde se han realizado todos los controles
                if (this.Scale.Configuration.BeepWhenSelling == 1)
                {
                    // Every path above stores a SaleResult in e.Result, so this cast finds one.
                    // The scale gives an Ok beep on success and an Error beep otherwise.
                    TypeBeep tipoBeep = ((e.Result as SaleResult).Ok) ? TypeBeep.Ok : TypeBeep.Error;
                    this.Scale.DoBeep(tipoBeep);
                }
            };
            bw.RunWorkerCompleted += (sender, e) =>
            {
                // Runs on the synchronization context that called RunWorkerAsync, if there is one.
                // The guard is cleared before notifying, so a handler may start another price-zero
                // sale.
                this.isExecutingSalePriceZero = false;
                // BackgroundWorker throws if e.Result is read after DoWork failed, so Error is
                // checked first and the exception is wrapped in a SaleResult instead.
                SaleResult res = (e.Error == null) ? (e.Result as SaleResult) : new SaleResult(e.Error);
                // notificar el resultado de la venta
                if (this.OnSaleCompleted != null)
                    this.OnSaleCompleted(this, new SaleCompletedEventArgs(res));
            };
            bw.RunWorkerAsync();
        }
        #endregion
        #region Eventos

        /// <summary>
        /// Raised for sales completed by the scale and for price-zero sales run by this class.
        /// </summary>
        public event EventHandler<SaleCompletedEventArgs> OnSaleCompleted;

        /// <summary>
        /// Relays the scale's completion with this model as sender.
        /// </summary>
        private void Scale_SaleCompleted(object sender, SaleCompletedEventArgs e)
        {
            if (this.OnSaleCompleted != null)
                this.OnSaleCompleted(this, e);
        }
        #endregion
        #region Informaciónitem y total
        /// <summary>
        /// Pushes an item to the scale and the displays. It sets the image, ends any total, applies
        /// or removes the item tare, sends the normalized item, and records the accented
        /// description.
        /// </summary>
        public void SetItem(int idArticulo, BitmapImage imagenArticulo, SaleType tipoVenta, decimal precio, int unidades, string descripcion, decimal taraArticulo)
        {
            IControllerPresentacion presentacion = Container.Instance.Get<IControllerPresentacion>();
            // The image is assigned before the scale call, so it is shown even if the scale then
            // rejects the item.
            presentacion.ImagenArticulo = imagenArticulo;
            // A new item ends any total being shown, and RemoveInfoTotal restores the scale
            // display.
            if (this.timerTotal.IsEnabled)
                this.RemoveInfoTotal();
            bool isPrice100g = false;
            // Converts the price to an integer in the scale's decimal units by truncation. For
            // example, 3.456 with 2 decimals gives 345.6, which is cast to 345.
            int precioConDecimales = (int)(precio * (int)Math.Pow(10, this.DecimalesBalanza));
            //tara
            if (taraArticulo != 0 && tipoVenta == SaleType.Kilos)
            {
                // The item tare is used only for kilo items. It is multiplied by 1000 and
                // truncated, so 0.0155 becomes 15.
                int taraArticuloConDecimales = (int)(taraArticulo * 1000);
                this.SetNumericTare(taraArticuloConDecimales);
                this.HayTaraNumericaArticulo = true;
            }
            else if (this.HayTaraNumericaArticulo)
                this.RemoveNumericTare();
            // The scale receives the accent-free text, at most 17 characters long; for example
            // "Jamón" is sent as "Jamon".
            string descripcionNormalizada = GetNormalizedString(descripcion, true, 17);
            ResultFunction res = this.Scale.SetItem(idArticulo, tipoVenta, Math.Abs(precioConDecimales), isPrice100g, unidades, descripcionNormalizada);
            // When the scale rejects the item, the method only raises OnNotificacion and leaves
            // the description display as it was.
            if (res.Ok)
            {
                if (!string.IsNullOrEmpty(descripcionNormalizada))
                {
                    // The accented text is cut to the same 17 characters. When it differs from
                    // what the scale received, the pair is stored or overwritten so refreshes can
                    // map the scale's text back. The display shows the accented form immediately.
                    string valorCompletoNormalizado = GetNormalizedString(descripcion, false, 17); ;
                    if (!descripcionNormalizada.Equals(valorCompletoNormalizado))
                    {
                        if (!this.descripcionesNormalizadas.ContainsKey(descripcionNormalizada))
                            this.descripcionesNormalizadas.Add(descripcionNormalizada, valorCompletoNormalizado);
                        else
                            this.descripcionesNormalizadas[descripcionNormalizada] = valorCompletoNormalizado;
                    }
                    this.descriptionDisplay.Description = valorCompletoNormalizado;
                }
                else
                    this.descriptionDisplay.Description = "";
            }
            else
                this.SendNotificacion(res.Error);
        }

        /// <summary>
        /// Puts the operation count on the first alphanumeric line of the scale, for example "OPER
        /// 12", and the total label with the amount on the second.
        /// </summary>
        public void SendInformacionTotal(int operaciones, string importeFormateado, int duracion)
        {
            string strOper = string.Format("OPER {0}", operaciones);
            string valor = importeFormateado ?? "";
            // Accent removal leaves these currency signs unchanged, so they are replaced with
            // ASCII letters for the scale line afterwards.
            valor = GetNormalizedString(valor, true, 17);
            valor = valor.Replace("€", "E");
            valor = valor.Replace("¥", "Y");
            valor = valor.Replace("₩", "W");
            valor = valor.Replace("£", "L");
            valor = valor.Replace("zł", "zl");
            string strTotal = GetNormalizedString(Strings.Get("sTotal"), true, 17);
            // The localized total label goes on the left in upper case and the amount on the
            // right, padded to 16 characters.
            string strValores = FormatearIzdaDerecha(strTotal.ToUpper(), valor, 16);
            ResultFunction res = this.Scale.SetAlfanumericLine(strOper, strValores);
            // The timer starts only when the scale accepts the lines and duracion is above zero.
            // With duracion 0 the scale lines still change, but no timer starts and
            // descriptionDisplay is not touched.
            if (res.Ok && duracion > 0)
            {
                // The display text uses the original amount with its currency signs and the label
                // without accent removal, unlike the scale line.
                this.descripcionTotal = FormatearIzdaDerecha(Strings.Get("sTotal").ToUpper(), importeFormateado ?? "", 16);
                // duracion is in seconds, so 5 keeps the total visible for 5 seconds unless
                // something stops the timer earlier.
                this.timerTotal.Interval = (duracion <= 0) ? new TimeSpan(24, 0, 0): new TimeSpan(0, 0, duracion);
                this.timerTotal.IsEnabled = true;
                this.timerTotal.Start();
                this.descriptionDisplay.Description = descripcionTotal;
            }
        }

        /// <summary>
        /// Pads with spaces between the two texts so they fill totalCaracteres. A left part of 5
        /// characters and a right part of 7 with a total of 16 get 4 spaces, giving 16 characters.
        /// When the parts already reach or exceed the total, they are joined with no space and can
        /// be longer than totalCaracteres.
        /// </summary>
        private string FormatearIzdaDerecha(string valorIzda, string valorDcha, int totalCaracteres)
        {
            int espaciosMedios = totalCaracteres - valorIzda.Length - valorDcha.Length;
            string espacios = "";
            if (espaciosMedios > 0)
                espacios = HelperString.FillTextWithCharacter("", " ", espaciosMedios);
            return string.Format("{0}{1}{2}", valorIzda, espacios, valorDcha);
        }

        /// <summary>
        /// Ends the total once its interval has elapsed.
        /// </summary>
        private void timerTotal_Tick(object sender, EventArgs e)
        {
            this.RemoveInfoTotal();
        }

        /// <summary>
        /// Clears the total text and stops the timer. It then re-sends the scale's current item
        /// when the item is fixed, and otherwise clears the scale display. Exceptions are
        /// swallowed, so a scale failure here does not reach the timer tick or SetItem.
        /// </summary>
        public void RemoveInfoTotal()
        {
            try
            {
                this.descripcionTotal = "";
                this.StopTimerTotal();
            
                //Si hay numeración fija se deja el ultimo artículo presentado
                ItemScale ultimoItem = this.Scale.CurrentItem;
                if (this.Scale.IsItemFixed && ultimoItem != null)
                {
                    this.Scale.SetItem(ultimoItem.IdItem, ultimoItem.SaleType, ultimoItem.Price, ultimoItem.IsPrice100g, ultimoItem.Units, ultimoItem.Description);
                }
                else
                {
                    this.Scale.ClearDisplay();
                }
            }
            catch { }
        }
        /// <summary>
        /// Stops the timer only if it is running, and ignores any exception raised while stopping
        /// it.
        /// </summary>
        private void StopTimerTotal()
        {
            if (this.timerTotal != null && this.timerTotal.IsEnabled)
            {
                try
                {
                    this.timerTotal.IsEnabled = false;
                    this.timerTotal.Stop();
                }
                catch { }
            }
        }
        #endregion
        #region Eventos
        //Evento de una operación errónea
        public event NotificacionVentaEventHandler OnNotificacion;
        /// <summary>
        /// Reports a refused scale operation to subscribers with its error code.
        /// </summary>
        private void SendNotificacion(TypeScaleError error)
        {
            if (this.OnNotificacion != null)
                this.OnNotificacion(this, new NotificacionVentaEventArgs(error));
        }
        //Evento de cambio de peso
        public event EventHandler OnPesoChanged;
        /// <summary>
        /// Raised from Scale_Refresh once each time the weight settles after moving.
        /// </summary>
        private void SendPesoChanged()
        {
            if (this.OnPesoChanged != null)
                this.OnPesoChanged(this, new EventArgs());
        }
        #endregion
        #region Funciones auxiliares
        /// <summary>
        /// With accents removed, FormD decomposition splits accented letters into a base letter and
        /// a combining mark, and dropping NonSpacingMark characters keeps only the base letters.
        /// The result is trimmed at the end and then cut to maxLenght characters. A null value
        /// returns an empty string.
        /// </summary>
        protected string GetNormalizedString(string value, bool quitarAcentos, int maxLenght)
        {
            if (value == null)
                return "";
            StringBuilder strBuilder = new StringBuilder();
            if (quitarAcentos)
            {
                string valueNormalized = value.Normalize(NormalizationForm.FormD);
                int i;
                char c;
                for (i = 0; i < valueNormalized.Length; i++)
                {
                    c = valueNormalized[i];
                    if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                        strBuilder.Append(c);
                }
            }
            else
            {
                strBuilder.Append(value);
            }

            string textoFinal = strBuilder.ToString().TrimEnd();
            if (!string.IsNullOrEmpty(textoFinal) && textoFinal.Length > maxLenght)
                textoFinal = textoFinal.Substring(0, maxLenght);
            return textoFinal;
        }
        #endregion

        /// <summary>
        /// Instance wrapper so callers holding the model can translate an error code without
        /// calling the static method.
        /// </summary>
        public string GetExceptionMessage(TypeScaleError error)
        {
            string msg = ModelScale.GetMessageScaleError(error);
            return msg;
        }

        /// <summary>
        /// Maps a scale error code to its localized message key. W71 and W72 share one message. W15
        /// and any code not listed return an empty string.
        /// </summary>
        public static string GetMessageScaleError(TypeScaleError error)
        {
            switch (error)
            {
                case TypeScaleError.WX_W24_ExistePesoPero_HayTaraPesada:
                    return Strings.Get("sExisteTaraPesada");
                case TypeScaleError.WErrorMin:
                    return Strings.Get("sBalanzaNoHabilitada");
                case TypeScaleError.W02_PesoDebajoMinimoRequerido:
                    return Strings.Get("sPesoDebajoMinimoRequerido");
                case TypeScaleError.W03_ExistePeso:
                    return Strings.Get("sExistePeso");
                case TypeScaleError.W09_ExisteTaraNumerica:
                    return Strings.Get("sExisteTaraNumerica");
                case TypeScaleError.W16_ExisteVenta:
                    return Strings.Get("sExisteVentaEnProceso");
                case TypeScaleError.W19_ErrorInsertTransaction:
                    return Strings.Get("sErrorInsertTransaction");
                case TypeScaleError.W21_TimeOut:
                    return Strings.Get("sLocalServerIsNotConnected");
                case TypeScaleError.WX_VentaNoAcumulada:
                    return Strings.Get("sVentaNoAcumulada");
                case TypeScaleError.W22_TimeOut:
                    return Strings.Get("sTimeOut");
                case TypeScaleError.W25_ErrorCrucePorCero:
                    return Strings.Get("sErrorCrucePorCero");
                case TypeScaleError.w26_TaraMomentoCero:
                    return Strings.Get("sExisteTaraMomentoHacerCero");
                case TypeScaleError.W27_PesoInestable:
                    return Strings.Get("sPesoInestable");
                case TypeScaleError.W28_ExisteAccionBit20EnAltoEnProgreso:
                    return Strings.Get("sExisteAccionBit20EnAltoEnProgreso");
                case TypeScaleError.W29_AccionRequiereExistenciaTara:
                    return Strings.Get("sAccionRequiereExistenciaTara");
                case TypeScaleError.W30_HacerTaraConPesoCero:
                    return Strings.Get("sErrorHacerTaraConPesoCero");
                case TypeScaleError.W31_ValorTaraSuperaMaximimoPermitido:
                    return Strings.Get("sValorTaraSuperaMaximimoPermitido");
                case TypeScaleError.W32_TaraNoMultipleStep:
                    return Strings.Get("sTaraNoMultipleStep");
                case TypeScaleError.W33_PasswordSATNoValido:
                    return Strings.Get("sPasswordSATNoValido");
                case TypeScaleError.W34_PesoExcesivoParaHacerCero:
                    return Strings.Get("sPesoExcesivoParaHacerCero");
                case TypeScaleError.W35_PesoAjusteDemasiadoPequeño:
                    return Strings.Get("sPesoAjusteDemasiadoPequeño");
                case TypeScaleError.W36_PesoAjusteNoMultiplo500:
                    return Strings.Get("sPesoAjusteNoMultiplo500");
                case TypeScaleError.W37_PesoNegativo:
                    return Strings.Get("sPesoNegativo");
                case TypeScaleError.W38_PesoFueraRango:
                    return Strings.Get("sPesoFueraRango");
                case TypeScaleError.W39_FuncionEnviadaFueraPlazo:
                    return Strings.Get("sFuncionEnviadaFueraPlazo");
                case TypeScaleError.W40_NoSeCumplenRequisitosEnviarIdSATAutorizado:
                    return Strings.Get("sNoSeCumplenRequisitosEnviarIdSATAutorizado");
                case TypeScaleError.W41_RequisitosRealizarCeroAjusteIncorrectos:
                    return Strings.Get("sRequisitosRealizarCeroAjusteIncorrectos");
                case TypeScaleError.W42_EnvioOrdenModoIncorrecto:
                    return Strings.Get("sEnvioOrdenModoIncorrecto");
                case TypeScaleError.W43_FuncionEjecutadaAltaResolucionActiva:
                    return Strings.Get("sFuncionEjecutadaAltaResolucionActiva");
                case TypeScaleError.W44_CheckSumE2PROMErronea:
                    return Strings.Get("sCheckSumE2PROMErronea");
                case TypeScaleError.W45_ExisteOrdenAcumularPendiente:
                    return Strings.Get("sExisteOrdenAcumularPendiente");
                case TypeScaleError.W46_SeEstaEjecutandoProcesoPrecintoElectronico:
                    return Strings.Get("sSeEstaEjecutandoProcesoPrecintoElectronico");
                case TypeScaleError.W47_DispositivoImpresionActivo:
                    return Strings.Get("sDispositivoImpresionActivo");
                case TypeScaleError.W48_GananciaActualDistintaMomentoArranque:
                    return Strings.Get("sGananciaActualDistintaMomentoArranque");
                case TypeScaleError.W49_PrecioOrImporteErroneo:
                    return Strings.Get("sPrecioOrImporteErroneo");
                case TypeScaleError.W50_CantidadErronea:
                    return Strings.Get("sCantidadErronea");
                case TypeScaleError.W51_PesoNoHaVariado:
                    return Strings.Get("sPesoNoHaVariado");
                case TypeScaleError.W52_PesoNoGeneraImporte:
                    return Strings.Get("sPesoNoGeneraImporte");
                case TypeScaleError.W53_ArgumentoIncorrecto:
                    return Strings.Get("sArgumentoIncorrecto");
                case TypeScaleError.W54_PrecintoElectronicoNoSuperado:
                    return Strings.Get("sPrecintoElectronicoNoSuperado");
                case TypeScaleError.W55_PrecioDistintoCero:
                    return Strings.Get("sPrecioDistintoCero");
                case TypeScaleError.W56_ImporteDistintoCero:
                    return Strings.Get("sImporteDistintoCero");
                case TypeScaleError.W57_PesoCero:
                    return Strings.Get("sPesoCero");
                case TypeScaleError.W58_AjusteCeroNoRealizado:
                    return Strings.Get("sAjusteCeroNoRealizado");
                case TypeScaleError.W59_CeroArranqueNoRealizado:
                    return Strings.Get("sCeroArranqueNoRealizado");
                case TypeScaleError.W60_TiempoPenalizacion:
                    return Strings.Get("sTiempoPenalizacion");
                case TypeScaleError.W61_RespuestaModuloClaveIncorrecto:
                    return Strings.Get("sRespuestaModuloClaveIncorrecto");
                case TypeScaleError.W62_CheckSumGranTotalErroneo:
                    return Strings.Get("sCheckSumGranTotalErroneo");
                case TypeScaleError.W63_NumeroParametroIncorrecto:
                    return Strings.Get("sNumeroParametroIncorrecto");
                case TypeScaleError.W64_NumeroBloqueIncorrecto:
                    return Strings.Get("sNumeroBloqueIncorrecto");
                case TypeScaleError.W65_NoHayMasParametros:
                    return Strings.Get("sNoHayMasParametros");
                case TypeScaleError.W66_AntesEscrituraParametroNoSeHaRealizadoLectura:
                    return Strings.Get("sAntesEscrituraParametroNoSeHaRealizadoLectura");
                case TypeScaleError.W67_ValorParametroIncorrecto:
                    return Strings.Get("sValorParametroIncorrecto");
                case TypeScaleError.W68_ErrorEscribirParametro:
                    return Strings.Get("sErrorEscribirParametro");
                case TypeScaleError.W69_FuncionIgnorada:
                    return Strings.Get("sFuncionIgnorada");
                case TypeScaleError.W70_TipoParametroIncorrecto:
                    return Strings.Get("sTipoParametroIncorrecto");
                case TypeScaleError.W71_SintaxisTextoIncorrecta:
                case TypeScaleError.W72_SintaxisTextoIncorrecta:
                    return Strings.Get("sSintaxisTextoIncorrecta");
                case TypeScaleError.W73_TextoYaAsignado:
                    return Strings.Get("sTextoYaAsignado");
                case TypeScaleError.W74_TiempoEsperaAgotado:
                    return Strings.Get("sTiempoEsperaAgotado"); 
                case TypeScaleError.W19_PortExecutingOtherFunction:
                    return Strings.Get("sPortExecutingOtherFunction");
                case TypeScaleError.W20_EstadoBalanzaIncorrecto:
                    return Strings.Get("sEstadoBalanzaIncorrecto");
                case TypeScaleError.W20_BalanzaOcupada:
                    return Strings.Get("sBalanzaOcupada");
                case TypeScaleError.W23_Desconocido:
                    return Strings.Get("sErrorDesconocido");
                case TypeScaleError.W11_ErrorEscrituraPuerto:
                    return Strings.Get("sErrorEscrituraPuerto");
                case TypeScaleError.W12_ErrorLecturaPuerto:
                    return Strings.Get("sErrorLecturaPuerto");
                case TypeScaleError.W13_NoSeHaPodidoCerrarPuerto:
                    return Strings.Get("sNoSeHaPodidoCerrarPuerto");
                case TypeScaleError.W15_ErrorModeloInterno:
                    break;
                case TypeScaleError.W14_NoSeHaPodidoAbrirPuerto:
                    return Strings.Get("sNoSeHaPodidoAbrirPuerto");
                case TypeScaleError.W10_ErrorEjecucionFuncion:
                    return Strings.Get("sErrorEjecucionFuncion");
            }
            return "";
        }
    }
}
