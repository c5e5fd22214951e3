/*
 * Edits a user record. Initialize hands the user to a new edit model, binds the view to it and
 * wires the model's finish, current-change and validation events. The view then forwards toolbar
 * commands, image and buddy choices, section toggles and code validation to that model. The model
 * holds the editing state, while this control mostly moves focus, shows or hides the buddy
 * balloon, and swaps the editing region for a lazily created image selector. An unlock-documents
 * button is shown only when a terminal is found whose TipoConexion is not 2 and the application is
 * online, and its visibility is re-evaluated whenever the global connection state changes. Closing
 * starts in the model: the control tears down and raises OnClosed only after the model raises
 * OnEdicionFinalizada.
 */
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;

using System.Drawing.Imaging;
using System.Data.Common;
using DRADEVO.Recursos;

namespace DRADEVO.Modules
{
    public partial class RegionUsuario : UserControl, IRegionUsuario
    {
        /// <summary>
        /// Created on the first read of RegionSelectorImagen and released in Dispose; a later read
        /// creates a fresh one.
        /// </summary>
        IRegionSelectorImagen regionSelectorImagen = null;
        /// <summary>
        /// Starts true; Initialize recomputes it from the terminal before it first evaluates the
        /// unlock button's visibility.
        /// </summary>
        private bool isTerminalSinConexion = true;

        #region Constructor

        public RegionUsuario()
        {
            InitializeComponent();

            this.BarraTitulo.OnClose += this.BarraTitulo_OnClose;

            // The alphabetic keyboard is on by default; the password box turns it off while it has
            // focus.
            this.regionTeclado.ShowTecladoAlfabetico(true);
            //Comandos
            this.ToolBarFichaUsuario.Comandos = new ComandosFichaUsuario();
            this.ToolBarFichaUsuario.ComandoSelected += this.ToolBarFichaUsuario_ComandoSelected;
            this.Loaded += this.RegionUsuario_Loaded;

            this.btDesbloquearDocs.Click += new RoutedEventHandler(btDesbloquearDocs_Click);

            //Buddies
            this.listBoxBuddies.ItemSelected += this.listBoxBuddies_ItemSelected;

            // The password box mask is built by the helper from the '*' character and the length
            // 255.
            this.tBoxPasswordRegistro.Mask = HelperString.FillTextWithCharacter("", "*", 255);
            this.tBoxPasswordRegistro.GotFocus += tBoxPasswordRegistro_GotFocus;
            this.tBoxPasswordRegistro.LostFocus += tBoxPasswordRegistro_LostFocus;


            //Textos
            this.BarraTitulo.Titulo = Strings.Get("sVendedor");

            this.tbNombre.Text = Strings.Get("sNombre");
            this.tbPasswordRegistro.Text = Strings.Get("sPasswordRegistro");

            this.tbFoto.Text = Strings.Get("sFotografia");

            this.tbCodigo.Text = Strings.Get("sCodigo");

            this.tbSecciones.Text = Strings.Get("sMostradores");

            this.btDesbloquearDocs.Content = Strings.Get("sDesbloquearDocumento");
        }

