/*
 * Edits the sales configuration of the terminal through a model that Initialize creates. The
 * model's values are shown in the controls, and each user change is sent back through a model
 * setter and usually followed by RefreshValoresSistema. Four tabs are created lazily and placed in
 * the tab host when selected. Choices that need a picker outside this control are raised as
 * OnSelectorRequiered, and the host returns the choice through the public Set methods. One numeric
 * popup is shared between the inactivity minutes and the document counters, and
 * currentTipoNumeracion records which one it is editing. Closing saves the permissions, shuts down
 * the model and raises OnClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Controls;
using DRADEVO.Base;
using System.Collections.Generic;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Lógica de interacción para FrameConfiguracionVenta.xaml
    /// </summary>
    public partial class FrameConfiguracionVenta : UserControl
    {
        #region EventArgs

        /// <summary>
        /// Tells the host which external picker to open. The chosen value comes back through
        /// SetMostradorDefecto, SetTiquetDefecto, SetEtiquetaDefecto, SetPresentacion or
        /// SetRutaVideo.
        /// </summary>
        public class SelectorRequieredEventArgs : EventArgs
        {
            public enum TipoSelector { Mostrador, Tiquet, Etiqueta, Presentacion, Video }

            public SelectorRequieredEventArgs(TipoSelector selector)
            {
                Selector = selector;
            }

            public TipoSelector Selector
            {
                get;
                private set;
            }
        }

        #endregion

        #region Constantes

        /// <summary>
        /// Tab ids are used both to register the tabs in the constructor and to pick the content in
        /// TabControl_OnTabSelected. The two uses must stay in step, and each id must be distinct.
        /// </summary>
        private const int ID_TAB_PERMISOS_VENTA = 0;
        private const int ID_TAB_PRESENTACION = 1;
        private const int ID_TAB_STOCK = 2;
        private const int ID_TAB_ARQUEO = 3;

        #endregion

        #region Variables locales

        /// <summary>
        /// Created in Initialize and saved with GuardarCambios when the frame closes. The finally
        /// block of the close handler sets it back to null.
        /// </summary>
        private PermisosVenta permisosVenta = null;
        private PermisosSubtotal permisosSubTotal = null;
        /// <summary>
        /// Null until Initialize runs and again after the frame closes, which is why the handlers
        /// test it before use.
        /// </summary>
        private Model.IModelConfiguracionVenta model;
        /// <summary>
        /// Records which value the shared numeric popup is editing. The value (TipoDocumento)(-1)
        /// means inactivity minutes, and any other value is the document counter chosen in
        /// lookSiguienteNumero_Click.
        /// </summary>
        private TipoDocumento currentTipoNumeracion;

        #endregion
        
        #region Constructor

        /// <summary>
        /// Wires the control events, fills the two option lists, registers the tabs and sets the
        /// localized texts. No model exists yet, so the data only appears after Initialize.
        /// </summary>
        public FrameConfiguracionVenta()
        {
            InitializeComponent();

            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            // Each Comando carries the code passed on to the model: 1 for counter, 0 for system, 2
            // for scale. The list order differs from these codes, so the selection handlers read
            // Comando.Id and never the list position.
            List<Comando> list = new List<Comando>();
            list.Add(new Comando(1, Strings.Get("sPorMostrador")));
            list.Add(new Comando(0, Strings.Get("sPorSistema")));
            list.Add(new Comando(2, Strings.Get("sPorBalanza")));
            listBoxTipoNumeracion.ItemsSource = list;
            listBoxTipoNumeracion.ItemSelected += new ItemSelectedEventHandler(listBoxTipoNumeracion_ItemSelected);

            // A second list with the same entries, so each list box has its own ItemsSource. Its
            // Ids are cast to DestinoPresentacion in listBoxDestinoPresentacion_ItemSelected.
            list = new List<Comando>();
            list.Add(new Comando(1, Strings.Get("sPorMostrador")));
            list.Add(new Comando(0, Strings.Get("sPorSistema")));
            list.Add(new Comando(2, Strings.Get("sPorBalanza")));
            listBoxDestinoPresentacion.ItemsSource = list;
            listBoxDestinoPresentacion.ItemSelected += new ItemSelectedEventHandler(listBoxDestinoPresentacion_ItemSelected);

            FrameSelectorImpuesto.OnImpuestoSelected += new EventHandler<ImpuestoSelectedEventArgs>(FrameSelectorImpuesto_OnImpuestoSelected);

            PopupEntradaNumerica.NumeroSeleccionado += new NumeroSeleccionadoEventHandler(PopupEntradaNumerica_NumeroSeleccionado);

            rbNumeracionLocal.Click += new RoutedEventHandler(rbNumeracionLocal_Click);
            rbNumeracionServidor.Click += new RoutedEventHandler(rbNumeracionServidor_Click);

            TabControl.AddTab(ID_TAB_PERMISOS_VENTA, Strings.Get("sPermisos"));
            TabControl.AddTab(ID_TAB_PRESENTACION, Strings.Get("sPresentacion"));
            TabControl.AddTab(ID_TAB_STOCK, Strings.Get("sStock"));
            TabControl.AddTab(ID_TAB_ARQUEO, Strings.Get("sArqueo"));
            // The handler is attached before SetCurrentTab, so TabControl_OnTabSelected is already
            // in place to fill the host for the first tab.
            TabControl.OnTabSelected += new EventHandler<TabSelectedEventArgs>(TabControl_OnTabSelected);
            TabControl.SetCurrentTab(ID_TAB_PERMISOS_VENTA);

            BarraTitulo.Titulo = Strings.Get("sConfiguracionVenta");
            chkImpuestosIncluidos.Content = Strings.Get("sImpuestosIncluidos");
            tbMostrador.Text = Strings.Get("sMostrador");
            tbImpuestoDefecto.Text = Strings.Get("sImpuestoPorDefecto");
            tbTiquetDefecto.Text = Strings.Get("sTiquetPorDefecto");
            tbEtiquetaDefecto.Text = Strings.Get("sEtiquetaPorDefecto");
            tbTipoNumeracion.Text = Strings.Get("sTipoNumeracion");
            tbNumeracion.Text = Strings.Get("sNumeracion");
            tbSeleccioneTipoNumeracion.Text = Strings.Get("sTipoNumeracion");
            chkUsarControlPresencia.Content = Strings.Get("sUsarControlPresencia");
            chkUsarModoTraining.Content = Strings.Get("sPermitirVentasModoTraining");
            tbFacturas.Text = Strings.Get("sFacturas");
            tbTiquets.Text = Strings.Get("sTiquets");
            tbEnvasado.Text = Strings.Get("sEnvasado");
            tbAutoServicio.Text = Strings.Get("sAutoServicio");
            rbNumeracionServidor.Content = Strings.Get("sServidor");
            rbNumeracionLocal.Content = Strings.Get("sLocal");
            tbSeleccioneDestinoPresentacion.Text = Strings.Get("sDestinoPresentacion");
            tbSerie.Text = Strings.Get("sSerie");
            tbSiguienteNumero.Text = Strings.Get("sNumero");
        }

        #endregion

        #region Propiedades

        /// <summary>
        /// Exposes the tax selector declared in the XAML through its interface. The Show and Hide
        /// calls in this class go through this property.
        /// </summary>
        public IFrameSelectorImpuesto FrameSelectorImpuesto
        {
            get
            {
                return frameSelectorImpuesto;
            }
        }

        TabPermisos tabPermisos;
        /// <summary>
        /// Created on first access. Initialize reads this property, so the tab exists once
        /// Initialize has run.
        /// </summary>
        public TabPermisos TabPermisos
        {
            get
            {
                if (tabPermisos == null)
                {
                    tabPermisos = new TabPermisos();
                }
                return tabPermisos;
            }
        }

        TabPresentacion tabPresentacion;
        /// <summary>
        /// Lazily creates the tab and subscribes to its four request events only once. The close
        /// handler removes these subscriptions and sets the field to null, so a later access would
        /// build a fresh tab with fresh subscriptions.
        /// </summary>
        public TabPresentacion TabPresentacion
        {
            get
            {
                if (tabPresentacion == null)
                {
                    tabPresentacion = new TabPresentacion();

                    tabPresentacion.OnSelectorDestinoPresentacionRequiered += new EventHandler(tabPresentacion_OnSelectorDestinoPresentacionRequiered);
                    tabPresentacion.OnSelectorPresentacionRequiered += new EventHandler(tabPresentacion_OnSelectorPresentacionRequiered);
                    tabPresentacion.OnEntradaMinutosInactividadRequiered += new EventHandler<EnabledChangedEventArgs>(tabPresentacion_OnEntradaMinutosInactividadRequiered);
                    tabPresentacion.OnSelectorVideoRequiered += new EventHandler<EventArgs>(tabPresentacion_OnSelectorVideoRequiered);
                }
                return tabPresentacion;
            }
        }

        TabStock tabStock;
        public TabStock TabStock
        {
            get
            {
                if (tabStock == null)
                {
                    tabStock = new TabStock();
                }
                return tabStock;
            }
        }

        TabArqueo tabArqueo;
        public TabArqueo TabArqueo
        {
            get
            {
                if (tabArqueo == null)
                {
                    tabArqueo = new TabArqueo();
                }
                return tabArqueo;
            }
        }

        #endregion

        #region Metodos

        /// <summary>
        /// The order matters here. The model must be built and initialized before the tabs receive
        /// it, and the refresh handler is attached before the tabs start working on the model. The
        /// final RefreshValoresSistema fills the controls from the loaded data. This method must
        /// run before user interaction, because the constructor alone leaves model null.
        /// </summary>
        public void Initialize()
        {
            model = new ModelConfiguracionVenta();
            model.Inicializar();

            model.OnRefreshRequiered += new EventHandler<EventArgs>(model_OnRefreshRequiered);

            permisosSubTotal = new PermisosSubtotal();
            permisosVenta = new PermisosVenta();

            TabPermisos.Initialize(permisosSubTotal, permisosVenta);
            TabPresentacion.Initialize(model);
            TabStock.Initialize(model);
            TabArqueo.Initialize(model);

            RefreshValoresSistema();
        }

        /// <summary>
        /// Saves the two permission objects first, then finalizes, unsubscribes and disposes the
        /// model, then detaches the presentation tab. An exception stops the remaining steps in the
        /// try block and is shown as an error message. The finally block still clears the
        /// references and raises OnClosed.
        /// </summary>
        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            try
            {
                if (permisosSubTotal != null)
                {
                    permisosSubTotal.GuardarCambios();
                }

                if (permisosVenta != null)
                {
                    permisosVenta.GuardarCambios();
                }

                if (model != null)
                {
                    model.Finalizar();
                    // Removing a new delegate instance works because delegates compare equal when
                    // their target and method match.
                    model.OnRefreshRequiered -= new EventHandler<EventArgs>(model_OnRefreshRequiered);
                    model.Dispose();
                }

                if (tabPresentacion != null)
                {
                    tabPresentacion.OnSelectorDestinoPresentacionRequiered -= new EventHandler(tabPresentacion_OnSelectorDestinoPresentacionRequiered);
                    tabPresentacion.OnSelectorPresentacionRequiered -= new EventHandler(tabPresentacion_OnSelectorPresentacionRequiered);
                    tabPresentacion.OnEntradaMinutosInactividadRequiered -= new EventHandler<EnabledChangedEventArgs>(tabPresentacion_OnEntradaMinutosInactividadRequiered);
                    tabPresentacion.OnSelectorVideoRequiered -= new EventHandler<EventArgs>(tabPresentacion_OnSelectorVideoRequiered);
                    tabPresentacion = null;
                }
            }
            catch (Exception exception)
            {
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                viewManager.ShowMessageBox(MessageType.Error, exception.Message);
            }
            finally
            {
                permisosSubTotal = null;
                permisosVenta = null;

                model = null;

                SendOnClosed();
            }
        }

        void model_OnRefreshRequiered(object sender, EventArgs e)
        {
            RefreshValoresSistema();
        }

        void RefreshValoresSistema()
        {
            // Runs only when the model and its terminal and system data are loaded; otherwise the
            // controls keep the values they had. Tabs are refreshed only if they have already been
            // created.
            if (model != null && model.ModelSistema != null && model.ModelSistema.FichaTerminal != null && model.ModelSistema.Sistema != null)
            {
                if (tabPresentacion != null)
                {
                    tabPresentacion.RefreshValoresControles();
                }

                if (tabStock != null)
                {
                    tabStock.RefreshValoresControles();
                }

                if (model.ModelSistema.FichaTerminal.Terminal != null)
                {
                    lookUpMostrador.Caption = model.ModelSistema.FichaTerminal.Terminal.DescripcionMostrador;
                }

                // Most captions come from the system record. The training check box is the
                // exception and is read from the model itself.
                Sistema variable = model.ModelSistema.Sistema;

                chkImpuestosIncluidos.IsChecked = variable.ImpuestosIncluidos;
                chkUsarControlPresencia.IsChecked = variable.UsarControlPresencia;
                chkUsarModoTraining.IsChecked = model.UsarModoTraining;
                lookUpImpuestoDefecto.Caption = variable.DescripcionImpuestoDefecto;
                lookUpTiquetDefecto.Caption = variable.DescripcionTiquetDefecto;
                lookUpEtiquetaDefecto.Caption = variable.DescripcionEtiquetaDefecto;
                lookUpTipoNumeracion.Caption = variable.DescripcionTipoNumeracionTiquets;

                // Only a network client shows the server or local numbering choice. The radio
                // buttons mirror model.IsNumeracionServidor, and the panel can only be used while
                // the model reports it is online.
                if (ControlConexion.Instance.IsClienteRed)
                {
                    PanelFiltroConexion.Visibility = Visibility.Visible;
                    rbNumeracionServidor.IsChecked = model.IsNumeracionServidor;
                    rbNumeracionLocal.IsChecked = !model.IsNumeracionServidor;
                    PanelFiltroConexion.IsEnabled = model.IsOnLine;
                }
                else
                {
                    PanelFiltroConexion.Visibility = Visibility.Collapsed;
                }

                // The four counters of the active numbering source. They change after rbNumeracion
                // clicks reload the numbering and after the popup sets a value.
                lookFacturas.Content = model.Numeracion.NumeroFactura.ToString();
                lookTiquets.Content = model.Numeracion.NumeroTiquet.ToString();
                lookEnvasado.Content = model.Numeracion.NumeroEnvasado.ToString();
                lookAutoServicio.Content = model.Numeracion.NumeroAutoServicio.ToString();

                // With no active series, both fields are blanked. A series whose Serie is null is
                // shown as an empty text.
                if (model.SerieActiva != null)
                {
                    tBoxSerie.UnMaskedText = (model.SerieActiva.Serie != null) ? model.SerieActiva.Serie : "";
                    lookSiguienteNumeroSerie.Content = model.SerieActiva.SiguienteNumero.ToString();
                }
                else
                {
                    tBoxSerie.UnMaskedText = "";
                    lookSiguienteNumeroSerie.Content = "";
                }
            }
        }
        
        #endregion

        #region Eventos

        // CLOSED
        public event EventHandler OnClosed;
        /// <summary>
        /// Raised from the finally block of the close handler, so listeners are notified even when
        /// saving failed.
        /// </summary>
        void SendOnClosed()
        {
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        // SE REQUIERE UN SELECTOR
        public event EventHandler<SelectorRequieredEventArgs> OnSelectorRequiered;
        /// <summary>
        /// Only notifies the host. The result arrives later through one of the public Set methods.
        /// </summary>
        void SendOnSelectorRequiered(SelectorRequieredEventArgs.TipoSelector tipoSelector)
        {
            if (OnSelectorRequiered != null)
            {
                OnSelectorRequiered(this, new SelectorRequieredEventArgs(tipoSelector));
            }
        }

        #endregion

        #region Metodos Privados

        /// <summary>
        /// Called before any picker or popup opens, so only one overlay is visible at a time.
        /// </summary>
        void HideBalloons()
        {
            FrameSelectorImpuesto.Hide();
            BalloonSeleccionTipoNumeracion.Hide();
            BalloonSeleccionDestinoPresentacion.Hide();
            PopupEntradaNumerica.Hide();
        }
        #endregion

        #region Eventos

        private void lookUpMostrador_Click(object sender, EventArgs e)
        {
            HideBalloons();
            SendOnSelectorRequiered(SelectorRequieredEventArgs.TipoSelector.Mostrador);
        }

        /// <summary>
        /// Called by the host with the counter it picked. It is ignored when there is no model, and
        /// it refreshes so the counter caption shows the new description.
        /// </summary>
        public void SetMostradorDefecto(Seccion seccion)
        {
            if (model != null)
            {
                model.SetMostradorDefecto(seccion);
                RefreshValoresSistema();
            }
        }

        private void lookUpTiquetDefecto_Click(object sender, EventArgs e)
        {
            HideBalloons();
            SendOnSelectorRequiered(SelectorRequieredEventArgs.TipoSelector.Tiquet);
        }

        public void SetTiquetDefecto(PlantillaTiquet tiquet)
        {
            if (model != null)
            {
                model.SetTiquetDefecto(tiquet);
                RefreshValoresSistema();
            }
        }

        private void lookUpEtiquetaDefecto_Click(object sender, EventArgs e)
        {
            HideBalloons();
            SendOnSelectorRequiered(SelectorRequieredEventArgs.TipoSelector.Etiqueta);
        }

        public void SetEtiquetaDefecto(PlantillaEtiqueta etiqueta)
        {
            if (model != null)
            {
                model.SetEtiquetaDefecto(etiqueta);
                RefreshValoresSistema();
            }
        }

        private void chkImpuestosIncluidos_Click(object sender, RoutedEventArgs e)
        {
            if (model != null)
            {
                // The check box has already toggled when Click fires, so IsChecked holds the new
                // state.
                Boolean value = (sender as CheckBox).IsChecked.Value;
                model.SetImpuestosIncluidos(value);
            }
        }

        private void chkUsarControlPresencia_Click(object sender, RoutedEventArgs e)
        {
            if (model != null)
            {
                Boolean value = (sender as CheckBox).IsChecked.Value;
                model.SetUsarControlPresencia(value);
            }
        }

        private void chkUsarModoTraining_Click(object sender, RoutedEventArgs e)
        {
            if (model != null)
            {
                Boolean value = (sender as CheckBox).IsChecked.Value;
                model.SetUsarModoTraining(value);
                
                // Unlike the other two check boxes, this one is refreshed. Its state is then read
                // back from model.UsarModoTraining, so it shows whatever the model holds after the
                // change.
                RefreshValoresSistema();
            }
        }

        private void lookUpImpuestoDefecto_Click(object sender, EventArgs e)
        {
            HideBalloons();
            FrameSelectorImpuesto.Show(PosicionFlecha.DownCenter);
        }

        /// <summary>
        /// The selector is hidden in every case, even when there is no model to receive the tax.
        /// </summary>
        void FrameSelectorImpuesto_OnImpuestoSelected(object sender, ImpuestoSelectedEventArgs e)
        {
            if (model != null)
            {
                model.SetImpuestoDefecto(e.Impuesto);
                RefreshValoresSistema();
            }
            FrameSelectorImpuesto.Hide();
        }

        /// <summary>
        /// The same lazily created tab instance is reused each time its tab is selected. An id not
        /// listed here leaves the host content unchanged.
        /// </summary>
        void TabControl_OnTabSelected(object sender, TabSelectedEventArgs e)
        {
            switch (e.TabId)
            {
                case ID_TAB_PERMISOS_VENTA:
                    {
                        e.Host.Content = TabPermisos;
                    }
                    break;

                case ID_TAB_PRESENTACION:
                    {
                        e.Host.Content = TabPresentacion;
                    }
                    break;

                case ID_TAB_STOCK:
                    {
                        e.Host.Content = TabStock;
                    }
                    break;

                case ID_TAB_ARQUEO:
                    {
                        e.Host.Content = TabArqueo;
                    }
                    break;
            }
        }

        void tabPresentacion_OnSelectorPresentacionRequiered(object sender, EventArgs e)
        {
            HideBalloons();
            SendOnSelectorRequiered(SelectorRequieredEventArgs.TipoSelector.Presentacion);
        }

        /// <summary>
        /// Opens the shared popup only when the tab reports that the option is enabled. It is
        /// placed at fixed canvas coordinates under the minutes field. Setting the -1 marker makes
        /// PopupEntradaNumerica_NumeroSeleccionado write the inactivity minutes and not a counter.
        /// </summary>
        void tabPresentacion_OnEntradaMinutosInactividadRequiered(object sender, EnabledChangedEventArgs e)
        {
            HideBalloons();
            if (e.IsEnabled)
            {
                PopupEntradaNumerica.Clear();
                PopupEntradaNumerica.Visibility = Visibility.Visible;
                Canvas.SetLeft(PopupEntradaNumerica, 515);
                Canvas.SetTop(PopupEntradaNumerica, 388);
                PopupEntradaNumerica.PosicionFlecha = PosicionFlecha.ArribaCentro;
                PopupEntradaNumerica.Caption = Strings.Get("sMinutos");
                currentTipoNumeracion = (TipoDocumento)(-1);
            }
        }

        void tabPresentacion_OnSelectorDestinoPresentacionRequiered(object sender, EventArgs e)
        {
            HideBalloons();
            BalloonSeleccionDestinoPresentacion.Show();
        }

        /// <summary>
        /// A cancelled selection only closes the balloon. Otherwise the Comando Id, which is 1, 0
        /// or 2, is cast to DestinoPresentacion.
        /// </summary>
        void listBoxDestinoPresentacion_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            HideBalloons();
            if (model != null && !e.IsCancelled)
            {
                model.ChangeDestinoPresentacion((DestinoPresentacion)((e.Value as Comando).Id));
                RefreshValoresSistema();
            }
        }

        /// <summary>
        /// Receives the presentation picked in response to the Presentacion selector and refreshes,
        /// so the presentation tab shows it.
        /// </summary>
        public void SetPresentacion(Presentacion presentacion)
        {
            model.SetPresentacionDefecto(presentacion);
            RefreshValoresSistema();
        }

        void tabPresentacion_OnSelectorVideoRequiered(object sender, EventArgs e)
        {
            HideBalloons();
            SendOnSelectorRequiered(SelectorRequieredEventArgs.TipoSelector.Video);
        }

        /// <summary>
        /// Receives the video path picked in response to the Video selector and refreshes the
        /// controls.
        /// </summary>
        public void SetRutaVideo(string rutaVideo)
        {
            model.SetRutaVideo(rutaVideo);
            RefreshValoresSistema();
        }

        private void lookUpTipoNumeracion_Click(object sender, EventArgs e)
        {
            HideBalloons();
            BalloonSeleccionTipoNumeracion.Show();
        }

        /// <summary>
        /// A selection that is not a Comando is ignored. The Id is narrowed to short for the model,
        /// and the balloon is hidden in all cases.
        /// </summary>
        void listBoxTipoNumeracion_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            Comando comando = e.Value as Comando;
            if (comando != null && model != null)
            {
                model.SetTipoNumeracionTiquets((short)comando.Id);
            }
            BalloonSeleccionTipoNumeracion.Hide();
        }

        /// <summary>
        /// The flag is set before LoadNumeracion reloads the counters from the server. The refresh
        /// then shows the new counters and the radio state.
        /// </summary>
        private void rbNumeracionServidor_Click(object sender, RoutedEventArgs e)
        {
            model.IsNumeracionServidor = true;
            model.LoadNumeracion(true);
            RefreshValoresSistema();
        }

        /// <summary>
        /// Same sequence as the server button, but it reloads the counters kept locally.
        /// </summary>
        private void rbNumeracionLocal_Click(object sender, RoutedEventArgs e)
        {
            model.IsNumeracionServidor = false;
            model.LoadNumeracion(false);
            RefreshValoresSistema();
        }

        /// <summary>
        /// Shared click handler for the four counter fields. The top position depends on whether
        /// the connection panel is visible, and the left position and caption depend on the field
        /// clicked. For example, clicking lookTiquets with the panel visible gives top 32, left
        /// 350, an UpLeft arrow and TipoDocumento.Tiquet. A sender that is none of the four leaves
        /// currentTipoNumeracion unchanged.
        /// </summary>
        private void lookSiguienteNumero_Click(object sender, EventArgs e)
        {
            PopupEntradaNumerica.Clear();
            if (PanelFiltroConexion.Visibility == Visibility.Visible)
            {
                Canvas.SetTop(PopupEntradaNumerica, 32);
                PopupEntradaNumerica.PosicionFlecha = PosicionFlecha.UpLeft;
            }
            else
            {
                Canvas.SetTop(PopupEntradaNumerica, 115);
                PopupEntradaNumerica.PosicionFlecha = PosicionFlecha.ArribaCentro;
            }

            if (sender == lookFacturas)
            {
                Canvas.SetLeft(PopupEntradaNumerica, 260);
                PopupEntradaNumerica.Caption = Strings.Get("sFacturas");
                currentTipoNumeracion = TipoDocumento.Factura;
            }
            else if (sender == lookTiquets)
            {
                Canvas.SetLeft(PopupEntradaNumerica, 350);
                PopupEntradaNumerica.Caption = Strings.Get("sTiquets");
                currentTipoNumeracion = TipoDocumento.Tiquet;
            }
            else if (sender == lookEnvasado)
            {
                Canvas.SetLeft(PopupEntradaNumerica, 440);
                PopupEntradaNumerica.Caption = Strings.Get("sEnvasado");
                currentTipoNumeracion = TipoDocumento.Envasado;
            }
            else if (sender == lookAutoServicio)
            {
                Canvas.SetLeft(PopupEntradaNumerica, 530);
                PopupEntradaNumerica.Caption = Strings.Get("sAutoServicio");
                currentTipoNumeracion = TipoDocumento.AutoServicio;
            }

            PopupEntradaNumerica.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Applies the number typed in the popup to the value that opened it, which is recorded in
        /// currentTipoNumeracion.
        /// </summary>
        void PopupEntradaNumerica_NumeroSeleccionado(object sender, NumeroSeleccionadoEventArgs e)
        {
            if (model == null)
            {
                return;
            }

            switch (currentTipoNumeracion)
            {
                case (TipoDocumento)(-1):
                    {
                        if (!e.IsEmptyValue)
                        {
                            // An empty entry is ignored. Any other value is raised to at least one
                            // minute and narrowed to short, so 0 becomes 1 and 45 stays 45.
                            model.ModelSistema.Sistema.MinutosInactividad = (short)Math.Max(1, (int)e.Value);
                            RefreshValoresSistema();
                        }
                    }
                    break;

                // Any other value is the document type set by lookSiguienteNumero_Click. As in
                // the minutes case, an empty entry is ignored, and any other e.Value is passed
                // on as it is.
                default:
                    {
                        if (!e.IsEmptyValue)
                        {
                            model.SetNumeracion(currentTipoNumeracion, (int)e.Value);
                            RefreshValoresSistema();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// While the series is being typed, the tabs are disabled and the on-screen keyboard is
        /// shown.
        /// </summary>
        private void tBoxSerie_GotFocus(object sender, RoutedEventArgs e)
        {
            HideBalloons();
            HelperView.SetEnabled(TabControl, false);

            teclado.Visibility = Visibility.Visible;
            HelperView.SetFocus(tBoxSerie, true);
        }

        /// <summary>
        /// Undoes the focus setup and passes the typed Text to ChangeSerieActiva. The refresh then
        /// rewrites the box from SerieActiva, so it shows the series the model kept.
        /// </summary>
        private void tBoxSerie_LostFocus(object sender, RoutedEventArgs e)
        {
            teclado.Visibility = Visibility.Collapsed;
            HelperView.SetEnabled(TabControl, true);

            if (model != null)
            {
                model.ChangeSerieActiva(tBoxSerie.Text);
                RefreshValoresSistema();
            }
        }

        #endregion
    }
}
