// Stand-in for the scale's device library (EPELSA): the scale on its serial port. No device can
// be attached to this stand-in, so it answers as a scale that is not there: it never connects,
// never refreshes, and every function fails with W14_NoSeHaPodidoAbrirPuerto.
using System;
using System.Threading;
using System.Windows.Threading;

namespace EPELSA
{
    public class Scale : IScale
    {
        private const TypeScaleError SIN_BALANZA = TypeScaleError.W14_NoSeHaPodidoAbrirPuerto;

        private Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

        public Scale()
        {
            this.Configuration = new ScaleConfiguration();
            this.State = new DisplayFlags();
        }

        public bool IsEnabled { get; set; }
        public bool IsConnected { get; private set; }
        public bool IsItemFixed { get; set; }
        public int MinimumWeight { get; set; }
        public ScaleConfiguration Configuration { get; private set; }
        public DisplayFlags State { get; private set; }

        public ItemScale CurrentItem
        {
            get { return new ItemScale(); }
        }

        private static T SinBalanza<T>() where T : ResultFunction, new()
        {
            T result = new T();
            result.Ok = false;
            result.Error = SIN_BALANZA;
            return result;
        }

        public void Initialize(int port, int velocity)
        {
            if (this.InitializationCompleted != null)
                this.InitializationCompleted(this, new InitializationCompletedEventArgs(SinBalanza<ResultFunction>()));
        }

        public FirmwareInfo GetFirmwareInfo() { return SinBalanza<FirmwareInfo>(); }
        public CalibrateInfo IsCalibrated() { return SinBalanza<CalibrateInfo>(); }
        public ResultFunction LoadConfiguration() { return SinBalanza<ResultFunction>(); }
        public ResultFunction SetDateTime(DateTime dateTime) { return SinBalanza<ResultFunction>(); }
        public ResultFunction SetItem(int idItem, SaleType tipoVentaArticulo, int price, bool isPrice100g, int units, string description) { return SinBalanza<ResultFunction>(); }
        public ResultFunction SetPrice(int price) { return SinBalanza<ResultFunction>(); }
        public ResultFunction SetUnits(int units) { return SinBalanza<ResultFunction>(); }
        public ResultFunction ChangeSaleType() { return SinBalanza<ResultFunction>(); }
        public ResultFunction ChangePriceSign() { return SinBalanza<ResultFunction>(); }
        public ResultFunction ClearDisplay() { return SinBalanza<ResultFunction>(); }
        public TareResult Tare() { return SinBalanza<TareResult>(); }
        public TareResult Tare(int tare, bool isAutomatic) { return SinBalanza<TareResult>(); }
        public TareResult RemoveTare(bool isNumericTare) { return SinBalanza<TareResult>(); }
        public ResultFunction DoZero() { return SinBalanza<ResultFunction>(); }
        public ResultFunction DoBeep(TypeBeep typeBeep) { return SinBalanza<ResultFunction>(); }
        public ResultFunction SetAlfanumericLine(string text, bool continious) { return SinBalanza<ResultFunction>(); }
        public ResultFunction SetAlfanumericLine(string textLine1, string textLine2) { return SinBalanza<ResultFunction>(); }
        public ResultFunction RemoveGrandTotal() { return SinBalanza<ResultFunction>(); }
        public ResultFunction OpenCashDrawer() { return SinBalanza<ResultFunction>(); }

        /// <summary>
        /// SaleCompleted is raised on the dispatcher of the thread that built the scale.
        /// </summary>
        public void SaleAsync(int idSeller)
        {
            SaleResult result = new SaleResult(SIN_BALANZA);
            this.dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                if (this.SaleCompleted != null)
                    this.SaleCompleted(this, new SaleCompletedEventArgs(result));
            }));
        }

        public event EventHandler<RefreshEventArgs> Refresh;
        public event EventHandler<RefreshEventArgs> StateChanged;
        public event EventHandler<InitializationCompletedEventArgs> InitializationCompleted;
        public event EventHandler<SaleCompletedEventArgs> SaleCompleted;
    }
}
