// Stand-in for the scale's device library (EPELSA): the scale as the program drives it.
using System;

namespace EPELSA
{
    /// <summary>
    /// The scale: weight, tare, zero, the loaded item and the sale. Prices and units are integers
    /// with ScaleConfiguration.DecimalPoint implied decimals; weights and tares in thousandths.
    /// </summary>
    public interface IScale
    {
        bool IsEnabled { get; set; }
        bool IsConnected { get; }
        bool IsItemFixed { get; set; }
        int MinimumWeight { get; set; }
        ScaleConfiguration Configuration { get; }
        DisplayFlags State { get; }
        ItemScale CurrentItem { get; }

        void Initialize(int port, int velocity);
        FirmwareInfo GetFirmwareInfo();
        CalibrateInfo IsCalibrated();
        ResultFunction LoadConfiguration();
        ResultFunction SetDateTime(DateTime dateTime);
        ResultFunction SetItem(int idItem, SaleType tipoVentaArticulo, int price, bool isPrice100g, int units, string description);
        ResultFunction SetPrice(int price);
        ResultFunction SetUnits(int units);
        ResultFunction ChangeSaleType();
        ResultFunction ChangePriceSign();
        ResultFunction ClearDisplay();
        TareResult Tare();
        TareResult Tare(int tare, bool isAutomatic);
        TareResult RemoveTare(bool isNumericTare);
        ResultFunction DoZero();
        ResultFunction DoBeep(TypeBeep typeBeep);
        ResultFunction SetAlfanumericLine(string text, bool continious);
        ResultFunction SetAlfanumericLine(string textLine1, string textLine2);
        ResultFunction RemoveGrandTotal();
        ResultFunction OpenCashDrawer();

        /// <summary>
        /// The outcome arrives through SaleCompleted.
        /// </summary>
        void SaleAsync(int idSeller);

        event EventHandler<RefreshEventArgs> Refresh;
        event EventHandler<RefreshEventArgs> StateChanged;
        event EventHandler<InitializationCompletedEventArgs> InitializationCompleted;
        event EventHandler<SaleCompletedEventArgs> SaleCompleted;
    }
}
