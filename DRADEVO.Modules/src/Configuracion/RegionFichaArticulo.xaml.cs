/*
 * A WPF user control that edits one article, the current item of the edit model's SourceArticulo,
 * and shows it in a reduced view or a full view. The full view has a toolbar and four tabs. The
 * DataContext is the controller: the control listens to the model's OnAction and CurrentChanged
 * events and moves those handlers whenever the DataContext changes. Tab panels are built on first
 * use, and their selector requests arrive at panel_OnSelectorRequiered. That handler either opens
 * a local balloon (sale type, tax, extended descriptions, price ranges) or re-raises
 * OnSelectorRequiered for the host. Each path that shows a balloon calls HideBalloons first, so at
 * most one is open, and balloon selections are written straight into the current Articulo.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Interaction logic for RegionFichaArticulo.xaml
    /// </summary>
    public partial class RegionFichaArticulo : UserControl, IRegionFichaArticulo
    {
        #region Definiciones privadas

        /// <summary>
        /// Tab ids passed to tabArticulo.AddTab and matched in tabArticulo_OnTabSelected, where
        /// each id selects one panel. The Articulo tab (0) is the one selected at construction.
        /// </summary>
        const int ID_TAB_ARTICULO = 0;
        const int ID_TAB_TARIFA = 1;
        const int ID_TAB_PESO = 2;
        const int ID_TAB_COMPOSICION = 3;

        #endregion

        #region Campos privados
        // estado de la ficha de artículo
        private bool isModoReducido;

        // comandos 
        private ComandosFichaArticulo comandos;

        // Paneles de la ficha de artículo
        private PanelConfiguracionArticulo panelConfiguracionArticulo;
        /// <summary>
        /// These stay null until the matching private property below is read for the first time;
        /// only those properties assign them and hook their selector events.
        /// </summary>
        private PanelPesoArticulo panelPesoArticulo;
        private PanelTarifaArticulo panelTarifaArticulo;
        private PanelComposicionArticulo panelComposicionArticulo;

        // indica si la región del navegador de artículos puede ser visible o no
        private bool isNavegadorArticulosVisible = true;

        //Indica que se ha seleccionado el impuesto Takeaway desde el comandos del selector de impuestos
        private bool isSeleccionImpuestosTakeAway = false;

        #endregion

        #region Eventos / Delegados
        /// <summary>
        /// Tells which selector is needed. Param is read only for RangoPrecio, where
        /// panel_OnSelectorRequiered unboxes it as an int, so the sender must box an int for that
        /// case.
        /// </summary>
        public class SelectorRequieredEventArgs : EventArgs
        {
            public SelectorRequieredEventArgs(TypeSelector typeSelector)
            {
                this.TypeSelector = typeSelector;
            }

            public SelectorRequieredEventArgs(TypeSelector typeSelector, object param)
            {
                this.TypeSelector = typeSelector;
                this.Param = param;
            }

            public TypeSelector TypeSelector { get; private set; }

            public object Param { get; private set; }
        }
        
        /// <summary>
        /// Raised only from the IsModoReducido setter, after RefreshVisibility and HideBalloons
        /// have run, and only when the value really changes.
        /// </summary>
        public event EventHandler<EventArgs> ModoReducidoChanged;
        private void SendModoReducidoChanged()
        {
            if (this.ModoReducidoChanged != null)
                this.ModoReducidoChanged(this, new EventArgs());
        }

        /// <summary>
        /// Raised for the selectors this control does not draw itself: Etiqueta, Familia, Imagen
        /// and Periodo. The args sent never carry a Param.
        /// </summary>
        public event EventHandler<SelectorRequieredEventArgs> OnSelectorRequiered;
        private void SendOnSelectorRequiered(TypeSelector typeSelector)
        {
            if (this.OnSelectorRequiered != null)
                this.OnSelectorRequiered(this, new SelectorRequieredEventArgs(typeSelector));
        }

        #endregion

        #region Constructor
        /// <summary>
        /// InitializeComponent must run first because every later step uses named XAML elements.
        /// comandos must exist before IsModoReducido is set, because that setter calls
        /// RefreshVisibility, which uses comandos.
        /// </summary>
        public RegionFichaArticulo()
        {
            InitializeComponent();

            // comandos 
            comandos = new ComandosFichaArticulo();
            // Starts with the reduced-mode command set. RefreshVisibility keeps this in step with
            // isModoReducido from then on.
            comandos.SetComandosModoFichaExtendida(false);
            this.ToolBarFichaArticulo.Comandos = comandos;

            this.ToolBarFichaArticulo.ComandoSelected +=new ComandoSelectedEventHandler(ToolBarFichaArticulo_ComandoSelected);

            // The field starts as false, so setting true here takes the setter's change path. That
            // path collapses the full panel and toolbar, shows the reduced panel and raises
            // ModoReducidoChanged.
            this.IsModoReducido = true;

            // el DataContext se asigna en la región principal 
            InscribirseEventosModelo(this.Controller, true);

            // para poder cambiar el UIController en tiempo de diseño
            DataContextChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
                                      {
                                          // Detaches from the old controller before attaching to
                                          // the new one, so events from a replaced model no longer
                                          // reach this control. Null or non-controller values on
                                          // either side are ignored by InscribirseEventosModelo.
                                          InscribirseEventosModelo(e.OldValue as IControllerEdicionArticulo, false);
                                          InscribirseEventosModelo(e.NewValue as IControllerEdicionArticulo, true);                                          
                                      };            

            // Tabs
            this.tabArticulo.AddTab(ID_TAB_ARTICULO, Strings.Get("sArticulo"));
            this.tabArticulo.AddTab(ID_TAB_TARIFA, Strings.Get("sTarifas"));
            this.tabArticulo.AddTab(ID_TAB_PESO, Strings.Get("sPeso"));
            this.tabArticulo.AddTab(ID_TAB_COMPOSICION, Strings.Get("sComposicion"));
            this.tabArticulo.OnTabSelected += new EventHandler<TabSelectedEventArgs>(tabArticulo_OnTabSelected);
            // The tab handler is attached just above, so if this selection raises OnTabSelected,
            // the configuration panel is hosted like any other tab choice.
            this.tabArticulo.SetCurrentTab((short)ID_TAB_ARTICULO);

            // listbox de los tipos de venta
            var tipoVenta = new List<Comando>();
            // The Comando ids become the article's TipoVenta in listBoxTipoVenta_ItemSelelected: 0
            // for the by-weight entry, 1 for the by-units entry.
            tipoVenta.Add(new Comando(0, Strings.Get("sPorPeso")));
            tipoVenta.Add(new Comando(1, Strings.Get("sPorUnidades")));
            this.listBoxTipoVenta.ItemsSource = tipoVenta;
            this.listBoxTipoVenta.ItemSelected += new ItemSelectedEventHandler(listBoxTipoVenta_ItemSelelected);

            this.frameSelectorImpuesto.OnImpuestoSelected += new EventHandler<ImpuestoSelectedEventArgs>(frameSelectorImpuesto_OnImpuestoSelected);
            
            // listbox de las descripciones extendidas
            listBoxDescripcionExtendida.FieldNavigator.AddField("PanelFieldDescripcion", "tBoxDescripcion", TypeControl.TextBox);
            // These field names are matched as strings later. "btBorrarLinea" is matched in the
            // button handler, and "tBoxDescripcion" when a new line is focused.
            listBoxDescripcionExtendida.FieldNavigator.AddField("PanelFieldBorrarDescripcion", "btBorrarLinea", TypeControl.Button);
            listBoxDescripcionExtendida.FieldNavigator.OnNewRecord += new EventHandler<CreateNewRecordRequieredEventArgs>(FieldNavigatorDescripcionExtendida_OnNewRecord);
            listBoxDescripcionExtendida.FieldNavigator.OnButtonClick += new EventHandler<FieldClickedEventArgs>(FieldNavigatorDescripcionExtendida_OnButtonClick);

            //Eventos para que soliciten la tara devolviéndolo al model
            this.tBoxTaraEnvasado.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tBoxTaraEnvasado_OnExitPorTeclado);
            // Leaving either tare box by keyboard commits that field to the model through
            // FinalizarEdicionCampoArticulo.
            this.tBoxTaraVenta.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tBoxTaraVenta_OnExitPorTeclado);

            // Runs after all balloon-related handlers are wired, so the control starts with no
            // pop-up open.
            HideBalloons();

            this.tbImpuestoVenta.Text = Strings.Get("sImpuestoVenta");
            this.tbTaraVenta.Text = Strings.Get("sTaraVenta");
            this.tbTaraEnvasado.Text = Strings.Get("sTaraEnvasado");
            this.tbTipoVenta.Text = Strings.Get("sTipoVenta");

            this.btNuevoArticulo.Content = Strings.Get("sNuevoArticulo");
            this.btVerFichaArticulo.Content = Strings.Get("sIrFichaArticulo");
            this.tbSeleccioneTipoVenta.Text = Strings.Get("sTiposVenta");
            this.btNuevaDescripcionExtendida.Content = Strings.Get("sNuevaLinea");
            this.tbDescripcionExtendida.Text = Strings.Get("sDescripcion");
        }

        /// <summary>
        /// Adds or removes the same two handlers, so a subscribe and an unsubscribe on the same
        /// controller cancel out. A null controller is skipped, but ModelEdicionArticulo and its
        /// SourceArticulo are dereferenced unchecked, so any controller used as DataContext must
        /// have both set.
        /// </summary>
        private void InscribirseEventosModelo(IControllerEdicionArticulo controller, bool inscribirse)
        {
            if (controller == null)
                return;

            if (inscribirse)
            {
                controller.ModelEdicionArticulo.OnAction += ModelEdicionArticulo_OnAction;
                controller.ModelEdicionArticulo.SourceArticulo.CurrentChanged += SourceArticulo_CurrentChanged;
            }
            else
            {
                controller.ModelEdicionArticulo.OnAction -= ModelEdicionArticulo_OnAction;
                controller.ModelEdicionArticulo.SourceArticulo.CurrentChanged -= SourceArticulo_CurrentChanged;
            }
        }        

        #endregion

        #region Propiedades
        /// <summary>
        /// Indica si el modo de trabajo de la ficha de artículos es reducida
        /// </summary>
        public bool IsModoReducido
        {
            get { return this.isModoReducido; }
            // An equal value returns at once, so repeated assignments do not refresh the view or
            // raise ModoReducidoChanged again.
            set
            {
                if (this.isModoReducido != value)
                {
                    this.isModoReducido = value;
                    RefreshVisibility();
                    HideBalloons();
                    this.SendModoReducidoChanged();
                }
            }
        }

        /// <summary>
        /// Null whenever the DataContext is unset or is not an IControllerEdicionArticulo; the
        /// handlers below check for this before touching the model.
        /// </summary>
        public IControllerEdicionArticulo Controller
        {
            get { return this.DataContext as IControllerEdicionArticulo; }
        }     

        public IRegionGridArticulo RegionGridArticulo
        {
            get { return regionGridArticulo; }
        }

        /// <summary>
        /// Builds the panel once and subscribes its selector event once, so later reads return the
        /// same instance with a single handler. PanelPesoArticulo and PanelTarifaArticulo follow
        /// the same pattern.
        /// </summary>
        private PanelConfiguracionArticulo PanelConfiguracionArticulo
        {
            get
            {
                if (panelConfiguracionArticulo == null)
                {
                    panelConfiguracionArticulo = new PanelConfiguracionArticulo();
                    panelConfiguracionArticulo.OnSelectorRequiered += panel_OnSelectorRequiered;
                }
                return panelConfiguracionArticulo;
            }
        }

        private PanelPesoArticulo PanelPesoArticulo
        {
            get
            {
                if (panelPesoArticulo == null)
                {
                    panelPesoArticulo = new PanelPesoArticulo();
                    panelPesoArticulo.OnSelectorRequiered += panel_OnSelectorRequiered;
                }
                return panelPesoArticulo;
            }
        }

        private PanelTarifaArticulo PanelTarifaArticulo
        {
            get
            {
                if (panelTarifaArticulo == null)
                {
                    panelTarifaArticulo = new PanelTarifaArticulo();
                    panelTarifaArticulo.OnSelectorRequiered += panel_OnSelectorRequiered;
                }
                return panelTarifaArticulo;
            }
        }

        /// <summary>
        /// Unlike the other three panels, the composition panel is not hooked to
        /// panel_OnSelectorRequiered.
        /// </summary>
        private PanelComposicionArticulo PanelComposicionArticulo
        {
            get
            {
                if (panelComposicionArticulo == null)
                    panelComposicionArticulo = new PanelComposicionArticulo();
                return panelComposicionArticulo;
            }
        }
        
        /// <summary>
        /// Null when any link from Controller to SourceArticulo is missing, or when Current is not
        /// an Articulo. Handlers treat null as having no article to edit.
        /// </summary>
        private Articulo ArticuloEdicion
        {
            get
            {
                Articulo articulo = null;

                if ((this.Controller != null) && (this.Controller.ModelEdicionArticulo!=null) && (this.Controller.ModelEdicionArticulo.SourceArticulo!=null))
                    articulo = this.Controller.ModelEdicionArticulo.SourceArticulo.Current as Articulo;

                return articulo;
            }
        }
        
        /// <summary>
        /// The setter applies visibility on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsNavegadorArticulosVisible
        {
            get { return this.isNavegadorArticulosVisible; }
            set
            {
                this.isNavegadorArticulosVisible = value;
                this.btIrAnteriorArticulo.Visibility = value == true ? Visibility.Visible : Visibility.Collapsed;
                this.btIrSiguienteArticulo.Visibility = value == true ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion

        #region Métodos privados

        /// <summary>
        /// Actualiza el estado y visibilidad de los componentes de la ficha de artículo
        /// </summary>
        private void RefreshVisibility()
        {
            this.PanelFichaCompleta.Visibility = this.isModoReducido == true ? Visibility.Collapsed : Visibility.Visible;
            this.PanelFichaReducida.Visibility = this.isModoReducido == true ? Visibility.Visible : Visibility.Collapsed;
            this.ToolBarFichaArticulo.Visibility = this.isModoReducido == true ? Visibility.Collapsed : Visibility.Visible;

            this.comandos.SetComandosModoFichaExtendida(!this.isModoReducido);

            this.btNuevoArticulo.Visibility = this.isModoReducido == true ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Closes the sale-type balloon, the descriptions balloon, the price-range editor and the
        /// tax selector. Show paths call this first, so opening one closes the others.
        /// </summary>
        private void HideBalloons()
        {
            this.BalloonSeleccionTipoVenta.Hide();
            this.BallonDescripcionesExtendidas.Hide();
            this.regionEdicionRangosPrecio.Hide();
            this.frameSelectorImpuesto.Hide();
        }

        /// <summary>
        /// Only CMD_NUEVO and CMD_BORRAR are acted on; any other command id is ignored.
        /// </summary>
        private void ToolBarFichaArticulo_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            if ((this.Controller == null) || (this.Controller.ModelEdicionArticulo == null))
                return;

            switch (e.Comando.Id)
            {
                case ComandosFichaArticulo.CMD_NUEVO:
                    this.Controller.ModelEdicionArticulo.NewArticulo();
                    break;

                case ComandosFichaArticulo.CMD_BORRAR:
                    this.Controller.ModelEdicionArticulo.DeleteArticulo();
                    break;
            }
        }

        /// <summary>
        /// Turns model focus requests into UI focus. In the full view it brings forward the tab
        /// that holds the field. In the reduced view only the two tare requests do anything, using
        /// the quick-entry boxes; date, description and new-article requests are dropped.
        /// </summary>
        private void ModelEdicionArticulo_OnAction(object sender, ActionEdicionArticuloEventArgs e)
        {
            switch (e.Action)
            {               
                // Only the Articulo tab is brought forward for the offer dates; no field gets
                // keyboard focus here.
                case ActionEdicionArticulo.FocusCampoFechaFinOferta:
                case ActionEdicionArticulo.FocusCampoFechaIniOferta:
                    if (this.isModoReducido == false)
                        this.tabArticulo.SetCurrentTab(ID_TAB_ARTICULO);
                    break;

                case ActionEdicionArticulo.FocusCampoDescripcionArticulo:
                    if (this.isModoReducido == false)
                    {
                        this.tabArticulo.SetCurrentTab(ID_TAB_ARTICULO);
                        // Uses the backing field, not the lazy property, so the configuration
                        // panel must already have been created (by hosting the Articulo tab or
                        // reading PanelConfiguracionArticulo).
                        this.panelConfiguracionArticulo.SetKeyboardFocusToDescripcionArticulo();
                    }
                    break;

                case ActionEdicionArticulo.FocusCampoTaraVenta:
                    if (this.isModoReducido == false)
                    {
                        this.tabArticulo.SetCurrentTab(ID_TAB_PESO);
                        // Same field-based access as above, for the weight panel, which is created
                        // when the Peso tab is first hosted.
                        this.panelPesoArticulo.SetKeyboardFocusToTaraVenta();
                    }
                    else
                        HelperView.SetFocus(tBoxTaraVenta, true);

                    break;

                case ActionEdicionArticulo.FocusCampoTaraEnvasado:
                    if (this.isModoReducido == false)
                    {
                        this.tabArticulo.SetCurrentTab(ID_TAB_PESO);
                        this.panelPesoArticulo.SetKeyboardFocusToTaraEnvasado();
                    }
                    else
                        HelperView.SetFocus(this.tBoxTaraEnvasado, true);

                    break;

                // After the model prepares a new article, the full view moves focus to the article
                // code field.
                case ActionEdicionArticulo.DoDatosNuevoArticulo:
                    if (this.isModoReducido == false)
                    {
                        this.tabArticulo.SetCurrentTab(ID_TAB_ARTICULO);
                        this.panelConfiguracionArticulo.SetKeyboardFocusToCodigoArticulo();
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs whenever the current article changes, including after new, delete and next/previous
        /// navigation. Open balloons are closed because they belonged to the previous article.
        /// </summary>
        private void SourceArticulo_CurrentChanged(object sender, EventArgs e)
        {
            this.HideBalloons();

            // Si se ha producido un cambio de artículo y no estoy en modo "Ficha Artículo" 
            // hay que enfocar el campo de texto del código del artículo para nuevo artículo.
            if ((this.IsModoReducido == false) && (this.ArticuloEdicion!=null) && (this.ArticuloEdicion.IsNew==true))
            {
                this.tabArticulo.SetCurrentTab(ID_TAB_ARTICULO); 
                // Goes through the lazy property, so the configuration panel is created here if it
                // did not yet exist.
                this.PanelConfiguracionArticulo.SetKeyboardFocusToCodigoArticulo();
            }

            // The delete command is enabled only while an article is current. For example, if the
            // source becomes empty and Current is null, CMD_BORRAR is disabled.
            bool isSeleccionadoArticulo = this.ArticuloEdicion != null;
            this.ToolBarFichaArticulo.SetComandoEnabled(ComandosFichaArticulo.CMD_BORRAR, isSeleccionadoArticulo);            
        }

        /// <summary>
        /// Reduced-view new-article button. When NewArticulo does not return true, the grid scrolls
        /// to the current article and focuses its "tBoxDescripcion" field instead.
        /// </summary>
        private void btNuevoArticulo_Click(object sender, RoutedEventArgs e)
        {
            if ((this.Controller != null) && (this.Controller.ModelEdicionArticulo != null))
            {
                if (this.Controller.ModelEdicionArticulo.NewArticulo() != true)
                {
                    this.regionGridArticulo.viewerEntradaRapidaArticulo.ScrollIntoView(this.ArticuloEdicion);
                    this.regionGridArticulo.viewerEntradaRapidaArticulo.SetFocusToField("tBoxDescripcion");
                }
            }
        }

        /// <summary>
        /// Switching to the full view depends on the model accepting IsModoFichaArticulo = true.
        /// The flag is read back, and the view changes only if it is still true.
        /// </summary>
        private void btVerFichaArticulo_Click(object sender, RoutedEventArgs e)
        {
            if ((this.Controller == null) || (this.Controller.ModelEdicionArticulo == null))
                return;

            this.Controller.ModelEdicionArticulo.IsModoFichaArticulo = true;

            // Para garantizar que solo estamos en modo "FichaArticulo" después de realizar las comprobaciones del modelo
            if (this.Controller.ModelEdicionArticulo.IsModoFichaArticulo == true)
                this.IsModoReducido = false;
        }

        /// <summary>
        /// Balloons are hidden before moving; the resulting CurrentChanged hides them again.
        /// SourceArticulo is assumed non-null once the model exists.
        /// </summary>
        private void btIrSiguienteArticulo_Click(object sender, RoutedEventArgs e)
        {
            this.HideBalloons();

            if ((this.Controller != null) && (this.Controller.ModelEdicionArticulo != null))
                this.Controller.ModelEdicionArticulo.SourceArticulo.MoveToNextArticulo();
        }

        private void btIrAnteriorArticulo_Click(object sender, RoutedEventArgs e)
        {
            HideBalloons();
            
            if ((this.Controller != null) && (this.Controller.ModelEdicionArticulo != null))
                this.Controller.ModelEdicionArticulo.SourceArticulo.MoveToPreviousArticulo();
        }
        
        /// <summary>
        /// Hosts the panel for the chosen tab. Reselecting the tab that is already hosted neither
        /// replaces the content nor closes balloons, and unknown ids are ignored.
        /// </summary>
        private void tabArticulo_OnTabSelected(object sender, TabSelectedEventArgs e)
        {
            switch (e.TabId)
            {
                case ID_TAB_ARTICULO:
                    if (e.Host.Content != this.PanelConfiguracionArticulo)
                    {
                        HideBalloons();
                        e.Host.Content = this.PanelConfiguracionArticulo;
                    }
                    break;
                case ID_TAB_TARIFA:
                    if (e.Host.Content != this.PanelTarifaArticulo)
                    {
                        HideBalloons();
                        e.Host.Content = this.PanelTarifaArticulo;
                    }
                    break;
                case ID_TAB_PESO:
                    if (e.Host.Content != this.PanelPesoArticulo)
                    {
                        HideBalloons();
                        e.Host.Content = this.PanelPesoArticulo;
                    }
                    break;
                case ID_TAB_COMPOSICION:
                    if (e.Host.Content != this.PanelComposicionArticulo)
                    {
                        HideBalloons();
                        e.Host.Content = this.PanelComposicionArticulo;
                    }
                    break;
            }
        }       
        #endregion

        #region IRegionArticulo

        /// <summary>
        /// Height of the embedded article grid, set by the host.
        /// </summary>
        public void SetHeightGridArticulo(double newHeight)
        {
            this.regionGridArticulo.Height = newHeight;
        }

        /// <summary>
        /// Asigna el teclado a los controles de la ventana que usen este dispositivo.
        /// </summary>
        public void AssignKeyboard(IVirtualKeyboard virtualKeyboard)
        {
            // Only the grid, the configuration and tariff panels, the price-range editor and the
            // descriptions list get the keyboard. Reading the two panel properties here creates
            // those panels if they did not exist yet.
            this.regionGridArticulo.AssignKeyboard(virtualKeyboard);            
            this.PanelConfiguracionArticulo.AssignKeyboard(virtualKeyboard);
            this.PanelTarifaArticulo.AssignKeyboard(virtualKeyboard);
            this.regionEdicionRangosPrecio.AssignKeyboard(virtualKeyboard);
            listBoxDescripcionExtendida.VirtualKeyboard = virtualKeyboard;
        }

        //Si la hemos escrito desde el teclado
        private void tBoxTaraVenta_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            // Commits the sale tare only when a controller with a model is present; otherwise the
            // keystroke exit is ignored.
            if ((this.Controller != null) && (this.Controller.ModelEdicionArticulo != null))
            {
                this.Controller.ModelEdicionArticulo.FinalizarEdicionCampoArticulo(CampoEdicionArticulo.TaraVenta);
            }
        }

        private void tBoxTaraEnvasado_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            if ((this.Controller != null) && (this.Controller.ModelEdicionArticulo != null))
            {
                this.Controller.ModelEdicionArticulo.FinalizarEdicionCampoArticulo(CampoEdicionArticulo.TaraEnvasado);
            }
        }

        #endregion

        #region Panel Articulo

        
        /// <summary>
        /// Receives selector requests from the panels. Every case first closes open balloons, then
        /// either opens a local one or forwards the request through OnSelectorRequiered.
        /// </summary>
        private void panel_OnSelectorRequiered(object sender, SelectorRequieredEventArgs e)
        {
            HideBalloons();

            switch (e.TypeSelector)
            {
                case TypeSelector.Descripciones:
                    this.BallonDescripcionesExtendidas.Show();
                    break;

                case TypeSelector.Etiqueta:
                    SendOnSelectorRequiered(TypeSelector.Etiqueta);
                    break;

                case TypeSelector.Familia:
                    SendOnSelectorRequiered(TypeSelector.Familia);
                    break;

                case TypeSelector.Imagen:
                    SendOnSelectorRequiered(TypeSelector.Imagen);
                    break;

                case TypeSelector.Impuesto:
                    ShowBalloonImpuestos(false);
                    break;

                case TypeSelector.ImpuestoTakeAway:
                    ShowBalloonImpuestos(true);
                    break;

                case TypeSelector.Periodo:
                    SendOnSelectorRequiered(TypeSelector.Periodo);
                    break;

                case TypeSelector.RangoPrecio:
                    // Requires a non-null Controller and an int boxed in e.Param. ArticuloEdicion
                    // may be null here and is passed through as is.
                    regionEdicionRangosPrecio.Show(this.Controller.ModelEdicionArticulo.ModelEdicionRangosPrecio, this.ArticuloEdicion, (int)e.Param);
                    break;

                case TypeSelector.TipoVenta:
                    this.ShowBallonTipoVenta();
                    break;
            }
        }

        /// <summary>
        /// Sale-type lookup in the reduced view; it opens the same balloon as the panel request.
        /// </summary>
        private void lookUpTipoVenta_Click(object sender, EventArgs e)
        {
            ShowBallonTipoVenta();
        }

        /// <summary>
        /// Shows the balloon, then places it on the parent Canvas in fixed coordinates for the
        /// current view and points its arrow at the field that opened it.
        /// </summary>
        private void ShowBallonTipoVenta()
        {
            HideBalloons();
            this.BalloonSeleccionTipoVenta.Show();

            if (this.IsModoReducido == true)
            {
                // Reduced view: the balloon goes at (385, 34) with the arrow on top. The full view
                // uses (165, 116) with the arrow on the left.
                Canvas.SetLeft(this.BalloonSeleccionTipoVenta, 385);
                Canvas.SetTop(this.BalloonSeleccionTipoVenta, 34);
                this.BalloonSeleccionTipoVenta.PosicionFlecha = PosicionFlecha.Arriba_Centro_Derecha;
            }
            else
            {
                Canvas.SetLeft(this.BalloonSeleccionTipoVenta, 165);
                Canvas.SetTop(this.BalloonSeleccionTipoVenta, 116);
                this.BalloonSeleccionTipoVenta.PosicionFlecha = PosicionFlecha.Izquierda_Centrado_Abajo;
            }
        }

        /// <summary>
        /// Balloons close even when nothing is applied. A Comando id of 1 becomes TipoVenta 1
        /// (units), cast to short.
        /// </summary>
        private void listBoxTipoVenta_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            HideBalloons();
            if (this.ArticuloEdicion != null)
            {
                var comando = e.Value as Comando;
                if (comando != null)
                {
                    this.ArticuloEdicion.TipoVenta = (short)comando.Id;
                }
            }
        }

        /// <summary>
        /// Kinds of selectors a panel can request. Only Descripciones, Impuesto, ImpuestoTakeAway,
        /// RangoPrecio and TipoVenta are handled inside this control.
        /// </summary>
        public enum TypeSelector
        {
            Periodo,
            Imagen,
            Impuesto,
            ImpuestoTakeAway,
            TipoVenta,
            Familia,
            Descripciones,
            Etiqueta,
            RangoPrecio
        };

        #endregion

        #region FrameSelectorImpuesto 

        /// <summary>
        /// The reduced view's tax lookup always opens the normal sale-tax selector, never the
        /// takeaway one.
        /// </summary>
        private void lookUpImpuestoVenta_Click(object sender, EventArgs e)
        {
            ShowBalloonImpuestos(false);
        }

        /// <param name="showSelectorImpuestosTakeAway">Si es true, mostramos selector de impuestos Take Away sino los normales</param>
        private void ShowBalloonImpuestos(bool showSelectorImpuestosTakeAway)
        {
            // Stores which tax the next selection applies to.
            // frameSelectorImpuesto_OnImpuestoSelected reads this flag, so it must be set before
            // the frame can raise a selection.
            HideBalloons();
            this.isSeleccionImpuestosTakeAway = showSelectorImpuestosTakeAway;
            
            // The reduced view uses (355, 150) for both kinds of tax. In the full view the frame
            // sits at y 165, at x 370 for takeaway and x 360 for sale tax.
            if (this.IsModoReducido == true)
            {
                Canvas.SetTop(frameSelectorImpuesto, 150);
                Canvas.SetLeft(frameSelectorImpuesto, 355);
                this.frameSelectorImpuesto.Show(PosicionFlecha.Arriba_Centro_Izquierda);
            }                
            else
            {
                if (showSelectorImpuestosTakeAway)
                {
                    Canvas.SetTop(frameSelectorImpuesto, 165);
                    Canvas.SetLeft(frameSelectorImpuesto, 370);
                }
                else
                {
                    Canvas.SetTop(frameSelectorImpuesto, 165);
                    Canvas.SetLeft(frameSelectorImpuesto, 360);
                }

                this.frameSelectorImpuesto.Show(PosicionFlecha.Izquierda_Centrado_Arriba);
            }
        }

        /// <summary>
        /// Writes the chosen tax id and description to either the takeaway or the sale fields,
        /// depending on the flag from the last ShowBalloonImpuestos. The frame closes even when no
        /// tax or article is available.
        /// </summary>
        private void frameSelectorImpuesto_OnImpuestoSelected(object sender, ImpuestoSelectedEventArgs e)
        {
            if ((e.Impuesto != null) && (ArticuloEdicion != null))
            {
                if (isSeleccionImpuestosTakeAway)
                {
                    this.ArticuloEdicion.IdImpuestoTakeAway = e.Impuesto.IdImpuesto;
                    this.ArticuloEdicion.DescripcionImpuestoTakeAway = e.Impuesto.Descripcion;
                }
                else
                {
                    this.ArticuloEdicion.IdImpuestoVenta = e.Impuesto.IdImpuesto;
                    this.ArticuloEdicion.DescripcionImpuestoVenta = e.Impuesto.Descripcion;
                }              
            }

            this.frameSelectorImpuesto.Hide();
        }

        #endregion

        #region Panel descripciones extendidas
        
        /// <summary>
        /// Only the "btBorrarLinea" field is handled. The line's NumLinea, cast to int, identifies
        /// which extended description the article removes.
        /// </summary>
        private void FieldNavigatorDescripcionExtendida_OnButtonClick(object sender, FieldClickedEventArgs e)
        {
            ArticuloDescripcion linea = e.Item as ArticuloDescripcion;

            if ((this.ArticuloEdicion == null) || (linea == null))
                return;

            switch (e.FieldName)
            {
                case "btBorrarLinea":
                    if (this.ArticuloEdicion != null)
                        this.ArticuloEdicion.RemoveDescripcionExtendida((int)linea.NumLinea);
                    break;
            }
        }

        /// <summary>
        /// Called when the list needs a new record. The creation is cancelled when
        /// AddDescripcionExtendida returns null. With no article, e.Cancel is left as the list set
        /// it.
        /// </summary>
        private void FieldNavigatorDescripcionExtendida_OnNewRecord(object sender, CreateNewRecordRequieredEventArgs e)
        {
            if (this.ArticuloEdicion == null)
                return;

            e.Cancel = this.ArticuloEdicion.AddDescripcionExtendida("") == null;
        }

        /// <summary>
        /// Adds an empty description line and moves focus to its text box. When the article returns
        /// null for the new line, nothing is focused.
        /// </summary>
        private void btNuevaDescripcionExtendida_Click(object sender, RoutedEventArgs e)
        {
            if (this.ArticuloEdicion == null)
                return;

            var descripcion = this.ArticuloEdicion.AddDescripcionExtendida("");

            if (descripcion != null)
                this.listBoxDescripcionExtendida.SetFocusToField("tBoxDescripcion", descripcion);
        }
        
        #endregion
    }
}
