/*
 * Sale-editing view tied to its sale controller. Each ShowFrame method switches to one editing
 * frame (search, subtotal, total, electronic payment, tariff, customer or traceability), and the
 * message methods show text in a popup or box.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Venta
{
    public interface IViewEdicionVenta : IView, IRegion
    {
        IControllerVenta Controller { get; }

        void ShowFrameBusquedaArticulo();
        void ShowFrameSubTotal();
        void ShowFrameTotal();
        void ShowFrameCobroElectronico();
        void ShowFrameSeleccionTarifa();
        void ShowFrameSeleccionCliente();
        void ShowFrameSeleccionFichaTrazabilidad(TipoFichaTrazabilidad tipoFicha);
        void ShowMessagePopup(string message);
        void HideMessagePopup();
        void ShowMessageBox(string titulo, string message);
    }
}
