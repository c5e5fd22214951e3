using System.ComponentModel;
using System.Windows;
using DRADEVO.Base;
using DRADEVO.Utils;
using DRADEVO.Model;
using DRADEVO.Controls;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Main sales controller; it switches between the main and auxiliary views and the edit frames,
    /// and raises PropertyChanged for bindings.
    /// </summary>
    public interface IControllerVenta : IController, INotifyPropertyChanged
    {
        IModelVenta ModelVenta { get; }
        IModelArticulo ModelArticulo { get; }

        IViewVenta ViewVenta { get; }
        IViewEdicionVenta ViewEdicionVenta { get; }

        // devuelve el tipo de venta actual (tpv, basculas a granel o self-checkout)
        TipoVenta CurrentTipoVenta { get; }

        /// <summary>
        /// showMenu decides whether the main menu is shown when the sale screen starts.
        /// </summary>
        void Execute(bool showMenu);

        // MÉTODOS PARA CAMBIO DE VISTA
        void ShowViewPrincipal();
        /// <summary>
        /// Switches to the auxiliary sale view; ShowViewPrincipal returns to the main one.
        /// </summary>
        void ShowViewAuxiliar();


        // MÉTODOS PARA CONTROL EDICION VENTAS
        void ShowFrameBusquedaArticulo();
        void ShowFrameSubTotal();
        void ShowFrameTotal();
        void ShowFrameCobroElectronico();
        void ShowFrameFichaTrazabilidad(TipoFichaTrazabilidad tipoFicha);

        /// <summary>
        /// Changing the sale type changes which sale layout and behaviour apply.
        /// </summary>
        void ChangeTipoVenta(TipoVenta tipoVenta);

        void ShowNotificacion(TipoNotificacionVenta tipoNotificacion);

        /// <summary>
        /// Sends the current sale transaction.
        /// </summary>
        void SendTransaction();

        /// <summary>
        /// Starts an electronic payment; the matching frame is shown by ShowFrameCobroElectronico.
        /// </summary>
        void IniciarCobroElectronico();
    }
}
