/*
 * Simulates a weighing scale in memory: the item, price, units, weight and tare are kept in
 * fields, and a 250 ms dispatcher timer turns them into a DisplayInfo. That DisplayInfo is raised
 * through Refresh on every tick, and through StateChanged only when its flags, price, units or
 * description differ from the previous tick. Most commands first return ScaleIsNotEnabled when
 * IsEnabled is false; otherwise they change the fields or simply report success. Weight is set
 * only through SetPeso and is otherwise only cleared. A sale runs on a thread pool thread through
 * SaleAsync, checks the fields, writes a Transaction through TransactionService, resets the
 * fields, and reports back through SaleCompleted, which is posted to the dispatcher captured at
 * construction.
 */
using System;
using System.Windows.Threading;
using System.Text;
using EPELSA;
using System.Threading;

namespace BelreBex
{
    public class MockScale : IScale, DRADEVO.Modules.IMockScale
    {

        /// <summary>
        /// Captured when the field initializer runs, so it is the dispatcher of the constructing
        /// thread. SendSaleCompleted posts to it, so SaleCompleted handlers run on that thread and
        /// not on the pool thread that ran Sale.
        /// </summary>
        private Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        /// <summary>
        /// Starts in an enabled, connected state with two decimal places, then starts the refresh
        /// timer at once. The DispatcherTimer belongs to this thread's dispatcher, so ticks only
        /// arrive while that dispatcher is running.
        /// </summary>
        public MockScale()
        {
            this.Configuration = new ScaleConfiguration();
            this.Configuration.DecimalPoint = 2;
            this.Configuration.ClearAfterSell = 1;
            this.Configuration.CurrencyRounding = 0;
            this.IsEnabled = true;
            this.IsConnected = true;

            timer = new DispatcherTimer();
            // TimeSpan(days, hours, minutes, seconds, milliseconds), so the timer ticks every 250
            // ms.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            timer.Tick += new EventHandler(this.timer_Tick);
            timer.Start();
        }

        /// <summary>
        /// Stored already divided by 1000 (an input of 250 becomes 0.25m), which puts it on the
        /// same scale as the Weight that Sale and timer_Tick derive from currentPeso.
        /// </summary>
        private decimal tare = 0.0m;
        /// <summary>
        /// Integer price whose decimal position is given by Configuration.DecimalPoint; with 2, the
        /// value 1250 is shown and sold as 12.50. It is negative while isNegativePrice is set.
        /// </summary>
        private int currentPrecio = 0;
        /// <summary>
        /// Weight enters only here; every other write to currentPeso sets it to zero. The value is
        /// read as thousandths, so 1234 is shown as 1.234.
        /// </summary>
        public void SetPeso(int peso)
        {
            currentPeso = peso;
        }

        #region IScale Members

        private int currentPeso = 0;
        private int currentUnits = 0;
        private string currentDescripcion = "";
        /// <summary>
        /// -1 is the value restored by ClearDisplay and by Sale when no item is loaded.
        /// </summary>
        private int currentIdItem = -1;
        private SaleType currentTipoVenta = SaleType.Weighing;
        private bool isFixedTare;
        private bool isNumericTare;
        private bool isNegativePrice;
        private bool isCurrentPrice100g;
        private bool isInProgress;
        private bool isPriceFixed;
        private bool areUnitsFixed;
        /// <summary>
        /// Last DisplayInfo built by timer_Tick, compared with the next one to decide whether
        /// StateChanged fires. It is null until the first tick, and IsStateChanged treats null as a
        /// change.
        /// </summary>
        private DisplayInfo currentDisplayInfo;

        /// <summary>
        /// Fixed value with no setter; nothing is configurable here.
        /// </summary>
        public int DURATION_RESET
        {
            get
            {
                return 5000;
            }
        }

        public bool IsEnabled
        {
            get;
            set;
        }

        public bool IsAuthorizedState
        {
            get;
            set;
        }

        public bool IsConnected { get; private set; }

        public ScaleConfiguration Configuration { get; private set; }

        public DisplayFlags State { get; private set; }

