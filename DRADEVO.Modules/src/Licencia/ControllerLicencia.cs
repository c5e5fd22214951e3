/*
 * Drives the licence registration screen. Execute resolves the view from the container, binds this
 * controller as its DataContext and shows it. It then sets the licence region to connected or
 * offline mode from the terminal's internet and server availability, with both action buttons
 * disabled. When the user finishes editing the hardware serial, EdicionLicenciaFinalizada turns
 * both buttons on only if the model accepts that serial. Regitrar runs online registration on a
 * thread-pool thread and sends the result message, spinner reset and OnResultProcesoLicencia back
 * to the UI dispatcher captured before queuing. CrearFicheroPeticion builds an offline request
 * file synchronously, and Close either ends the application or unbinds and hides the view.
 */
using DRADEVO.Base;
using DRADEVO.Recursos;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using DRADEVO.Model;
using DRADEVO.Utils;

namespace DRADEVO.Modules.Licencia
{    
    public class ControllerLicencia : Controller, IControllerLicencia
    {
        /// <summary>
        /// Backing field for IsTerminalRegistrado; it is written only through the property setter,
        /// so bindings always receive the change notification.
        /// </summary>
        bool isTerminalRegistrado;

        /// <summary>
        /// Constructor
        /// </summary>
        public ControllerLicencia()
        {
            // Model is created here so that Model.Terminal is already available when Execute calls
            // ComprobarConexion.
            Model = new ModelEntradaLicencia();
        }

        /// <summary>
        /// Vista de la región
        /// </summary>
        public IViewLicencia View { get; private set; }

        public ModelEntradaLicencia Model { get; set; }

        /// <summary>
        /// Raised on the UI thread after each registration reply has been handled, whatever the
        /// result; it is not raised if the worker's server call throws.
        /// </summary>
        public event EventHandler<EventArgs> OnResultProcesoLicencia;

        /// <summary>
        /// Indica si el terminal está registrado o se está haciendo.
        /// </summary>
        public bool IsTerminalRegistrado
        {
            get { return isTerminalRegistrado; }
            set
            {
                isTerminalRegistrado = value;
                // The string must match the property name exactly for WPF bindings to refresh.
                SendPropertyChanged("IsTerminalRegistrado");
            }
        }

        /// <summary>
        /// Inicializacion y ejecucion del controlador
        /// </summary>
        public void Execute(object args)
        {
            View = Container.Instance.Get<IViewLicencia>();
            // DataContext is set before the view is shown so its bindings resolve against this
            // controller from the start.
            View.DataContext = this;

            ViewManager.ShowView(View);
            View.ShowRegionLicencia();

            // Runs last, after the region is visible, because it drives controls inside
            // View.RegionLicencia.
            ComprobarConexion();
        }

        void ComprobarConexion()
        {
            // Internet is checked before the licence server, so the message reports the more basic
            // failure first; SetModoConexion is used only when both are available.
            if (!Model.Terminal.IsConexionInternetDisponible)
                View.RegionLicencia.SetModoSinConexion(Strings.Get("sErrorConexionInternet"));
            else if (!Model.Terminal.IsServidorDisponible)
                View.RegionLicencia.SetModoSinConexion(Strings.Get("sErrorServidorLicenciasNoDisponible"));
            else
                View.RegionLicencia.SetModoConexion();

            // Both buttons start disabled in every mode; only EdicionLicenciaFinalizada turns them
            // back on, once a valid serial has been entered.
            View.RegionLicencia.HabilitarBotonCreacionPeticion(false);
            View.RegionLicencia.HabilitarBotonRegistro(false);
        }

        public void EdicionLicenciaFinalizada(string serialHardware)
        {
            bool isTerminalRegistrable = Model.Terminal.IsSerialHardwareValido(TipoLicencia.Regitro, serialHardware);

            View.RegionLicencia.HabilitarBotonRegistro(isTerminalRegistrable);
            View.RegionLicencia.HabilitarBotonCreacionPeticion(isTerminalRegistrable);
            

            // An empty or null serial just leaves both buttons disabled; a non-empty invalid
            // serial also shows an informational message.
            if (!isTerminalRegistrable && !string.IsNullOrEmpty(serialHardware))
            {
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                viewManager.ShowMessageBox(MessageType.Info, Strings.Get("sNumeroSerieIncorrecto"));
            }
        }

