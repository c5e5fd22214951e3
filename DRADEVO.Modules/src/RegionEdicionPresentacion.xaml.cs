/*
 * Hosts the editing of one presentation. Initialize creates a ModelEdicionPresentacion, makes it
 * the DataContext, starts editing the given Presentacion and opens the data tab. Two tabs show
 * lazily created frames bound to that model: one for the header data with an on-screen keyboard,
 * and one for the slides without it. The slide frame can ask for an image selector or a slide
 * editor; each is added to root over the hidden main region and removed when it reports back, and
 * the slide editor can itself open the image selector. When the model reports that editing has
 * finished, the region drops the model, disposes the helper regions and raises OnClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;

using DRADEVO.Recursos;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Región que abarca el espacio de edición de presentaciones.
    /// </summary>
    public partial class RegionEdicionPresentacion : UserControl, IRegionEdicionPresentacion
    {
        /// <summary>
        /// Tab identifiers passed to TabControl.AddTab and compared with TabSelectedEventArgs.TabId
        /// in TabControl_OnTabSelected.
        /// </summary>
        private const int ID_FRAME_EDICION_PRESENTACION = 0;
        private const int ID_FRAME_SECUENCIAS_PRESENTACION = 1;

        public RegionEdicionPresentacion()
        {
            InitializeComponent();

            this.DataContextChanged += new DependencyPropertyChangedEventHandler(RegionEdicionPresentacion_DataContextChanged);

            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            // Tabs are registered by id; TabControl_OnTabSelected fills the host of whichever tab
            // gets selected.
            TabControl.AddTab(ID_FRAME_EDICION_PRESENTACION, Strings.Get("sPresentacion"));
            TabControl.AddTab(ID_FRAME_SECUENCIAS_PRESENTACION, Strings.Get("sDiapositivas"));
            TabControl.OnTabSelected += new EventHandler<TabSelectedEventArgs>(TabControl_OnTabSelected);

            ToolBarEdicionPresentacion.ComandoSelected += new ComandoSelectedEventHandler(ToolBarEdicionPresentacion_ComandoSelected);
            // Commands come from ComandosEdicionPresentacion;
            // ToolBarEdicionPresentacion_ComandoSelected reacts to ids 1 and 2 only.
            ToolBarEdicionPresentacion.Comandos = new ComandosEdicionPresentacion();

            BarraTitulo.Titulo = Strings.Get("sPresentacion");
        }

        private void RegionEdicionPresentacion_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any outside change of DataContext is undone by putting Model back, so the bindings
            // keep seeing the edit model; assigning the value it already has raises no further
            // change, so this does not loop.
            this.DataContext = this.Model;
        }

        /// <summary>
        /// Written with the selected tab id in TabControl_OnTabSelected.
        /// </summary>
        private int idCurrentTab = -1;
        /// <summary>
        /// Frame donde se editan los datos de configuracion de cabecera de la presentación.
        /// </summary>
        private IFrameEdicionPresentacion frameEdicionPresentacion;
        public IFrameEdicionPresentacion FrameEdicionPresentacion
        {
            get
            {
                // Created on first use and then kept for the life of the region, so switching tabs
                // reuses the same frame and its state.
                if (frameEdicionPresentacion == null)
                {
                    frameEdicionPresentacion = new FrameEdicionPresentacion();
                }

                return frameEdicionPresentacion;
            }
        }

        /// <summary>
        /// Frame donde se editan las secuencias de la presentación.
        /// </summary>
        private IFrameSecuenciasPresentacion frameSecuenciasPresentacion;
        public IFrameSecuenciasPresentacion FrameSecuenciasPresentacion
        {
            get
            {
                if (frameSecuenciasPresentacion == null)
                {
                    // The two requests of the slide frame are hooked only here, when the frame is
                    // created, so each request reaches this region a single time.
                    frameSecuenciasPresentacion = new FrameSecuenciasPresentacion();
                    frameSecuenciasPresentacion.OnSelectorImagenDiapositivaRequiered += new EventHandler(frameEdicionDiapositivas_OnSelectorImagenDiapositivaRequiered);
                    frameSecuenciasPresentacion.OnEdicionDiapositivaRequiered += new EventHandler(frameEdicionDiapositivas_OnEdicionDiapositivaRequiered);                    
                }

                return frameSecuenciasPresentacion;
            }
        }

        /// <summary>
        /// Región que permite seleccionar la imagen asociada a la diapositiva.
        /// </summary>
        private IRegionSelectorImagen regionSelectorImagen;
        /// <summary>
        /// Región que permite seleccionar la imagen asociada a la diapositiva.
        /// </summary>
        public IRegionSelectorImagen RegionSelectorImagen
        {
            get
            {
                if (regionSelectorImagen == null)
                {
                    // Created lazily; Model_OnEdicionFinalizada disposes it and sets the field to
                    // null, so a later access builds a new one.
                    regionSelectorImagen = new RegionSelectorImagen();
                }

                return regionSelectorImagen;
            }
        }

        /// <summary>
        /// Región que permite editar diapositivas.
        /// </summary>
        private IRegionEdicionDiapositiva regionEdicionDiapositiva;
        /// <summary>
        /// Región que permite editar diapositivas.
        /// </summary>
        public IRegionEdicionDiapositiva RegionEdicionDiapositiva
        {
            get
            {
                if (regionEdicionDiapositiva == null)
                {
                    // Also rebuilt on demand: both RegionEdicionDiapositiva_OnClosed and
                    // Model_OnEdicionFinalizada dispose it and null the field.
                    regionEdicionDiapositiva = new RegionEdicionDiapositiva();
                }

                return regionEdicionDiapositiva;
            }
        }

        /// <summary>
        /// Modelo de la presentación actual.
        /// </summary>
        public IModelEdicionPresentacion Model
        {
            get;
            // Set only by Initialize and cleared to null when editing finishes; handlers that may
            // run after that check it first.
            private set;
        }


        /// <summary>
        /// Inicia el control con los datos de la presentación pasada como parámetro.
        /// </summary>
        /// <param name="presentacion"></param>
        public void Initialize(Presentacion presentacion)
        {
            // Each call builds a new model; these handlers are removed again in
            // Model_OnEdicionFinalizada.
            this.Model = new ModelEdicionPresentacion();
            this.Model.OnEdicionFinalizada += new EventHandler(Model_OnEdicionFinalizada);
            this.Model.OnErrorValidacion += new EventHandler<ErrorValidacionPresentacionEventArgs>(Model_OnErrorValidacion);

            // Setting DataContext also raises RegionEdicionPresentacion_DataContextChanged, which
            // assigns the same model again.
            this.DataContext = this.Model;

            this.Model.Editar(presentacion);

            // Mostrar la pestaña de datos de la presentación.
            TabControl.SetCurrentTab(ID_FRAME_EDICION_PRESENTACION);
        }

        /// <summary>
        /// Cerrar el modelo al pulsar el aspa de la barra de título.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // The region does not close itself here; it closes in Model_OnEdicionFinalizada, when
            // the model raises OnEdicionFinalizada.
            this.Model.Finalizar();
        }

        /// <summary>
        /// Cerrar la región de edición de presentaciones.
        /// </summary>
        private void Model_OnEdicionFinalizada(object sender, EventArgs e)
        {
            // Unhooking before clearing Model stops the released model from calling back into this
            // region.
            if (this.Model != null)
            {
                this.Model.OnEdicionFinalizada -= new EventHandler(Model_OnEdicionFinalizada);
                this.Model.OnErrorValidacion -= new EventHandler<ErrorValidacionPresentacionEventArgs>(Model_OnErrorValidacion);
                this.Model = null;
            }

            if (regionSelectorImagen != null)
            {
                // Both helper regions are disposed and their fields nulled, so their lazy
                // properties would build new ones; the two tab frames are kept.
                regionSelectorImagen.Dispose();
                regionSelectorImagen = null;
            }

            if (regionEdicionDiapositiva != null)
            {
                regionEdicionDiapositiva.Dispose();
                regionEdicionDiapositiva = null;
            }

            // Notifica de que la región se ha cerrado.            
            this.SendOnClosed();
        }

        #region TabControl de edición de presentaciones
        /// <summary>
        /// Reacciona al cambio de pestaña de la región de edición de 
        /// presentaciones
        /// </summary>
        private void TabControl_OnTabSelected(object sender, TabSelectedEventArgs e)
        {
            this.idCurrentTab = e.TabId;

            switch (e.TabId)
            {
                #region Pestaña de edición de datos de la presentación
                case ID_FRAME_EDICION_PRESENTACION:
                    {
                        // The frame is placed in the tab host before it receives the model, and
                        // the description field takes the focus each time this tab is shown.
                        e.Host.Content = this.FrameEdicionPresentacion as FrameworkElement;

                        this.FrameEdicionPresentacion.Initialize(this.Model);

                        this.FrameEdicionPresentacion.SetFocusEdicionDescripcion();

                        // Mostrar el teclado.
                        teclado.Visibility = Visibility.Visible;
                        // With the keyboard visible the tab control is given a height of 455; the
                        // slide tab hides the keyboard and uses 670.
                        TabControl.Height = 455;

                        break;
                    }
                #endregion

                #region Pestaña de edición de las diapositivas de la presentación
                case ID_FRAME_SECUENCIAS_PRESENTACION:
                    {
                        e.Host.Content = this.FrameSecuenciasPresentacion as FrameworkElement;

                        this.FrameSecuenciasPresentacion.Initialize(this.Model);

                        // Ocultar el teclado.
                        teclado.Visibility = Visibility.Collapsed;
                        TabControl.Height = 670;

                        break;
                    }
                #endregion
            }
        }
        #endregion       

        #region Toolbar edición de presentaciones

        private void ToolBarEdicionPresentacion_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            // Toolbar commands are ignored once the model has been released at the end of editing.
            if (this.Model == null) return;

            switch (e.Comando.Id)
            {
                case 1:
                    {
                        // Only when Nueva returns true does the view jump to the data tab and
                        // focus the description; otherwise the view stays as it is.
                        bool resultado = this.Model.Nueva();
                        if (resultado)
                        {
                            // Seleccionar la tab de edición de datos de la presentación.
                            TabControl.SetCurrentTab(ID_FRAME_EDICION_PRESENTACION);

                            // Situar el cursor en el campo de edición de la descripción.
                            this.FrameEdicionPresentacion.SetFocusEdicionDescripcion();
                        }

                        break;
                    }

                case 2:      
                    {
                        // Id 2 calls Borrar with no change to the view; any other id falls through
                        // the switch and does nothing.
                        this.Model.Borrar();
                        break;
                    }
            }
        }
        #endregion

        #region Control de errores de validación de datos de presentaciones
        /// <summary>
        /// Reacciona a la llegada de errores de validación del Model de edidiones
        /// de presentaciones.        
        /// </summary>
        private void Model_OnErrorValidacion(object sender, ErrorValidacionPresentacionEventArgs e)
        {
            // Only EdicionDataIncompletos changes the view, sending the user to the data tab with
            // the focus on the description; other errors are ignored here.
            switch (e.ErrorValidacion)
            {
                case ModelEdicionPresentacion.ErrorValidacion.EdicionDataIncompletos:
                    {
                        // Seleccionar la tab de edición de datos de la presentación.
                        TabControl.SetCurrentTab(ID_FRAME_EDICION_PRESENTACION);

                        // Situar el cursor en el campo de edición de la descripción.
                        this.FrameEdicionPresentacion.SetFocusEdicionDescripcion();

                        break;
                    }

                default: 
                    { 
                        break; 
                    }
            }
        }
         #endregion
        

        #region Selector de imágenes de diapositivas

        /// <summary>
        /// Reacciona a la petición de selección de imagen para una diapositiva.
        /// </summary>
        private void frameEdicionDiapositivas_OnSelectorImagenDiapositivaRequiered(object sender, EventArgs e)
        {
            // The main region is hidden while the selector is shown on top of it in root; the
            // Contains check keeps the selector from being added twice.
            this.regionEdicionPresentacion.Visibility = Visibility.Collapsed;

            if (!this.root.Children.Contains(this.RegionSelectorImagen as UIElement))
            {
                this.root.Children.Add(this.RegionSelectorImagen as UIElement);
            }

            // Attached for each request and detached in RegionSelectorImagen_OnImagenSeleccionada,
            // so one request leads to at most one AddDiapositiva call.
            this.RegionSelectorImagen.OnImagenSeleccionada += new EventHandler<ImagenSelectedEventArgs>(RegionSelectorImagen_OnImagenSeleccionada);
            this.RegionSelectorImagen.Show();
            
        }

        private void RegionSelectorImagen_OnImagenSeleccionada(object sender, ImagenSelectedEventArgs e)
        {
            // Detaching first keeps a later use of the shared selector by the slide editor from
            // also adding a slide here.
            this.RegionSelectorImagen.OnImagenSeleccionada -= new EventHandler<ImagenSelectedEventArgs>(RegionSelectorImagen_OnImagenSeleccionada);

            if (this.root.Children.Contains(this.RegionSelectorImagen as UIElement))
            {
                this.root.Children.Remove(this.RegionSelectorImagen as UIElement);
            }

            this.regionEdicionPresentacion.Visibility = Visibility.Visible;

            // A cancelled selection only restores the view; otherwise the full path of the chosen
            // image is added as a new slide.
            if (!e.Cancelled && this.Model != null)
            {
                this.Model.AddDiapositiva(e.Imagen.FullName);
            }
        }

        #endregion

        #region Edición de diapositivas

        /// <summary>
        /// Reacciona a la petición de edición de una diapositiva.
        /// </summary>
        private void frameEdicionDiapositivas_OnEdicionDiapositivaRequiered(object sender, EventArgs e)
        {
            this.regionEdicionPresentacion.Visibility = Visibility.Collapsed;

            // Each close disposes the editor and nulls its field, so these handlers are normally
            // attached to a fresh instance and removed in RegionEdicionDiapositiva_OnClosed.
            this.RegionEdicionDiapositiva.OnClosed += new EventHandler(RegionEdicionDiapositiva_OnClosed);
            this.RegionEdicionDiapositiva.OnSeleccionImagenRequiered += new EventHandler(RegionEdicionDiapositiva_OnSeleccionImagenRequiered);           
            // The editor receives the shared model before it is put into root.
            this.RegionEdicionDiapositiva.Initialize(this.Model);          

            if (!this.root.Children.Contains(this.RegionEdicionDiapositiva as UIElement))
            {
                this.root.Children.Add(this.RegionEdicionDiapositiva as UIElement);
            }
        }

        private void RegionEdicionDiapositiva_OnClosed(object sender, EventArgs e)
        {
            this.regionEdicionPresentacion.Visibility = Visibility.Visible;

            this.RegionEdicionDiapositiva.OnClosed -= new EventHandler(RegionEdicionDiapositiva_OnClosed);
            this.RegionEdicionDiapositiva.OnSeleccionImagenRequiered -= new EventHandler(RegionEdicionDiapositiva_OnSeleccionImagenRequiered);

            if (this.root.Children.Contains(this.RegionEdicionDiapositiva as UIElement))
            {
                this.root.Children.Remove(this.RegionEdicionDiapositiva as UIElement);
            }

            // After removal the editor is disposed and the field nulled, so the next edit request
            // creates a new one; the model is then saved with Guardar.
            this.RegionEdicionDiapositiva.Dispose();
            this.regionEdicionDiapositiva = null;


            this.Model.Guardar();
        }

        /// <summary>
        /// Responde a la petición de selección de imagen de la edición de diapositivas.
        /// </summary>
        private void RegionEdicionDiapositiva_OnSeleccionImagenRequiered(object sender, EventArgs e)
        {
            (this.regionEdicionDiapositiva as FrameworkElement).Visibility = Visibility.Collapsed;

            // The slide editor, not the main region, is hidden here, because the selector is
            // requested from inside it.
            if (!this.root.Children.Contains(this.RegionSelectorImagen as UIElement))
            {
                this.root.Children.Add(this.RegionSelectorImagen as UIElement);
            }

            // The same selector instance serves both requesters; the handler attached decides
            // whether the result becomes a new slide or replaces the image of the slide being
            // edited.
            this.RegionSelectorImagen.OnImagenSeleccionada += new EventHandler<ImagenSelectedEventArgs>(RegionEdicionDiapositiva_OnImagenSeleccionada);
            this.RegionSelectorImagen.Show();
            
        }

        private void RegionEdicionDiapositiva_OnImagenSeleccionada(object sender, ImagenSelectedEventArgs e)
        {
            this.RegionSelectorImagen.OnImagenSeleccionada -= new EventHandler<ImagenSelectedEventArgs>(RegionEdicionDiapositiva_OnImagenSeleccionada);

            if (this.root.Children.Contains(this.RegionSelectorImagen as UIElement))
            {
                this.root.Children.Remove(this.RegionSelectorImagen as UIElement);
            }

            (this.regionEdicionDiapositiva as FrameworkElement).Visibility = Visibility.Visible;

            // A cancelled selection only shows the editor again; otherwise its slide image is
            // replaced by the full path of the chosen file.
            if (!e.Cancelled && this.Model != null)
            {
                this.RegionEdicionDiapositiva.ChangeImagenDiapositiva(e.Imagen.FullName);
            }            
        }

        #endregion

        #region OnClosed
        /// <summary>
        /// Este evento se dispara cuando la región es cerrada.
        /// </summary>
        public event EventHandler OnClosed;

        /// <summary>
        /// Propaga hacia afuera el evento de OnClose.
        /// </summary>
        private void SendOnClosed()
        {
            // The null test avoids an exception when no owner has subscribed to OnClosed.
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }
        #endregion
    }
}
