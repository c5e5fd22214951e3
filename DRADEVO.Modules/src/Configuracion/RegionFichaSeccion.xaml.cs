/*
 * Edits one section (Seccion) in a panel: name, code, default rate and the list of assigned
 * vendors (users), with New, Delete and Save commands, previous/next navigation and a rate search.
 * The current section is never stored here; every access reads CurrentSeccion from the tree source
 * of the controller's model, which comes from DataContext. When that source reports a new current
 * section, the panels and toolbar are enabled or dimmed and the section's users are loaded and
 * marked in the user list. Initialize must run before user selection works, because it fills the
 * dictionary of all users that loading and marking read from. Closing validates the section and
 * saves it, and OnClosed is raised only when it is valid.
 */
namespace DRADEVO.Modules.Configuracion
{
    using DRADEVO.Base;
    using DRADEVO.Controls;
    using DRADEVO.Entities;
    using DRADEVO.Model;
    using DRADEVO.Recursos;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows;
    using System.Windows.Controls;

    public partial class RegionFichaSeccion : UserControl, IRegionFichaSeccion
    {
        #region Fields

        /// <summary>
        /// Created on demand when the rate lookup is opened; it is null whenever the search panel
        /// is not on the canvas.
        /// </summary>
        private IRegionBusquedaTarifa regionBusquedaTarifa;
        /// <summary>
        /// Keyed by IdUsuario and holding the same objects bound to ListBoxUsuarios, so setting
        /// IsSelected on a value here updates the visible list.
        /// </summary>
        private Dictionary<int, Usuario> usuarios; //diccionario de todos los usuarios//
        /// <summary>
        /// Wraps the current section's Usuarios for viewerUsuariosSeccion; it is rebuilt every time
        /// the users of a section are marked.
        /// </summary>
        private SourceUsuariosSeccion sourceUsuariosSeccion;

        #endregion

        #region Constructor

        public RegionFichaSeccion()
        {
            this.InitializeComponent();

            // Closing goes through validation and saving before OnClosed is raised.
            this.BarraTitulo.OnClose += BarraTitulo_OnClose;
            this.regionTeclado.ShowTecladoAlfabetico(true);

            //inscribirse eventos fichaSeccion:
            this.ToolBarFichaSeccion.Comandos = new ComandosFichaSeccion();
            // The same command ids are used below: 1 is New, 2 is Delete and 3 is Save.
            this.ToolBarFichaSeccion.ComandoSelected += ToolBarFichaSeccion_ComandoSelected;

            //inscribirse eventos del source de secciones:
            InscribirseEventosTreeSource();

            //actualizar estado opcion guardar:
            this.ActualizarEstadoOpcionGuardar();

            //cuando cambie el datacontext:
            this.DataContextChanged += (sender, e) =>
            {
                // DataContext may be replaced after construction, so the subscription and the Save
                // state are redone for the new controller.
                InscribirseEventosTreeSource(); //inscribirse eventos del source de secciones:

                //actualizar estado opcion guardar:
                this.ActualizarEstadoOpcionGuardar();
            };

            //traducciones:
            BarraTitulo.Titulo = Strings.Get("sMostradores");
            tbNombre.Text = Strings.Get("sNombre");
            tbTarifaDefecto.Text = Strings.Get("sTarifaPorDefecto");
            tbCodigo.Text = Strings.Get("sCodigo");
            tbUsuarios.Text = Strings.Get("sVendedores");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Null when DataContext is not an IControllerEdicionArticulo; every caller checks this
        /// before use.
        /// </summary>
        public IControllerEdicionArticulo Controller
        {
            get { return this.DataContext as IControllerEdicionArticulo; }
        }

        public IRegionTeclado RegionTeclado
        {
            get { return this.regionTeclado; }
        }

        /// <summary>
        /// Read again on each access, so after navigation or a new selection in the tree it already
        /// refers to the new current section. It is null if any link in the chain is missing.
        /// </summary>
        private Seccion Seccion
        {
            get
            {
                Seccion seccion = null;

                //obtener seccion actualmente seleccionada del source:
                if (this.Controller != null && this.Controller.ModelEdicionArticulo != null && this.Controller.ModelEdicionArticulo.TreeSourceSeccion != null)
                {
                    seccion = this.Controller.ModelEdicionArticulo.TreeSourceSeccion.CurrentSeccion;
                }

                return seccion;
            }
        }

        private ITreeSourceSeccion Source
        {
            get
            {
                TreeSourceSeccion source = null;

                if (this.Controller != null && this.Controller.ModelEdicionArticulo != null)
                {
                    return this.Controller.ModelEdicionArticulo.TreeSourceSeccion;
                }

                return source;
            }
        }

        public bool IsRegionVisible
        {
            get { return (this.Visibility == Visibility.Visible); }
            set { this.Visibility = (value) ? Visibility.Visible : Visibility.Collapsed; }
        }

        #endregion

        #region ToolBar

        /// <summary>
        /// Does nothing without a controller and model; ids other than 1, 2 and 3 are ignored.
        /// </summary>
        private void ToolBarFichaSeccion_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            if (this.Controller == null || this.Controller.ModelEdicionArticulo == null)
            {
                return;
            }

            switch (e.Comando.Id)
            {
                case 1: //nuevo
                    this.Controller.ModelEdicionArticulo.NewSeccion();
                    break;

                case 2: //eliminar
                    // Delete and Save act on whatever section is current when the command arrives.
                    this.Controller.ModelEdicionArticulo.DeleteSeccion(this.Seccion);
                    break;

                case 3: //guardar
                    this.Controller.ModelEdicionArticulo.SaveSeccion(this.Seccion);
                    break;
            }
        }

