/*
 * Screen for arranging the favourite articles of one section. Initialize builds the model for a
 * section, hooks its article source and binds the viewer and the section list. Sub-screens
 * (article search, image selector, article editor, full-screen preview) are added to CanvasRoot
 * while the main panel is hidden. Their close or selection handlers unhook, remove them and
 * restore the panel. RefreshControles recomputes which buttons and panels are enabled whenever the
 * source or its current article changes. Closing, or switching to family or self-service
 * configuration, calls Dispose before raising the matching event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using DRADEVO.Controls;
using DRADEVO.Base;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionConfiguracionFavorito :UserControl, IRegionConfiguracionFavorito, IControllerEdicionArticulo
    {
        /// <summary>
        /// Backing fields for sub-screens created lazily by the getters below. They are reset to
        /// null when the sub-screen closes (image selector only in Dispose), so the next use builds
        /// a fresh instance.
        /// </summary>
        private IRegionSelectorImagen regionSelectorImagen=null;
        private IRegionPantallaVentaCompleta regionPantallaVentaCompleta=null;
        private IRegionEdicionArticulo regionEdicionArticulo=null;

        public RegionConfiguracionFavorito()
        {
            InitializeComponent();
            BarraTitulo.OnClose+=new EventHandler(BarraTitulo_OnClose);
            viewerFavorito.OnItemsPositionChanged += new DRADEVO.Base.ItemsPositionChangedEventHandler(viewerFavorito_OnItemsPositionChanged);
            regionSelectorEstiloFamilia.OnEstiloFamiliaSelected+=new EventHandler<EstiloFamiliaSelectedEventArgs>(regionSelectorEstiloFamilia_OnEstiloFamiliaSelected);
            regionSelectorColor.OnColorSelected += new EventHandler<ColorSelectedEventArgs>(regionSelectorColor_OnColorSelected);
            listBoxSecciones.ItemSelected+=new ItemSelectedEventHandler(listBoxSecciones_ItemSelected);
            //Textos
            BarraTitulo.Titulo = Recursos.Strings.Get("sPantallaVenta");
            btAddFavorito.Content = Recursos.Strings.Get("sAddFavorito");
            btRemoveFavorito.Content = Recursos.Strings.Get("sQuitarFavorito");
            tbColor.Text = Recursos.Strings.Get("sColor");
            tbImagen.Text = Recursos.Strings.Get("sImagen");
            tbEstilo.Text=Recursos.Strings.Get("sEstilo");
            btShowGeneracionReferencias.Content = Recursos.Strings.Get("sGeneracionAutomaticaPLU");
            btIrFichaArticulo.Content = Recursos.Strings.Get("sIrFichaArticulo");
            btShowSelectorImagen.Content = Recursos.Strings.Get("sAñadir");
            btQuitarImagen.Content = Recursos.Strings.Get("sQuitar");
            btnConfiguracionAutoservicio.Content = Recursos.Strings.Get("sAutoServicio");
            btnConfiguracionFavorito.Content = Recursos.Strings.Get("sFavoritos");
            btnConfiguracionFamilia.Content = Recursos.Strings.Get("sFamilias");
            
        }

        /// <summary>
        /// Set by Initialize and cleared by Dispose, so it is null before initialization and after
        /// the screen is closed. The handlers that check it become no-ops once it is null.
        /// </summary>
        public IModelConfiguracionFavorito Model { get; private set; }
        /// <summary>
        /// Reads through Model, so it must only be used while Model is set.
        /// </summary>
        public IModelEdicionArticulo ModelEdicionArticulo { get { return Model.ModelEdicionArticulo; } }
        /// <summary>
        /// Non-null only while the search sub-screen is open; btAddFavorito_Click uses this to
        /// avoid opening a second one.
        /// </summary>
        public IRegionBusquedaArticulo RegionBusquedaArticulo { get; private set; }
        public IRegionSelectorImagen RegionSelectorImagen {
            get {
                if (regionSelectorImagen == null)
                {
                    regionSelectorImagen = new RegionSelectorImagen();
                }
                return regionSelectorImagen;
            }
        }
        public IRegionPantallaVentaCompleta RegionPantallaVentaCompleta
        {
            get
            {
                if (regionPantallaVentaCompleta == null)
                {
                    regionPantallaVentaCompleta = new RegionPantallaVentaCompleta();
                }
                return regionPantallaVentaCompleta;
            }
        }
        public IRegionEdicionArticulo RegionEdicionArticulo
        {
            get
            {
                if (regionEdicionArticulo == null)
                {
                    regionEdicionArticulo = new RegionEdicionArticulo();
                }
                return regionEdicionArticulo;
            }
        }

        #region IRegionConfiguracionFavorito

        /// <summary>
        /// The order matters: the model is created and initialized before its source is hooked and
        /// the controls refreshed. Bindings come last, after the first RefreshControles.
        /// </summary>
        public void Initialize(int idSeccion)
        {
            Model = new ModelConfiguracionFavorito();
            Model.Initialize(idSeccion);
            // With no article source, no change handlers are attached and RefreshControles treats
            // the screen as having no articles.
            if (Model.SourceArticulo != null)
            {
                Model.SourceArticulo.SourceChanged += new EventHandler<SourceChangedEventArgs>(SourceArticulo_SourceChanged);
                Model.SourceArticulo.CurrentChanged += new EventHandler(Source_CurrentChanged);
            }
            RefreshControles();
            HideBalloons();
            viewerFavorito.ItemsSource = Model.SourceArticulo;
            listBoxSecciones.ItemsSource = Model.Secciones;
            HideBalloons();
        }

        #endregion

        /// <summary>
        /// Resources are released before OnClosed fires, so listeners see a screen that no longer
        /// holds a model.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            Dispose();
            SendOnClosed();
        }

        /// <summary>
        /// Unsubscribing with new delegate instances works because delegate equality compares the
        /// target and the method. Any error from disposing the image selector is swallowed, and the
        /// finally block clears the field either way.
        /// </summary>
        private void Dispose()
        {
            if (Model != null)
            {
                if (Model.SourceArticulo != null)
                {
                    Model.SourceArticulo.SourceChanged -= new EventHandler<SourceChangedEventArgs>(SourceArticulo_SourceChanged);
                    Model.SourceArticulo.CurrentChanged -= new EventHandler(Source_CurrentChanged);
                }
                Model = null;                
            }
            if (regionSelectorImagen != null)
            {
                try
                {
                    try
                    {
                        regionSelectorImagen.Dispose();
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    regionSelectorImagen = null;
                }
            }
        }

        #region Botonoes de configuracion Favoritos

        /// <summary>
        /// Only one search can be open. A second click while RegionBusquedaArticulo is set does
        /// nothing.
        /// </summary>
        private void btAddFavorito_Click(object sender, RoutedEventArgs e)
        {
            HideBalloons();
            if (RegionBusquedaArticulo == null)
            {
                RegionBusquedaArticulo = new RegionBusquedaArticulo();
                // The search is restricted to finding existing articles; it cannot create new
                // ones.
                RegionBusquedaArticulo.CanCreateArticulo = false; //Sólo búsqueda
                RegionBusquedaArticulo.OnArticuloSeleccionado+=new EventHandler<ArticuloSeleccionadoEventArgs>(RegionBusquedaArticulo_OnArticuloSeleccionado);
                RegionBusquedaArticulo.OnClosed+=new EventHandler(RegionBusquedaArticulo_OnClosed);

                this.regionConfiguracionFavorito.Visibility=Visibility.Hidden;
                CanvasRoot.Children.Add(RegionBusquedaArticulo as UIElement);                
            }            
        }

        private void RegionBusquedaArticulo_OnClosed(object sender, EventArgs e)
        {
            FinalizarBusquedaArticulo(null);
        }

        private void RegionBusquedaArticulo_OnArticuloSeleccionado(object sender, ArticuloSeleccionadoEventArgs e)
        {
            FinalizarBusquedaArticulo(e.IdArticulo);
        }

        /// <summary>
        /// Shared by both ways the search can end: closing passes null and a selection passes the
        /// article id. The search is always unhooked and removed, and the field is cleared so a new
        /// search can open. A favourite is added only when an id was given and the model is still
        /// alive.
        /// </summary>
        private void FinalizarBusquedaArticulo(int? idArticulo)
        {
            if (RegionBusquedaArticulo != null)
            {
                RegionBusquedaArticulo.OnArticuloSeleccionado-=new EventHandler<ArticuloSeleccionadoEventArgs>(RegionBusquedaArticulo_OnArticuloSeleccionado);
                RegionBusquedaArticulo.OnClosed-=new EventHandler(RegionBusquedaArticulo_OnClosed);
                this.regionConfiguracionFavorito.Visibility = Visibility.Visible;
                CanvasRoot.Children.Remove(RegionBusquedaArticulo as UIElement);
                RegionBusquedaArticulo = null;

                if (Model != null && idArticulo != null)
                {
                    var articuloAdd = Model.AddFavorito(idArticulo.Value);
                    if (articuloAdd != null)
                    {
                        // The new favourite is scrolled into view only when AddFavorito returns
                        // it; a null result leaves the view as it is.
                        viewerFavorito.PanelDragDrop.ScrollIntoView(articuloAdd);
                    }
                }
            }
        }

        private void btRemoveFavorito_Click(object sender, RoutedEventArgs e)
        {
            HideBalloons();
            if (Model != null)
            {
                Model.RemoveFavorito();
            }
        }

        private void SourceArticulo_SourceChanged(object sender, DRADEVO.Base.SourceChangedEventArgs e)
        {
            RefreshControles();
        }

        private void Source_CurrentChanged(object sender, EventArgs e)
        {
            RefreshControles();
        }

        /// <summary>
        /// articuloSelected is true only when the current item is an Articulo, and haveArticulos
        /// only when the source reports at least one record. For example, 3 records and no current
        /// article give: remove, image and article-sheet controls disabled at 0.17 opacity, style
        /// panel enabled.
        /// </summary>
        private void RefreshControles()
        {
            bool articuloSelected = false;
            bool haveArticulos = false;
            if (Model != null && Model.SourceArticulo!=null)
            {
                articuloSelected = Model.SourceArticulo.Current is Entities.Articulo;
                haveArticulos = Model.SourceArticulo.NumeroTotalRegistros > 0;
            }
            btRemoveFavorito.IsEnabled = articuloSelected;

            // From here on Model is used without a null check, so this method must only run while
            // Model is set.
            var estilo = Model.GetEstiloFavoritos();
            tbDescripcionEstilo.Text = estilo!=null?estilo.Descripcion:"";

            PanelSelectorImagen.IsEnabled = articuloSelected;
            PanelSelectorImagen.Opacity = articuloSelected ? 1 : 0.17;
            string descSeccion = "";
            // The section text stays empty unless the current item of Secciones is a Seccion.
            if (Model.Secciones != null && Model.Secciones.CurrentItem is Entities.Seccion)
            {
                descSeccion = (Model.Secciones.CurrentItem as Entities.Seccion).Descripcion;
            }
            tbDescripcionSeccion.Text = descSeccion;
            //Estilo
            PanelSelectorEstiloFavorito.IsEnabled = haveArticulos;
            PanelSelectorEstiloFavorito.Opacity = haveArticulos ? 1 : 0.17;

            if (articuloSelected)
            {
                // Keeps the colour selector in step with the selected article; with no selection
                // it is cleared.
                regionSelectorColor.SeleccionarColor((Model.SourceArticulo.Current as Entities.Articulo).Color);
            }
            else
            {
                regionSelectorColor.DeseleccionarColor();
            }

            // This button is disabled and dimmed on every refresh, whatever the selection.
            btShowGeneracionReferencias.IsEnabled = false;
            btShowGeneracionReferencias.Opacity = 0.17;

            btIrFichaArticulo.IsEnabled = articuloSelected;
            btIrFichaArticulo.Opacity = articuloSelected?1:0.17;
        }
        #endregion               

        private void Estilo_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HideBalloons();
            regionSelectorEstiloFamilia.IsRegionVisible = true;
        }

        /// <summary>
        /// After the style changes, item styles are redrawn before the controls are refreshed so
        /// the viewer and the style text match the new style.
        /// </summary>
        private void regionSelectorEstiloFamilia_OnEstiloFamiliaSelected(object sender, EstiloFamiliaSelectedEventArgs e)
        {
            HideBalloons();
            if (Model != null)
            {
                Model.ChangeEstilo(e.EstiloFamilia.Id);                
                viewerFavorito.PanelDragDrop.RefreshItemStyle();
                RefreshControles();
            }
        }

        /// <summary>
        /// Only the first moved entry is passed on. For example, an item moved from position 2 to 5
        /// becomes ChangePosicionArticulo(2, 5), and any further entries are ignored.
        /// </summary>
        private void viewerFavorito_OnItemsPositionChanged(object sender, DRADEVO.Base.ItemsPositionChangedEventArgs e)
        {
            if (Model != null && e.Items != null && e.Items.Count > 0)
            {
                Model.ChangePosicionArticulo(e.Items[0].OldPosition, e.Items[0].NewPosition);
            }
        }

        private void regionSelectorColor_OnColorSelected(object sender, ColorSelectedEventArgs e)
        {
              // Unlike the other handlers, this one does not check whether Model is null.
              Model.ChangeColor(e.Color.HexCodigo);
        }

        /// <summary>
        /// The RegionSelectorImagen getter in the Contains check creates the selector on first use,
        /// so the field is already set when Show is called on it below. The check stops the
        /// selector being added twice.
        /// </summary>
        private void btShowSelectorImagen_Click(object sender, RoutedEventArgs e)
        {
            HideBalloons();
            if (!CanvasRoot.Children.Contains(RegionSelectorImagen as UIElement))
            {
                this.regionConfiguracionFavorito.Visibility = Visibility.Hidden;
                RegionSelectorImagen.OnImagenSeleccionada += new EventHandler<ImagenSelectedEventArgs>(RegionSelectorImagen_OnImagenSeleccionada);
                CanvasRoot.Children.Add(RegionSelectorImagen as UIElement);
                regionSelectorImagen.Show();
            }
        }

        /// <summary>
        /// The handler is unhooked first, because btShowSelectorImagen_Click adds it again each
        /// time it opens the selector. A cancelled selection only closes the selector; otherwise
        /// the image is applied and only the current article's item is redrawn.
        /// </summary>
        private void RegionSelectorImagen_OnImagenSeleccionada(object sender, ImagenSelectedEventArgs e)
        {
             RegionSelectorImagen.OnImagenSeleccionada -= new EventHandler<ImagenSelectedEventArgs>(RegionSelectorImagen_OnImagenSeleccionada);
             this.regionConfiguracionFavorito.Visibility = Visibility.Visible;
             this.regionSelectorImagen.Hide();
             CanvasRoot.Children.Remove(RegionSelectorImagen as UIElement);
             if (!e.Cancelled && Model!=null)
             {                 
                 this.Model.ChangeImagen(e.Imagen);
                 var articuloSelected = Model.SourceArticulo.Current as Entities.Articulo;
                 if (articuloSelected != null)
                 {
                     this.viewerFavorito.PanelDragDrop.RefreshItemStyle(articuloSelected);
                 }
             }
        }

        /// <summary>
        /// Passing null to ChangeImagen removes the image. The tile is redrawn only when an article
        /// is selected.
        /// </summary>
        private void btQuitarImagen_Click(object sender, RoutedEventArgs e)
        {
            if (Model != null)
            {
                this.Model.ChangeImagen(null);
                var articuloSelected = Model.SourceArticulo.Current as Entities.Articulo;
                if (articuloSelected != null)
                {
                    this.viewerFavorito.PanelDragDrop.RefreshItemStyle(articuloSelected);
                }
            }            
        }

        /// <summary>
        /// The editor opens only if the model agrees to start editing. It is added to the canvas
        /// and given this control as its DataContext before Initialize receives the edit model.
        /// </summary>
        private void btIrFichaArticulo_Click(object sender, RoutedEventArgs e)
        {
            if (Model == null) return;
            HideBalloons();
            bool iniciada = Model.IniciarEdicionArticulo();
            if (iniciada)
            {
                this.regionConfiguracionFavorito.Visibility = Visibility.Hidden;
                RegionEdicionArticulo.OnClosed += new EventHandler<EventArgs>(RegionEdicionArticulo_OnClosed);
                CanvasRoot.Children.Add(RegionEdicionArticulo as UIElement);                
                RegionEdicionArticulo.DataContext = this;
                RegionEdicionArticulo.Initialize(ModelEdicionArticulo);
            }
        }

        /// <summary>
        /// The field is cleared so the next edit builds a new editor. The model then ends the edit,
        /// and the current article is scrolled back into view.
        /// </summary>
        private void RegionEdicionArticulo_OnClosed(object sender, EventArgs e)
        {
            RegionEdicionArticulo.OnClosed-=new EventHandler<EventArgs>(RegionEdicionArticulo_OnClosed);
            this.regionConfiguracionFavorito.Visibility=Visibility.Visible;
            CanvasRoot.Children.Remove(this.RegionEdicionArticulo as UIElement);
            regionEdicionArticulo = null;
            if (Model != null)
            {
                Model.FinalizarEdicionArticulo();
                viewerFavorito.PanelDragDrop.ScrollIntoView(Model.SourceArticulo.Current);
            }
        }

        /// <summary>
        /// The preview needs the model to implement IModelPantallaVentaCompleta; otherwise the
        /// click does nothing. The Contains check stops it opening twice.
        /// </summary>
        private void btnVistaPantallaCompleta_Click(object sender, RoutedEventArgs e)
        {
            HideBalloons();
            if (!(Model is IModelPantallaVentaCompleta))
                return;

            if (!this.CanvasRoot.Children.Contains(RegionPantallaVentaCompleta as UIElement))
            {
                regionConfiguracionFavorito.Visibility = Visibility.Hidden;
                RegionPantallaVentaCompleta.OnClosed += new EventHandler<EventArgs>(RegionPantallaVentaCompleta_OnClosed);
                CanvasRoot.Children.Add(RegionPantallaVentaCompleta as UIElement);
                RegionPantallaVentaCompleta.Initialize(Model as IModelPantallaVentaCompleta);
            }
        }

        /// <summary>
        /// The preview is discarded on close and the article source refreshed. Model is not
        /// null-checked here.
        /// </summary>
        private void RegionPantallaVentaCompleta_OnClosed(object sender, EventArgs e)
        {
            RegionPantallaVentaCompleta.OnClosed -= new EventHandler<EventArgs>(RegionPantallaVentaCompleta_OnClosed);
            if (CanvasRoot.Children.Contains(RegionPantallaVentaCompleta as UIElement))
            {
                CanvasRoot.Children.Remove(RegionPantallaVentaCompleta as UIElement);
            }
            regionPantallaVentaCompleta = null;
            this.regionConfiguracionFavorito.Visibility = Visibility.Visible;
            Model.SourceArticulo.Refresh();
        }

        #region BalloonSecciones

        private void Seccion_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HideBalloons();
            BalloonSecciones.Show();
        }

        /// <summary>
        /// OnSeccionSeleccionada fires only when ChangeSeccion reports a real change. The refresh
        /// runs in every case so the section text and buttons follow the model.
        /// </summary>
        private void listBoxSecciones_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            BalloonSecciones.Hide();
            var seccionSelected = e.Value as Entities.Seccion;
            if (seccionSelected != null)
            {
                var cambiado = Model.ChangeSeccion(seccionSelected.IdSeccion);
                if (cambiado)
                {
                    SendOnSeccionSeleccionada(seccionSelected);
                }
            }   
            RefreshControles();
        }
        
        #endregion

        /// <summary>
        /// Dispose runs before the event so the model and image selector are released before
        /// another screen takes over.
        /// </summary>
        private void btnConfiguracionFamilia_Click(object sender, RoutedEventArgs e)
        {
            HideBalloons();            
            Dispose();
            SendOnConfiguracionFamiliaSelected();
        }

        private void btnConfiguracionAutoservicio_Click(object sender, RoutedEventArgs e)
        {
            HideBalloons();            
            Dispose();
            SendOnConfiguracionAutoservicioSelected();
        }

        /// <summary>
        /// Called at the start of most actions so the section balloon and the style selector are
        /// never left open over another action.
        /// </summary>
        private void HideBalloons()
        {
            BalloonSecciones.Hide();
            regionSelectorEstiloFamilia.IsRegionVisible = false;
        }
               
        #region Eventos

        #region OnClosed
        public event EventHandler<EventArgs> OnClosed;
        /// <summary>
        /// Each Send method raises its event only when there is at least one subscriber.
        /// </summary>
        private void SendOnClosed()
        {
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }
        #endregion

        #region OnSeccionSeleccionada
        public event EventHandler<SeccionSeleccionadaEventArgs> OnSeccionSeleccionada;
        private void SendOnSeccionSeleccionada(Entities.Seccion seccion)
        {
            if (OnSeccionSeleccionada != null)
            {
                OnSeccionSeleccionada(this, new SeccionSeleccionadaEventArgs(seccion));
            }
        }
        #endregion

        #region OnConfiguracionFamiliaSelected
        public event EventHandler<EventArgs> OnConfiguracionFamiliaSelected;
        private void SendOnConfiguracionFamiliaSelected()
        {
            if (OnConfiguracionFamiliaSelected != null)
            {
                OnConfiguracionFamiliaSelected(this, new EventArgs());
            }
        }
        #endregion

        #region OnConfiguracionAutoservicioSelected
        public event EventHandler<EventArgs> OnConfiguracionAutoservicioSelected;
        private void SendOnConfiguracionAutoservicioSelected()
        {
            if (OnConfiguracionAutoservicioSelected != null)
            {
                OnConfiguracionAutoservicioSelected(this, new EventArgs());
            }
        }
        #endregion
       
        #endregion              

        #region IRegion Members

        /// <summary>
        /// The explicit IRegion property forwards to the control's own DataContext, so both names
        /// read and write the same value.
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

        #endregion        
    }
}