        public bool IsItemFixed { get; set; }

        /// <summary>
        /// Builds a new ItemScale from the fields on each read, so callers get a snapshot that
        /// later changes do not affect. Weight is not part of it.
        /// </summary>
        public ItemScale CurrentItem
        {
            get
            {
                return new ItemScale()
                {
                    Description = currentDescripcion,
                    IsPrice100g = isCurrentPrice100g,
                    Price = currentPrecio,
                    Units = currentUnits,
                    SaleType = currentTipoVenta,
                    IdItem = currentIdItem
                };
            }
        }

        public int MinimumWeight
        {
            get;
            set;
        }

        public bool IsModoPacking
        {
            get;
            set;
        }

        /// <summary>
        /// Loads an item but keeps the price when isPriceFixed is set and keeps units and weight
        /// when areUnitsFixed is set. When units are not fixed, a Weighing item gets zero units and
        /// keeps the current weight, while any other sale type takes the given units and clears the
        /// weight.
        /// </summary>
        public ResultFunction SetItem(int idItem, SaleType tipoVentaArticulo, int price, bool isPrice100g, int units, string description)
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            if (!this.isPriceFixed)
            {
                currentPrecio = price;
            }

            this.isCurrentPrice100g = isPrice100g;
            currentIdItem = idItem;
            if (!this.areUnitsFixed)
            {
                if (tipoVentaArticulo == SaleType.Weighing)
                {
                    currentUnits = 0;
                }
                else
                {
                    currentUnits = units;
                    currentPeso = 0;
                }
            }

            // Reapplies a pending negative sign to whatever price is now loaded, so an earlier
            // ChangePriceSign survives a new item: 250 becomes -250.
            if (isNegativePrice)
                currentPrecio = Math.Abs(currentPrecio) * -1;
            currentDescripcion = description;
            currentTipoVenta = tipoVentaArticulo;

            return result;
        }

        /// <summary>
        /// port and velocity are not used. Flags are reset and the configuration is reloaded, then
        /// InitializationCompleted is raised synchronously on the calling thread with a successful
        /// result.
        /// </summary>
        public void Initialize(int port, int velocity)
        {
            ResultFunction result = new ResultFunction();
            result.Ok = true;
            State = new DisplayFlags();
            this.LoadConfiguration();
            if (InitializationCompleted != null)
            {
                InitializationCompleted(this, new InitializationCompletedEventArgs(result));
            }
        }

        /// <summary>
        /// Returns fixed values each time; no state is read.
        /// </summary>
        public FirmwareInfo GetFirmwareInfo()
        {
            return new FirmwareInfo()
            {
                FirmwareVersion = "BPTC-SPEN000000-0.11",
                FirmwareDate = new DateTime(2010, 8, 18, 20, 31, 0, 0),
                LastAccessPassword = "0001972",
                LastAccessDate = new DateTime(2011, 6, 23, 20, 31, 0, 0),
                AccessCount = 5
            };
        }

        /// <summary>
        /// Compares the password with a fixed literal. On a match it sets IsAuthorizedState and
        /// returns a fixed random key; otherwise it reports WrongPassword and leaves
        /// IsAuthorizedState unchanged.
        /// </summary>
        public PasswordResult SendAuthorizedId(string password)
        {
            PasswordResult result = new PasswordResult();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            if (password == "111")
            {
                result.Ok = true;
                result.IsValidPassword = true;
                result.RandomKey = "4455";
                this.IsAuthorizedState = true;
            }
            else
            {
                result.Ok = false;
                result.Error = TypeScaleError.WrongPassword;
                result.IsValidPassword = false;
            }

            return result;
        }

        /// <summary>
        /// Checks the key against a fixed literal. Unlike SendAuthorizedId, it does not change
        /// IsAuthorizedState.
        /// </summary>
        public PasswordResult SendAuthorizedKey(string key)
        {
            PasswordResult result = new PasswordResult();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            if (key == "111")
            {
                result.Ok = true;
                result.IsValidKey = true;
            }
            else
            {
                result.Ok = false;
                result.Error = TypeScaleError.InvalidKey;
                result.IsValidKey = false;
            }

            return result;
        }