        #endregion

        #region OnInitialize

        /// <summary>
        /// Subscribes to model actions, loads every user with its image, indexes them by IdUsuario,
        /// binds them to the list and then marks those of the current section. Any failure while
        /// loading is shown in an error message box, and focus still moves to the name box
        /// afterwards.
        /// </summary>
        public void Initialize(IModelEdicionArticulo model)
        {
            //inscribirse eventos del modelo:
            if (model != null)
            {
                model.OnAction += model_OnAction;
            }

            //obtener usuarios para seleccionar:
            try
            {
                this.usuarios = new Dictionary<int, Usuario>();
                ModelUsuario _modelUsuario = new ModelUsuario();
                IList<Usuario> usuarios = _modelUsuario.GetAllUsuarios(cargarImagenUsuario: true);

                foreach (Usuario usuario in usuarios)
                {
                    // Dictionary.Add throws on a repeated IdUsuario; that lands in the catch, so
                    // the list is then left unbound.
                    this.usuarios.Add(usuario.IdUsuario, usuario);
                }

                this.ListBoxUsuarios.ItemsSource = usuarios;

                //cargar y seleccionar usuarios de la seccion actual:
                this.SeleccionarUsuariosCurrentSeccion();
            }
            catch (Exception ex)
            {
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                viewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }

            //establecer foco en el nombre:
            HelperView.SetFocus(tBoxNombre);
        }

        #endregion

        #region MouseUp

        /// <summary>
        /// With a controller, the section must validate before it is saved and before OnClosed is
        /// raised; an invalid section keeps the panel open. Without a controller, isValid stays
        /// true and the panel closes without saving.
        /// </summary>
        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            bool isValid = true;

            //salvar seccion si se había modificado y es válida:
            if (this.Controller != null && this.Controller.ModelEdicionArticulo != null)
            {
                isValid = this.Controller.ModelEdicionArticulo.ValidarSeccion(this.Seccion);

                if (isValid)
                {
                    this.Controller.ModelEdicionArticulo.SaveSeccion(this.Seccion);
                }
            }

            if (isValid)
            {
                this.SendOnClosed();
            }
        }

