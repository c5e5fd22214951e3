/*
 * A WPF control for editing one price list (Tarifa) and its prices. It keeps a ModelEdicionTarifa
 * as both its DataContext and the target of toolbar commands, clicks on price-grid panels and
 * finished field edits. The article search, family search, period selector and bulk price-change
 * regions are created on first use and shown one at a time as overlays through HostRegion. When
 * one of them closes or returns a choice, it is unhooked and dropped, so the next use builds a new
 * one. Most handlers do nothing until Initialize has set the model, and OnClose is raised only
 * after the model reports that editing has finished. FieldEdicionTarifaNavigator defines which
 * price fields can be edited and where keyboard navigation moves between them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Entities;
using DRADEVO.Controls;
using DRADEVO.Utils;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Interaction logic for RegionTarifa.xaml
    /// </summary>
    public partial class RegionTarifa : UserControl, IRegionTarifa
    {        
        #region MIEMBROS
        /// <summary>
        /// Set by Initialize and cleared when the model reports that editing has finished; most
        /// handlers check it for null before using it.
        /// </summary>
        IModelEdicionTarifa modelEdicionTarifa;
        /// <summary>
        /// Lazily created overlay backing fields; each is reset to null when its overlay closes, so
        /// the matching property builds a fresh instance with fresh subscriptions the next time it
        /// is read.
        /// </summary>
        IRegionBusquedaArticulo regionBusquedaArticulo;
        IRegionBusquedaFamilia regionBusquedaFamilia;
        IRegionSelectorPeriodo regionSelectorPeriodo;
        IRegionCambioPrecios regionCambioPrecios;
        /// <summary>
        /// The overlay currently placed in CanvasRoot, or null when the main editing panel is
        /// visible.
        /// </summary>
        IRegion hostRegion;
        #endregion
        #region CONSTRUCTOR
        /// <summary>
        /// Shares one on-screen keyboard between the price viewer and the price-range editor, then
        /// wires the viewer, navigator, range editor and toolbar events before setting the
        /// localized captions.
        /// </summary>
        public RegionTarifa()
        {
            InitializeComponent();
            BarraTitulo.OnClose += BarraTitulo_OnClose;
            regionTeclado.ShowTecladoAlfabetico(true);
            viewerPrecios.VirtualKeyboard = regionTeclado.teclado;
            viewerPrecios.FieldNavigator = new FieldEdicionTarifaNavigator();
            viewerPrecios.ItemSelelected += viewerPrecios_ItemSelected;
            viewerPrecios.FieldNavigator.OnEditionFinished += FieldNavigator_OnEditionFinished;
            regionEdicionRangosPrecio.AssignKeyboard(regionTeclado.teclado);
            regionEdicionRangosPrecio.OnEdicionRangosPrecioFinished += regionEdicionRangosPrecio_OnEdicionRangosPrecioFinished;
            ToolBarFichaTarifa.Comandos = new ComandosToolBarEdicionTarifa();
            ToolBarFichaTarifa.ComandoSelected += ToolBarFichaTarifa_ComandoSelected;
            this.Loaded += (s, e) =>
                {
                    // A tariff that already has a description puts focus on the first editable
                    // price field, and a nameless one puts it on the name box; this is the same
                    // choice Initialize makes, repeated on every Loaded.
                    if (modelEdicionTarifa != null && modelEdicionTarifa.Tarifa != null && !string.IsNullOrEmpty(modelEdicionTarifa.Tarifa.Descripcion))
                    {
                        SetFocusFirstCampoEdicion();
                    }
                    else
                    {
                        HelperView.SetFocus(tBoxNombreTarifa);
                    }
                };
            BarraTitulo.Titulo = Strings.Get("sTarifa");
            tbTituloPrecio.Text = Strings.Get("sPrecio");
            tbPrecioOferta.Text = Strings.Get("sCambioPrecioYOfertas");            
            tbFiltroArticulo.Text = Strings.Get("sArticulo");
            tbFiltroFamilia.Text = Strings.Get("sFamilia");
            tbTituloArticulo.Text = Strings.Get("sArticulo");
            tbTitle.Text = Strings.Get("sNombre");
            btCambioPreciosBloque.Content = Strings.Get("sAsistente");
        }
        #endregion
        #region PROPIEDADES

        #region IRegionTarifa Members
        
        /// <summary>
        /// The first read creates the search region and subscribes to its close and selection
        /// events; both handlers unsubscribe and clear the field again.
        /// </summary>
        public IRegionBusquedaArticulo RegionBusquedaArticulo
        {
            get 
            {
                if (regionBusquedaArticulo == null)
                {
                    regionBusquedaArticulo = new RegionBusquedaArticulo();
                    regionBusquedaArticulo.OnClosed += regionBusquedaArticulo_OnClosed;
                    regionBusquedaArticulo.OnArticuloSeleccionado += regionBusquedaArticulo_OnArticuloSeleccionado;
                }
                return regionBusquedaArticulo; 
            }            
        }

        public IRegionBusquedaFamilia RegionBusquedaFamilia
        {
            get 
            {
                if (regionBusquedaFamilia == null)
                {
                    regionBusquedaFamilia = new RegionBusquedaFamilia();
                    regionBusquedaFamilia.OnClosed += regionBusquedaFamilia_OnClosed;
                    regionBusquedaFamilia.OnFamiliaSeleccionada += regionBusquedaFamilia_OnFamiliaSeleccionada;
                }
                return regionBusquedaFamilia; 
            }            
        }

        /// <summary>
        /// Only OnPeriodoSelected is subscribed, so the selector is released through that handler,
        /// whether or not the selection was cancelled.
        /// </summary>
        public IRegionSelectorPeriodo RegionSelectorPeriodo
        {
            get 
            {
                if (regionSelectorPeriodo == null)
                {
                    regionSelectorPeriodo = new RegionSelectorPeriodo();
                    regionSelectorPeriodo.OnPeriodoSelected += regionSelectorPeriodo_OnPeriodoSelected;
                }
                return regionSelectorPeriodo; 
            }            
        }

        /// <summary>
        /// Only OnClosed is subscribed; the result of the wizard arrives through
        /// ClosedEventArgs.Result.
        /// </summary>
        public IRegionCambioPrecios RegionCambioPrecios
        {
            get 
            {
                if (regionCambioPrecios == null)
                {
                    regionCambioPrecios = new RegionCambioPrecios();
                    regionCambioPrecios.OnClosed += regionCambioPrecios_OnClosed;
                }
                return regionCambioPrecios; 
            }            
        }

        /// <summary>
        /// Unlike the overlays, this is an element declared in XAML that always exists; it uses its
        /// own Show and Hide and never goes through HostRegion.
        /// </summary>
        public IRegionEdicionRangosPrecio RegionEdicionRangosPrecio
        {
            get { return regionEdicionRangosPrecio; }
        }

        #endregion
        #region REGION HOST

        /// <summary>
        /// Setting a new value swaps overlays in CanvasRoot. For example, going from null to the
        /// family search adds it to the canvas and collapses RegionEdicionTarifa, and going back to
        /// null removes it and shows the panel again. Assigning the value already held does
        /// nothing.
        /// </summary>
        IRegion HostRegion
        {
            get { return hostRegion; }
            set
            {
                if (hostRegion != value)
                {
                    if (hostRegion != null && CanvasRoot.Children.Contains(hostRegion as UIElement)) CanvasRoot.Children.Remove(hostRegion as UIElement);
                    hostRegion = value;
                    if (hostRegion != null && !CanvasRoot.Children.Contains(hostRegion as UIElement)) CanvasRoot.Children.Add(hostRegion as UIElement);
                    RegionEdicionTarifa.Visibility = (hostRegion == null) ? Visibility.Visible : Visibility.Collapsed;
                    // Any change of overlay also hides the price-range editor, so it never stays
                    // open behind or beside an overlay.
                    regionEdicionRangosPrecio.Hide();
                }
            }
        }
        #endregion
        #endregion

        #region METODOS PUBLICOS

        #region IRegionTarifa Members

        /// <summary>
        /// Each call builds a new model, sets it as the DataContext, initializes it with the tariff
        /// and subscribes to its finished event. The tariff must not be null, because its
        /// Descripcion is read to choose where focus goes.
        /// </summary>
        public void Initialize(Tarifa tarifa)
        {
            modelEdicionTarifa = new ModelEdicionTarifa();
            DataContext = modelEdicionTarifa;
            modelEdicionTarifa.Initialize(tarifa);  
            modelEdicionTarifa.OnEdicionTarifaFinalizada += ModelEdicionTarifa_OnEdicionTarifaFinalizada;
            if (string.IsNullOrEmpty(tarifa.Descripcion))
            {
                HelperView.SetFocus(tBoxNombreTarifa);
            }
            else
            {
                SetFocusFirstCampoEdicion();
            }
        }        

        #endregion

        #endregion

        #region METODOS PRIVADOS

        /// <summary>
        /// The handler is detached and the model dropped before OnClose is raised, so after closing
        /// the control holds no model and the later handlers fall through their null checks.
        /// </summary>
        private void ModelEdicionTarifa_OnEdicionTarifaFinalizada(object sender, EventArgs e)
        {
            modelEdicionTarifa.OnEdicionTarifaFinalizada -= ModelEdicionTarifa_OnEdicionTarifaFinalizada;
            modelEdicionTarifa = null;
            DataContext = null;
            regionEdicionRangosPrecio.Hide();
            SendOnClose();
        }

        /// <summary>
        /// When Finalizar returns false, focus goes back to the name box. This handler never raises
        /// OnClose itself; closing happens only through
        /// ModelEdicionTarifa_OnEdicionTarifaFinalizada.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {            
            bool isModified = modelEdicionTarifa.Finalizar();
            if (!isModified)
            {
                HelperView.SetFocus(tBoxNombreTarifa);
            }
        }

        private void ToolBarFichaTarifa_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            // Only the new-tariff and delete-tariff command ids are handled; any other id is
            // ignored.
            switch (e.Comando.Id)
            {
                case ComandosToolBarEdicionTarifa.CMD_NUEVA_TARIFA:
                    {
                        if (modelEdicionTarifa != null)
                        {
                            // Starts a new tariff in the same model and moves focus to the name
                            // box so it can be named first.
                            modelEdicionTarifa.NewTarifa(true);
                            HelperView.SetFocus(tBoxNombreTarifa);
                        }
                        break;
                    }
                case ComandosToolBarEdicionTarifa.CMD_BORRAR_TARIFA:
                    {
                        if (modelEdicionTarifa != null && modelEdicionTarifa.Tarifa != null)
                        {
                            modelEdicionTarifa.DeleteTarifa(modelEdicionTarifa.Tarifa.IdTarifa);
                        }
                        break;
                    }
            }
        }

        void viewerPrecios_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            if (modelEdicionTarifa == null) return;
            // Switches on the name of the panel clicked in the price viewer; unknown names fall
            // through to default and do nothing.
            switch (e.NameSelectedPanel)
            {
                case "PanelFechaOferta":
                    {
                        ShowSelectorPeriodo();
                        break;
                    }
                case "PanelBorrarOferta":
                    {
                        if (modelEdicionTarifa.CurrentPrecio != null) modelEdicionTarifa.RemoveOferta(modelEdicionTarifa.CurrentPrecio);
                        break;
                    }
                case "PanelFieldRango":
                    {
                        Precio precio = modelEdicionTarifa.CurrentPrecio;
                        if (precio != null)
                        {
                            // Opens the range editor for the current price's article and tariff,
                            // sharing the model's range sub-model and its virtual price source.
                            RegionEdicionRangosPrecio.Show(modelEdicionTarifa.ModelEdicionRangosPrecio,
                                                           precio.IdArticulo, precio.IdTarifa, modelEdicionTarifa.VirtualSourcePrecios);
                        }
                        break;
                    }
                case "PanelCheckArticulo":
                    {
                        Precio precioAuxiliar = e.Value as Precio;
                        // Passes the opposite of the clicked row's IsChecked, so clicking a
                        // checked row unmarks every price of that article and clicking an
                        // unchecked row marks them all.
                        if (precioAuxiliar != null) modelEdicionTarifa.MarcarPreciosArticulo(precioAuxiliar.IdArticulo, !precioAuxiliar.IsChecked);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Does nothing when there is no navigator or when it reports no editable field.
        /// </summary>
        private void SetFocusFirstCampoEdicion()
        {
            if (viewerPrecios.FieldNavigator != null)
            {
                string field = viewerPrecios.FieldNavigator.GetFirstEditableField();
                if (!string.IsNullOrEmpty(field))
                {
                    viewerPrecios.SetFocusToField(field);
                }
            }
        }

        /// <summary>
        /// Runs only for the two price text boxes; other fields finish editing without any model
        /// call.
        /// </summary>
        private void FieldNavigator_OnEditionFinished(object sender, FieldEditionFinishedEventArgs e)
        {
            switch (e.FieldName)
            {
                case ("tBoxPrecioDefecto"):
                    {
                        Precio precio = e.Item as Precio;
                        if (precio != null)
                        {
                            // The true flag here, against false in the offer branch, tells
                            // ComprobarCambioPrecioEnBloque which of the two prices changed.
                            // RefreshPrecios on the price still runs when there is no model.
                            if (modelEdicionTarifa != null) modelEdicionTarifa.ComprobarCambioPrecioEnBloque(precio, true);
                            precio.RefreshPrecios();
                        }
                        break;
                    }
                case ("tBoxPrecioOferta"):
                    {
                        if (modelEdicionTarifa != null)
                        {
                            Precio precio = e.Item as Precio;
                            if (precio != null)
                            {
                                // Reapplies the price's own offer dates with the last argument
                                // false; the period selector path passes true.
                                modelEdicionTarifa.AsignarPeriodoOferta(precio, precio.FechaInicioOferta, precio.FechaFinOferta, false);
                                modelEdicionTarifa.ComprobarCambioPrecioEnBloque(precio, false);
                                precio.RefreshPrecios();
                            }
                        }
                        break;
                    }
            }
        }
        
        private void lookUpFamilia_Click(object sender, EventArgs e)
        {
            HostRegion = RegionBusquedaFamilia;
        }

        /// <summary>
        /// Tears down the overlay exactly as the close handler does, then applies the chosen family
        /// as a filter, reloads the prices and refocuses the first price field.
        /// </summary>
        private void regionBusquedaFamilia_OnFamiliaSeleccionada(object sender, FamiliaSeleccionadaEventArgs e)
        {
            HostRegion = null;
            regionBusquedaFamilia.OnClosed -= regionBusquedaFamilia_OnClosed;
            regionBusquedaFamilia.OnFamiliaSeleccionada -= regionBusquedaFamilia_OnFamiliaSeleccionada;
            regionBusquedaFamilia = null;

            if (modelEdicionTarifa != null)
            {
                modelEdicionTarifa.FiltroFamilia = e.Familia;
                modelEdicionTarifa.RefreshPrecios();
                SetFocusFirstCampoEdicion();
            }
        }

        void regionBusquedaFamilia_OnClosed(object sender, EventArgs e)
        {
            HostRegion = null;
            regionBusquedaFamilia.OnClosed -= regionBusquedaFamilia_OnClosed;
            regionBusquedaFamilia.OnFamiliaSeleccionada -= regionBusquedaFamilia_OnFamiliaSeleccionada;
            regionBusquedaFamilia = null;
        }

        private void lookUpArticulo_Click(object sender, EventArgs e)
        {
            HostRegion = RegionBusquedaArticulo;
        }

        private void regionBusquedaArticulo_OnClosed(object sender, EventArgs e)
        {
            HostRegion = null;
            regionBusquedaArticulo.OnClosed -= regionBusquedaArticulo_OnClosed;
            regionBusquedaArticulo.OnArticuloSeleccionado -= regionBusquedaArticulo_OnArticuloSeleccionado;
            regionBusquedaArticulo = null;
        }

        /// <summary>
        /// Builds a minimal Articulo holding only the id and description from the event to use as
        /// the article filter.
        /// </summary>
        private void regionBusquedaArticulo_OnArticuloSeleccionado(object sender, ArticuloSeleccionadoEventArgs e)
        {
            HostRegion = null;
            regionBusquedaArticulo.OnClosed -= regionBusquedaArticulo_OnClosed;
            regionBusquedaArticulo.OnArticuloSeleccionado -= regionBusquedaArticulo_OnArticuloSeleccionado;
            regionBusquedaArticulo = null;
            if (modelEdicionTarifa != null)
            {
                Articulo articulo = new Articulo() { IdArticulo = e.IdArticulo, Descripcion = e.Descripcion };
                modelEdicionTarifa.FiltroArticulo = articulo;
                modelEdicionTarifa.RefreshPrecios();
                SetFocusFirstCampoEdicion();
            }
        }

        private void btQuitarFiltroArticulo_Click(object sender, RoutedEventArgs e)
        {
            if (modelEdicionTarifa != null)
            {
                modelEdicionTarifa.QuitarFiltroArticulo();
            }
        }

        /// <summary>
        /// The selector is shown before it is hosted, so it is visible as soon as it enters the
        /// canvas.
        /// </summary>
        private void ShowSelectorPeriodo()
        {
            RegionSelectorPeriodo.Show(true);
            HostRegion = RegionSelectorPeriodo;
        }

        private void regionSelectorPeriodo_OnPeriodoSelected(object sender, PeriodoSelectedEventArgs e)
        {
            HostRegion = null;
            regionSelectorPeriodo.Hide();
            regionSelectorPeriodo.OnPeriodoSelected -= regionSelectorPeriodo_OnPeriodoSelected;
            regionSelectorPeriodo = null;

            // The selector has already been hidden and released above; the dates are applied to
            // the current price only when the selection was not cancelled.
            if (!e.Cancelled && modelEdicionTarifa != null && modelEdicionTarifa.CurrentPrecio != null)
            {
                modelEdicionTarifa.AsignarPeriodoOferta(modelEdicionTarifa.CurrentPrecio, e.FechaInicio, e.FechaFin, true);
            }
        }

        /// <summary>
        /// The range editor signals that it is finished, but hiding it is left to this handler.
        /// </summary>
        private void regionEdicionRangosPrecio_OnEdicionRangosPrecioFinished(object sender, EventArgs e)
        {
            regionEdicionRangosPrecio.Hide();
        }

        private void btCambioPreciosBloque_Click(object sender, RoutedEventArgs e)
        {
            if (modelEdicionTarifa == null) return;
            // A failed tariff save puts focus on the name box and stops here, so the wizard only
            // opens for a tariff that was saved.
            if (!modelEdicionTarifa.SaveTarifa(modelEdicionTarifa.Tarifa))
            {
                HelperView.SetFocus(tBoxNombreTarifa);
                return;
            }
            // Saves the current price before the wizard opens, so pending edits on the row being
            // edited are stored first.
            modelEdicionTarifa.SavePrecio(modelEdicionTarifa.CurrentPrecio);
            
            HostRegion = RegionCambioPrecios;
            List<int> idsArticulos = modelEdicionTarifa.GetArticulosMarcados();
            // The wizard receives the saved tariff, the active family filter and the ids of the
            // marked articles.
            RegionCambioPrecios.Initialize(modelEdicionTarifa.Tarifa, modelEdicionTarifa.FiltroFamilia, idsArticulos);
        }

        /// <summary>
        /// Result is read as a boxed bool. When it is true, all marks are cleared, the prices are
        /// reloaded and focus returns to the grid. When it is null or false, only the overlay is
        /// torn down.
        /// </summary>
        private void regionCambioPrecios_OnClosed(object sender, ClosedEventArgs e)
        {
            HostRegion = null;
            if (regionCambioPrecios != null)
            {
                regionCambioPrecios.OnClosed -= regionCambioPrecios_OnClosed;
                regionCambioPrecios = null;
            }
            if (e.Result != null && (bool)e.Result)
            {
                modelEdicionTarifa.AreAllPreciosChecked = false;
                modelEdicionTarifa.RefreshPrecios();
                SetFocusFirstCampoEdicion();
            }
        }
        #endregion

        #region IRegion Members

        /// <summary>
        /// An explicit IRegion implementation that forwards to the control's own DataContext.
        /// </summary>
        object IRegion.DataContext
        {
            get
            {
                return DataContext;
            }
            set
            {
                DataContext = value;
            }
        }

        /// <summary>
        /// Raised only from SendOnClose, which runs once the model reports that editing has
        /// finished.
        /// </summary>
        public event EventHandler<EventArgs> OnClose;
        private void SendOnClose()
        {
            if (OnClose != null) OnClose(this, new EventArgs());
        }

        #endregion

    }

    /// <summary>
    /// Registers the editable fields as panel-and-control pairs: two price text boxes and the
    /// delete-offer button. It also disables creating new records from the grid.
    /// </summary>
    public class FieldEdicionTarifaNavigator : FieldNavigator
    {
        public FieldEdicionTarifaNavigator()
        {
            //Item actual
            this.CanCreateNewRecord = false;
            //Paneles de edicion
            this.AddField("PanelPrecio", "tBoxPrecioDefecto", TypeControl.TextBox);
            this.AddField("PanelPrecioOferta", "tBoxPrecioOferta", TypeControl.TextBox);
            this.AddField("PanelBorrarOferta", "btBorrarOferta", TypeControl.Button);
        }

        /// <summary>
        /// Return on the last row alternates between the two price boxes of that row. On any other
        /// row it moves to the default price of the next record. For example, Return in
        /// tBoxPrecioOferta of a middle row gives EditNextRegister to tBoxPrecioDefecto, and Return
        /// in tBoxPrecioDefecto on the last row gives EditField to tBoxPrecioOferta. Up and Down
        /// use the base helpers, while Right and any other key return None on the current field.
        /// </summary>
        public override FieldNavigationAction GetActionFromKey(object currentItem, string field, Key key, bool isLastItem)
        {
            FieldNavigationAction action = new FieldNavigationAction(FieldNavigationAction.TypeAction.None, field);
            switch (key)
            {                
                case (Key.Return):
                    {
                        switch (field)
                        {                            
                            default:
                                if (isLastItem)
                                {
                                    action.Field = field.Equals("tBoxPrecioDefecto") ? "tBoxPrecioOferta" : "tBoxPrecioDefecto";
                                    action.Action = FieldNavigationAction.TypeAction.EditField;
                                }
                                else
                                {
                                    action.Field = "tBoxPrecioDefecto";
                                    action.Action = FieldNavigationAction.TypeAction.EditNextRegister;
                                }
                                break;
                        }
                        break;
                    }
                case (Key.Up):
                    {
                        action = GetActionFromKeyUp(field, isLastItem);
                        break;
                    }
                case (Key.Down):
                    {
                        action = GetActionFromKeyDown(field, isLastItem);
                        break;
                    }
                case (Key.Right):
                    {
                        break;
                    }
                
            }
            return action;
        }
    }

}