        void btDesbloquearDocs_Click(object sender, RoutedEventArgs e)
        {
            // Calls BloquearDocumentoActivo with the current user's id, 0 and false. A connection
            // failure while online only switches the global state to offline; any other error, or
            // a connection error while already offline, is shown in an error message box.
            var svDoc = Container.Instance.Get<IDataServiceDocumento>();
            try
            {
                svDoc.BloquearDocumentoActivo(ModelEdicionUsuario.Current.IdUsuario, 0, false);
            }
            catch (Exception ex)
            {
                if (ControlConexion.Instance.IsOnLine && SqlExceptionHelper.IsConnectionException(ex))
                {
                    // Se ha perdido la comunicación con el servidor
                    ControlConexion.Instance.IsOnLine = false;
                }
                else
                {
                    IViewManager vManager = Container.Instance.Get<IViewManager>();
                    vManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
        }

        public void Initialize(Usuario usuario)
        {
            // Order matters: the model must exist, be bound and have its events wired before
            // Editar loads the user, because the sections list and the focus call below use that
            // state. Any exception is shown as an error message instead of being thrown, which can
            // leave the control partly initialized.
            try
            {
                // Esperamos cambios en el modo Online / Offline

                ControlConexion.Instance.OnConnectionChanged += Instance_OnConnectionChanged;

                ModelEdicionUsuario = new ModelEdicionUsuario();
                ModelEdicionUsuario.OnEdicionFinalizada += ModelEdicionUsuario_OnEdicionFinalizada;
                ModelEdicionUsuario.OnCurrentChanged += ModelEdicionUsuario_OnCurrentChanged;

                ModelEdicionUsuario.OnErrorValidacion += ModelEdicionUsuario_OnErrorValidacion;
                this.DataContext = ModelEdicionUsuario;

                ModelEdicionUsuario.Editar(usuario);

                HideBalloons();

                // Fijo el origen de datos de Secciones para que se pueda hacer bindig
                this.ListBoxSecciones.ItemsSource = ModelEdicionUsuario.Secciones;

                //Verifico si es visible el boton de desbloquear
                IDataServiceSistema svSistema = Container.Instance.Get<IDataServiceSistema>();
                Entities.Terminal terminal = svSistema.GetTerminal();

                // Example: if no terminal is returned, or its TipoConexion equals 2, the terminal
                // counts as without connection, and the unlock button stays collapsed whatever the
                // online state.
                this.isTerminalSinConexion = terminal == null || terminal.TipoConexion == 2;

                RefreshVisibilidadBotonDesbloquearDocumentos(ControlConexion.Instance.IsOnLine);

                // Ponemos el foco en el control de nombre
                HelperView.SetFocus(this.tBoxNombre, true);
            }
            catch (Exception ex)
            {
                // ERROR INESPERADO
                IViewManager vManager = Container.Instance.Get<IViewManager>();
                vManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }


        /// <summary>
        /// Reached from the model's OnEdicionFinalizada. It unsubscribes from the global connection
        /// event and from the model, hides the balloon and unbinds the view, then raises OnClosed
        /// last.
        /// </summary>
        private void Finalizar()
        {
            ControlConexion.Instance.OnConnectionChanged -= Instance_OnConnectionChanged;

            if (ModelEdicionUsuario != null)
            {
                ModelEdicionUsuario.OnEdicionFinalizada -= ModelEdicionUsuario_OnEdicionFinalizada;
                ModelEdicionUsuario.OnCurrentChanged -= ModelEdicionUsuario_OnCurrentChanged;
                ModelEdicionUsuario.OnErrorValidacion -= ModelEdicionUsuario_OnErrorValidacion;
                ModelEdicionUsuario = null;
            }

           HideBalloons();

           this.DataContext = null;

           SendOnClosed();
        }

        /// <summary>
        /// Si se cambia de on-line a off-line tengo que ocultar el boton "Desbloquear"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Instance_OnConnectionChanged(object sender, ConnectionChangedEventArgs e)
        {
            RefreshVisibilidadBotonDesbloquearDocumentos(e.NewValue);
        }

        #endregion

        #region IRegionUsuario Members

        /// <summary>
        /// Releases the image selector and the model subscriptions. Unlike Finalizar, it does not
        /// touch the connection subscription and raises no OnClosed.
        /// </summary>
        public void Dispose()
        {
            if (regionSelectorImagen != null)
            {
                regionSelectorImagen.Dispose();
                regionSelectorImagen = null;
            }

            if (ModelEdicionUsuario != null)
            {
                ModelEdicionUsuario.OnEdicionFinalizada -= ModelEdicionUsuario_OnEdicionFinalizada;
                ModelEdicionUsuario.OnCurrentChanged -= ModelEdicionUsuario_OnCurrentChanged;

                ModelEdicionUsuario.OnErrorValidacion -= ModelEdicionUsuario_OnErrorValidacion;
                ModelEdicionUsuario = null;
            }

            this.DataContext = null;
        }

        private void RegionUsuario_Loaded(object sender, RoutedEventArgs e)
        {
            // Rebinds to the model each time the control is loaded; before Initialize the model is
            // null, so the view stays unbound.
            DataContext = ModelEdicionUsuario;
            // Ponemos el foco en el control de nombre
            HelperView.SetFocus(this.tBoxNombre, true);
        }

        #endregion

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // The title bar does not close the region directly: it asks the model to finish, and
            // the region tears down only if the model then raises OnEdicionFinalizada.
            if (ModelEdicionUsuario != null)
            {
                ModelEdicionUsuario.Finalizar();
            }
        }

        private void ModelEdicionUsuario_OnEdicionFinalizada(object sender, EventArgs e)
        {
            this.Finalizar();
        }

        #region IRegionUsuario Members

        public ComandosFichaUsuario Comandos { get; private set; }

        public IModelEdicionUsuario ModelEdicionUsuario { get; private set; }

        public IRegionSelectorImagen RegionSelectorImagen
        {
            get
            {
                if (regionSelectorImagen == null)
                {
                    regionSelectorImagen = new RegionSelectorImagen();
                }
                return regionSelectorImagen;
            }
        }
        #endregion

        private void HideBalloons()
        {
            this.BalloonSeleccionBuddy.Visibility = Visibility.Collapsed;
        }

        #region Eventos

        #region Toolbar

        private void ToolBarFichaUsuario_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            HideBalloons();

            // Command id 1 starts a new user, id 2 deletes the current one, and any other id is
            // ignored after the balloon is hidden.
            switch (e.Comando.Id)
            {
                // Nuevo
                case 1:
                    if (ModelEdicionUsuario != null)
                    {
                        // Focus moves to the name box only when Nuevo returns true.
                        bool isNuevoUsuario = ModelEdicionUsuario.Nuevo();
                        if (isNuevoUsuario)
                        {
                            // Ponemos el foco en el control de nombre
                            HelperView.SetFocus(this.tBoxNombre, true); 
                        }
                    }
                    break;

                // Eliminar
                case 2:
                    if (ModelEdicionUsuario != null)
                    {
                        ModelEdicionUsuario.Borrar();
                    }
                    break;
            }
        }

        #endregion Toolbar

        private void ModelEdicionUsuario_OnCurrentChanged(object sender, EventArgs e)
        {
            // Se quitan los balloons por si estaban abiertos
            HideBalloons();
            // Ponemos el foco en el control de nombre
            HelperView.SetFocus(this.tBoxNombre, true);
        }

        private void tBoxCodigo_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            if (ModelEdicionUsuario != null)
            {
                // If the model raises OnErrorValidacion for the code, the handler below moves
                // focus back to the code box.
                ModelEdicionUsuario.ValidarCodigoUsuario();
            }
        }