        //cargar usuarios de la seccion selecciona:
        private void CargarUsuariosCurrentSeccion()
        {
            // Appends copies of the section's users to Seccion.Usuarios, taking name and image
            // from the users dictionary.
            if (this.Seccion == null)
            {
                return;
            }

            ModelUsuario modelUsuario = new ModelUsuario();
            // The order of these ids sets Posicion. For ids 7, 9 and 4 where 9 is not in the
            // dictionary, 7 gets position 0 and 4 gets 1, because posicion only advances for users
            // that are kept.
            List<int> idUsuariosSeccion = modelUsuario.GetIdUsuariosSeccion(this.Seccion.IdSeccion);
            int posicion = 0; //para inicializar la propiedad posicion de cada usuario

            foreach (int idUsuario in idUsuariosSeccion)
            {
                //comprobar que el usuario existe en el diccionario de usuarios, porque puede darse el caso de que no pase
                //el filtro (Selected=1) definido en el método "GetAllUsuarios" y que los IdUsuario relacionados con la sección no existan
                //en el diccionario "usuarios":
                if (this.usuarios.ContainsKey(idUsuario))
                {
                    // A new object is added rather than the dictionary's instance, so the
                    // section's list and the selectable list do not share Usuario objects.
                    Usuario usuario = new Usuario();
                    usuario.IdUsuario = idUsuario;
                    usuario.Nombre = this.usuarios[idUsuario].Nombre;
                    usuario.Posicion = posicion;
                    usuario.UsuarioImagen = this.usuarios[idUsuario].UsuarioImagen;
                    this.Seccion.Usuarios.Add(usuario);
                    posicion++;
                }
            }

            // Users are appended, not replaced, so this flag stops a later call from loading them
            // a second time and duplicating them.
            this.Seccion.AreUsuariosLoaded = true;
        }

        //seleccionar usuarios de la seccion selecciona:
        private void SeleccionarUsuariosCurrentSeccion()
        {
            // Reads the users dictionary filled by Initialize. It sets IsSelected on every user
            // according to the section's relations and rebinds the section's user viewer.
            if (this.Seccion == null || this.Seccion.Usuarios == null)
            {
                return;
            }

            //asigno a variable auxiliar el esado de IsModified de la seccion, porque en este metodo le asigo false).
            bool isModifiedSeccion = this.Seccion.IsModified;

            try
            {
                // Only the first visit to a section loads its users from storage; later visits
                // reuse Seccion.Usuarios.
                if (!this.Seccion.AreUsuariosLoaded)
                {
                    this.CargarUsuariosCurrentSeccion();
                }

                foreach (Usuario usuario in this.usuarios.Values)
                {
                    usuario.IsSelected = this.Seccion.IsUsuarioRelacionadoConSeccion(usuario.IdUsuario); //seleccionar dependiendo si la seccion contiene el usuario
                }

                this.sourceUsuariosSeccion = new SourceUsuariosSeccion(this.Seccion.Usuarios);
                this.viewerUsuariosSeccion.ItemsSource = this.sourceUsuariosSeccion;
            }
            catch (Exception ex)
            {
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                viewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
            finally
            {
                // Restored in finally, so even when loading or marking fails the section keeps the
                // modified state it had before.
                this.Seccion.IsModified = isModifiedSeccion;
            }
        }

        //se ha hecho click sobre un usuario o su checkbok:
        private void Usuario_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Handles both the row and its checkbox, reading the clicked Usuario from the sender's
            // DataContext.
            if (this.Seccion == null)
            {
                return;
            }

            Usuario usuario = (sender as FrameworkElement).DataContext as Usuario;

            if (usuario == null)
            {
                return;
            }

            bool isRelacionado = this.Seccion.IsUsuarioRelacionadoConSeccion(usuario.IdUsuario);

            // Only a mismatch between the item's IsSelected flag and the section's stored relation
            // changes anything. Selected but not related adds the user, deselected but related
            // removes it, and all other combinations are left alone.
            if (usuario.IsSelected == true && isRelacionado == false)
            {
                Usuario nuevoUsuario = new Usuario(); //instanciar un nuevo usuario, sino daria problemas en la clase poupUsuario

                nuevoUsuario.IdUsuario = usuario.IdUsuario;
                nuevoUsuario.Nombre = usuario.Nombre;
                nuevoUsuario.UsuarioImagen = usuario.UsuarioImagen;
                // Count is read before the new user is added, so a section with users at 0, 1 and
                // 2 gives the new one position 3.
                nuevoUsuario.Posicion = this.Seccion.Usuarios.Count; //posicion = numero de usuarios de la seccion

                // Both the bound source and the section's relation are updated, so the viewer and
                // the data stay in step.
                this.sourceUsuariosSeccion.Add(nuevoUsuario);
                this.Seccion.AddRelacionUsuarioConSeccion(nuevoUsuario);
            }
            else if (usuario.IsSelected == false)
            {
                //quitar usuario de la seccion:
                if (isRelacionado == true)
                {
                    // Removal is done by IdUsuario because the section holds its own copies, not
                    // the list's objects.
                    this.Seccion.RemoveRelacionUsuarioConSeccion(usuario.IdUsuario);
                    this.sourceUsuariosSeccion.RemoveUsuario(usuario.IdUsuario);
                }
            }
        }