        public void Regitrar(string numeroSerie, string orden) {
            IViewManager viewManager = Container.Instance.Get<IViewManager>();
            if (!Model.Terminal.IsSerialHardwareValido(TipoLicencia.Regitro, numeroSerie))
                viewManager.ShowMessageBox(MessageType.Error, Strings.Get("sNumeroSerieIncorrecto"));

            (View.RegionLicencia as RegionLicencia).spinProgress.IsActive = true;

            bool isRegistered = false;
            // Captured on the calling UI thread; Dispatcher.CurrentDispatcher read inside the
            // worker would return that worker thread's dispatcher rather than the UI one.
            Dispatcher uiDispatcher = Dispatcher.CurrentDispatcher;
            ThreadPool.QueueUserWorkItem(o => {
                try
                {
                    // Blocking call to the licence server, kept off the UI thread; it requests a
                    // Multiservicio licence.
                    ResultRegistroServidorLicencias result = Model.Terminal.RegistrarEnLinea(numeroSerie, orden, TipoLicencia.Multiservicio);
                    // BeginInvoke only queues the delegate, so the worker continues straight on
                    // without waiting for the message box.
                    uiDispatcher.BeginInvoke((ThreadStart)delegate {
                        (View.RegionLicencia as RegionLicencia).spinProgress.IsActive = false;

                        // A result with no matching case shows no message, but the spinner is
                        // still stopped and the event still raised.
                        switch (result)
                        {
                            case( ResultRegistroServidorLicencias.RegistradoOk ):
                                viewManager.ShowMessageBox( MessageType.Error, Strings.Get("sTerminalRegistradoCorrectamente") );
                                break;
                            case (ResultRegistroServidorLicencias.LicenciaYaAsignada):
                                viewManager.ShowMessageBox(MessageType.Error, Strings.Get("sLicenciaYaAsignada"));
                                break;
                            case (ResultRegistroServidorLicencias.LicenciaNoValida):
                                viewManager.ShowMessageBox(MessageType.Error, Strings.Get("sNumeroLicenciaNoValido"));
                                break;
                            case (ResultRegistroServidorLicencias.OrdenPreparacionNoValida):
                                viewManager.ShowMessageBox(MessageType.Error, Strings.Get("sOrdenPreparacionNoValida"));
                                break;
                            case (ResultRegistroServidorLicencias.ErrorConexionServicio):
                                viewManager.ShowMessageBox(MessageType.Error, Strings.Get("sErrorConexionServidorLicencias"));
                                break;
                            case (ResultRegistroServidorLicencias.MACNoValida):
                                viewManager.ShowMessageBox(MessageType.Error, Strings.Get("sTarjetaRedNoDetectada"));
                                break;
                        }


                        if (OnResultProcesoLicencia != null)
                            OnResultProcesoLicencia(this, new EventArgs());
                    }, null);

                    isRegistered = result == ResultRegistroServidorLicencias.RegistradoOk;
                }
                catch (Exception exc)
                {
                    viewManager.ShowMessageBox(MessageType.Error, exc.Message);
                }
            });
        }

        public void CrearFicheroPeticion(string numeroSerie, string orden)
        {
            IViewManager viewManager = Container.Instance.Get<IViewManager>();

            // The boolean result only chooses which informational popup text is shown.
            if (Model.Terminal.CrearFicheroPeticion(numeroSerie, orden, TipoLicencia.Multiservicio))          
                viewManager.ShowMessagePopup(Strings.Get("sPeticionGeneradaCorrectamente"), MessagePopupType.Info);
            else            
                viewManager.ShowMessagePopup(Strings.Get("sNumeroLicenciaNoValido"), MessagePopupType.Info);
            
        }

        public override void Close(object args)
        {
            // Close(false) shuts down the whole application; Close(null) or Close(true) unbinds
            // and hides the view, then lets the base class close.
            if (args != null && (bool)args == false)
            {
                Application.Current.Shutdown();
                return;
            }

            // DataContext is cleared before hiding so the view stops binding to this controller.
            View.DataContext = null;

            ViewManager.HideView(View);
            base.Close(args);
        }

        /// <summary>
        /// Explicit interface implementation that exposes the inherited ViewManager to IController
        /// callers.
        /// </summary>
        IViewManager IController.ViewManager { get { return ViewManager; } }

        /// <summary>
        /// Forwards IController subscriptions to the inherited OnClosed event, so both routes reach
        /// the same handlers.
        /// </summary>
        event ClosedEventHandler IController.OnClosed
        {
            add { OnClosed += value; }
            remove { OnClosed -= value; }
        }       
    }
}
