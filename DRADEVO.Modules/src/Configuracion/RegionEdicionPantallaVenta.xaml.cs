/*
 * Drives the editing screen for a sales layout. Families and articles can be reordered by drag,
 * articles moved between families, and each article given a color, image, family style, section
 * and generated references, all through the controller's ModelEdicionArticulo. Secondary panels
 * (image selector, full-screen view, self-service, favorites, article sheet) are created on first
 * use, added to CanvasRoot and shown one at a time through a shared visibility dictionary. Set
 * DataContext to the controller before Initialize, because child regions copy it when they are
 * created. Close unhooks the events, releases the child regions, ends the model's edit and raises
 * OnClosed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionEdicionPantallaVenta : UserControl, IRegionEdicionPantallaVenta
    {
        /// <summary>
        /// Keys of visibilidadRegiones. Every member must also be added in the constructor:
        /// RefreshEstadoRegiones runs there and reads each key with the indexer, which throws
        /// KeyNotFoundException for a missing key.
        /// </summary>
        private enum TipoRegion { SelectorImagen, EdicionPantallaVenta, PantallaVentaCompleta, ConfiguracionAutoservicio, ConfiguracionFavorito }

        /// <summary>
        /// Holds one flag per region. After any SetRegionVisible call exactly one flag is true;
        /// RefreshEstadoRegiones turns the flags into control visibility.
        /// </summary>
        private Dictionary<TipoRegion, bool> visibilidadRegiones;

        /// <summary>
        /// Child regions are created on demand by the matching properties. Null means not created
        /// yet or already released, either by its own close handler or by Close.
        /// </summary>
        IRegionEdicionArticulo regionEdicionArticulo;
        IRegionPantallaVentaCompleta regionPantallaVentaCompleta;
        IRegionConfiguracionAutoservicio regionConfiguracionAutoservicio;
        IRegionConfiguracionFavorito regionConfiguracionFavorito;

        /// <summary>
        /// Data-service anchor taken just before the self-service or favorites panel opens. When
        /// the user comes back to family editing, it is passed to RefreshDirtyArticulosCache so
        /// that articles changed since then are reloaded. If GetNewAnchor throws, the previous
        /// value (initially 0) is kept.
        /// </summary>
        long oldAnchor;

        public RegionEdicionPantallaVenta()
        {
            InitializeComponent();
            
            // Hooks the controls declared in XAML to their handlers. The model-dependent
            // subscriptions wait for Initialize, because no model exists yet.
            BarraTitulo.OnClose +=new EventHandler(BarraTitulo_OnClose);

            viewerOrdenacionFamilia.PanelDragDrop.OnDragDrop += new Controls.ExternalDragDropEventHandler(PanelDragDrop_OnDragDrop);
            listBoxSecciones.ItemSelected += new ItemSelectedEventHandler(listBoxSecciones_ItemSelelected);
            regionSelectorEstiloFamilia.OnEstiloFamiliaSelected += new EventHandler<EstiloFamiliaSelectedEventArgs>(regionSelectorEstiloFamilia_OnEstiloFamiliaSelected);
            regionSelectorColor.OnColorSelected += new EventHandler<ColorSelectedEventArgs>(regionSelectorColor_OnColorSelected);
            regionSelectorImagen.OnImagenSeleccionada += new EventHandler<ImagenSelectedEventArgs>(regionSelectorImagen_OnImagenSeleccionada);
            balloonEntradaReferencia.NumeroSeleccionado += new Controls.NumeroSeleccionadoEventHandler(balloonEntradaReferencia_NumeroSeleccionado);
            // Starts with only the main editing panel flagged visible. All five keys are added
            // here so later indexer reads never miss.
            visibilidadRegiones = new Dictionary<TipoRegion, bool>();
            visibilidadRegiones.Add(TipoRegion.EdicionPantallaVenta, true);
            visibilidadRegiones.Add(TipoRegion.SelectorImagen, false);
            visibilidadRegiones.Add(TipoRegion.PantallaVentaCompleta, false);
            visibilidadRegiones.Add(TipoRegion.ConfiguracionAutoservicio, false);
            visibilidadRegiones.Add(TipoRegion.ConfiguracionFavorito, false);

            // No child region exists yet, so this only shows the editing panel and hides the image
            // selector.
            RefreshEstadoRegiones();
            HideBalloons();
            // Captions come from localized resource keys rather than XAML text.
            BarraTitulo.Titulo = Recursos.Strings.Get("sPantallaVenta");
            tbColor.Text = Recursos.Strings.Get("sColor");
            tbImagen.Text = Recursos.Strings.Get("sImagen");
            tbEstilo.Text = Recursos.Strings.Get("sEstilo");
            btShowGeneracionReferencias.Content = Recursos.Strings.Get("sGeneracionAutomaticaPLU");
            btIrFichaArticulo.Content = Recursos.Strings.Get("sIrFichaArticulo");
            balloonEntradaReferencia.Caption = Recursos.Strings.Get("sEntrePLUInicial");
            btShowSelectorImagen.Content = Recursos.Strings.Get("sAñadir");
            btQuitarImagen.Content = Recursos.Strings.Get("sQuitar");
            btnConfiguracionAutoservicio.Content = Recursos.Strings.Get("sAutoServicio");
            btnConfiguracionFavorito.Content = Recursos.Strings.Get("sFavoritos");
            btnConfiguracionFamilia.Content = Recursos.Strings.Get("sFamilias");
        }

        /// <summary>
        /// Null until DataContext holds an IControllerEdicionArticulo. Every handler reads the
        /// model through it.
        /// </summary>
        public IControllerEdicionArticulo Controller { get { return DataContext as IControllerEdicionArticulo; } }

        /// <summary>
        /// Current item of the model's article view. It is null if the controller, model or view is
        /// missing, or if the current item is not an Articulo, so callers test it before using it.
        /// </summary>
        Articulo ArticuloSeleccionado
        {
            get
            {
                Articulo ArticuloSeleccionado = null;
                if (Controller != null && Controller.ModelEdicionArticulo != null && Controller.ModelEdicionArticulo.SourceArticulo != null)
                {
                    ArticuloSeleccionado = Controller.ModelEdicionArticulo.SourceArticulo.Current as Articulo;
                }
                return ArticuloSeleccionado;
            }
        }

        /// <summary>
        /// Created on first read, bound to the current controller and placed on CanvasRoot.
        /// regionEdicionArticulo_OnClosed removes it and resets the field, so the next read builds
        /// a new instance.
        /// </summary>
        public IRegionEdicionArticulo RegionEdicionArticulo
        {
            get
            {
                if (regionEdicionArticulo == null)
                {
                    regionEdicionArticulo = new RegionEdicionArticulo();
                    regionEdicionArticulo.DataContext = Controller;
                    regionEdicionArticulo.OnClosed += new EventHandler<EventArgs>(regionEdicionArticulo_OnClosed);
                    // CanvasRoot needs the concrete control type, so the interface is cast back to
                    // RegionEdicionArticulo.
                    CanvasRoot.Children.Add(regionEdicionArticulo as RegionEdicionArticulo);
                }
                return regionEdicionArticulo;
            }
        }

        /// <summary>
        /// Created lazily like RegionEdicionArticulo. Its close event leads back to the editing
        /// panel through regionPantallaVentaCompleta_OnClosed.
        /// </summary>
        public IRegionPantallaVentaCompleta RegionPantallaVentaCompleta
        {
            get
            {
                if (regionPantallaVentaCompleta == null)
                {
                    regionPantallaVentaCompleta = new RegionPantallaVentaCompleta();
                    regionPantallaVentaCompleta.DataContext = Controller;
                    regionPantallaVentaCompleta.OnClosed += new EventHandler<EventArgs>(regionPantallaVentaCompleta_OnClosed);
                    CanvasRoot.Children.Add(regionPantallaVentaCompleta as RegionPantallaVentaCompleta);
                }
                return regionPantallaVentaCompleta;
            }
        }

        /// <summary>
        /// Besides closing, this region can ask to switch to favorites or back to families. Both
        /// events are wired here and unwired in Close.
        /// </summary>
        public IRegionConfiguracionAutoservicio RegionConfiguracionAutoservicio
        {
            get
            {
                if (regionConfiguracionAutoservicio == null)
                {
                    regionConfiguracionAutoservicio = new RegionConfiguracionAutoservicio();
                    regionConfiguracionAutoservicio.DataContext = Controller;
                    regionConfiguracionAutoservicio.OnClosed += new EventHandler<EventArgs>(regionConfiguracionAutoservicio_OnClosed);
                    regionConfiguracionAutoservicio.OnConfiguracionFamiliaSelected += new EventHandler<EventArgs>(regionConfiguracionAutoservicio_OnConfiguracionFamiliaSelected);
                    regionConfiguracionAutoservicio.OnConfiguracionFavoritoSelected += new EventHandler<EventArgs>(regionConfiguracionAutoservicio_OnConfiguracionFavoritoSelected);
                    CanvasRoot.Children.Add(regionConfiguracionAutoservicio as UIElement);
                }
                return regionConfiguracionAutoservicio;
            }
        }

        /// <summary>
        /// Wires four events: close, section chosen, switch to self-service, and back to families.
        /// Close removes all four.
        /// </summary>
        public IRegionConfiguracionFavorito RegionConfiguracionFavorito
        {
            get
            {
                if (regionConfiguracionFavorito == null)
                {
                    regionConfiguracionFavorito = new RegionConfiguracionFavorito();
                    regionConfiguracionFavorito.DataContext = Controller;
                    regionConfiguracionFavorito.OnClosed += new EventHandler<EventArgs>(regionConfiguracionFavorito_OnClosed);
                    regionConfiguracionFavorito.OnSeccionSeleccionada += new EventHandler<SeccionSeleccionadaEventArgs>(regionConfiguracionFavorito_OnSeccionSeleccionada);
                    regionConfiguracionFavorito.OnConfiguracionAutoservicioSelected += new EventHandler<EventArgs>(regionConfiguracionFavorito_OnConfiguracionAutoservicioSelected);
                    regionConfiguracionFavorito.OnConfiguracionFamiliaSelected += new EventHandler<EventArgs>(regionConfiguracionFavorito_OnConfiguracionFamiliaSelected);
                    CanvasRoot.Children.Add(regionConfiguracionFavorito as UIElement);
                }
                return regionConfiguracionFavorito;
            }
        }

        /// <summary>
        /// Connects the view to the model: model action and current-article events, the three item
        /// sources, and the reorder events. It ends by showing the main panel. Close removes these
        /// subscriptions, so each Initialize should be paired with a Close to avoid duplicate
        /// handlers.
        /// </summary>
        public void Initialize(DRADEVO.Model.IModelEdicionArticulo model)
        {
            if (model != null)
            {
                model.OnAction += new EventHandler<DRADEVO.Model.ActionEdicionArticuloEventArgs>(ModelEdicionArticulo_OnAction);
                model.SourceArticulo.CurrentChanged += new EventHandler(SourceArticulo_CurrentChanged);
            }
            viewerOrdenacionFamilia.ItemsSource = model.SourceFamilia;
            viewerOrdenacionArticulo.ItemsSource = model.SourceArticulo;
            listBoxSecciones.ItemsSource = model.Secciones;
            viewerOrdenacionFamilia.OnItemsPositionChanged += new ItemsPositionChangedEventHandler(viewerOrdenacionFamilia_OnItemsPositionChanged);
            viewerOrdenacionArticulo.OnItemsPositionChanged += new ItemsPositionChangedEventHandler(viewerOrdenacionArticulo_OnItemsPositionChanged);
            SetRegionVisible(TipoRegion.EdicionPantallaVenta);
        }

        /// <summary>
        /// Applies the dictionary to the controls. Child regions that do not exist yet are skipped,
        /// so a region created right after SetRegionVisible keeps whatever visibility it was
        /// constructed with.
        /// </summary>
        void RefreshEstadoRegiones()
        {
            regionEdicionPantallaVenta.Visibility = visibilidadRegiones[TipoRegion.EdicionPantallaVenta] ? Visibility.Visible : Visibility.Collapsed;
            if (visibilidadRegiones[TipoRegion.SelectorImagen])
            {
                // The reference-entry balloon is hidden before the image selector opens, so the
                // two do not overlap.
                balloonEntradaReferencia.Hide();
                regionSelectorImagen.Show();
            }
            else
            {
                regionSelectorImagen.Hide();
            }
            if (regionPantallaVentaCompleta != null)
            {
                if (visibilidadRegiones[TipoRegion.PantallaVentaCompleta])
                    (regionPantallaVentaCompleta as RegionPantallaVentaCompleta).Visibility = Visibility.Visible;
                else
                    (regionPantallaVentaCompleta as RegionPantallaVentaCompleta).Visibility = Visibility.Collapsed;
            }
            if (regionConfiguracionAutoservicio != null)
            {
                if (visibilidadRegiones[TipoRegion.ConfiguracionAutoservicio])
                    (regionConfiguracionAutoservicio as RegionConfiguracionAutoservicio).Visibility = Visibility.Visible;
                else
                    (regionConfiguracionAutoservicio as RegionConfiguracionAutoservicio).Visibility = Visibility.Collapsed;
            }
            if (regionConfiguracionFavorito != null)
            {
                if (visibilidadRegiones[TipoRegion.ConfiguracionFavorito])
                    (regionConfiguracionFavorito as RegionConfiguracionFavorito).Visibility = Visibility.Visible;
                else
                    (regionConfiguracionFavorito as RegionConfiguracionFavorito).Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Closes every popup: style selector, sections balloon and reference input. Handlers call
        /// it before opening another popup so that only one is open at a time.
        /// </summary>
        void HideBalloons()
        {
            regionSelectorEstiloFamilia.IsRegionVisible = false;
            BalloonSecciones.Hide();
            balloonEntradaReferencia.Hide();
        }

        /// <summary>
        /// Sets the chosen flag and clears every other one. For example,
        /// SetRegionVisible(SelectorImagen) makes SelectorImagen true and EdicionPantallaVenta
        /// false, so the main panel collapses while an image is picked.
        /// </summary>
        private void SetRegionVisible(TipoRegion region)
        {
            foreach (TipoRegion tipoRegion in Enum.GetValues(typeof(TipoRegion)))
            {
                visibilidadRegiones[tipoRegion] = region == tipoRegion;
            }
            RefreshEstadoRegiones();
        }

        /// <summary>
        /// The section picked in the list becomes the model's current section. The balloon that
        /// hosts the list is closed first.
        /// </summary>
        void listBoxSecciones_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            BalloonSecciones.Hide();
            if (Controller != null && Controller.ModelEdicionArticulo != null && Controller.ModelEdicionArticulo.Secciones != null)
            {
                Controller.ModelEdicionArticulo.Secciones.MoveCurrentTo(e.Value as Seccion);
            }
        }		

        /// <summary>
        /// Closes the other popups before opening the sections balloon.
        /// </summary>
        void Seccion_MouseUp(object sender, MouseButtonEventArgs e)
        {
            HideBalloons();
            BalloonSecciones.Show();
        }

        /// <summary>
        /// Keeps the color selector in step with the current article. The selection is cleared when
        /// no article is current.
        /// </summary>
        void SourceArticulo_CurrentChanged(object sender, EventArgs e)
        {
            if (ArticuloSeleccionado != null)
            {
                regionSelectorColor.SeleccionarColor(ArticuloSeleccionado.Color);
            }
            else
            {
                regionSelectorColor.DeseleccionarColor();
            }
        }

        /// <summary>
        /// Only ActualizarEstiloFamilias is handled: it restyles every article item. Other actions
        /// are ignored here.
        /// </summary>
        void ModelEdicionArticulo_OnAction(object sender, DRADEVO.Model.ActionEdicionArticuloEventArgs e)
        {
            switch (e.Action)
            {
                case DRADEVO.Model.ActionEdicionArticulo.ActualizarEstiloFamilias:
                    viewerOrdenacionArticulo.PanelDragDrop.RefreshItemStyle();
                    break;
            }
        }

        /// <summary>
        /// The model is called only when the change lists more than one item, and only the first
        /// entry's old and new positions are forwarded. A single-item change is not sent to the
        /// model.
        /// </summary>
        void viewerOrdenacionArticulo_OnItemsPositionChanged(object sender, ItemsPositionChangedEventArgs e)
        {
            if (Controller == null || Controller.ModelEdicionArticulo == null)
                return;
            if (e.Items != null && e.Items.Count > 1)
            {
                Controller.ModelEdicionArticulo.ChangePosicionArticulo(e.Items[0].OldPosition, e.Items[0].NewPosition);
            }
        }

        /// <summary>
        /// Same rule as the article reorder handler. The moved family's id goes to the model along
        /// with the first entry's positions, and nothing is sent if that item is not a Familia.
        /// </summary>
        void viewerOrdenacionFamilia_OnItemsPositionChanged(object sender, ItemsPositionChangedEventArgs e)
        {
            if (Controller == null || Controller.ModelEdicionArticulo == null)
                return;
            if (e.Items != null && e.Items.Count > 1)
            {
                Familia familia = e.Items[0].Item as Familia;
                if (familia != null)
                {
                    Controller.ModelEdicionArticulo.ChangePosicionFamilia(familia.IdFamilia, e.Items[0].OldPosition, e.Items[0].NewPosition);
                }
            }
        }

        /// <summary>
        /// Handles an article dropped on a family. Both ends must have the expected types,
        /// otherwise nothing happens.
        /// </summary>
        void PanelDragDrop_OnDragDrop(object sender, Controls.ExternalDragDropEventArgs e)
        {
            if (Controller == null || Controller.ModelEdicionArticulo == null)
                return;
            Familia Destino = e.Destino as Familia;
            Articulo Origen = e.Origen as Articulo;
            if (Destino != null && Origen != null)
            {
                // The article panel's line is saved before the move and restored after it, so the
                // user stays on the same line once the model moves the article.
                int currentLinea = viewerOrdenacionArticulo.PanelDragDrop.CurrentLinea;
                Controller.ModelEdicionArticulo.MoverArticuloToFamilia(Destino, Origen);
                viewerOrdenacionArticulo.PanelDragDrop.IrLinea(currentLinea);
            }
        }

        /// <summary>
        /// Stores the color as its hex code and restyles only the affected article's item.
        /// </summary>
        void regionSelectorColor_OnColorSelected(object sender, ColorSelectedEventArgs e)
        {
            if (ArticuloSeleccionado != null)
            {
                Controller.ModelEdicionArticulo.AsignarColorArticulo(ArticuloSeleccionado, e.Color.HexCodigo);
                viewerOrdenacionArticulo.PanelDragDrop.RefreshItemStyle(ArticuloSeleccionado);
            }
        }

        /// <summary>
        /// Closes the other popups, then opens the family style selector.
        /// </summary>
        void Estilo_MouseUp(object sender, MouseButtonEventArgs e)
        {
            HideBalloons();
            regionSelectorEstiloFamilia.IsRegionVisible = true;
        }

        /// <summary>
        /// HideBalloons also closes the style selector itself, and then the chosen style id is
        /// applied through the model.
        /// </summary>
        void regionSelectorEstiloFamilia_OnEstiloFamiliaSelected(object sender, EstiloFamiliaSelectedEventArgs e)
        {
            HideBalloons();
            if (Controller != null && Controller.ModelEdicionArticulo != null)
            {
                Controller.ModelEdicionArticulo.AsignarEstiloFamilia(e.EstiloFamilia.Id);
            }
        }

        /// <summary>
        /// Collapses the main panel while the image selector is shown.
        /// </summary>
        private void btShowSelectorImagen_Click(object sender, RoutedEventArgs e)
        {
            SetRegionVisible(TipoRegion.SelectorImagen);
        }

        /// <summary>
        /// The main panel comes back first in every case. The image is assigned only if the pick
        /// was not cancelled, an image exists and an article is selected.
        /// </summary>
        void regionSelectorImagen_OnImagenSeleccionada(object sender, ImagenSelectedEventArgs e)
        {
            SetRegionVisible(TipoRegion.EdicionPantallaVenta);
            if (!e.Cancelled && e.Imagen != null)
            {
                if (ArticuloSeleccionado != null)
                {
                    Controller.ModelEdicionArticulo.AsignarImagenArticulo(ArticuloSeleccionado, e.Imagen);
                    viewerOrdenacionArticulo.PanelDragDrop.RefreshItemStyle(ArticuloSeleccionado);
                }
            }
        }

        /// <summary>
        /// Removing an image means assigning null through the same model call that sets one, then
        /// restyling the item.
        /// </summary>
        private void btQuitarImagen_Click(object sender, RoutedEventArgs e)
        {
            if (ArticuloSeleccionado != null)
            {
                Controller.ModelEdicionArticulo.AsignarImagenArticulo(ArticuloSeleccionado, null);
                viewerOrdenacionArticulo.PanelDragDrop.RefreshItemStyle(ArticuloSeleccionado);
            }
        }

        /// <summary>
        /// Opens the numeric balloon. The entered value arrives in
        /// balloonEntradaReferencia_NumeroSeleccionado.
        /// </summary>
        private void btShowGeneracionReferencias_Click(object sender, RoutedEventArgs e)
        {
            balloonEntradaReferencia.ShowInput(1);
        }

        /// <summary>
        /// A value that was not cancelled is cast to long and used as the starting reference for
        /// generation. The balloon closes whether or not the entry was cancelled.
        /// </summary>
        void balloonEntradaReferencia_NumeroSeleccionado(object sender, Controls.NumeroSeleccionadoEventArgs e)
        {
            if (!e.Cancelado)
            {
                Controller.ModelEdicionArticulo.GenerarReferenciasArticulo((long)e.Value);
            }
            balloonEntradaReferencia.Hide();
        }

        /// <summary>
        /// The article sheet opens only if the model agrees to start editing. The main panel is
        /// collapsed directly, without touching the dictionary, and the sheet is created through
        /// the lazy property.
        /// </summary>
        private void btIrFichaArticulo_Click(object sender, RoutedEventArgs e)
        {
            if (Controller.ModelEdicionArticulo.IniciarEdicionArticulos())
            {
                regionEdicionPantallaVenta.Visibility = Visibility.Collapsed;
                balloonEntradaReferencia.Hide();
                RegionEdicionArticulo.Initialize(Controller.ModelEdicionArticulo);
            }
        }

        /// <summary>
        /// Unwires, removes and clears the sheet so the next opening builds a new one. All article
        /// items are then restyled, since the sheet may have changed them, and the main panel is
        /// shown again.
        /// </summary>
        void regionEdicionArticulo_OnClosed(object sender, EventArgs e)
        {
            regionEdicionArticulo.OnClosed -= new EventHandler<EventArgs>(regionEdicionArticulo_OnClosed);
            CanvasRoot.Children.Remove(regionEdicionArticulo as RegionEdicionArticulo);
            regionEdicionArticulo.DataContext = null;
            regionEdicionArticulo = null;
            viewerOrdenacionArticulo.PanelDragDrop.RefreshItemStyle();
            regionEdicionPantallaVenta.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The full-screen view requires the model to also implement IModelPantallaVentaCompleta.
        /// The flag is set before the lazy property creates and initializes the region.
        /// </summary>
        private void btnVistaPantallaCompleta_Click(object sender, RoutedEventArgs e)
        {
            HideBalloons();
            if (Controller.ModelEdicionArticulo != null && Controller.ModelEdicionArticulo is DRADEVO.Model.IModelPantallaVentaCompleta)
            {
                SetRegionVisible(TipoRegion.PantallaVentaCompleta);
                RegionPantallaVentaCompleta.Initialize(Controller.ModelEdicionArticulo as DRADEVO.Model.IModelPantallaVentaCompleta);
            }
        }

        /// <summary>
        /// On return, the article view is refreshed so that changes made in the full view appear in
        /// the list.
        /// </summary>
        void regionPantallaVentaCompleta_OnClosed(object sender, EventArgs e)
        {
            SetRegionVisible(TipoRegion.EdicionPantallaVenta);
            if (Controller != null && Controller.ModelEdicionArticulo != null)
            {
                Controller.ModelEdicionArticulo.SourceArticulo.Refresh();
            }
        }

        /// <summary>
        /// The requested section is matched by IdSeccion rather than by reference, and the first
        /// match becomes current. Any exception during enumeration or the move is swallowed.
        /// </summary>
        void regionConfiguracionFavorito_OnSeccionSeleccionada(object sender, SeccionSeleccionadaEventArgs e)
        {
            if (e.Seccion == null || Controller == null || Controller.ModelEdicionArticulo == null)
            {
                return;
            }
            try
            {
                if (Controller.ModelEdicionArticulo.Secciones != null)
                {
                    foreach (Seccion seccion in Controller.ModelEdicionArticulo.Secciones)
                    {
                        if (seccion.IdSeccion == e.Seccion.IdSeccion)
                        {
                            Controller.ModelEdicionArticulo.Secciones.MoveCurrentTo(seccion);
                            break;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// The anchor is taken before the panel opens, so changes made inside it can be detected on
        /// return.
        /// </summary>
        private void btnConfiguracionAutoservicio_Click(object sender, RoutedEventArgs e)
        {
            if (Controller == null || Controller.ModelEdicionArticulo == null)
                return;
            HideBalloons();
            try
            {
                oldAnchor = Controller.ModelEdicionArticulo.DataServiceArticulo.GetNewAnchor();
            }
            catch { }
            SetRegionVisible(TipoRegion.ConfiguracionAutoservicio);
            RegionConfiguracionAutoservicio.Initialize();
        }

        /// <summary>
        /// Closing self-service returns to the main panel and then closes the whole control.
        /// </summary>
        void regionConfiguracionAutoservicio_OnClosed(object sender, EventArgs e)
        {
            SetRegionVisible(TipoRegion.EdicionPantallaVenta);
            Close();
        }

        /// <summary>
        /// Switches to favorites for the current section's id, or 0 when none is current. For
        /// example, a current section with IdSeccion 4 gives Initialize(4). The anchor is not
        /// renewed on this switch.
        /// </summary>
        void regionConfiguracionAutoservicio_OnConfiguracionFavoritoSelected(object sender, EventArgs e)
        {
            if (Controller != null && Controller.ModelEdicionArticulo != null)
            {
                SetRegionVisible(TipoRegion.ConfiguracionFavorito);
                Seccion seccionSeleccionada = Controller.ModelEdicionArticulo.Secciones.CurrentItem as Seccion;
                int idSeccion = seccionSeleccionada != null ? seccionSeleccionada.IdSeccion : 0;
                RegionConfiguracionFavorito.Initialize(idSeccion);
            }
            else
            {
                SetRegionVisible(TipoRegion.EdicionPantallaVenta);
            }
        }

        /// <summary>
        /// Going back to families reloads the articles changed since oldAnchor, because
        /// self-service edits may have touched them.
        /// </summary>
        void regionConfiguracionAutoservicio_OnConfiguracionFamiliaSelected(object sender, EventArgs e)
        {
            SetRegionVisible(TipoRegion.EdicionPantallaVenta);
            if (Controller != null && Controller.ModelEdicionArticulo != null)
            {
                Controller.ModelEdicionArticulo.RefreshDirtyArticulosCache(oldAnchor);
            }
        }

        /// <summary>
        /// Same sequence as opening self-service: take the anchor, show favorites, and initialize
        /// with the current section id, or 0 if none is current.
        /// </summary>
        private void btnConfiguracionFavorito_Click(object sender, RoutedEventArgs e)
        {
            if (Controller == null || Controller.ModelEdicionArticulo == null)
                return;
            HideBalloons();
            try
            {
                oldAnchor = Controller.ModelEdicionArticulo.DataServiceArticulo.GetNewAnchor();
            }
            catch { }
            SetRegionVisible(TipoRegion.ConfiguracionFavorito);
            Seccion seccionSeleccionada = Controller.ModelEdicionArticulo.Secciones.CurrentItem as Seccion;
            int idSeccion = seccionSeleccionada != null ? seccionSeleccionada.IdSeccion : 0;
            RegionConfiguracionFavorito.Initialize(idSeccion);
        }

        /// <summary>
        /// Closing favorites also closes the whole control, as closing self-service does.
        /// </summary>
        void regionConfiguracionFavorito_OnClosed(object sender, EventArgs e)
        {
            SetRegionVisible(TipoRegion.EdicionPantallaVenta);
            Close();
        }

        /// <summary>
        /// Going back to families reloads the articles changed since oldAnchor, as it does from
        /// self-service.
        /// </summary>
        void regionConfiguracionFavorito_OnConfiguracionFamiliaSelected(object sender, EventArgs e)
        {
            SetRegionVisible(TipoRegion.EdicionPantallaVenta);
            if (Controller != null && Controller.ModelEdicionArticulo != null)
            {
                Controller.ModelEdicionArticulo.RefreshDirtyArticulosCache(oldAnchor);
            }
        }

        /// <summary>
        /// Reuses the self-service region if it exists, otherwise creates it, and initializes it
        /// again each time.
        /// </summary>
        void regionConfiguracionFavorito_OnConfiguracionAutoservicioSelected(object sender, EventArgs e)
        {
            SetRegionVisible(TipoRegion.ConfiguracionAutoservicio);
            RegionConfiguracionAutoservicio.Initialize();
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Tears down in order: unwire the reorder events, detach the sources, release the child
        /// regions, then unhook the model and end the edit. OnClosed is raised only when a
        /// controller and model are present.
        /// </summary>
        private void Close()
        {
            // A newly built delegate removes the earlier one because delegate equality compares
            // target and method.
            viewerOrdenacionFamilia.OnItemsPositionChanged -= new ItemsPositionChangedEventHandler(viewerOrdenacionFamilia_OnItemsPositionChanged);
            viewerOrdenacionArticulo.OnItemsPositionChanged -= new ItemsPositionChangedEventHandler(viewerOrdenacionArticulo_OnItemsPositionChanged);
            viewerOrdenacionFamilia.ItemsSource = null;
            viewerOrdenacionArticulo.ItemsSource = null;
            BalloonSecciones.Hide();
            if (regionConfiguracionAutoservicio != null)
            {
                regionConfiguracionAutoservicio.OnClosed -= new EventHandler<EventArgs>(regionConfiguracionAutoservicio_OnClosed);
                regionConfiguracionAutoservicio.OnConfiguracionFavoritoSelected -= new EventHandler<EventArgs>(regionConfiguracionAutoservicio_OnConfiguracionFavoritoSelected);
                regionConfiguracionAutoservicio.OnConfiguracionFamiliaSelected -= new EventHandler<EventArgs>(regionConfiguracionAutoservicio_OnConfiguracionFamiliaSelected);
                regionConfiguracionAutoservicio.DataContext = null;
                regionConfiguracionAutoservicio = null;
            }
            if (regionConfiguracionFavorito != null)
            {
                regionConfiguracionFavorito.OnClosed -= new EventHandler<EventArgs>(regionConfiguracionFavorito_OnClosed);
                regionConfiguracionFavorito.OnConfiguracionAutoservicioSelected -= new EventHandler<EventArgs>(regionConfiguracionFavorito_OnConfiguracionAutoservicioSelected);
                regionConfiguracionFavorito.OnSeccionSeleccionada -= new EventHandler<SeccionSeleccionadaEventArgs>(regionConfiguracionFavorito_OnSeccionSeleccionada);
                regionConfiguracionFavorito.OnConfiguracionFamiliaSelected -= new EventHandler<EventArgs>(regionConfiguracionFavorito_OnConfiguracionFamiliaSelected);
                regionConfiguracionFavorito.DataContext = null;
                regionConfiguracionFavorito = null;
            }
            if (regionPantallaVentaCompleta != null)
            {
                // The finally block clears the field even if unwiring or removing the region
                // throws.
                try
                {
                    regionPantallaVentaCompleta.DataContext = null;
                    regionPantallaVentaCompleta.OnClosed -= new EventHandler<EventArgs>(regionPantallaVentaCompleta_OnClosed);
                    CanvasRoot.Children.Remove(regionPantallaVentaCompleta as RegionPantallaVentaCompleta);
                }
                catch { }
                finally { regionPantallaVentaCompleta = null; }
            }

            if (Controller != null && Controller.ModelEdicionArticulo != null)
            {
                Controller.ModelEdicionArticulo.OnAction -= new EventHandler<DRADEVO.Model.ActionEdicionArticuloEventArgs>(ModelEdicionArticulo_OnAction);
                Controller.ModelEdicionArticulo.SourceArticulo.CurrentChanged -= new EventHandler(SourceArticulo_CurrentChanged);
                regionSelectorImagen.Dispose();
                // The model's edit is finalized before subscribers learn that the control closed.
                Controller.ModelEdicionArticulo.FinalizarEdicionPantallaVenta();
                SendOnClosed();
            }
        }

        #region Eventos

        /// <summary>
        /// Backing delegate for OnClosed. The Synchronized accessors lock on the instance during
        /// add and remove.
        /// </summary>
        private event EventHandler<EventArgs> onClosedHandler;
        public event EventHandler<EventArgs> OnClosed
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                onClosedHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                onClosedHandler -= value;
            }
        }

        /// <summary>
        /// Raises OnClosed with empty EventArgs. Nothing happens when there are no subscribers.
        /// </summary>
        private void SendOnClosed()
        {
            if (onClosedHandler != null)
            {
                onClosedHandler(this, new EventArgs());
            }
        }

        #endregion
    }
}