        //ir seccion anterior:
        private void btIrAnteriorSeccion_Click(object sender, RoutedEventArgs e)
        {
            // A non-null Source implies Controller and its model are present, so the calls below
            // can use them directly. The section only moves when validation passes; otherwise it
            // stays on the current one.
            if (this.Source != null)
            {
                //validar sección, para que se auto-salve al cambiar:
                bool isValid = this.Controller.ModelEdicionArticulo.ValidarSeccion(this.Seccion);

                if (isValid == true)
                {
                    this.Source.PreviousSeccion();
                    HelperView.SetFocus(this.tBoxNombre);
                }
            }
        }

        //ir seccion siguiente:
        private void btIrSiguienteSeccion_Click(object sender, RoutedEventArgs e)
        {
            if (this.Source != null)
            {
                //validar sección, para que se auto-salve al cambiar:
                bool isValid = this.Controller.ModelEdicionArticulo.ValidarSeccion(this.Seccion);

                if (isValid == true)
                {
                    this.Source.NextSeccion();
                    HelperView.SetFocus(this.tBoxNombre);
                }
            }
        }

        #endregion

        #region Tarifa

        /// <summary>
        /// Builds the search panel once, wires its two outcomes and adds it to CanvasRoot, then
        /// hides the editing region. Both outcomes show the editing region again and take the panel
        /// down.
        /// </summary>
        private void lookUpTarifa_Click(object sender, EventArgs e)
        {
            if (this.regionBusquedaTarifa == null)
            {
                this.regionBusquedaTarifa = new RegionBusquedaTarifa();
                this.regionBusquedaTarifa.OnClosed += this.regionBusquedaTarifa_OnClosed;
                this.regionBusquedaTarifa.OnTarifaSeleccionada += this.regionBusquedaTarifa_OnTarifaSeleccionada;

                this.CanvasRoot.Children.Add(this.regionBusquedaTarifa as UIElement);
            }

            this.RegionEdicionSeccion.Visibility = Visibility.Collapsed;
        }

        //tarifa seleccionada:
        private void regionBusquedaTarifa_OnTarifaSeleccionada(object sender, TarifaSeleccionadaEventArgs e)
        {
            this.RegionEdicionSeccion.Visibility = Visibility.Visible;
            this.RemoveRegionBusquedaTarifa();

            // Only the id and the name of the rate are copied onto the section, and nothing
            // changes if no section is current.
            if (this.Seccion != null && e.Tarifa != null)
            {
                this.Seccion.IdTarifa = e.Tarifa.IdTarifa;
                this.Seccion.NombreTarifa = e.Tarifa.Descripcion;
            }
        }

        private void regionBusquedaTarifa_OnClosed(object sender, EventArgs e)
        {
            this.RegionEdicionSeccion.Visibility = Visibility.Visible;
            this.RemoveRegionBusquedaTarifa();
        }

        /// <summary>
        /// Unsubscribing and setting the field to null means the next lookup builds a fresh search
        /// panel.
        /// </summary>
        private void RemoveRegionBusquedaTarifa()
        {
            if (this.regionBusquedaTarifa != null)
            {
                this.regionBusquedaTarifa.OnClosed -= this.regionBusquedaTarifa_OnClosed;
                this.regionBusquedaTarifa.OnTarifaSeleccionada -= this.regionBusquedaTarifa_OnTarifaSeleccionada;

                if (this.CanvasRoot.Children.Contains(this.regionBusquedaTarifa as UIElement) == true)
                {
                    this.CanvasRoot.Children.Remove(this.regionBusquedaTarifa as UIElement);
                }

                this.regionBusquedaTarifa = null;
            }
        }

