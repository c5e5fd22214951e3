/*
 * Declares the scale side of a sale: the device and its configuration, the current weight and its
 * stability, tare and zero, and price and unit entry. SetItem passes item id, image, sale type,
 * price, units, description and item tare. The Execute methods take a user id. The Async methods
 * return void, so their outcome can only arrive through OnSaleCompleted, OnNotificacion and
 * OnPesoChanged.
 */
using System.Windows.Media.Imaging;
using EPELSA;

namespace DRADEVO.Model
{
    /// <summary>
    /// Shared delegate for sale notices, also used by IModelVenta and IProcesoVenta.
    /// </summary>
    public delegate void NotificacionVentaEventHandler(object sender, NotificacionVentaEventArgs e); 

    public interface IModelScale
    {
        IScale Scale { get; }

        IConfiguration ScaleConfiguration { get; }

        int DecimalesBalanza { get; }

        bool HayTaraNumerica { get; }

        bool HayTaraNumericaArticulo { get; }

        decimal CurrentWeight { get; }

        bool IsCurrentWeightStable { get; }

        event System.EventHandler<SaleCompletedEventArgs> OnSaleCompleted;

        event NotificacionVentaEventHandler OnNotificacion;

        event System.EventHandler OnPesoChanged;

        void TareAsync();

        void RemoveTare();
        bool SetNumericTare(int value);
        void RemoveNumericTare();

        void ZeroAsync();

        void ChangeSaleType();

        void ChangeSign();

        ResultFunction SetPrice(int value);
        ResultFunction SetUnits(int value);

        void SetItem(int idArticulo, BitmapImage imagenArticulo, SaleType tipoVenta, decimal precio, int unidades, string descripcion, decimal taraArticulo);
        void ExecuteSaleAsync(int idUsuario);
        void ExecuteSalePriceZeroAsync(int idUsuario);

        void SendInformacionTotal(int operaciones, string importeFormateado, int duracion);

        void RemoveInfoTotal();

        void DoSleep();

        decimal RedondearPeso(decimal peso);

        string GetExceptionMessage(TypeScaleError error);
    }

}