        public ResultFunction CancelAuthorizedState()
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            this.IsAuthorizedState = false;
            result.Ok = true;
            return result;
        }

        /// <summary>
        /// Whatever isResetHW is, the only effect is to leave the authorized state, the same as
        /// CancelAuthorizedState.
        /// </summary>
        public ResultFunction Reset(bool isResetHW)
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            this.IsAuthorizedState = false;
            result.Ok = true;
            return result;
        }

        /// <summary>
        /// Returns every item, price, units, weight and tare field to its starting value.
        /// IsItemFixed and isNegativePrice differ here: IsItemFixed is cleared, while
        /// isNegativePrice is kept, so the next SetItem still makes its price negative.
        /// </summary>
        public ResultFunction ClearDisplay()
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            currentDescripcion = "";
            currentPrecio = 0;
            currentPeso = 0;
            currentUnits = 0;
            currentIdItem = -1;
            currentTipoVenta = SaleType.Weighing;
            isPriceFixed = false;
            areUnitsFixed = false;
            IsItemFixed = false;
            isNumericTare = false;
            isFixedTare = false;
            tare = 0;
            isInProgress = false;
            DisplayInfo displayInfo = new DisplayInfo();
            displayInfo.Flags.IsProductoNoPesado = false;
            displayInfo.Flags.IsTaraNumerica = false;
            // StateChanged is raised immediately, with a fresh DisplayInfo, instead of waiting for
            // the next tick. currentDisplayInfo is not updated, so the next tick still compares
            // against the state from before the clear.
            this.SendStateChanged(displayInfo);
            result.Ok = true;

            return result;
        }

        /// <summary>
        /// Sets the tare by value without changing isFixedTare or isNumericTare. The integer is
        /// divided by 1000, so 250 is stored as 0.25.
        /// </summary>
        public TareResult Tare(int tare)
        {
            TareResult result = new TareResult();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            this.tare = ((decimal)tare) / 1000;
            result = new TareResult(this.tare);
            return result;
        }

        /// <summary>
        /// A cycle of three states driven by repeated calls while the scale is enabled. The first
        /// call sets a 0.2 tare that is not fixed. A second call, finding 0.2 already set, marks it
        /// fixed. A third call, finding it fixed, clears the tare to 0 and unfixes it.
        /// </summary>
        public TareResult Tare()
        {
            TareResult result = new TareResult();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            if (this.isFixedTare)
            {
                this.isFixedTare = false;
                this.tare = 0;
                return new TareResult(0);
            }

            if (this.tare == 0.2m)
                this.isFixedTare = true;
            this.tare = 0.2m;
            this.isNumericTare = false;
            result = new TareResult(this.tare);
            return result;
        }

        /// <summary>
        /// Rejects values that are not multiples of 5: 1002 leaves remainder 2 and returns
        /// IncorrectTareValue, while 1005 is stored as 1.005. An automatic tare is not fixed; a
        /// manual one is. Either way, the tare is marked numeric.
        /// </summary>
        public TareResult Tare(int tare, bool isAutomatic)
        {
            TareResult result = new TareResult();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            if (tare % 5 != 0)
            {
                result.Ok = false;
                result.Error = TypeScaleError.IncorrectTareValue;
                return result;
            }

            this.isFixedTare = !isAutomatic;
            this.tare = ((decimal)tare) / 1000;
            this.isNumericTare = true;
            result.Ok = true;
            result.IsFixedTare = !isAutomatic;
            result.IsNumericTare = true;
            result.ExistsTare = true;
            result.Tare = this.tare;
            return result;
        }

        /// <summary>
        /// A caller passing true always clears the tare. Otherwise the tare is cleared only when
        /// there is no positive weight, a tare exists, and it is not numeric.
        /// </summary>
        public TareResult RemoveTare(bool isNumericTare)
        {
            TareResult result = new TareResult();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            if (isNumericTare || (this.currentPeso <= 0.0m && this.tare != 0 && !this.isNumericTare))
            {
                tare = 0;
                this.isFixedTare = false;
                this.isNumericTare = false;
                result = new TareResult(0);
            }
            else
            {
                // Each failing case gets one of these three errors. With a zero tare the error is
                // NoExistsTare. With a nonzero tare, the error is CannotRemoveNumericTare if the
                // tare is numeric, and OutOfScaleRange if it is not, because in that case the
                // weight must be positive.
                result = new TareResult();
                result.Ok = false;
                if (tare == 0)
                {
                    result.Error = TypeScaleError.NoExistsTare;
                }
                else if (this.isNumericTare)
                {
                    result.Error = TypeScaleError.CannotRemoveNumericTare;
                }
                else if (this.currentPeso > 0.0m)
                {
                    result.Error = TypeScaleError.OutOfScaleRange;
                }
            }

            return result;
        }

        public ResultFunction RemovePrice()
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            return result;
        }

        /// <summary>
        /// Resets Configuration to fixed values. Only the baud rate comes from the EPELSA
        /// configuration file, with "115200" used when it is null or empty.
        /// </summary>
        public ResultFunction LoadConfiguration()
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            this.Configuration.DecimalPoint = 2;
            this.Configuration.CurrencyPosition = CurrencyPosition.NoDisplayed;
            this.Configuration.CurrencyRounding = 0;
            var config = new EPELSA.Configuration();
            config.Load();
            this.Configuration.SetBauds(string.IsNullOrEmpty(config.Bauds) ? "115200" : config.Bauds);
            this.Configuration.IPAdress = 4294967295L;
            this.Configuration.CellGain = 0;
            this.Configuration.Capacity = 1;
            this.Configuration.Model = 0;
            this.Configuration.InitialZero = 10;
            this.Configuration.KeyZero = 10;
            this.Configuration.DivsZFollow = 14;
            this.Configuration.TimeZeroFollow = 40;
            this.Configuration.DivsStability = 20;
            this.Configuration.SpecIndicOffOn = 0;
            this.Configuration.BeepWhenSelling = 1;
            this.Configuration.ClearAfterSell = 1;
            this.Configuration.ModeSold = 1;
            this.Configuration.MACAdress = "000000000000";
            result.Ok = true;
            return result;
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Stores the price and then reloads the current item through SetItem. The weight or units
        /// passed along only matter for non-Weighing items, because SetItem ignores units for
        /// Weighing.
        /// </summary>
        public ResultFunction SetPrice(int price)
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            currentPrecio = price;
            int i = currentTipoVenta == SaleType.Weighing ? currentPeso : currentUnits;
            // For a non-Weighing item, SetItem clears currentPeso when units are not fixed, just
            // as SetUnits does.
            result = this.SetItem(currentIdItem, currentTipoVenta, price, isCurrentPrice100g, i, currentDescripcion);
            return result;
        }

        /// <summary>
        /// Always switches the item to SaleType.Units. Through SetItem, this also clears the weight
        /// unless areUnitsFixed is set.
        /// </summary>
        public ResultFunction SetUnits(int units)
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            currentUnits = units;
            result = this.SetItem(currentIdItem, SaleType.Units, currentPrecio, isCurrentPrice100g, units, currentDescripcion);
            return result;
        }

        /// <summary>
        /// Units_IVA1 and Units_IVA2 go back to Weighing with zero units, and Weighing becomes
        /// Units with one unit. In both cases the price is made positive and the negative flag is
        /// cleared. Other sale types, including SaleType.Units, match no case and stay as they are,
        /// and the result is Ok either way.
        /// </summary>
        public ResultFunction ChangeSaleType()
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            switch (currentTipoVenta)
            {
                case SaleType.Units_IVA1:
                case SaleType.Units_IVA2:
                    currentTipoVenta = SaleType.Weighing;
                    currentPrecio = Math.Abs(currentPrecio);
                    isNegativePrice = false;
                    currentUnits = 0;
                    break;
                case SaleType.Weighing:
                    currentTipoVenta = SaleType.Units;
                    currentUnits = 1;
                    currentPrecio = Math.Abs(currentPrecio);
                    isNegativePrice = false;
                    break;
            }

            result.Ok = true;
            return result;

        }

        /// <summary>
        /// Toggles the sign by flipping the flag and then applying it to the absolute value, so 250
        /// becomes -250 and -250 becomes 250. SetItem and the two reset paths keep the flag
        /// consistent.
        /// </summary>
        public ResultFunction ChangePriceSign()
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            this.isNegativePrice = !this.isNegativePrice;
            currentPrecio = this.isNegativePrice ? Math.Abs(currentPrecio) * -1 : Math.Abs(currentPrecio);
            return result;
        }

        private DispatcherTimer timer;
        private bool ismodoAltaResolucion;

        /// <summary>
        /// Runs a tick at once, so listeners see the high-resolution display without waiting up to
        /// 250 ms. doChangeNextReset is not used.
        /// </summary>
        public ResultFunction ActivateHightResolution(bool activate, bool doChangeNextReset)
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            this.ismodoAltaResolucion = activate;
            this.timer_Tick(this, new EventArgs());
            result.Ok = true;
            return result;
        }

        public ResultFunction DoZero()
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            // Only raises the HayAccionEnProgreso display flag. In this class, only ClearDisplay
            // lowers it again.
            this.isInProgress = true;
            result.Ok = true;
            return result;
        }

        public GrandTotalResult GetGrandTotal()
        {
            GrandTotalResult result = new GrandTotalResult();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            // The grand totals are a fixed text block. ParseDataGrandTotal reads it with the
            // current DecimalPoint, so the parsed amounts depend on the configuration.
            StringBuilder bufferTotales = new StringBuilder();
            bufferTotales.Append(":+We_Tra.: 34;+NW_Tra.: 28;-We_Tra.: 2;-NW_Tra.: 3;+We_Amnt.: 12998;");
            bufferTotales.Append("+NW_Amnt.: 32112;-We_Amnt.: 987;-NW_Amnt.: 1288;");
            bufferTotales.Append("+Mass: 15002;-Mass: 2000;+Units: 46;-Units: 3;");
            bufferTotales.Append("Start_Date:12/01/10_:11:35:01;End_Date:13/02/10_:23:05:54;");
            result.ParseDataGrandTotal(bufferTotales.ToString(), this.Configuration.DecimalPoint);
            return result;
        }

        public ResultFunction RemoveGrandTotal()
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            return result;
        }

        /// <summary>
        /// Delegates to the overload with the current Configuration, which only checks IsEnabled.
        /// </summary>
        public ResultFunction SaveConfiguration(bool saveParamsAuthorizationRequiered)
        {
            ResultFunction result = this.SaveConfiguration(this.Configuration, saveParamsAuthorizationRequiered);
            return result;
        }

        public ResultFunction SaveConfiguration(ScaleConfiguration scaleConfiguration, bool saveParamsAuthorizationRequiered)
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            return result;
        }

        public ResultFunction CommitChangesConfiguration(bool commit)
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            return result;
        }

        public CalibrateInfo IsCalibrated()
        {
            CalibrateInfo result = new CalibrateInfo();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            result.IsCalibrated = true;
            return result;
        }

        public ResultFunction CalibrateZero()
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            return result;
        }

        public ResultFunction CalibrateWeight(int weight)
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            return result;
        }

        public ResultFunction RemoveTemporalyWeightCalibration()
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            return result;
        }

        /// <summary>
        /// IsCalibrated has already filled in the disabled error, so the check below only returns
        /// early before CalibrateWeight is set.
        /// </summary>
        public CalibrateInfo GetCalibrateWeight()
        {
            CalibrateInfo result = this.IsCalibrated();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.CalibrateWeight = decimal.Parse("500");
            return result;
        }

        /// <summary>
        /// Returns immediately; the outcome arrives later through SaleCompleted.
        /// </summary>
        public void SaleAsync(int idSeller)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.Sale), idSeller);
        }

        /// <summary>
        /// Runs on a pool thread and reads and resets the same fields that the setters and
        /// timer_Tick use on the dispatcher thread. Each exit path raises SaleCompleted exactly
        /// once through SendSaleCompleted.
        /// </summary>
        private void Sale(object status)
        {
            int idSeller = (int)status;
            TransactionService service = new TransactionService();

            bool conectado = false;

            bool pasoTransaccion = false;

            // The service test comes before the IsEnabled check, so an unreachable service is
            // reported as ServiceIsNotAvailable even when the scale is disabled. A thrown
            // exception counts as not connected.
            try
            {
                conectado = service.TestConnection();
            }
            catch
            {
                conectado = false;
            }

            if (conectado == false)
            {
                this.SendSaleCompleted(new SaleResult(TypeScaleError.ServiceIsNotAvailable));
                return;
            }

            SaleResult result = new SaleResult(new ResultFunction());

            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                this.SendSaleCompleted(result);
                return;
            }
            else if (MinimumWeight > 0 && currentPeso < MinimumWeight && currentTipoVenta == SaleType.Weighing)
            {
                result.Ok = false;
                result.Error = TypeScaleError.LessThanMinimumWeight;
                this.SendSaleCompleted(result);
                return;
            }
            else if (currentPrecio == 0)
            {
                result.Ok = false;
                result.Error = TypeScaleError.NoPriceLoaded;
                this.SendSaleCompleted(result);
                return;
            }
            else if (currentTipoVenta == SaleType.Weighing && currentPeso == 0)
            {
                result.Ok = false;
                result.Error = TypeScaleError.NoWeightRecorded;
                this.SendSaleCompleted(result);
                return;
            }
            else if (currentTipoVenta == SaleType.Units && currentUnits == 0)
            {
                result.Ok = false;
                result.Error = TypeScaleError.NoWeightRecorded;
                this.SendSaleCompleted(result);
                return;
            }

            result.Transaction = new Transaction();
            result.Transaction.IdItem = this.CurrentItem.IdItem;

            result.Transaction.IdSeller = idSeller;
            result.Transaction.Date = DateTime.Now;
            // Scales the integer price by DecimalPoint, so 1250 becomes 12.50 with 2. For any
            // other DecimalPoint, Price is left at its default.
            switch (Configuration.DecimalPoint)
            {
                case 0:
                    result.Transaction.Price = currentPrecio;
                    break;
                case 1:
                    result.Transaction.Price = currentPrecio * 0.1m;
                    break;
                case 2:
                    result.Transaction.Price = currentPrecio * 0.01m;
                    break;
                default:
                    break;
            }

            result.Transaction.Units = currentUnits;
            result.Transaction.Weight = (decimal)currentPeso * 0.001m;
            result.Transaction.Tare = tare;
            // A nonzero unit count selects unit pricing; otherwise the weight is used. For
            // example, a price of 12.50 times a weight of 1.234 (currentPeso 1234) is 15.425,
            // which rounds to 15.43 at two decimals with AwayFromZero.
            if (currentUnits != 0)
            {
                result.Transaction.Import = Math.Round(result.Transaction.Price * currentUnits, Configuration.DecimalPoint, MidpointRounding.AwayFromZero);
            }
            else
            {
                result.Transaction.Import = Math.Round(result.Transaction.Price * result.Transaction.Weight, Configuration.DecimalPoint, MidpointRounding.AwayFromZero);
            }

            try
            {
                pasoTransaccion = service.InsertTransaction(result.Transaction);
            }
            catch
            {
                pasoTransaccion = false;
            }

            // A failed or throwing insert replaces the whole result, so the built Transaction is
            // not returned with the DataBaseError.
            if (pasoTransaccion == false)
            {
                result = new SaleResult(TypeScaleError.DataBaseError);
            }

            // This reset happens whether or not the insert succeeded, but the early validation
            // returns above skip it. The weight is always cleared, while the item itself is kept
            // when IsItemFixed is set.
            this.isPriceFixed = false;
            this.areUnitsFixed = false;
            this.currentPeso = 0;
            if (!this.IsItemFixed)
            {
                currentDescripcion = "";
                currentPrecio = 0;
                currentUnits = 0;
                currentIdItem = -1;
                currentTipoVenta = SaleType.Weighing;
                this.isNegativePrice = false;
            }

            this.SendSaleCompleted(result);
        }

        public ResultFunction SetDateTime(DateTime dateTime)
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            return result;
        }

        public ResultDateTime GetDateTime()
        {
            // The Ok and Error values are written on resultDateTime itself; the inner result is
            // only used to construct it.
            ResultFunction result = new ResultFunction();
            ResultDateTime resultDateTime = new ResultDateTime(result);
            if (!this.IsEnabled)
            {
                resultDateTime.Ok = false;
                resultDateTime.Error = TypeScaleError.ScaleIsNotEnabled;
                return resultDateTime;
            }

            resultDateTime.Ok = true;
            resultDateTime.DateTime = DateTime.Now;
            return resultDateTime;
        }

        public ResultFunction DoBeep(TypeBeep typeBeep)
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            return result;
        }

        public ResultFunction RemoveMemory(TypeMemoryRemove typeMemoryRemove)
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            return result;
        }

        /// <summary>
        /// Fills the description with 17 copies of the character, so '-' gives a row of 17 dashes.
        /// </summary>
        public ResultFunction SetAlfanumericLine(char caracter)
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            this.currentDescripcion = "";
            for (int i = 0; i < 17; i++)
            {
                this.currentDescripcion += caracter.ToString();
            }

            return result;
        }

        public ResultFunction SetAlfanumericLine(string text, bool continious)
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            this.currentDescripcion = text;
            return result;
        }

        /// <summary>
        /// Only textLine1 is stored; textLine2 is not used.
        /// </summary>
        public ResultFunction SetAlfanumericLine(string textLine1, string textLine2)
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            this.currentDescripcion = textLine1;
            return result;
        }

        public ResultFunction ClearAlfanumericLine()
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = true;
            this.currentDescripcion = "";
            return result;
        }

        /// <summary>
        /// While enabled, this always reports HardwareError.
        /// </summary>
        public ResultFunction OpenCashDrawer()
        {
            ResultFunction result = new ResultFunction();
            if (!this.IsEnabled)
            {
                result.Ok = false;
                result.Error = TypeScaleError.ScaleIsNotEnabled;
                return result;
            }

            result.Ok = false;
            result.Error = TypeScaleError.HardwareError;
            return result;
        }

        /// <summary>
        /// Runs every 250 ms on the dispatcher thread, and is also called directly by
        /// ActivateHightResolution. A disabled scale sends only a DisplayInfo with IsEnabled false
        /// through Refresh and never raises StateChanged.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            DisplayInfo info = new DisplayInfo();
            if (!this.IsEnabled)
            {
                info.IsEnabled = false;
                this.currentDisplayInfo = info;
                this.SendRefresh(info);
                return;
            }

            info.IsInService = true;
            info.Flags.HayPesoCero = this.currentPeso == 0;
            // The simulated weight is always reported as stable.
            info.Flags.HayPesoEstable = true;
            info.Flags.HayTara = tare != 0;
            info.Tara = tare;
            info.Flags.IsTaraFija = isFixedTare;
            info.Flags.IsTaraNumerica = isNumericTare;
            info.Flags.HayAccionEnProgreso = isInProgress;
            info.Flags.IsProductoNoPesado = currentTipoVenta == SaleType.Units;
            info.Description = currentDescripcion;
            info.IsItemFixed = IsItemFixed;
            // High-resolution mode shows fixed weight, price and amount values instead of the
            // current fields.
            if (ismodoAltaResolucion)
            {
                info.Flags.IsModoAltaResolucion = true;
                info.Weight = 2.6m;
                info.Price = 260.0m;
                info.Import = 7231.0m;

            }
            else
            {
                info.Flags.IsModoAltaResolucion = false;
                switch (this.Configuration.DecimalPoint)
                {
                    case 0:
                        info.Price = currentPrecio;
                        break;
                    case 1:
                        info.Price = currentPrecio * 0.1m;
                        break;
                    case 2:
                        info.Price = currentPrecio * 0.01m;
                        break;
                    default:
                        break;
                }

                if (info.Flags.IsProductoNoPesado)
                {
                    info.Units = currentUnits;
                    info.Import = Math.Round(info.Units * info.Price, this.Configuration.DecimalPoint, MidpointRounding.AwayFromZero);
                }
                else
                {

                    // Integer division gives whole units and the remainder gives thousandths, so
                    // 1234 becomes 1 + 0.234 = 1.234.
                    info.Weight = currentPeso / 1000 + (currentPeso % 1000) * 0.001m;
                    info.Import = Math.Round(info.Weight * info.Price, this.Configuration.DecimalPoint, MidpointRounding.AwayFromZero);
                }

            }

            // Refresh fires on every tick. StateChanged fires only on the changes IsStateChanged
            // detects, so a change of weight alone raises only Refresh.
            this.SendRefresh(info);
            if (this.IsStateChanged(this.currentDisplayInfo, info))
            {
                SendStateChanged(info);
            }

            this.currentDisplayInfo = info;
        }

        /// <summary>
        /// Returns true for the first tick, when there is no previous info. The stable flag counts
        /// only when it turns on, not when it turns off. Weight, amount and the zero-weight flag
        /// are not compared.
        /// </summary>
        private bool IsStateChanged(DisplayInfo oldDisplayInfo, DisplayInfo newDisplayInfo)
        {
            if (oldDisplayInfo == null)
                return true;

            bool changedHayPesoEstable = !oldDisplayInfo.Flags.HayPesoEstable && newDisplayInfo.Flags.HayPesoEstable;
            bool changedDescription = oldDisplayInfo.Description != newDisplayInfo.Description;
            bool changedTara = oldDisplayInfo.Flags.HayTara != newDisplayInfo.Flags.HayTara ||
                oldDisplayInfo.Flags.IsTaraFija != newDisplayInfo.Flags.IsTaraFija ||
                oldDisplayInfo.Flags.IsTaraNumerica != newDisplayInfo.Flags.IsTaraNumerica ||
                oldDisplayInfo.Flags.IsProductoNoPesado != newDisplayInfo.Flags.IsProductoNoPesado ||
                oldDisplayInfo.Price != newDisplayInfo.Price ||
                oldDisplayInfo.Units != newDisplayInfo.Units ||
                changedHayPesoEstable ||
                changedDescription;
            return changedTara;
        }

        public bool AutoRefreshEnabled
        {
            get
            {
                return this.autoRefreshEnabled;
            }
            set
            {
                this.autoRefreshEnabled = value;
            }
        }

        public int AutoRefreshInterval
        {
            get;
            set;
        }

        private bool autoRefreshEnabled = false;

        public event EventHandler<RefreshEventArgs> Refresh;
        /// <summary>
        /// Updates State before notifying, so handlers that read State see the flags of the info
        /// they receive.
        /// </summary>
        private void SendRefresh(DisplayInfo info)
        {
            this.State = info.Flags;
            if (this.Refresh != null)
            {
                this.Refresh(this, new RefreshEventArgs(info));
            }

        }

        public event EventHandler<RefreshEventArgs> StateChanged;

        private void SendStateChanged(DisplayInfo displayInfo)
        {
            if (this.StateChanged != null)
            {
                this.StateChanged(this, new RefreshEventArgs(displayInfo));
            }
        }

        public event EventHandler<InitializationCompletedEventArgs> InitializationCompleted;

        public event EventHandler<SaleCompletedEventArgs> SaleCompleted;

        /// <summary>
        /// Posts the event with BeginInvoke, so it is raised later on the constructing thread even
        /// when Sale calls this from the pool. The handler check happens at that later time.
        /// </summary>
        private void SendSaleCompleted(SaleResult saleResult)
        {
            this.dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
            {
                if (this.SaleCompleted != null)
                {
                    this.SaleCompleted(this, new SaleCompletedEventArgs(saleResult));
                }
            }));
        }

        #endregion
    }
}