        private void tBoxCodigo_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            //validar sección, para que se auto-salve al cambiar campo:
            if (this.Controller != null && this.Controller.ModelEdicionArticulo != null)
            {
                // The result of validation is not used here; the call is made for its effect on
                // the section.
                this.Controller.ModelEdicionArticulo.ValidarSeccion(this.Seccion);
            }
        }

        #endregion

        #region Model

        void model_OnAction(object sender, ActionEdicionArticuloEventArgs e)
        {
            switch (e.Action)
            {
                //cuando hago click en una seccion, situar el foco en el campo de codigo, para que en la primera entradad por teclado
                //se coloque el caret al final del texto, sino por defecto se sitúa a principio del texto, y se puede malinterpretar:
                case ActionEdicionArticulo.ClickOnGruposTreeView:
                    HelperView.SetFocus(this.tBoxCodigo, setCaretToEnd: true);
                    break;

                // When the region is initialized, focus goes to the name box instead.
                case ActionEdicionArticulo.InitializeRegion:
                    HelperView.SetFocus(this.tBoxNombre);
                    break;
            }
        }

        #endregion

        #region TreeSource

        /// <summary>
        /// Does nothing until DataContext provides a model with a tree source.
        /// </summary>
        private void InscribirseEventosTreeSource()
        {
            if (this.Controller != null && this.Controller.ModelEdicionArticulo != null && this.Controller.ModelEdicionArticulo.TreeSourceSeccion != null)
            {
                this.Controller.ModelEdicionArticulo.TreeSourceSeccion.OnSeccionModificadaChanged += TreeSourceSeccion_OnSeccionModificadaChanged;
                this.Controller.ModelEdicionArticulo.TreeSourceSeccion.CurrentSeccionChanged += TreeSourceSeccion_CurrentSeccionChanged;
            }
        }

        //cuando se modifica la seccion, actualizar estado de la opcion guardar en el toolbar:
        private void TreeSourceSeccion_OnSeccionModificadaChanged(object sender, EventArgs e)
        {
            this.ActualizarEstadoOpcionGuardar();
        }

        /// <summary>
        /// Save is enabled exactly while the current section is modified, and disabled when there
        /// is no section.
        /// </summary>
        private void ActualizarEstadoOpcionGuardar()
        {
            bool botonGuardarEnabled = false;

            if (this.Seccion != null)
            {
                botonGuardarEnabled = this.Seccion.IsModified;
            }

            this.ToolBarFichaSeccion.SetComandoEnabled(3, botonGuardarEnabled); //guardar
        }

        //cuando se cambia la seccion seleccionada en el source:
        private void TreeSourceSeccion_CurrentSeccionChanged(object sender, EventArgs e)
        {
            // With a section, both panels are enabled at full opacity and New and Delete are
            // available. With none, they are disabled and dimmed to 0.17 and only New stays
            // enabled.
            if (this.Seccion != null)
            {
                this.PanelNavegacion.IsEnabled = true;
                this.PanelEdicionCampos.IsEnabled = true;
                this.PanelNavegacion.Opacity = 1;
                this.PanelEdicionCampos.Opacity = 1;
                this.ToolBarFichaSeccion.SetComandoEnabled(1, true); //nuevo
                this.ToolBarFichaSeccion.SetComandoEnabled(2, true); //eliminar
                this.ActualizarEstadoOpcionGuardar();
            }
            else
            {
                this.PanelNavegacion.IsEnabled = false;
                this.PanelEdicionCampos.IsEnabled = false;
                this.PanelNavegacion.Opacity = 0.17;
                this.PanelEdicionCampos.Opacity = 0.17;
                this.ToolBarFichaSeccion.SetComandoEnabled(1, true); //nuevo
                this.ToolBarFichaSeccion.SetComandoEnabled(2, false); //eliminar
                this.ToolBarFichaSeccion.SetComandoEnabled(3, false); //guardar
            }

            // Runs in both cases; with no current section it returns at once.
            this.SeleccionarUsuariosCurrentSeccion(); //cargar usuarios seccion
        }

        #endregion

        #region Event OnClosed

        public event EventHandler<EventArgs> OnClosed;

        /// <summary>
        /// Raised only when something is subscribed.
        /// </summary>
        private void SendOnClosed()
        {
            if (this.OnClosed != null)
            {
                this.OnClosed(this, new EventArgs());
            }
        }

        #endregion 
    }
}
