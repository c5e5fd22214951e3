using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Controlador de la region presentacion del TPV
    /// </summary>
    public class ControllerPresentacion : IControllerPresentacion
    {
        /// <summary>
        /// Control de la presentación de pantalla frontal al cliente
        /// </summary>
        private IViewPresentacion viewFront;

        /// <summary>
        /// Control de la presentación de pantalla del cajero
        /// </summary>
        private IViewPresentacion viewBack;

        /// <summary>
        /// Documento con los datos de la operación de venta
        /// </summary>
        private Documento documento;

        /// <summary>
        /// Imagen del artículo seleccionado
        /// </summary>
        private BitmapImage imagenArticulo;

        /// <summary>
        /// Indica si ocultar el Display en el modo de inactividad
        /// </summary>
        private bool ocultarDisplayModInactividad;

        /// <summary>
        /// Indica si mostrar un vídeo en modo de inactividad
        /// </summary>
        private bool mostrarVideoModoInactivo;

        /// <summary>
        /// Ruta del vídeo para reproducir en modo de inactividad
        /// </summary>
        private string rutaVideoModoInactivo;

        /// <summary>
        /// Proceso que reproduce el vídeo (para pantalla del cajero)
        /// </summary>
        private Process processVLC1;

        /// <summary>
        /// Proceso que reproduce el vídeo (para pantalla frontal del cliente)
        /// </summary>
        private Process processVLC2;

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public ControllerPresentacion()
        {
            this.Model = new ModelReproduccionPresentacion();
            this.Model.OnCurrentDiapositivaChanged += new EventHandler<CurrentDiapositivaChangedEventArgs>(Model_OnCurrentDiapositivaChanged);

            this.ControlInactividad = new ControlInactividad();
            this.ControlInactividad.OnActividadDetectada += new EventHandler(controlInactividad_OnActividadDetectada);
            this.ControlInactividad.OnInactividadDetectada += new EventHandler(controlInactividad_OnInactividadDetectada);
        }

        /// <summary>
        /// Libera los recursos que ocupa el controlador
        /// </summary>
        public void Dispose()
        {
            // Each resource is released in its own try block, so one failure does not stop the
            // rest from being released.
            try
            {
                if(this.Model != null)
                {
                    try
                    {
                        this.Model.OnCurrentDiapositivaChanged -= new EventHandler<CurrentDiapositivaChangedEventArgs>(Model_OnCurrentDiapositivaChanged);
                        this.Model.Dispose();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // The model reference is cleared even when unsubscribing or disposing
                        // throws.
                        this.Model = null;
                    }
                }

                if(this.ControlInactividad != null)
                {
                    try
                    {
                        this.ControlInactividad.OnActividadDetectada -= new EventHandler(controlInactividad_OnActividadDetectada);
                        this.ControlInactividad.OnInactividadDetectada -= new EventHandler(controlInactividad_OnInactividadDetectada);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.ControlInactividad = null;
                    }
                }

                try
                {
                    // Views are closed with isClosed false, so DestroyViewPresentacion both closes
                    // and disposes them.
                    DestroyViewPresentacion(this.viewBack, false);
                }
                catch
                {
                }

                try
                {
                    DestroyViewPresentacion(this.viewFront, false);
                }
                catch
                {
                }

                try
                {
                    // Video processes are stopped last, after the presentation views are gone.
                    StopVideos();
                }
                catch
                {
                }
            }
            catch
            {
            }
        }

        #region IControllerPresentacion

        /// <summary>
        /// Control de la presentación de pantalla frontal al cliente 
        /// </summary>
        public IViewPresentacion ViewFront
        {
            get
            {
                // The view is created lazily on first access and starts with the current document
                // and article image, so it matches the state set before it existed.
                if(this.viewFront == null)
                {
                    this.viewFront = new ViewPresentacion();
                    this.viewFront.OnClosed += new EventHandler(ViewPresentacion_OnClosed);
                    this.viewFront.Documento = this.Documento;
                    this.viewFront.ImagenArticulo = this.ImagenArticulo;
                }

                return this.viewFront;
            }
        }

        /// <summary>
        /// Control de la presentación de pantalla frontal para el cajero
        /// </summary>
        public IViewPresentacion ViewBack
        {
            get
            {
                if(this.viewBack == null)
                {
                    this.viewBack = new ViewPresentacion();
                    this.viewBack.OnClosed += new EventHandler(ViewPresentacion_OnClosed);
                    this.viewBack.Documento = this.Documento;
                    this.viewBack.ImagenArticulo = this.ImagenArticulo;
                }

                return this.viewBack;
            }
        }

        /// <summary>
        /// Documento de venta actual
        /// </summary>
        public Documento Documento
        {
            get
            {
                return this.documento;
            }
            set
            {
                // The value is pushed only to views that already exist; views created later pick
                // it up in their getter.
                if(this.documento != value)
                {
                    this.documento = value;

                    if(this.viewFront != null)
                    {
                        this.viewFront.Documento = this.documento;
                    }

                    if(this.viewBack != null)
                    {
                        this.viewBack.Documento = this.documento;
                    }
                }
            }
        }

        /// <summary>
        /// Imagen del artículo seleccionado
        /// </summary>
        public BitmapImage ImagenArticulo
        {
            get
            {
                return this.imagenArticulo;
            }
            set
            {
                if(this.imagenArticulo != value)
                {
                    this.imagenArticulo = value;

                    if(this.viewFront != null)
                    {
                        this.viewFront.ImagenArticulo = this.imagenArticulo;
                    }

                    if(this.viewBack != null)
                    {
                        this.viewBack.ImagenArticulo = this.imagenArticulo;
                    }
                }
            }
        }

        /// <summary>
        /// Modelo que carga las diapositivas de una presentación y mantiene el estado de la presentación que se está mostrando.
        /// Realiza todas las operaciones de lógica de la presentación.
        /// </summary>
        public IReproductorPresentacion Model
        {
            get;
            private set;
        }

        /// <summary>
        /// Objetivo donde se está mostrando la presentación
        /// </summary>
        public TargetScreen TargetScreen
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Control para gestionar los eventos de la inactividad del cliente
        /// </summary>
        public IControlInactividad ControlInactividad
        {
            get;
            private set;
        }

        /// <summary>
        /// Muestra en la pantalla indicada la presentación por defecto
        /// </summary>
        /// <param name="target">Pantalla donde mostrar la presentación</param>
        public void ShowPresentacionDefecto(TargetScreen target)
        {
            try
            {
                // Any failure while loading or showing is swallowed, so the screens keep what they
                // showed before.
                Presentacion presentacion = this.Model.LoadPresentacionDefecto(true);
                ShowPresentacion(presentacion, target);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Muestra en la pantalla indicada la presentación con el identificador que se pasa
        /// </summary>
        /// <param name="idPresentacion">Identificador de la presentación a mostrar</param>
        /// <param name="target">Pantalla donde mostrar la presentación</param>
        public void ShowPresentacion(Guid idPresentacion, TargetScreen target)
        {
            try
            {
                Presentacion presentacion = this.Model.LoadPresentacion(idPresentacion);
                ShowPresentacion(presentacion, target);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Muestra la presentación en las pantallas indicadas y la carga de sus diapositivas. Al finalizar se inicia la reproducción de todas las diapositivas
        /// </summary>
        /// <param name="presentacion">Presentación a mostrar</param>
        /// <param name="target">Pantalla objetivo de la presentación</param>
        private void ShowPresentacion(Presentacion presentacion, TargetScreen target)
        {
            // TargetScreen is recorded before the views are shown so that close handlers see the
            // new target.
            this.TargetScreen = target;

            switch(this.TargetScreen)
            {
                // Showing on a single screen destroys the view of the other screen, so at most the
                // targeted views stay alive.
                case TargetScreen.Back:
                    this.ViewBack.Show(false, presentacion, false);
                    this.ViewBack.Documento = this.Documento;

                    DestroyViewPresentacion(this.viewFront, false);
                    break;
                case TargetScreen.Front:
                    this.ViewFront.Show(true, presentacion, true);
                    this.ViewFront.Documento = this.Documento;

                    DestroyViewPresentacion(this.viewBack, false);
                    break;
                case TargetScreen.Both:
                    this.ViewFront.Show(true, presentacion, true);
                    this.ViewFront.Documento = this.Documento;

                    this.ViewBack.Show(false, presentacion, false);
                    this.ViewBack.Documento = this.Documento;
                    break;
            }

            // Playback starts only after the views exist, so the first slide change reaches them.
            this.Model.Start(presentacion);
        }

        /// <summary>
        /// Evento de carga correcta de nueva diapositiva   
        /// </summary>
        /// <param name="sender">Objeto que invoca el evento</param>
        /// <param name="e">Datos del evento</param>
        private void Model_OnCurrentDiapositivaChanged(object sender, CurrentDiapositivaChangedEventArgs e)
        {
            if(this.viewBack != null)
            {
                this.viewBack.ShowDiapositiva(e.NewDiapositiva);
            }
        
            if(this.viewFront != null)
            {
                this.viewFront.ShowDiapositiva(e.NewDiapositiva);
            }
        }

        /// <summary>
        /// Cambio del TargetScreen para mostrar la presentación en la pantalla indicada
        /// </summary>
        /// <param name="newTargetScreen">Nuevo target screen</param>
        public void ChangeTargetScreen(TargetScreen newTargetScreen)
        {
            // Changing to the current target does nothing, which avoids recreating or closing
            // views.
            if(this.TargetScreen == newTargetScreen)
            {
                return;
            }

            // The previous target decides which view is missing when switching to All.
            TargetScreen previous = this.TargetScreen;
            this.TargetScreen = newTargetScreen;

            switch(newTargetScreen)
            {
                case TargetScreen.Back:
                    // Unlike ShowPresentacion, this keeps the running presentation and puts the
                    // current slide straight on the new view instead of restarting playback.
                    this.ViewBack.Show(false, this.Model.CurrentPresentacion, false);
                    this.ViewBack.Documento = this.Documento;
                    this.ViewBack.ShowDiapositiva(this.Model.CurrentDiapositiva);

                    DestroyViewPresentacion(this.viewFront, false);
                    break;
                case TargetScreen.Front:
                    this.ViewFront.Show(true, this.Model.CurrentPresentacion, false);
                    this.ViewFront.Documento = this.Documento;
                    this.ViewFront.ShowDiapositiva(this.Model.CurrentDiapositiva);

                    DestroyViewPresentacion(this.viewBack, false);
                    break;
                case TargetScreen.Both:
                    // When the previous target was already All, or neither single screen, no view
                    // is created here.
                    if(previous == TargetScreen.Back)
                    {
                        this.ViewFront.Show(true, this.Model.CurrentPresentacion, true);
                        this.ViewFront.Documento = this.Documento;
                        this.ViewFront.ShowDiapositiva(this.Model.CurrentDiapositiva);
                    }
                    else if(previous == TargetScreen.Front)
                    {
                        this.ViewBack.Show(false, this.Model.CurrentPresentacion, false);
                        this.ViewBack.Documento = this.Documento;
                        this.ViewBack.ShowDiapositiva(this.Model.CurrentDiapositiva);
                    }
                    break;

            }
        }

        /// <summary>
        /// Evento de cierre de una de las pantallas
        /// </summary>
        /// <param name="sender">Pantalla que se destruye</param>
        /// <param name="e">Datos del evento</param>
        private void ViewPresentacion_OnClosed(object sender, EventArgs e)
        {
            IViewPresentacion target = sender as IViewPresentacion;
            // The view must be identified before it is destroyed, because destroying it clears the
            // field it is compared against.
            bool isFront = target == this.viewFront;

            // isClosed is true because the view has already closed itself, so Close is not called
            // again.
            this.DestroyViewPresentacion(target, true);

            if(isFront)
            {
                // Losing one screen while showing on both leaves the other screen as the target.
                if(this.TargetScreen == TargetScreen.Both)
                {
                    this.TargetScreen = TargetScreen.Back;
                }

                // Subscribers are told only when the front screen was closed, not the cashier
                // screen.
                SendOnFrontPresentacionCancelada();
            }
            else
            {
                if(this.TargetScreen == TargetScreen.Both)
                {
                    this.TargetScreen = TargetScreen.Front;
                }
            }
        }

        /// <summary>
        /// Destruye el objeto de pantalla de vista indicado
        /// </summary>
        /// <param name="view">Vista de la aplicación a destruir</param>
        /// <param name="isClosed">Indica si la vista está cerrada</param>
        private void DestroyViewPresentacion(IViewPresentacion view, bool isClosed)
        {
            if(view != null)
            {
                try
                {
                    try
                    {
                        view.OnClosed -= new EventHandler(ViewPresentacion_OnClosed);

                        // A view that is already closed is not closed a second time.
                        if(!isClosed)
                        {
                            view.Close();
                        }

                        view.Dispose();
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    // The field is cleared even when unhooking or disposing throws, so the lazy
                    // getters create a fresh view next time.
                    if(this.viewBack == view)
                    {
                        this.viewBack = null;
                    }
                    else if(this.viewFront == view)
                    {
                        this.viewFront = null;
                    }

                    // Clearing the parameter has no effect outside this method.
                    view = null;
                }
            }
        }

        /// <summary>
        /// Activar o desactivar el Control de la inactividad del cliente
        /// </summary>
        /// <param name="activar">Indica si activar o desactivar el control de inactividad</param>
        public void ActivarControlInactividad(bool activar)
        {
            if(activar)
            {
                // If the system data cannot be read, the defaults below leave inactivity detection
                // disabled and turn off video and display hiding.
                Sistema sistema = null;
                Terminal terminal = null;
                IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();

                try
                {
                    sistema = dataServiceSistema.GetSistema();
                    terminal = dataServiceSistema.GetTerminal();
                }
                catch
                {
                }

                // The timeout is in minutes, taken from the system settings, while the video
                // settings come from the terminal.
                int tiempoMinimo = sistema == null ? 0 : sistema.MinutosInactividad;
                bool indicadorInactividad = sistema == null ? false : sistema.MostrarConInactividad;
                this.ocultarDisplayModInactividad = sistema == null ? false : sistema.OcultarDisplayConInactividad;
                this.mostrarVideoModoInactivo = terminal == null ? false : terminal.MostrarVideoModoInactivo;
                this.rutaVideoModoInactivo = terminal == null ? null : terminal.RutaVideoModoInactivo;

                // Detection is enabled only when the system settings ask for the inactivity mode;
                // otherwise it is switched off.
                if(indicadorInactividad)
                {
                    this.ControlInactividad.Initialize(tiempoMinimo);
                    this.ControlInactividad.IsEnabled = true;

                    return;
                }
                
                this.ControlInactividad.IsEnabled = false;
                return;
            }

            this.ControlInactividad.IsEnabled = false;
        }

        /// <summary>
        /// Evento de cambio de actividad detectada.
        /// </summary>
        /// <param name="sender">Objeto que envía el evento</param>
        /// <param name="e">Datos del evento</param>
        private void controlInactividad_OnInactividadDetectada(object sender, EventArgs e)
        {
            // Video mode requires the setting, an existing file and an installed VLC. File.Exists
            // returns false for a null path, so a missing route falls back to the slides.
            if(this.mostrarVideoModoInactivo && File.Exists(this.rutaVideoModoInactivo) && HelperVLC.IsVLCInstalled())
            {
                // Playback is stopped and both views are destroyed before the external players
                // start, so nothing is drawn over the video.
                this.Model.Stop();
                DestroyViewPresentacion(this.viewFront, false);
                DestroyViewPresentacion(this.viewBack, false);
                PlayVideos(this.rutaVideoModoInactivo);
            }
            else if(this.Model.CurrentPresentacion != null)
            {
                // Without video, the presentation is shown on both screens while idle.
                ChangeTargetScreen(TargetScreen.Both);

                if(this.viewBack != null)
                {
                    this.viewBack.IsDisplayVisible = !ocultarDisplayModInactividad;
                    this.viewBack.IsDocumentoVisible = !ocultarDisplayModInactividad;
                }

                if(this.viewFront != null)
                {
                    this.viewFront.IsDisplayVisible = !ocultarDisplayModInactividad;
                    // While idle, the customer screen never shows the document, and the cashier
                    // screen shows it only when the display is not hidden.
                    this.viewFront.IsDocumentoVisible = false;
                }
            }
        }

        /// <summary>
        /// Reproduce el vídeo seleccionado en la pantalla del cajero y en la frontal
        /// </summary>
        /// <param name="rutaVideo">Ruta del vídeo</param>
        private void PlayVideos(string rutaVideo)
        {
            try
            {
                // The taskbar is hidden so the player windows can fill the screens. A failure here
                // does not prevent playback.
                new HelperTaskBar().Hide();
            }
            catch
            {
            }

            // Any players already running are stopped first, so no more than two processes are
            // alive at a time.
            StopVideos();

            Screen primaryScreen = HelperScreen.GetPrimaryScreen();

            if(primaryScreen != null)
            {
                Point position1 = HelperScreen.GetPosition(primaryScreen);
                Size size1 = HelperScreen.GetSize(primaryScreen);
                // The player windows are positioned from the screen geometry and also given a
                // display device name.
                this.processVLC1 = HelperVLC.ExecuteVLC(rutaVideo, position1, size1, @"\\.\DISPLAY1");

                Screen secondaryScreen = HelperScreen.GetSecondaryScreen();

                if(secondaryScreen != null)
                {
                    // The second player is placed to the right of the primary screen, e.g. a
                    // primary screen at X 0 that is 1024 wide gives X 1024, with the Y of the
                    // secondary screen.
                    Point position2 = new Point(position1.X + size1.Width, HelperScreen.GetPosition(secondaryScreen).Y);
                    Size size2 = HelperScreen.GetSize(secondaryScreen);
                    this.processVLC2 = HelperVLC.ExecuteVLC(rutaVideo, position2, size2, @"\\.\DISPLAY2");
                }
            }
        }

        /// <summary>
        /// Evento de detección de actividad después del modo de inactividad
        /// </summary>
        /// <param name="sender">Objeto que envía el evento</param>
        /// <param name="e">Datos del evento</param>
        private void controlInactividad_OnActividadDetectada(object sender, EventArgs e)
        {
            // The same check as when inactivity was detected decides whether videos were in use.
            // If the settings or the file changed meanwhile, the players are not stopped here.
            if(this.mostrarVideoModoInactivo && File.Exists(this.rutaVideoModoInactivo) && HelperVLC.IsVLCInstalled())
            {
                StopVideos();
                // The views were destroyed for the video, so the presentation is rebuilt on the
                // cashier screen only, which also restarts playback.
                this.ShowPresentacion(this.Model.CurrentPresentacion, TargetScreen.Back);
            }
            else
            {
                this.ChangeTargetScreen(TargetScreen.Back);
            }

            // The display and document are restored on whichever views survive.
            if(this.viewBack != null)
            {
                this.viewBack.IsDisplayVisible = true;
                this.viewBack.IsDocumentoVisible = true;
            }

            if(this.viewFront != null)
            {
                this.viewFront.IsDisplayVisible = true;
                this.viewFront.IsDocumentoVisible = true;
            }
        }

        /// <summary>
        /// Para la reproducción del vídeo que se está reproduciendo
        /// </summary>
        private void StopVideos()
        {
            // Kill, Close and Dispose are each guarded, so a process that has already exited still
            // gets released and its field cleared.
            if(this.processVLC1 != null)
            {
                try
                {
                    this.processVLC1.Kill();
                }
                catch
                {
                }

                try
                {
                    this.processVLC1.Close();
                }
                catch
                {
                }

                try
                {
                    this.processVLC1.Dispose();
                }
                catch
                {
                }

                this.processVLC1 = null;
            }

            if(this.processVLC2 != null)
            {
                try
                {
                    this.processVLC2.Kill();
                }
                catch
                {
                }

                try
                {
                    this.processVLC2.Close();
                }
                catch
                {
                }

                try
                {
                    this.processVLC2.Dispose();
                }
                catch
                {
                }

                this.processVLC2 = null;
            }
        }

        /// <summary>
        /// Reinicia el controlador, lo que implica inicializar cada control de sus propiedades a cero
        /// </summary>
        /// <param name="reiniciarPresentacion">Indica si hay que recargar la presentación cuando esta es la misma</param>
        public void Reset(bool reiniciarPresentacion)
        {
            try
            {
                // Loads the default presentation to compare it with the current one by id, where a
                // missing presentation counts as Guid.Empty.
                Presentacion def = this.Model.LoadPresentacionDefecto(false);
                Guid idDef = def == null ? Guid.Empty : def.IdPresentacion;
                Guid idCurr = this.Model.CurrentPresentacion == null ? Guid.Empty : this.Model.CurrentPresentacion.IdPresentacion;

                // The presentation is reloaded only when asked or when the default changed, which
                // avoids restarting the same slides.
                if(reiniciarPresentacion || idDef != idCurr)
                {
                    this.ShowPresentacionDefecto(TargetScreen.Back);
                }

                // Inactivity settings are read again from storage on every reset.
                this.ActivarControlInactividad(true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Evento de cancelar la presentación de la pantalla frontal de ventas
        /// </summary>
        public event EventHandler OnFrontPresentacionCancelada;

        /// <summary>
        /// Envía el evento de cancelar la presentación de la pantalla frontal de ventas
        /// </summary>
        private void SendOnFrontPresentacionCancelada()
        {
            // Raised only when there are subscribers.
            if(this.OnFrontPresentacionCancelada != null)
            {
                this.OnFrontPresentacionCancelada(this, new EventArgs());
            }
        }

        #endregion
    }
}
