/*
 * Main sale view that is both a view and a region. It gives the sale controller access to the
 * layout, the display controller and each sub-region: user and item selection, toolbar, packaging,
 * popups, keyboard, message box, ticket, main menu, packaging navigator and printers. The view
 * itself only shows or hides a message popup.
 */
using System.Windows;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Controls;

namespace DRADEVO.Modules.Venta
{
    public interface IViewVenta : IView, IRegion
    {
        IControllerVenta Controller { get; }

        LayoutVenta LayoutVenta { get; }

        IRegionSeleccionUsuario RegionSeleccionUsuario { get; }
        IRegionSeleccionArticuloVenta RegionSeleccionArticulo { get; }
        IRegionToolBarVenta RegionToolBarVenta { get; }

        IControllerDisplay ControllerDisplay { get; }

        IRegionEnvasado RegionEnvasado { get; }
        IRegionPopupTaraNumerica RegionPopupTaraNumerica { get; }
        IRegionPopupEntrarNumero RegionPopupEntrarNumero { get; }
        IRegionConfiguracionSeleccionArticuloVenta RegionConfiguracionSeleccionArticuloVenta { get; }
        IRegionTeclado RegionTeclado { get; }
        DRADEVO.Base.IRegionMessageBox RegionMessageBox { get; }
        IRegionPopupBusquedaPLU RegionPopupBusquedaPLU { get; }
        IRegionPopupLoteOrden RegionPopupLoteOrden { get; }
        IRegionTiquetVentaTPV RegionTiquetVenta { get; }

        IRegionMenuPrincipal RegionMenuPrincipal { get; }
        IRegionNavegadorEnvasado RegionNavegadorEnvasado { get; }
        IRegionPopupImpresoras RegionPopupImpresoras { get; }

        /// <summary>
        /// Password entry is exposed as a numeric-entry balloon control, not as an
        /// IRegionEntradaPassword region.
        /// </summary>
        DRADEVO.Controls.BalloonEntradaNumerica BalloonEntradaPassword { get; }

        void ShowMessagePopup(string message);
        void HideMessagePopup();

    }
}