        private void ModelEdicionUsuario_OnErrorValidacion(object sender, ErrorValidacionUsuarioEventArgs e)
        {
            // Focus goes to the field at fault; any other kind of validation error leaves focus
            // where it is.
            switch (e.ErrorValidacion)
            {
                case TipoErrorValidacionUsuario.SinNombre:
                    // Ponemos el foco en el control de nombre
                    HelperView.SetFocus(this.tBoxNombre, true);
                    break;

                case TipoErrorValidacionUsuario.CodigosRepetidos:
                case TipoErrorValidacionUsuario.CodigoIncorrecto:
                    // Ponemos el foco en el control de código
                    HelperView.SetFocus(this.tBoxCodigo, true);
                    break;
            }
        }

        void tBoxPasswordRegistro_GotFocus(object sender, RoutedEventArgs e)
        {
            IRegionTeclado region = this.regionTeclado;
            if(region != null)
            {
                // The alphabetic on-screen keyboard is disabled while the password box has focus
                // and is re-enabled by the LostFocus handler below.
                region.SetTecladoAlfabeticoEnabled(false);
            }
        }

        void tBoxPasswordRegistro_LostFocus(object sender, RoutedEventArgs e)
        {
            IRegionTeclado region = this.regionTeclado;
            if(region != null)
            {
                region.SetTecladoAlfabeticoEnabled(true);
            }
        }

        // Botón para seleccionar un buddy
        private void btSeleccionarBuddy_Click(object sender, RoutedEventArgs e)
        {
            // Made visible before Show; HideBalloons collapses it again on toolbar commands,
            // current-user changes, image selection and buddy picks.
            this.BalloonSeleccionBuddy.Visibility = Visibility.Visible;
            this.BalloonSeleccionBuddy.Show();
        }

