/*
 * Edits one security profile in a tabbed frame: a profile tab plus three permission panels, driven
 * by a toolbar with new, save and delete commands. The FichaPerfilSeguridad held in ficha is the
 * data context and owns the current profile, and both its modified flag and the panels' change
 * events drive the save button. Permission panels are built when their tab is first shown. They
 * reload the current profile's permissions only when their initialized flag is false, and
 * Initialize and Nuevo reset those flags for each profile. Saving validates the profile, merges
 * permissions back from the loaded panels, then stores it. Delete and close go through a message
 * box whose answer is handled in ViewManager_OnMessageBoxClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Model;
using DRADEVO.Entities;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Recursos;
using DRADEVO.Utils;

namespace DRADEVO.Modules.Configuracion
{
	public partial class FrameEdicionFichaSeguridad : UserControl
	{
        /// <summary>
        /// Records which question the shared message box is asking, so the single close handler
        /// knows whether to delete, save or close.
        /// </summary>
        private enum TipoMessageBox { none, mboxBorrar, mboxSalir, mboxNuevo }

        /// <summary>
        /// Tab ids passed to AddTab and matched in TabControl_OnTabSelected; each id decides which
        /// panel is hosted in that tab.
        /// </summary>
        private const short TabPerfilId = 0;
        private const short TabOpcionesSeguridadId = 1;
        private const short TabAccesoConfiguracionId = 2;
        private const short TabAccesoEstadisticaId = 3;

        private ComandosFichaSeguridad comandos;
        private FichaPerfilSeguridad ficha;
        private TipoMessageBox currentMessageBox;
        
        private PanelPerfil tabPerfil;
        private PanelAccesoConfiguracion tabAccesoConfiguracion;
        private PanelAccesoConsultaVentas tabAccesoConsultaVentas;
        private PanelAccesoEstadistica tabAccesoEstadistica;

        /// <summary>
        /// A false flag means the panel, if it exists, may still show an earlier profile's
        /// permissions and must reload them on its next access.
        /// </summary>
        private bool isConfiguracionInitialized;
        private bool isConsultaVentasInitialized;
        private bool isEstadisticaInitialized;

        public FrameEdicionFichaSeguridad()
        {
            this.InitializeComponent();

            comandos = new ComandosFichaSeguridad();
            this.ToolBarFicha.Comandos = comandos;
            this.ToolBarFicha.ComandoSelected += new ComandoSelectedEventHandler(ToolBarFicha_ComandoSelected);

            BarraTitulo.Titulo = Strings.Get("sPerfilSeguridad");
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            ficha = new FichaPerfilSeguridad();
            // The save button follows the modified state reported by ficha.
            ficha.OnModifiedChanged += new EnabledChangedEventHandler(ficha_OnModifiedChanged);

            this.DataContext = ficha;

            TabControl.AddTab(TabPerfilId, Strings.Get("sPerfil"));
            TabControl.AddTab(TabOpcionesSeguridadId, Strings.Get("sAccesoOpciones"));
            TabControl.AddTab(TabAccesoConfiguracionId, Strings.Get("sAccesoConfiguracion"));
            TabControl.AddTab(TabAccesoEstadisticaId, Strings.Get("sAccesoEstadisticas"));
            // No panel is created here; each one is built when its tab is first selected.
            TabControl.OnTabSelected += new EventHandler<TabSelectedEventArgs>(TabControl_OnTabSelected);
        }

        /// <summary>
        /// Loads an existing profile, or starts a new one when perfil is null; save starts disabled
        /// because nothing has changed yet.
        /// </summary>
        public void Initialize(PerfilSeguridad perfil)
        {
            if(perfil != null)
            {
                ficha.Current = perfil;

                // Resetting the flags makes each permission panel reload from this profile the
                // next time it is shown, instead of keeping the previous profile's checks.
                isConfiguracionInitialized = false;
                isConsultaVentasInitialized = false;
                isEstadisticaInitialized = false;

                TabControl.SetCurrentTab(TabPerfilId);
                // tabPerfil is the field that the TabPerfil getter fills when the profile tab is
                // hosted.
                tabPerfil.FocusEntradaDescripcion();
                comandos.ComandoGuardar.IsEnabled = false;
            }
            else
            {
                Nuevo();
            }
         }

        /// <summary>
        /// Starts a blank profile and, unlike Initialize, enables save at once, so a new profile
        /// can be stored without further edits.
        /// </summary>
        private void Nuevo()
        {
            ficha.Nuevo();

            isConfiguracionInitialized = false;
            isConsultaVentasInitialized = false;
            isEstadisticaInitialized = false;

            TabControl.SetCurrentTab(TabPerfilId);
            tabPerfil.FocusEntradaDescripcion();
            comandos.ComandoGuardar.IsEnabled = true;
        }

        #region Tabs

        /// <summary>
        /// PERFIL
        /// </summary>
        private PanelPerfil TabPerfil
        {
            // Created once and reused for every profile; unlike the permission panels it receives
            // no explicit load call.
            get 
            {
                if (tabPerfil == null)
                {
                    tabPerfil = new PanelPerfil();
                }
                return tabPerfil;
            }
        }

        /// <summary>
        /// ACCESOS A CONFIGURACION
        /// </summary>
        private PanelAccesoConfiguracion TabAccesoConfiguracion
        {
            get 
            {
                // The change handler is attached only when the panel is created, so a reused panel
                // never holds duplicate subscriptions.
                if (tabAccesoConfiguracion == null)
                {
                    tabAccesoConfiguracion = new PanelAccesoConfiguracion();
                    tabAccesoConfiguracion.OnPermisosChanged += new EventHandler(OnPermisosChanged);
                }

                // The panel object outlives each profile, so this flag, not panel creation,
                // decides when permissions are loaded from ficha.Current.
                if (!isConfiguracionInitialized)
                {
                    tabAccesoConfiguracion.InitializePermisos(ficha.Current.Permisos);
                    isConfiguracionInitialized = true;
                }
                return tabAccesoConfiguracion;
            }
        }

        /// <summary>
        /// ACCESOS A CONSULTA VENTAS
        /// </summary>
        private PanelAccesoConsultaVentas TabAccesoConsultaVentas
        {
            get 
            {
                if (tabAccesoConsultaVentas == null)
                {
                    tabAccesoConsultaVentas = new PanelAccesoConsultaVentas();
                    tabAccesoConsultaVentas.OnPermisosChanged += new EventHandler(OnPermisosChanged);
                }

                if (!isConsultaVentasInitialized)
                {
                    tabAccesoConsultaVentas.InitializePermisos(ficha.Current.Permisos);
                    isConsultaVentasInitialized = true;
                }
                return tabAccesoConsultaVentas;
            }
        }

        /// <summary>
        /// ACCESOS A ESTADISTICA
        /// </summary>
        private PanelAccesoEstadistica TabAccesoEstadistica
        {
            get
            {
                if (tabAccesoEstadistica == null)
                {
                    tabAccesoEstadistica = new PanelAccesoEstadistica(); 
                    tabAccesoEstadistica.OnPermisosChanged += new EventHandler(OnPermisosChanged);
                }

                if (!isEstadisticaInitialized)
                {
                    tabAccesoEstadistica.InitializePermisos(ficha.Current.Permisos);
                    isEstadisticaInitialized = true;
                }

                return tabAccesoEstadistica;
            }
        }

        #endregion

        /// <summary>
        /// Mirrors ficha's modified state onto the save button.
        /// </summary>
        private void ficha_OnModifiedChanged(object sender, EnabledChangedEventArgs e)
        {
            comandos.ComandoGuardar.IsEnabled = e.IsEnabled;
        }

        /// <summary>
        /// Permission panels report their changes here, so IsModified is set by hand; the close
        /// check in BarraTitulo_OnClose reads that flag.
        /// </summary>
        private void OnPermisosChanged(object sender, EventArgs e)
        {
            ficha.Current.IsModified = true;
            comandos.ComandoGuardar.IsEnabled = true;
        }

        #region TabControl

        /// <summary>
        /// Hosts the panel for the selected tab; reading a permission property here is what creates
        /// the panel and loads its permissions.
        /// </summary>
        private void TabControl_OnTabSelected(object sender, TabSelectedEventArgs e)
        {
            switch (e.TabId)
            {
                case TabPerfilId: //Perfil
                    {
                        e.Host.Content = TabPerfil;
                        // The profile tab is shorter and shows the on-screen keyboard; permission
                        // tabs use a height of 670 with the keyboard collapsed.
                        TabControl.Height = 450;
                        Teclado.Visibility = Visibility.Visible;
                        break;
                    }

                // Registered under the options label, this tab hosts the sales-query access panel.
                case TabOpcionesSeguridadId:  //Acceso Consulta Ventas
                    {
                        e.Host.Content = TabAccesoConsultaVentas;
                        TabControl.Height = 670;
                        Teclado.Visibility = Visibility.Collapsed;
                        break;
                    }

                case TabAccesoConfiguracionId: //Configuracion
                    {
                        e.Host.Content = TabAccesoConfiguracion;
                        TabControl.Height = 670;
                        Teclado.Visibility = Visibility.Collapsed;
                        break;
                    }
                case TabAccesoEstadisticaId: //Estadistica
                    {
                        e.Host.Content = TabAccesoEstadistica;
                        TabControl.Height = 670;
                        Teclado.Visibility = Visibility.Collapsed;
                        break;
                    }
            }
        }

        #endregion

        private void ToolBarFicha_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            switch (e.Comando.Id)
            {
                case ComandosFichaSeguridad.CMD_NUEVA:
                    {
                        // With pending changes, a new profile starts only if saving the current
                        // one succeeds; a failed validation leaves the user on the field that
                        // failed.
                        if (ficha.Current.IsModified)
                        {
                            if (Guardar())
                            {
                                Nuevo();
                            }
                        }
                        else
                        {
                            Nuevo();
                        }

                        break;
                    }

                case ComandosFichaSeguridad.CMD_GUARDAR:
                    {
                        Guardar();
                        break;
                    }

                case ComandosFichaSeguridad.CMD_BORRAR:
                    {
                        currentMessageBox = TipoMessageBox.mboxBorrar;
                        // Subscribed just before showing and removed at the start of the close
                        // handler, so each question gets one answer.
                        ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                        ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sBorrar"), MessageBoxColorButton.Rojo, Strings.Get("sCancelar"), MessageBoxColorButton.Azul, Strings.Get("sDeseaBorrarElPerfil"));
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns false without storing anything when the description is empty or the password is
        /// used by another profile, and moves to the profile tab with the failing entry focused.
        /// Otherwise the permission list passes through each loaded panel in turn: configuration,
        /// then sales query, then statistics. Each panel receives the previous panel's result, and
        /// ficha.Guardar then stores the profile.
        /// </summary>
        private bool Guardar()
        {
            if (string.IsNullOrEmpty(ficha.Current.Descripcion))
            {
                ViewManager.ShowMessagePopup(Strings.Get("sEsObligarioDescripPerfil"), MessagePopupType.Error);
                TabControl.SetCurrentTab(TabPerfilId);
                tabPerfil.FocusEntradaDescripcion();
                return false;
            }

            if(!ficha.ComprobarPasswordUnico())
            {
                ViewManager.ShowMessagePopup(Strings.Get("sPasswordUsadoEnOtroPerfil"), MessagePopupType.Error);
                TabControl.SetCurrentTab(TabPerfilId);
                tabPerfil.FocusEntradaPassword();
                return false;
            }

            // Only panels that were opened for this profile are asked for their permissions;
            // unopened ones, or ones still holding a previous profile, leave the stored
            // permissions as they are.
            if (tabAccesoConfiguracion != null && isConfiguracionInitialized)
            {
                ficha.Current.Permisos = tabAccesoConfiguracion.UpdatePermisos(ficha.Current.Permisos);
            }

            if (tabAccesoConsultaVentas != null && isConsultaVentasInitialized)
            {
                ficha.Current.Permisos = tabAccesoConsultaVentas.UpdatePermisos(ficha.Current.Permisos);
            }

            if (tabAccesoEstadistica != null && isEstadisticaInitialized)
            {
                ficha.Current.Permisos = tabAccesoEstadistica.UpdatePermisos(ficha.Current.Permisos);
            }

            ficha.Guardar();
            return true;
        }

        /// <summary>
        /// Unsubscribes first so the handler runs once per message box, then acts on the question
        /// recorded in currentMessageBox.
        /// </summary>
        private void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            ViewManager.OnMessageBoxClosed -= ViewManager_OnMessageBoxClosed;

            switch (currentMessageBox)
            {
                case TipoMessageBox.mboxBorrar:
                    {
                        // Deletes only on confirmation, then closes the frame because its profile
                        // no longer exists.
                        if (!e.IsCancelled)
                        {
                            ficha.Borrar();
                            Close();
                        }
                        break;
                    }
                case TipoMessageBox.mboxNuevo:
                    {
                        if (!e.IsCancelled)
                        {
                            if (Guardar())
                            {
                                ficha.Nuevo();
                            }
                        }

                        break;
                    }
                case TipoMessageBox.mboxSalir:
                    {
                        // A cancelled answer discards the changes and closes the frame; any other
                        // answer saves, and the frame stays open if validation fails.
                        bool doClose = true;

                        if (e.IsCancelled)
                        {
                            ficha.CancelarCambios();
                        }
                        else
                        {
                            doClose = Guardar();
                        }

                        if (doClose)
                        {
                            Close();
                        }

                        break;
                    }
            }

        }

        /// <summary>
        /// Looked up in the container on every access rather than stored.
        /// </summary>
        private IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // Asks only when there is a non-empty profile with pending changes; in every other
            // case the frame closes at once.
            if (!ficha.Current.IsEmpty && ficha.Current.IsModified)
            {
                currentMessageBox = TipoMessageBox.mboxSalir;
                ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sSi"), MessageBoxColorButton.Verde, Strings.Get("sNo"), MessageBoxColorButton.Rojo, Strings.Get("sDeseaGuardarCambios"));
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Clears the current profile before raising OnClosed, so listeners see the frame already
        /// emptied.
        /// </summary>
        public void Close()
        {
            ficha.Current = null;

            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        public event EventHandler OnClosed;
    }

}
