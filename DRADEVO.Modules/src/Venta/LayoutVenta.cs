/*
 * Arranges the sale screen by keeping a visible and enabled flag for each numbered region in a
 * LayoutList, recomputing those flags and the canvas positions from the current sale type and sale
 * state, then copying them onto the view's regions. ChangeTipoVenta or ChangeEstado triggers
 * RefreshLayout, which runs the Arrange steps in a fixed order and ends with Refresh, the only
 * place the flags reach the view. ShowRegion and HideRegion change one flag at a time and call
 * Refresh directly. The constructor wires the popups' close events back into HideRegion, so the
 * flags stay in step when a popup closes itself. The lot-editing events swap the display for the
 * alphabetic keyboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Modules.Venta;
namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Holds no layout of its own beyond layoutList; every visibility decision ends up there and is
    /// read back in Refresh.
    /// </summary>
    public class LayoutVenta
    {
        /// <summary>
        /// The screen whose regions are positioned and shown; also the source of the popup events
        /// subscribed in the constructor.
        /// </summary>
        private ViewVenta viewVenta;
        /// <summary>
        /// Visibility and enabled flags keyed by region number; Refresh maps the numbers to view
        /// regions (for example 2 to the article selector, 24 to favourites, 5 to the keypad).
        /// </summary>
        private LayoutList layoutList;
        /// <summary>
        /// Stays null until ChangeTipoVenta runs; RefreshLayout does nothing while it is null.
        /// </summary>
        private DRADEVO.Entities.TipoVenta tipoVenta;
        /// <summary>
        /// Starts at the enum's default value; only ChangeEstado assigns it, directly or through
        /// ChangeTipoVenta.
        /// </summary>
        private EstadoVenta estado;
        /// <summary>
        /// Cleared while a lot is being edited in the lot/order popup, which hides the display and,
        /// for sale type 5, the toolbar on the next RefreshLayout.
        /// </summary>
        private bool isDisplayVisible = true;
        /// <summary>
        /// Registers every region number up front so later SetVisible and IsRegionVisible calls
        /// find an entry, then hooks the popup events.
        /// </summary>
        public LayoutVenta(ViewVenta view)
        {
            viewVenta = view;
            layoutList = new LayoutList();
            // ShowRegion and HideRegion cast TipoRegionVenta values to int, so these numbers must
            // match that enum's values for those calls to reach the right entry.
            layoutList.AddItem(4, false);
            layoutList.AddItem(2, false);
            layoutList.AddItem(1, false);
            layoutList.AddItem(7, false);
            layoutList.AddItem(8, false);
            layoutList.AddItem(3, false);
            layoutList.AddItem(9, false);
            layoutList.AddItem(5, false);
            layoutList.AddItem(6, false);
            layoutList.AddItem(10, false);
            layoutList.AddItem(11, false);
            layoutList.AddItem(12, false);
            layoutList.AddItem(13, false);
            layoutList.AddItem(21, false);
            layoutList.AddItem(24, false);
            // The entries from here on are added with true; these are the numbers Refresh maps to
            // the message box, the popups and the password balloon.
            layoutList.AddItem(20, true);
            layoutList.AddItem(15, true);
            layoutList.AddItem(23, true);
            layoutList.AddItem(14, true);
            layoutList.AddItem(16, true);
            layoutList.AddItem(18, true);
            layoutList.AddItem(22, true);
            // Routing each close event through HideRegion clears the flag, re-enables the article
            // selector for popups and refreshes the view; closing the popup on its own would leave
            // the flag set.
            viewVenta.RegionPopupTaraNumerica.OnClosed += delegate (object sender, EventArgs e)
            {
                HideRegion(TipoRegionVenta.RegionPopupTaraNumerica);
            };
            viewVenta.RegionPopupEntrarNumero.OnClosed += delegate (object sender, EventArgs e)
            {
                HideRegion(TipoRegionVenta.RegionPopupEntrarNumero);
            };
            viewVenta.RegionPopupLoteOrden.OnClosed += delegate (object sender, EventArgs e)
            {
                HideRegion(TipoRegionVenta.RegionPopupLoteOrden);
            };
            // Hides the display and shows region 6, the alphabetic keyboard in Refresh.
            // RefreshLayout then recomputes 7, 8 and 9 from the sale type and state, so those
            // three values come from ArrangeToolBarVenta rather than from the lines here.
            viewVenta.regionPopupLoteOrden.OnEdicionLoteIniciada += delegate (object sender, EventArgs e)
            {
                isDisplayVisible = false;
                layoutList.SetVisible(4, false);
                layoutList.SetVisible(6, true);
                layoutList.SetVisible(7, false);
                layoutList.SetVisible(8, false);
                layoutList.SetVisible(9, false);
                RefreshLayout();
            };
            // Restores the display and hides the alphabetic keyboard; the toolbar flags are again
            // rebuilt by RefreshLayout.
            viewVenta.regionPopupLoteOrden.OnEdicionLoteFinalizada += delegate (object sender, EventArgs e)
            {
                isDisplayVisible = true;
                layoutList.SetVisible(4, true);
                layoutList.SetVisible(6, false);
                RefreshLayout();
            };
            viewVenta.regionPopupImpresoras.OnClosed += delegate (object sender, EventArgs e)
            {
                HideRegion(TipoRegionVenta.RegionPopupImpresoras);
            };
            viewVenta.RegionMessageBox.OnClosed += delegate (object sender, EventArgs e)
            {
                HideRegion(TipoRegionVenta.RegionMessageBox);
            };
            viewVenta.RegionPopupBusquedaPLU.OnClosed += delegate (object sender, EventArgs e)
            {
                HideRegion(TipoRegionVenta.RegionPopupBusquedaPLU);
            };
            viewVenta.RegionMenuPrincipal.OnClosed += delegate (object sender, EventArgs e)
            {
                HideRegion(TipoRegionVenta.RegionMenuPrincipal);
            };
        }
        /// <summary>
        /// Derives the state from the sale type id: 7 gives Password, 4 and 5 give InicioEnvasado,
        /// and 1, 2, 3 and any other id keep VentaArticulo.
        /// </summary>
        public void ChangeTipoVenta(DRADEVO.Entities.TipoVenta newTipoVenta)
        {
            EstadoVenta newEstado = EstadoVenta.VentaArticulo;
            switch (newTipoVenta.IdTipoVenta)
            {
                case 7:
                    newEstado = EstadoVenta.Password;
                    break;
                case 5:
                    newEstado = EstadoVenta.InicioEnvasado;
                    break;
                case 1:
                case 2:
                case 3:
                    newEstado = EstadoVenta.VentaArticulo;
                    break;
                case 4:
                    newEstado = EstadoVenta.InicioEnvasado;
                    break;
            }
            // Stored before refreshing so every Arrange step reads the new type.
            this.tipoVenta = newTipoVenta;
            // ChangeEstado skips the refresh when the state is unchanged, so this path calls
            // RefreshLayout itself; otherwise a type change between two types with the same state,
            // such as 1 to 2, would not redraw.
            if (estado != newEstado)
            {
                ChangeEstado(newEstado);
            }
            else
            {
                RefreshLayout();
            }
        }
        /// <summary>
        /// Does nothing when the state is unchanged; any state is accepted, and if no sale type is
        /// set yet the stored state only takes effect on a later RefreshLayout.
        /// </summary>
        public void ChangeEstado(EstadoVenta estado)
        {
            if (this.estado != estado)
            {
                this.estado = estado;
                RefreshLayout();
            }
        }
        /// <summary>
        /// The order matters: vendor visibility feeds the article selector, whose configuration
        /// then sizes and places the favourites row, and Refresh runs last to push all flags to the
        /// view.
        /// </summary>
        public void RefreshLayout()
        {
            if (tipoVenta != null)
            {
                // Types 7 and 5 never show favourites, and for them the data service is not
                // queried at all thanks to short-circuit evaluation.
                bool existenFavoritos = tipoVenta.IdTipoVenta != 7 && tipoVenta.IdTipoVenta != 5 && ExistenFavoritos();
                ArrangeDisplay(isDisplayVisible);
                // Also sets the flag for region 3 as a side effect.
                bool vendedorVisible = ArrangeSelectorVendedor();
                // Returns null when neither families nor articles are shown, in which case the
                // favourites row keeps its previous size and position.
                ConfiguracionSeleccionArticuloVenta config = ArrangeSelectorFamiliasYArticulos(vendedorVisible, existenFavoritos);
                ArrangeSelectorFavorito(config, vendedorVisible, existenFavoritos);
                ArrangeToolBarVenta();
                ArrangeTecladoNumerico();
                ArrangePanelInfo();
                ArrangeTiquetVenta();
                ArrangePanelEnvasado();
                ArrangeNavegadorEnvasado();
                ArrangePosicionPopups();
                Refresh();
            }
        }
        /// <summary>
        /// Any exception from the container or data service is swallowed and reported as no
        /// favourites, so a data failure only hides the favourites row.
        /// </summary>
        private bool ExistenFavoritos()
        {
            bool existenFavoritos = false;
            try
            {
                IDataServiceArticulo ds = Container.Instance.Get<IDataServiceArticulo>();
                DRADEVO.Entities.Seccion seccionDefecto = ds.GetSeccionDefecto();
                // With no default section the query is made for section id 0.
                int idSeccion = ((seccionDefecto != null) ? seccionDefecto.IdSeccion : 0);
                existenFavoritos = ds.ExistenFavoritos(idSeccion);
            }
            catch
            {
            }
            return existenFavoritos;
        }
        /// <summary>
        /// Takes the visibility as a parameter; RefreshLayout passes the isDisplayVisible field.
        /// </summary>
        private void ArrangeDisplay(bool isDisplayVisible)
        {
            if (isDisplayVisible)
            {
                // PosicionDisplay 1 puts the display at y 622; every other value puts it at y 39.
                // The other Arrange methods follow the same split.
                if (tipoVenta.PosicionDisplay == 1)
                {
                    viewVenta.ControllerDisplay.Show(new Point(10.0, 622.0));
                }
                else
                {
                    viewVenta.ControllerDisplay.Show(new Point(10.0, 39.0));
                }
            }
            else
            {
                viewVenta.ControllerDisplay.HideDisplay();
            }
        }
        /// <summary>
        /// Returns whether the vendor selector is shown, which GetConfigSelectorArticulos uses to
        /// choose its layout.
        /// </summary>
        private bool ArrangeSelectorVendedor()
        {
            bool vendedorVisible = false;
            // Ids not listed here, such as 6, leave the selector hidden and unpositioned.
            switch (tipoVenta.IdTipoVenta)
            {
                case 1:
                case 2:
                case 3:
                    vendedorVisible = true;
                    viewVenta.RegionSeleccionUsuario.SetModoSeleccionVenta();
                    if (tipoVenta.PosicionDisplay == 1)
                    {
                        Canvas.SetTop(viewVenta.RegionSeleccionUsuario as FrameworkElement, 30.0);
                    }
                    else
                    {
                        Canvas.SetTop(viewVenta.RegionSeleccionUsuario as FrameworkElement, 237.0);
                    }
                    // With families shown the selector starts at x 180 and is 800 wide (ending at
                    // 980); without them it starts at x 30 and is 980 wide.
                    if (tipoVenta.MostrarFamilias)
                    {
                        Canvas.SetLeft(viewVenta.RegionSeleccionUsuario as FrameworkElement, 180.0);
                        viewVenta.RegionSeleccionUsuario.SetListBoxSize(800.0, 100.0);
                    }
                    else
                    {
                        Canvas.SetLeft(viewVenta.RegionSeleccionUsuario as FrameworkElement, 30.0);
                        viewVenta.RegionSeleccionUsuario.SetListBoxSize(980.0, 100.0);
                    }
                    break;
                case 7:
                    vendedorVisible = false;
                    break;
                case 4:
                case 5:
                    // For types 4 and 5 the vendor is chosen only at the start of packing, using
                    // the start-of-selection mode and a different position.
                    vendedorVisible = estado == EstadoVenta.InicioEnvasado;
                    if (vendedorVisible)
                    {
                        viewVenta.RegionSeleccionUsuario.SetModoSeleccionAlInicio();
                        Canvas.SetLeft(viewVenta.RegionSeleccionUsuario as FrameworkElement, 15.0);
                        if (tipoVenta.PosicionDisplay == 1)
                        {
                            Canvas.SetTop(viewVenta.RegionSeleccionUsuario as FrameworkElement, 85.0);
                        }
                        else
                        {
                            Canvas.SetTop(viewVenta.RegionSeleccionUsuario as FrameworkElement, 290.0);
                        }
                    }
                    break;
            }
            // Stored here but only reaches the view when Refresh runs.
            layoutList.SetVisible(3, vendedorVisible);
            return vendedorVisible;
        }
        /// <summary>
        /// Returns the configuration that was applied, or null when both selectors are hidden; the
        /// vendor and favourites flags only shape the configuration.
        /// </summary>
        private ConfiguracionSeleccionArticuloVenta ArrangeSelectorFamiliasYArticulos(bool isVisibleVendedores, bool mostrarFavoritos)
        {
            ConfiguracionSeleccionArticuloVenta config = null;
            bool mostrarFamilia = false;
            bool mostrarArticulo = false;
            switch (tipoVenta.IdTipoVenta)
            {
                case 1:
                case 2:
                case 3:
                    mostrarFamilia = true;
                    mostrarArticulo = true;
                    break;
                case 4:
                    // Type 4 shows families and articles in every state except InicioEnvasado,
                    // when only the vendor selector is shown.
                    mostrarFamilia = estado != EstadoVenta.InicioEnvasado;
                    mostrarArticulo = mostrarFamilia;
                    break;
                case 7:
                    mostrarFamilia = false;
                    mostrarArticulo = true;
                    break;
                case 5:
                    // Type 5 shows them only in the SelectorArticulos state.
                    mostrarFamilia = estado == EstadoVenta.SelectorArticulos;
                    mostrarArticulo = mostrarFamilia;
                    break;
            }
            if (mostrarArticulo || mostrarFamilia)
            {
                config = GetConfigSelectorArticulos(isVisibleVendedores, mostrarFamilia, mostrarFavoritos);
                // When favourites are shown the article region moves down by one article item
                // height plus a 5 gap; with an item height of 80 and PosicionDisplay other than 1
                // the top becomes 205 + 85 = 290.
                double ajusteTop = (mostrarFavoritos ? (config.ItemSizeArticulo.Height + 5.0) : 0.0);
                if (tipoVenta.PosicionDisplay == 1)
                {
                    Canvas.SetTop(viewVenta.RegionSeleccionArticulo as FrameworkElement, 110.0 + ajusteTop);
                }
                else
                {
                    Canvas.SetTop(viewVenta.RegionSeleccionArticulo as FrameworkElement, 205.0 + ajusteTop);
                }
                // Assigned after the top is set so the region receives a configuration already
                // shrunk for favourites by GetConfigSelectorArticulos.
                viewVenta.RegionSeleccionArticulo.Configuracion = config;
            }
            layoutList.SetVisible(1, mostrarFamilia);
            layoutList.SetVisible(2, mostrarArticulo);
            return config;
        }
        /// <summary>
        /// Sets flag 24 for both visibility and enabled, then sizes and places the favourites row
        /// from the article configuration so it lines up with the article grid.
        /// </summary>
        private void ArrangeSelectorFavorito(ConfiguracionSeleccionArticuloVenta config, bool isVisibleVendedores, bool mostrarFavoritos)
        {
            // Hidden and disabled whenever favourites do not exist, which RefreshLayout also
            // forces for types 7 and 5.
            if (!mostrarFavoritos)
            {
                layoutList.SetVisible(24, false);
                layoutList.SetEnabled(24, false);
                return;
            }
            switch (tipoVenta.IdTipoVenta)
            {
                case 7:
                case 5:
                    layoutList.SetVisible(24, false);
                    layoutList.SetEnabled(24, false);
                    break;
                default:
                    {
                        // For other types the row is hidden during InicioEnvasado, matching the
                        // state in which type 4 hides its article selector.
                        bool flag = estado != EstadoVenta.InicioEnvasado;
                        layoutList.SetVisible(24, flag);
                        layoutList.SetEnabled(24, flag);
                        break;
                    }
            }
            // With no configuration the flag is still set, but size and position are left as they
            // were.
            if (config == null)
            {
                return;
            }
            // One row tall: the width of the article viewer and the height of a single article
            // item.
            Size size = new Size(config.ViewerSizeArticulos.Width, config.ItemSizeArticulo.Height);
            viewVenta.RegionSeleccionFavorito.SetListBoxSize(size);
            viewVenta.RegionSeleccionFavorito.SetItemSize(config.ItemSizeArticulo);
            double left = config.PosicionSelectorArticulos.X;
            Canvas.SetLeft(viewVenta.RegionSeleccionFavorito as UIElement, left);
            // Uses the same base offsets as the article region (110 or 205) plus the selector's Y,
            // so the row sits where the article grid would start before ajusteTop pushed the
            // region down.
            double top = ((tipoVenta.PosicionDisplay == 1) ? (110.0 + config.PosicionSelectorArticulos.Y) : (205.0 + config.PosicionSelectorArticulos.Y));
            Canvas.SetTop(viewVenta.RegionSeleccionFavorito as UIElement, top);
            // Puts the scroll control at the paginator's right limit minus a 20 margin, relative
            // to the row; with a limit of 1020 and left 183 that is 1020 - 183 - 20 = 817.
            double posHScroll = config.TopeLateralPaginadorArticulos - left - 20.0;
            viewVenta.regionSeleccionFavorito.SetPosicionHorizontalScroll(posHScroll);
        }
        /// <summary>
        /// Picks positions, zoom and viewer sizes from one of four branches, one per combination of
        /// vendor and family visibility, then lets Calcular derive the rest; the third flag only
        /// shrinks the article viewer.
        /// </summary>
        private ConfiguracionSeleccionArticuloVenta GetConfigSelectorArticulos(bool isVisibleVendedores, bool isVisibleFamilias, bool existenFavoritos)
        {
            ConfiguracionSeleccionArticuloVenta config = new ConfiguracionSeleccionArticuloVenta();
            config.ItemSizeFamilia = new Size(166.0, 52.0);
            // NumeroZoom keeps the raw 1-3 setting, while the switches below translate it into
            // Zoom; any other value leaves Zoom and PorcentajeDesproporcion untouched.
            config.NumeroZoom = tipoVenta.ZoomArticulos;
            config.IsPaginadorArticulosVisible = true;
            // Default right limit of the article paginator; only the packing-with-favourites case
            // below narrows it.
            config.TopeLateralPaginadorArticulos = 1020.0;
            // Vendor and families both shown: articles start at x 183, to the right of the
            // 166-wide family column at x 10.
            if (isVisibleVendedores && isVisibleFamilias)
            {
                if (tipoVenta.PosicionDisplay == 1)
                {
                    config.PosicionSelectorArticulos = new Point(183.0, 37.0);
                    config.PosicionSelectorFamilias = new Point(10.0, 37.0);
                }
                else
                {
                    config.PosicionSelectorArticulos = new Point(183.0, 141.0);
                    config.PosicionSelectorFamilias = new Point(10.0, 141.0);
                }
                switch (tipoVenta.ZoomArticulos)
                {
                    case 1:
                        config.Zoom = 61;
                        config.PorcentajeDesproporcion = 0.0;
                        break;
                    case 2:
                        config.Zoom = 74;
                        config.PorcentajeDesproporcion = 0.0;
                        break;
                    case 3:
                        config.Zoom = 87;
                        config.PorcentajeDesproporcion = 7.0;
                        break;
                }
                config.ViewerSizeArticulos = new Size(785.0, 450.0);
                config.ViewerSizeFamilias = new Size(166.0, 421.0);
            }
            else if (isVisibleVendedores && !isVisibleFamilias)
            {
                if (tipoVenta.PosicionDisplay == 1)
                {
                    config.PosicionSelectorArticulos = new Point(10.0, 37.0);
                    config.PosicionSelectorFamilias = new Point(0.0, 0.0);
                }
                else
                {
                    config.PosicionSelectorArticulos = new Point(10.0, 145.0);
                    config.PosicionSelectorFamilias = new Point(0.0, 0.0);
                }
                switch (tipoVenta.ZoomArticulos)
                {
                    case 1:
                        config.Zoom = 62;
                        config.PorcentajeDesproporcion = 0.0;
                        break;
                    case 2:
                        config.Zoom = 74;
                        config.PorcentajeDesproporcion = 0.0;
                        break;
                    case 3:
                        config.Zoom = 93;
                        config.PorcentajeDesproporcion = 0.0;
                        break;
                }
                config.ViewerSizeArticulos = new Size(990.0, 450.0);
                config.ViewerSizeFamilias = new Size(0.0, 0.0);
            }
            else
            {
                if (!isVisibleVendedores && isVisibleFamilias)
                {
                    if (tipoVenta.PosicionDisplay == 1)
                    {
                        // Type 5 at zoom 3 uses Y -15 instead of -35; the other cases share -35.
                        if (tipoVenta.ZoomArticulos == 3 && tipoVenta.IdTipoVenta == 5)
                        {
                            config.PosicionSelectorArticulos = new Point(183.0, -15.0);
                            config.PosicionSelectorFamilias = new Point(10.0, -15.0);
                        }
                        else
                        {
                            config.PosicionSelectorArticulos = new Point(183.0, -35.0);
                            config.PosicionSelectorFamilias = new Point(10.0, -35.0);
                        }
                    }
                    else
                    {
                        config.PosicionSelectorArticulos = new Point(183.0, 75.0);
                        config.PosicionSelectorFamilias = new Point(10.0, 75.0);
                    }
                    // True only for type 4 in InicioTicketRestaurante, the same condition under
                    // which ArrangeTiquetVenta shows region 11; it narrows the article viewer to
                    // 500, moves the paginator limit to 710 and uses zoom 87 instead of 98.
                    bool mostrarFavoritosEnvasado = tipoVenta.IdTipoVenta == 4 && estado == EstadoVenta.InicioTicketRestaurante;
                    switch (tipoVenta.ZoomArticulos)
                    {
                        case 1:
                            config.Zoom = 62;
                            config.PorcentajeDesproporcion = 5.0;
                            break;
                        case 2:
                            config.Zoom = 73;
                            config.PorcentajeDesproporcion = 7.0;
                            break;
                        case 3:
                            if (mostrarFavoritosEnvasado)
                            {
                                config.Zoom = 87;
                            }
                            else
                            {
                                config.Zoom = 98;
                            }
                            config.PorcentajeDesproporcion = 5.0;
                            break;
                    }
                    config.ViewerSizeFamilias = new Size(166.0, 421.0);
                    if (!mostrarFavoritosEnvasado)
                    {
                        config.ViewerSizeArticulos = new Size(790.0, 490.0);
                    }
                    else
                    {
                        config.ViewerSizeArticulos = new Size(500.0, 490.0);
                        config.TopeLateralPaginadorArticulos = 710.0;
                    }
                }
                else if (!isVisibleVendedores && !isVisibleFamilias)
                {
                    if (tipoVenta.PosicionDisplay == 1)
                    {
                        if (tipoVenta.ZoomArticulos == 3)
                        {
                            config.PosicionSelectorArticulos = new Point(10.0, -45.0);
                        }
                        else
                        {
                            config.PosicionSelectorArticulos = new Point(10.0, -65.0);
                        }
                        config.PosicionSelectorFamilias = new Point(0.0, 0.0);
                    }
                    else
                    {
                        if (tipoVenta.ZoomArticulos == 2)
                        {
                            config.PosicionSelectorArticulos = new Point(10.0, -18.0);
                        }
                        else
                        {
                            config.PosicionSelectorArticulos = new Point(10.0, -10.0);
                        }
                        config.PosicionSelectorFamilias = new Point(0.0, 0.0);
                    }
                    switch (tipoVenta.ZoomArticulos)
                    {
                        case 1:
                            config.Zoom = 62;
                            config.PorcentajeDesproporcion = 0.0;
                            break;
                        case 2:
                            config.Zoom = 74;
                            config.PorcentajeDesproporcion = 0.0;
                            break;
                        case 3:
                            config.Zoom = 93;
                            config.PorcentajeDesproporcion = 0.0;
                            break;
                    }
                    config.ViewerSizeArticulos = new Size(990.0, 590.0);
                    config.ViewerSizeFamilias = new Size(0.0, 0.0);
                }
            }
            // Must run after the sizes above are set; ItemSizeArticulo is not assigned in this
            // method and is read afterwards.
            config.Calcular();
            // Removes one article item height from the viewer to leave room for the favourites
            // row, then recalculates; with a 450 viewer and items 100 high the viewer becomes 350.
            // Math.Max keeps the height from going below 0.
            if (existenFavoritos)
            {
                config.ViewerSizeArticulos = new Size(config.ViewerSizeArticulos.Width, Math.Max(config.ViewerSizeArticulos.Height - config.ItemSizeArticulo.Height, 0.0));
                config.Calcular();
            }
            return config;
        }
        /// <summary>
        /// Sets three flags: the toolbar itself (7), its sale buttons (8) and the sale buttons with
        /// total (9).
        /// </summary>
        private void ArrangeToolBarVenta()
        {
            bool toolBarVisible = false;
            bool toolBarBotonesVentaVisible = false;
            bool areBotonesVentaYTotalVisibles = false;
            switch (tipoVenta.IdTipoVenta)
            {
                case 1:
                case 2:
                case 3:
                    toolBarVisible = true;
                    toolBarBotonesVentaVisible = true;
                    // Types 1-3 always show the toolbar and buttons, but the total only in the
                    // Venta state.
                    areBotonesVentaYTotalVisibles = estado == EstadoVenta.Venta;
                    break;
                case 4:
                    toolBarVisible = true;
                    toolBarBotonesVentaVisible = estado == EstadoVenta.InicioTicketRestaurante;
                    areBotonesVentaYTotalVisibles = estado == EstadoVenta.InicioTicketRestaurante;
                    break;
                case 5:
                    // Type 5 hides the toolbar while a lot is edited, since isDisplayVisible is
                    // false then.
                    toolBarVisible = isDisplayVisible;
                    toolBarBotonesVentaVisible = estado != EstadoVenta.InicioEnvasado;
                    areBotonesVentaYTotalVisibles = false;
                    break;
                case 7:
                    toolBarVisible = false;
                    toolBarBotonesVentaVisible = false;
                    break;
            }
            layoutList.SetVisible(7, toolBarVisible);
            layoutList.SetVisible(8, toolBarBotonesVentaVisible);
            layoutList.SetVisible(9, areBotonesVentaYTotalVisibles);
            // The toolbar is only repositioned when at least one of its flags is set; otherwise it
            // keeps its last top.
            if (toolBarVisible || toolBarBotonesVentaVisible || areBotonesVentaYTotalVisibles)
            {
                if (tipoVenta.PosicionDisplay == 1)
                {
                    Canvas.SetTop(viewVenta.RegionToolBarVenta as FrameworkElement, 570.0);
                }
                else
                {
                    Canvas.SetTop(viewVenta.RegionToolBarVenta as FrameworkElement, 185.0);
                }
            }
        }
        private void ArrangeTecladoNumerico()
        {
            // The keypad is shown for every type except 7.
            bool tecladoVisible = tipoVenta.IdTipoVenta != 7;
            layoutList.SetVisible(5, tecladoVisible);
            if (tecladoVisible)
            {
                if (tipoVenta.PosicionDisplay == 1)
                {
                    Canvas.SetTop(viewVenta.RegionTeclado as FrameworkElement, 0.0);
                }
                else
                {
                    // The negative top is set only when PosicionDisplay is not 1, the same case in
                    // which the display is at y 39.
                    Canvas.SetTop(viewVenta.RegionTeclado as FrameworkElement, -532.0);
                }
            }
        }
        private void ArrangePanelInfo()
        {
            // The info panel is the reverse of the keypad: shown only for type 7.
            bool panelInfoVisible = tipoVenta.IdTipoVenta == 7;
            layoutList.SetVisible(10, panelInfoVisible);
            if (panelInfoVisible)
            {
                if (tipoVenta.PosicionDisplay == 1)
                {
                    Canvas.SetTop(viewVenta.RegionPanelInfo as FrameworkElement, 622.0);
                }
                else
                {
                    Canvas.SetTop(viewVenta.RegionPanelInfo as FrameworkElement, 38.0);
                }
            }
        }
        /// <summary>
        /// Positions the four popups and sets the printer popup's Y, choosing arrow direction to
        /// match the display: with PosicionDisplay 1 they sit at x 710 with the arrow pointing
        /// down, otherwise at x 445 with it pointing up.
        /// </summary>
        private void ArrangePosicionPopups()
        {
            if (tipoVenta.PosicionDisplay == 1)
            {
                Canvas.SetTop(viewVenta.regionPopupTaraNumerica, 435.0);
                Canvas.SetLeft(viewVenta.regionPopupTaraNumerica, 710.0);
                viewVenta.RegionPopupTaraNumerica.PosicionFlechaArriba = false;
                Canvas.SetTop(viewVenta.RegionPopupBusquedaPLU as FrameworkElement, 370.0);
                Canvas.SetLeft(viewVenta.RegionPopupBusquedaPLU as FrameworkElement, 710.0);
                viewVenta.RegionPopupBusquedaPLU.PosicionFlechaArriba = false;
                viewVenta.RegionPopupImpresoras.SetPositionYPopup(30);
                Canvas.SetTop(viewVenta.regionPopupLoteOrden, 330.0);
                Canvas.SetLeft(viewVenta.regionPopupLoteOrden, 710.0);
                viewVenta.RegionPopupLoteOrden.PosicionFlechaArriba = false;
                Canvas.SetTop(viewVenta.regionPopupEntrarNumero, 435.0);
                Canvas.SetLeft(viewVenta.regionPopupEntrarNumero, 710.0);
                viewVenta.regionPopupEntrarNumero.PosicionFlechaArriba = false;
            }
            else
            {
                Canvas.SetTop(viewVenta.regionPopupTaraNumerica, 190.0);
                Canvas.SetLeft(viewVenta.regionPopupTaraNumerica, 445.0);
                viewVenta.regionPopupTaraNumerica.PosicionFlechaArriba = true;
                Canvas.SetTop(viewVenta.RegionPopupBusquedaPLU as FrameworkElement, 190.0);
                Canvas.SetLeft(viewVenta.RegionPopupBusquedaPLU as FrameworkElement, 445.0);
                viewVenta.RegionPopupBusquedaPLU.PosicionFlechaArriba = true;
                viewVenta.RegionPopupImpresoras.SetPositionYPopup(200);
                Canvas.SetTop(viewVenta.regionPopupLoteOrden, 190.0);
                Canvas.SetLeft(viewVenta.regionPopupLoteOrden, 445.0);
                viewVenta.RegionPopupLoteOrden.PosicionFlechaArriba = true;
                Canvas.SetTop(viewVenta.regionPopupEntrarNumero, 190.0);
                Canvas.SetLeft(viewVenta.regionPopupEntrarNumero, 445.0);
                viewVenta.regionPopupEntrarNumero.PosicionFlechaArriba = true;
            }
        }
        private void ArrangeTiquetVenta()
        {
            // The ticket region is shown only for type 4 in InicioTicketRestaurante; in every
            // other case its flag is cleared.
            bool displayVisible = tipoVenta.IdTipoVenta == 4 && estado == EstadoVenta.InicioTicketRestaurante;
            if (displayVisible)
            {
                if (tipoVenta.PosicionDisplay == 1)
                {
                    Canvas.SetTop(viewVenta.RegionTiquetVenta as FrameworkElement, 35.0);
                }
                else
                {
                    Canvas.SetTop(viewVenta.RegionTiquetVenta as FrameworkElement, 243.0);
                }
            }
            layoutList.SetVisible(11, displayVisible);
        }
        private void ArrangePanelEnvasado()
        {
            // The packing panel needs both type 5 and the Envasado state.
            bool panelEnvasadoVisible = tipoVenta.IdTipoVenta == 5 && estado == EstadoVenta.Envasado;
            if (panelEnvasadoVisible)
            {
                if (tipoVenta.PosicionDisplay == 1)
                {
                    Canvas.SetTop(viewVenta.RegionEnvasado as FrameworkElement, 30.0);
                }
                else
                {
                    Canvas.SetTop(viewVenta.RegionEnvasado as FrameworkElement, 240.0);
                }
            }
            layoutList.SetVisible(12, panelEnvasadoVisible);
        }
        /// <summary>
        /// For type 5 the navigator is always shown and its step follows the state; states other
        /// than the three checked leave its step unchanged.
        /// </summary>
        private void ArrangeNavegadorEnvasado()
        {
            bool navegadorEnvasadoVisible = tipoVenta.IdTipoVenta == 5;
            if (navegadorEnvasadoVisible)
            {
                if (estado == EstadoVenta.Envasado)
                {
                    viewVenta.RegionNavegadorEnvasado.SetEstado(RegionNavegadorEnvasado.Estado.Envasado);
                }
                else if (estado == EstadoVenta.InicioEnvasado)
                {
                    viewVenta.RegionNavegadorEnvasado.SetEstado(RegionNavegadorEnvasado.Estado.SeleccionVendedor);
                }
                else if (estado == EstadoVenta.SelectorArticulos)
                {
                    viewVenta.RegionNavegadorEnvasado.SetEstado(RegionNavegadorEnvasado.Estado.SeleccionArticulo);
                }
                if (tipoVenta.PosicionDisplay == 1)
                {
                    Canvas.SetTop(viewVenta.RegionNavegadorEnvasado as FrameworkElement, 35.0);
                }
                else
                {
                    Canvas.SetTop(viewVenta.RegionNavegadorEnvasado as FrameworkElement, 240.0);
                }
            }
            layoutList.SetVisible(21, navegadorEnvasadoVisible);
        }
        /// <summary>
        /// Copies layoutList onto the view; callers must have already set the flags. Unlike
        /// RefreshLayout it reads tipoVenta without a null check, so it expects ChangeTipoVenta to
        /// have run first.
        /// </summary>
        public void Refresh()
        {
            viewVenta.RegionSeleccionUsuario.IsRegionVisible = layoutList.IsRegionVisible(3);
            viewVenta.regionSeleccionArticulo.IsRegionVisible = layoutList.IsRegionVisible(2);
            viewVenta.regionSeleccionArticulo.IsRegionFamiliaVisible = layoutList.IsRegionVisible(1);
            // Region 2 has an enabled flag separate from its visibility; ShowRegion turns it off
            // while a popup is open.
            viewVenta.RegionSeleccionArticulo.IsRegionEnabled = layoutList.IsRegionEnabled(2);
            viewVenta.RegionSeleccionFavorito.IsRegionVisible = layoutList.IsRegionVisible(24);
            viewVenta.RegionSeleccionFavorito.IsRegionEnabled = layoutList.IsRegionEnabled(24);
            viewVenta.RegionToolBarVenta.IsRegionVisible = layoutList.IsRegionVisible(7);
            viewVenta.RegionToolBarVenta.IsToolBarVisible = layoutList.IsRegionVisible(8);
            viewVenta.RegionToolBarVenta.AreBotonesVentaYTotalVisibles = layoutList.IsRegionVisible(9);
            viewVenta.RegionTeclado.IsRegionVisible = layoutList.IsRegionVisible(5);
            // Region 6 does not get its own region; it switches the keypad to its alphabetic form.
            viewVenta.RegionTeclado.ShowTecladoAlfabetico(layoutList.IsRegionVisible(6));
            viewVenta.RegionPanelInfo.IsRegionVisible = layoutList.IsRegionVisible(10);
            viewVenta.RegionTiquetVenta.IsRegionVisible = layoutList.IsRegionVisible(11);
            viewVenta.RegionEnvasado.IsRegionVisible = layoutList.IsRegionVisible(12);
            viewVenta.RegionNavegadorEnvasado.IsRegionVisible = layoutList.IsRegionVisible(21);
            viewVenta.RegionPopupLoteOrden.IsRegionVisible = layoutList.IsRegionVisible(22);
            viewVenta.regionPopupEntrarNumero.IsRegionVisible = layoutList.IsRegionVisible(23);
            // The password balloon is only touched for type 7; each Refresh clears its input,
            // including the ones triggered by ShowRegion and HideRegion.
            if (tipoVenta.IdTipoVenta == 7)
            {
                viewVenta.BalloonEntradaPassword.Clear();
                viewVenta.BalloonEntradaPassword.Visibility = (layoutList.IsRegionVisible(16) ? Visibility.Visible : Visibility.Collapsed);
                if (layoutList.IsRegionVisible(16))
                {
                    // Auto-close is armed each time Refresh finds region 16 visible.
                    viewVenta.BalloonEntradaPassword.SetAutoClose(4);
                }
            }
            viewVenta.regionMenuPrincipal.IsRegionVisible = layoutList.IsRegionVisible(13);
            viewVenta.regionPopupImpresoras.IsRegionVisible = layoutList.IsRegionVisible(18);
            viewVenta.RegionMessageBox.IsRegionVisible = layoutList.IsRegionVisible(20);
            viewVenta.RegionPopupTaraNumerica.IsRegionVisible = layoutList.IsRegionVisible(15);
            viewVenta.RegionPopupBusquedaPLU.IsRegionVisible = layoutList.IsRegionVisible(14);
        }
        /// <summary>
        /// Opening a popup also hides the other popups and disables the article selector; opening
        /// the main menu dims the rest of the screen instead.
        /// </summary>
        public void ShowRegion(TipoRegionVenta region)
        {
            layoutList.SetVisible((int)region, true);
            // Called after setting this region visible, with the region as the exception, so the
            // newly shown popup is left visible.
            layoutList.HidePopupsWithException((int)region);
            if (layoutList.IsPopup((int)region))
            {
                // The article selector stays visible but disabled until HideRegion runs for a
                // popup.
                layoutList.SetEnabled(2, false);
            }
            else if (region == TipoRegionVenta.RegionMenuPrincipal)
            {
                FadeInWindow();
            }
            Refresh();
        }
        /// <summary>
        /// Mirrors ShowRegion: closing a popup re-enables the article selector even if another
        /// popup is still marked visible, and closing the main menu undoes the fade.
        /// </summary>
        public void HideRegion(TipoRegionVenta region)
        {
            layoutList.SetVisible((int)region, false);
            if (layoutList.IsPopup((int)region))
            {
                layoutList.SetEnabled(2, true);
            }
            else if (region == TipoRegionVenta.RegionMenuPrincipal)
            {
                FadeOutWindow();
            }
            Refresh();
        }
        /// <summary>
        /// Every child of the view other than the main menu is disabled, dimmed to 0.1 opacity and
        /// excluded from hit testing, so only the menu receives input.
        /// </summary>
        public void FadeInWindow()
        {
            foreach (UIElement child in viewVenta.Children)
            {
                if (child != viewVenta.regionMenuPrincipal)
                {
                    child.IsEnabled = false;
                    child.Opacity = 0.1;
                    child.IsHitTestVisible = false;
                }
            }
            // The display controller gets its own fade call in addition to the child loop.
            viewVenta.ControllerDisplay.FadeIn();
        }
        /// <summary>
        /// Restores every child except the menu to enabled, hit-testable and full opacity,
        /// regardless of the state each child had before the fade.
        /// </summary>
        public void FadeOutWindow()
        {
            foreach (UIElement child in viewVenta.Children)
            {
                if (child != viewVenta.regionMenuPrincipal)
                {
                    child.IsEnabled = true;
                    child.Opacity = 1.0;
                    child.IsHitTestVisible = true;
                }
            }
            viewVenta.ControllerDisplay.FadeOut();
        }
        /// <summary>
        /// Reads the stored flag, which can differ from what the view shows until the next Refresh.
        /// </summary>
        public bool IsRegionVisible(TipoRegionVenta region)
        {
            return layoutList.IsRegionVisible((int)region);
        }
        public bool IsAnyPopupVisible()
        {
            return layoutList.IsAnyPopupVisible();
        }
    }
}