        // Quitar la imagen del usuario
        private void btQuitarImagen_Click(object sender, RoutedEventArgs e)
        {
            if (ModelEdicionUsuario != null)
            {
                ModelEdicionUsuario.QuitarImagenUsuario();
            }
        }
        #region Imagenes Usuario

        // Ir a la selección de imagen
        private void btSeleccionarImagen_Click(object sender, RoutedEventArgs e)
        {
            ShowSelectorImagen();
        }

        private void Imagen_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ShowSelectorImagen();
        }

        private void ShowSelectorImagen()
        {
            HideBalloons();

            // Ocultar region actual
            this.RegionEdicionUsuario.Visibility = System.Windows.Visibility.Collapsed;
            // Mostrar region de selección de imagen
            if (!CanvasRoot.Children.Contains(this.RegionSelectorImagen as UIElement))
            {
                // The selector replaces the editing region inside CanvasRoot; it is added only if
                // absent, so repeated opens do not insert it twice.
                CanvasRoot.Children.Add(this.RegionSelectorImagen as UIElement);
            }
            // This subscription is removed in RegionSelectorImagen_OnImagenSeleccionada, so each
            // open holds one subscription at a time.
            this.RegionSelectorImagen.OnImagenSeleccionada += this.RegionSelectorImagen_OnImagenSeleccionada;
            this.RegionSelectorImagen.Show();
        }

        private void RegionSelectorImagen_OnImagenSeleccionada(object sender, ImagenSelectedEventArgs e)
        {
            // Unsubscribes first, then hides the selector, restores the editing region and removes
            // the selector from the canvas; the image is assigned only when the selection was not
            // cancelled.
            this.RegionSelectorImagen.OnImagenSeleccionada -= this.RegionSelectorImagen_OnImagenSeleccionada;

            this.RegionSelectorImagen.Hide();
            RegionEdicionUsuario.Visibility = Visibility.Visible;
            if (CanvasRoot.Children.Contains(this.RegionSelectorImagen as UIElement))
            {
                CanvasRoot.Children.Remove(this.RegionSelectorImagen as UIElement);
            }

            if (!e.Cancelled && ModelEdicionUsuario != null)
            {
                ModelEdicionUsuario.AsignarImagenUsuario(e.Imagen);
            }
        }

        #endregion

        #region Buddies

        private void listBoxBuddies_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            this.HideBalloons();

            if (ModelEdicionUsuario != null)
            {
                // The buddy value is cast to a byte array; a value of any other type reaches the
                // model as null.
                ModelEdicionUsuario.AsignarImagenUsuario(e.Value as Byte[]);
            }
        }

        #endregion

        #region Secciones

        /// <summary>
        /// Se cambia la selección de una sección
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Seccion_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's data item decides the change: IsSelected true adds the
            // user–section relation, and false removes it.
            Seccion seccion = (sender as FrameworkElement).DataContext as Seccion;
            if(this.ModelEdicionUsuario != null && seccion!=null)
            {
                if (seccion.IsSelected)
                {
                    ModelEdicionUsuario.AddRelacionSeccionConUsuario(seccion.IdSeccion);
                }
                else
                {
                    ModelEdicionUsuario.RemoveRelacionSeccionConUsuario(seccion.IdSeccion);
                }
            }
        }

        #endregion

        #region Logica

        /// <summary>
        /// El boton de desbloquear documentos se visualiza si la terminal no está aislada (modo local puro) y
        /// si la aplicación está conectada
        /// </summary>
        /// <param name="isOnLine"></param>
        private void RefreshVisibilidadBotonDesbloquearDocumentos(bool isOnLine)
        {
            // Example: a terminal with a connection while online shows the button; going offline,
            // or a terminal marked as without connection, collapses it.
            if (isTerminalSinConexion || !isOnLine)
            {
                btDesbloquearDocs.Visibility = Visibility.Collapsed;
            }
            else
            {
                btDesbloquearDocs.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #endregion //Eventos

        #region Cerrada

        public event EventHandler<EventArgs> OnClosed;

        private void SendOnClosed()
        {
            if (OnClosed != null)
            {
                // Raised with empty arguments, only from Finalizar; nothing is sent if no handler
                // is attached.
                OnClosed(this, new EventArgs());
            }
        }

        #endregion

    }
}
