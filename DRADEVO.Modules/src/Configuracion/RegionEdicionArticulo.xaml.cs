/*
 * Hosts an article-editing form together with an on-screen keyboard and four overlay selectors
 * (period, family, image and label), and lays them out according to a few flags. Two dictionaries
 * keyed by TipoRegion hold the visible and enabled flags for the keyboard and the form.
 * RefreshRegions combines those flags with the external-keyboard flag and the form's reduced mode
 * to set heights and visibility. Initialize has to be called with the model to make both regions
 * visible and to bind the article grid, and the model's Finalizar action later tears the control
 * down and raises OnClosed. Each selector hides PanelEdicionArticulo while it is open, then
 * restores it and applies its result to the article that is Current in the model's SourceArticulo.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using DRADEVO.Base;
using System.Windows;
using DRADEVO.Controls;
using DRADEVO.Utils;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Modules.Etiquetas;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionEdicionArticulo : UserControl, IRegionEdicionArticulo
    {
        #region Enums

        public enum TipoRegion
        {
            None = 0,
            RegionTeclado = 1,
            RegionFichaArticulo = 2
        }

        #endregion

        #region Attributes
        /// <summary>
        /// RefreshRegions reads this dictionary and enabledRegions through the indexer, so both
        /// TipoRegion keys must already exist or it throws KeyNotFoundException; InitializeRegions
        /// adds them.
        /// </summary>
        private Dictionary<TipoRegion, bool> visibleRegions;
        private Dictionary<TipoRegion, bool> enabledRegions;
        private bool existeTecladoExterno;
  
        #endregion

        #region Constructors

        public RegionEdicionArticulo()
        {
            InitializeComponent();
            this.visibleRegions = new Dictionary<TipoRegion, bool>();
            this.enabledRegions = new Dictionary<TipoRegion, bool>();
            // This has to run after InitializeComponent and before any RefreshRegions call,
            // because it fills the dictionaries that RefreshRegions reads and itself reads
            // regionFichaArticulo.
            InitializeRegions();
            this.regionTeclado.teclado.IsTecladoAlfanumericoVisible = true;
            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            // The form and the keyboard region share the same keyboard control.
            this.RegionFichaArticulo.AssignKeyboard(regionTeclado.teclado);
            this.regionSelectorPeriodo.OnPeriodoSelected += new EventHandler<PeriodoSelectedEventArgs>(regionSelectorPeriodo_OnPeriodoSelected);
            this.regionBusquedaFamilia.OnFamiliaSeleccionada += new EventHandler<FamiliaSeleccionadaEventArgs>(regionBusquedaFamilia_OnFamiliaSeleccionada);
            this.regionBusquedaFamilia.OnClosed += new EventHandler(regionBusquedaFamilia_OnClosed);
            this.regionSelectorImagen.OnImagenSeleccionada += new EventHandler<ImagenSelectedEventArgs>(regionSelectorImagen_OnImagenSeleccionada);
            this.RefreshRegions();
            // Keyboard visibility, the heights and the keyboard button all depend on reduced mode,
            // so a change there recomputes the layout.
            this.regionFichaArticulo.ModoReducidoChanged += (sender, e) => { RefreshRegions(); };
            this.regionFichaArticulo.OnSelectorRequiered += new EventHandler<RegionFichaArticulo.SelectorRequieredEventArgs>(regionFichaArticulo_OnSelectorRequiered);

            //idiomas
            BarraTitulo.Titulo = Strings.Get("sArticulo");
            this.btTeclado.Content = Strings.Get("sTeclado");
        }


        #endregion

        #region Properties

        public IControllerEdicionArticulo Controller
        {
            get
            {
                return this.DataContext as IControllerEdicionArticulo;
            }
        }

        public IRegionFichaArticulo RegionFichaArticulo { get { return this.regionFichaArticulo; } }

        public IRegionTeclado RegionTeclado { get { return this.regionTeclado; } }

        public RegionBusquedaEtiqueta RegionBusquedaEtiqueta { get; private set; }

        /// <summary>
        /// The setter triggers a relayout only when the value actually changes, so assigning the
        /// current value does nothing.
        /// </summary>
        public bool ExisteTecladoExterno
        {
            get
            {
                return existeTecladoExterno;
            }
            set
            {
                if (existeTecladoExterno != value)
                {
                    existeTecladoExterno = value;
                    this.RefreshRegions();
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Replaces the hidden defaults set in InitializeRegions with visible regions. With a null
        /// model only the layout is refreshed and no grid is bound.
        /// </summary>
        public void Initialize(IModelEdicionArticulo model)
        {
            visibleRegions[TipoRegion.RegionFichaArticulo] = true;
            visibleRegions[TipoRegion.RegionTeclado] = true;
            this.RefreshRegions();

            if (model != null)
            {
                model.OnAction += new EventHandler<ActionEdicionArticuloEventArgs>(ModelEdicionArticulo_OnAction);
                regionFichaArticulo.IsModoReducido = !model.IsModoFichaArticulo;

                // Editing a single Articulo hides the navigator and unbinds the grid. Every other
                // TipoEdicion shows the navigator and binds the grid to SourceArticulo.
                switch (model.TipoEdicion)
                {
                    case TipoEdicionArticulo.Articulo:
                        this.RegionFichaArticulo.IsNavegadorArticulosVisible = false;
                        this.RegionFichaArticulo.RegionGridArticulo.ItemsSource = null;
                        break;
                    default:
                        this.RegionFichaArticulo.IsNavegadorArticulosVisible = true;
                        this.RegionFichaArticulo.RegionGridArticulo.ItemsSource = model.SourceArticulo;
                        break;
                }
            }
        }

        /// <summary>
        /// Only the Finalizar action is handled. It unsubscribes from the model, disposes the image
        /// selector, unbinds the grid and then notifies OnClosed subscribers.
        /// </summary>
        void ModelEdicionArticulo_OnAction(object sender, ActionEdicionArticuloEventArgs e)
        {
            IModelEdicionArticulo model = sender as IModelEdicionArticulo;
            switch (e.Action)
            {
                case ActionEdicionArticulo.Finalizar:
                    // Removing a fresh delegate instance works because delegates compare equal
                    // when they have the same target and method.
                    model.OnAction -= new EventHandler<ActionEdicionArticuloEventArgs>(ModelEdicionArticulo_OnAction);
                    this.regionSelectorImagen.Dispose();
                    this.RegionFichaArticulo.RegionGridArticulo.ItemsSource = null;
                    SendClosed();
                    break;
            }
        }

        #endregion

        #region Private Methods

        private void InitializeRegions()
        {
            this.visibleRegions.Add(TipoRegion.RegionTeclado, false);
            this.visibleRegions.Add(TipoRegion.RegionFichaArticulo, false);
            this.enabledRegions.Add(TipoRegion.RegionTeclado, true);
            this.enabledRegions.Add(TipoRegion.RegionFichaArticulo, true);
            this.RefreshRegions();
        }

        /// <summary>
        /// The keyboard is shown when it is flagged visible and no external keyboard is in use, or
        /// whenever the form is not in reduced mode. For example, in reduced mode with no external
        /// keyboard, teclado is true, so the grid gets 422 and the form 482. With an external
        /// keyboard in reduced mode, teclado is false, so the grid gets 600, the form 660 and the
        /// keyboard collapses.
        /// </summary>
        public void RefreshRegions()
        {
            bool teclado = ((this.visibleRegions[TipoRegion.RegionTeclado]) && (!this.ExisteTecladoExterno)) ||
                !this.RegionFichaArticulo.IsModoReducido;
            double height = teclado ? 422 : 600;
            this.regionFichaArticulo.Height = height + 60;
            this.regionFichaArticulo.SetHeightGridArticulo(height);
            this.regionTeclado.Visibility = (teclado) ? Visibility.Visible : Visibility.Collapsed;
            this.regionFichaArticulo.Visibility = (this.visibleRegions[TipoRegion.RegionFichaArticulo]) ? Visibility.Visible : Visibility.Collapsed;
            // Outside reduced mode the keyboard is forced on, so the toggle button is offered only
            // in reduced mode.
            this.btTeclado.Visibility = (this.regionFichaArticulo.IsModoReducido) ? Visibility.Visible : Visibility.Collapsed;

            this.regionTeclado.IsEnabled = this.enabledRegions[TipoRegion.RegionTeclado];
            this.regionFichaArticulo.IsEnabled = this.enabledRegions[TipoRegion.RegionFichaArticulo];
        }

        /// <summary>
        /// Does nothing without a controller or model. The model decides whether editing can
        /// finish, and only on true does the form drop back to reduced mode.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (this.Controller == null || this.Controller.ModelEdicionArticulo == null)
                return;
            bool isSend = this.Controller.ModelEdicionArticulo.FinalizarEdicionArticulos();
            if (isSend)
                this.RegionFichaArticulo.IsModoReducido = true;
        }

        private void btTeclado_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The setter already relays out on change. Flipping the flag switches reduced mode
            // between the hidden keyboard (height 600) and the shown keyboard (height 422).
            this.ExisteTecladoExterno = !this.ExisteTecladoExterno;
            this.RefreshRegions();
        }

        /// <summary>
        /// Routes the form's request to the matching overlay. Any TypeSelector value not listed is
        /// ignored.
        /// </summary>
        void regionFichaArticulo_OnSelectorRequiered(object sender, RegionFichaArticulo.SelectorRequieredEventArgs e)
        {
            switch (e.TypeSelector)
            {
                case DRADEVO.Modules.Configuracion.RegionFichaArticulo.TypeSelector.Familia:
                    this.ShowSelectorFamilia();
                    break;
                case DRADEVO.Modules.Configuracion.RegionFichaArticulo.TypeSelector.Imagen:
                    this.ShowSelectorImagen();
                    break;
                case DRADEVO.Modules.Configuracion.RegionFichaArticulo.TypeSelector.Periodo:
                    this.ShowSelectorPeriodo();
                    break;
                case DRADEVO.Modules.Configuracion.RegionFichaArticulo.TypeSelector.Etiqueta:
                    this.ShowSelectorEtiqueta();
                    break;
            }
        }

        #region Periodo

        /// <summary>
        /// The panel is restored before the result is checked, so a cancelled selection or a
        /// missing controller, model, source or current Articulo just returns to the form without
        /// changes.
        /// </summary>
        void regionSelectorPeriodo_OnPeriodoSelected(object sender, PeriodoSelectedEventArgs e)
        {
            this.regionSelectorPeriodo.Hide();
            this.PanelEdicionArticulo.Visibility = System.Windows.Visibility.Visible;
            this.regionSelectorPeriodo.Visibility = System.Windows.Visibility.Collapsed;
            if (!e.Cancelled && this.Controller != null && this.Controller.ModelEdicionArticulo != null &&
                this.Controller.ModelEdicionArticulo.SourceArticulo != null)
            {
                Articulo bean = this.Controller.ModelEdicionArticulo.SourceArticulo.Current as Articulo;
                if (bean != null)
                    bean.SetPeriodoPrecioEdicion(e.FechaInicio, e.FechaFin);
            }
        }

        /// <summary>
        /// The edit panel is collapsed first so the period selector takes its place.
        /// </summary>
        private void ShowSelectorPeriodo()
        {
            this.PanelEdicionArticulo.Visibility = System.Windows.Visibility.Collapsed;
            this.regionSelectorPeriodo.Visibility = System.Windows.Visibility.Visible;
            this.regionSelectorPeriodo.Show(true);
        }
        #endregion

        #region Familia

        /// <summary>
        /// The selector is closed and the panel restored before anything else. The current article
        /// is moved only when both a family and a current Articulo are present.
        /// </summary>
        void regionBusquedaFamilia_OnFamiliaSeleccionada(object sender, FamiliaSeleccionadaEventArgs e)
        {
            this.regionBusquedaFamilia.Visibility = System.Windows.Visibility.Collapsed;
            this.PanelEdicionArticulo.Visibility = System.Windows.Visibility.Visible;
            if (this.Controller != null && this.Controller.ModelEdicionArticulo != null)
            {
                Articulo bean = null;
                if (Controller.ModelEdicionArticulo.SourceArticulo != null)
                    bean = this.Controller.ModelEdicionArticulo.SourceArticulo.Current as Articulo;
                if (e.Familia != null && bean != null)
                    this.Controller.ModelEdicionArticulo.MoverArticuloToFamilia(e.Familia, bean);
            }
        }

        /// <summary>
        /// Closing without a selection only swaps the panels back.
        /// </summary>
        private void regionBusquedaFamilia_OnClosed(object sender, EventArgs e)
        {
            this.regionBusquedaFamilia.Visibility = System.Windows.Visibility.Collapsed;
            this.PanelEdicionArticulo.Visibility = System.Windows.Visibility.Visible;
        }

        private void ShowSelectorFamilia()
        {
            this.regionBusquedaFamilia.Visibility = System.Windows.Visibility.Visible;
            this.PanelEdicionArticulo.Visibility = System.Windows.Visibility.Collapsed;
            // Inicializar runs each time the family search is opened, after it has been made
            // visible.
            this.regionBusquedaFamilia.Inicializar();   
        }
        #endregion

        #region Imagen

        /// <summary>
        /// The image selector's own Show and Hide are used here, with no Visibility set on it as
        /// the other selectors do.
        /// </summary>
        private void ShowSelectorImagen()
        {
            this.PanelEdicionArticulo.Visibility = System.Windows.Visibility.Collapsed;
            this.regionSelectorImagen.Show();
        }

        void regionSelectorImagen_OnImagenSeleccionada(object sender, ImagenSelectedEventArgs e)
        {
            this.regionSelectorImagen.Hide();
            this.PanelEdicionArticulo.Visibility = System.Windows.Visibility.Visible;
            // A cancelled pick or a missing controller, model or source skips the assignment, but
            // the panel is restored either way.
            if (!e.Cancelled && this.Controller != null && this.Controller.ModelEdicionArticulo != null &&
                this.Controller.ModelEdicionArticulo.SourceArticulo != null)
            {
                Articulo bean = this.Controller.ModelEdicionArticulo.SourceArticulo.Current as Articulo;
                this.Controller.ModelEdicionArticulo.AsignarImagenArticulo(bean, e.Imagen);
            }
        }
        #endregion

        #region RegionBusquedaEtiqueta

        /// <summary>
        /// The label search is built on demand and added to CanvasRoot, with creating new labels
        /// and importing turned off. If an instance already exists, the call does nothing.
        /// </summary>
        private void ShowSelectorEtiqueta()
        {
            if (this.RegionBusquedaEtiqueta == null)
            {
                this.PanelEdicionArticulo.Visibility = System.Windows.Visibility.Collapsed;
                this.RegionBusquedaEtiqueta = new RegionBusquedaEtiqueta();
                this.RegionBusquedaEtiqueta.IsNuevoEnabled = false;
                this.RegionBusquedaEtiqueta.IsImportacionEnabled = false;
                this.RegionBusquedaEtiqueta.OnClosed += new EventHandler(RegionBusquedaEtiqueta_OnClosed);
                this.RegionBusquedaEtiqueta.OnEtiquetaSeleccionada += new EventHandler<EtiquetaSeleccionadaEventArgs>(RegionBusquedaEtiqueta_OnEtiquetaSeleccionada);

                this.CanvasRoot.Children.Add(this.RegionBusquedaEtiqueta);
            }
        }

        /// <summary>
        /// When a template is chosen and there is a current Articulo, the template's Id and
        /// Descripcion are copied onto it along with the TipoEtiqueta value. The search is removed
        /// and the panel restored even without a template.
        /// </summary>
        void RegionBusquedaEtiqueta_OnEtiquetaSeleccionada(object sender, EtiquetaSeleccionadaEventArgs e)
        {
            if (e.Plantilla != null && this.Controller.ModelEdicionArticulo.SourceArticulo != null)
            {
                Articulo bean = this.Controller.ModelEdicionArticulo.SourceArticulo.Current as Articulo;
                if (bean != null)
                {
                    bean.TipoEtiqueta = (short)2;
                    bean.IdPlantillaEtiqueta = e.Plantilla.Id;
                    bean.DescripcionPlantillaEtiqueta = e.Plantilla.Descripcion;
                }
            }
            RemoveRegionBusquedaEtiqueta();
            this.PanelEdicionArticulo.Visibility = System.Windows.Visibility.Visible;
        }

        void RegionBusquedaEtiqueta_OnClosed(object sender, EventArgs e)
        {
            RemoveRegionBusquedaEtiqueta();
            this.PanelEdicionArticulo.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Unhooks both handlers, detaches the control from CanvasRoot and clears the property, so
        /// the next ShowSelectorEtiqueta builds a new instance.
        /// </summary>
        private void RemoveRegionBusquedaEtiqueta()
        {
            if (this.RegionBusquedaEtiqueta != null)
            {
                this.RegionBusquedaEtiqueta.OnClosed -= new EventHandler(RegionBusquedaEtiqueta_OnClosed);
                this.RegionBusquedaEtiqueta.OnEtiquetaSeleccionada -= new EventHandler<EtiquetaSeleccionadaEventArgs>(RegionBusquedaEtiqueta_OnEtiquetaSeleccionada);

                this.CanvasRoot.Children.Remove(this.RegionBusquedaEtiqueta);
                this.RegionBusquedaEtiqueta = null;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// A private backing delegate exposed through explicit add and remove. SendClosed raises it
        /// with this control as sender, and does nothing when there are no subscribers.
        /// </summary>
        private EventHandler<EventArgs> onClosed;
        public event EventHandler<EventArgs> OnClosed
        {
            add { onClosed += value; }
            remove { onClosed -= value; }
        }

        private void SendClosed()
        {
            if (onClosed != null) onClosed(this, new EventArgs());
        }

        #endregion

        #endregion
    }
}
