/*
 * Drives application startup: it shows the initialization view, runs the system test model and,
 * from its result, asks for a terminal, runs the scale test, updates the database or shuts down.
 * Control passes through a chain of one-shot event handlers, each detaching itself before it moves
 * on. Successful paths end in FinalizarInicializacion, which opens the presentation and closes
 * this controller. The static isScaleTestCompleted flag is shared by all instances and lets the
 * terminal-selection path skip a second scale test, while back-office mode skips that test
 * entirely and runs its own database update.
 */
using System;
using System.Windows;
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Recursos;
using EPELSA;

namespace DRADEVO.Modules.Inicializacion
{
    public class ControllerInicializacion : Controller, IControllerInicializacion
    {
        /// <summary>
        /// Propiedades
        /// </summary>
       
        public IModelTestSistema ModelTestSistema { get; set; }
        public IViewInicializacion ViewInicializacion { get; set; }
        /// <summary>
        /// Static, so it outlives this controller; it is set only once a scale test has finished.
        /// </summary>
        static private bool isScaleTestCompleted = false;
        static EventHandler<MessageBoxClosedEventArgs> OnMessageBoxIniciarServicio;

        /// <summary>
        /// Inicia el Controlador de la Inicialización
        /// </summary>
        public void Execute()
        {
            ViewInicializacion = Container.Instance.Get<IViewInicializacion>();
            ViewInicializacion.DataContext = this;
            ViewManager.ShowView(ViewInicializacion);
            ViewInicializacion.ShowRegion(TipoRegionInicializacion.Splash, !HelperConfigManager.IsBackOffice);

            ModelTestSistema = new ModelTestSistema();
            // Subscribes before Execute so that a result raised during the call is still received.
            ModelTestSistema.OnTestSistemaFinished += new TestSistemaFinishedEventHandler(ModelTestSistema_OnTestSistemaFinished);
            ModelTestSistema.Execute();
        }

        void ModelTestSistema_OnTestSistemaFinished(object sender, TestSistemaFinishedEventArgs e)
        {
            // One-shot: the handler detaches itself and drops the model, so any later test needs a
            // new ModelTestSistema.
            ModelTestSistema.OnTestSistemaFinished -= ModelTestSistema_OnTestSistemaFinished;
            ModelTestSistema = null;

            switch (e.Result)
            {
                case ResultTestSistema.TerminalNotFound:
                    // The terminal-selection region reports back through
                    // RegionSeleccionTerminal_OnClosed, which chooses between the scale test and
                    // finishing.
                    ViewInicializacion.RegionSeleccionTerminal.OnClosed += new EventHandler<ClosedEventArgs>(RegionSeleccionTerminal_OnClosed);
                    ViewInicializacion.ShowRegion(TipoRegionInicializacion.SeleccionTerminal, null);
                    break;
                case ResultTestSistema.Ok:

                    // Back-office mode never runs the scale test, and a terminal that already
                    // passed it goes straight on.
                    if (isScaleTestCompleted || HelperConfigManager.IsBackOffice)
                    {
                        if (HelperConfigManager.IsBackOffice == true)
                        {
                            // In back-office mode, finishing waits for the back-office database
                            // update; the completion lambda finishes without looking at the
                            // event's IsOk value.
                            ModelActualizadorBD model = new ModelActualizadorBD();
                            model.OnActualizacionCompleted += (object sender1, IsOkEventArgs e1) =>
                            {
                                FinalizarInicializacion();
                            };
                            model.ActualizarBackOfficeAsync();
                        }
                        else
                        {
                            FinalizarInicializacion();
                        }
                    }
                    else
                    {
                        ExecuteScaleTest();
                    }
                    break;
                case ResultTestSistema.ErrorServerConnection:
                    IViewManager viewManager = Container.Instance.Get<IViewManager>();
                    // The application exits once the user closes the message box, not as soon as
                    // the box appears.
                    viewManager.OnMessageBoxClosed += (object sender1, MessageBoxClosedEventArgs e1) =>
                    {
                        Application.Current.Shutdown();
                    };
                    viewManager.ShowMessageBox(MessageType.Information, Strings.Get("sErrorConexionServidorSQL"));
                    break;
                default:
                    // Any other test result closes the controller and passes that result on as the
                    // close argument.
                    Close(e.Result);
                    break;
            }
        }

        void RegionSeleccionTerminal_OnClosed(object sender, ClosedEventArgs e)
        {
            ViewInicializacion.RegionSeleccionTerminal.OnClosed -= RegionSeleccionTerminal_OnClosed;

            // Result holds a boxed bool; null or false means no terminal was chosen, and the
            // application shuts down.
            if (e.Result != null && ((bool)e.Result))
            {
                if (isScaleTestCompleted)
                {
                    FinalizarInicializacion();
                }
                else
                {
                    ExecuteScaleTest();
                }
            }
            else
            {
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Ejecuta el test de la balanza y el lector de tarjetas
        /// </summary>
        void ExecuteScaleTest()
        {
            ViewInicializacion.ShowRegion(TipoRegionInicializacion.Splash, true);

            IScale scale = Container.Instance.Get<IScale>();
            Configuration configuration = Container.Instance.Get<Configuration>();

            SystemTest systemTest = new SystemTest(scale, ViewInicializacion.Splash, configuration);
            systemTest.OnSystemTestFinished += new EventHandler(systemTest_OnSystemTestFinished);
            systemTest.ExecuteTests();
        }

        void systemTest_OnSystemTestFinished(object sender, EventArgs e)
        {
            SystemTest systemTest = sender as SystemTest;

            systemTest.OnSystemTestFinished -= systemTest_OnSystemTestFinished;

            // Set before the results are checked, so a failed test still counts as done and is not
            // repeated.
            isScaleTestCompleted = true;

            bool isOk = true;

            // The string comparison is exact. With the key absent or set to anything other than
            // "True", the hardware checks decide isOk; with "True" they are skipped and isOk stays
            // true.
            if (System.Configuration.ConfigurationManager.AppSettings["UseMockScale"] != "True")
            {
                isOk = (systemTest.Scale.IsConnected &&
                    systemTest.Splash.DatabaseConnection == "Connected" &&
                    systemTest.Splash.ScaleCalibration == "Calibrated" &&
                    systemTest.IsCorrectChecksum &&
                    systemTest.IsCorrectVersion);
            }

            // Runs on both outcomes, so the display is set up even when the scale is not
            // connected.
            ConfigurarDisplay(systemTest.Scale.IsConnected);  // Establezco el Decimal Point en base a la moneda seteada en el Configuration (Clase de la DLL)

            if (isOk)
            {
                // On success the scale is enabled, its tare is cleared and its clock is set to
                // local time before the database update starts.
                systemTest.Scale.IsEnabled = true;
                systemTest.Scale.RemoveTare(true); //me aseguro de que al inciciar la aplicación, la tara se ha reseteado (por si se cerrase de forma anormal y tuviera tara activa)
                systemTest.Scale.SetDateTime(DateTime.Now);

                IModelActualizadorBD model = new ModelActualizadorBD();
                model.OnActualizacionCompleted += new EventHandler<IsOkEventArgs>(model_OnActualizacionCompleted);
                model.ActualizarAsync();
            }
            else
            {
                // On failure the scale stays disabled, and the database update starts only when
                // the splash raises OnClose.
                systemTest.Scale.IsEnabled = false;
                ViewInicializacion.Splash.OnClose += new EventHandler((object sender1, EventArgs e1) =>
                {
                    IModelActualizadorBD model = new ModelActualizadorBD();
                    model.OnActualizacionCompleted += new EventHandler<IsOkEventArgs>(model_OnActualizacionCompleted);
                    model.ActualizarAsync();
                });
            }
        }

        /// <summary>
        /// Shared completion handler for both scale-test outcomes: a successful update finishes
        /// startup and a failed one exits the application.
        /// </summary>
        void model_OnActualizacionCompleted(object sender, IsOkEventArgs e)
        {
            (sender as IModelActualizadorBD).OnActualizacionCompleted -= new EventHandler<IsOkEventArgs>(model_OnActualizacionCompleted);

            if (e.IsOk)
            {
                FinalizarInicializacion();
            }
            else
            {
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Chooses how many decimals the currency display shows: from the scale's own configuration
        /// when it is connected, otherwise from the default currency.
        /// </summary>
        private void ConfigurarDisplay(bool existeConexionConBalanza)
        {
            IDisplay display = Container.Instance.Get<IDisplay>();
            int decimales;
            if (!existeConexionConBalanza)
            {
                try
                {
                    ModelMoneda modelMoneda = new ModelMoneda();
                    var moneda = modelMoneda.GetMonedaDefecto();
                    // A missing default currency, or any exception while reading it, falls back to
                    // 2 decimals; a currency with Decimales 0 gives 0.
                    decimales = (moneda != null) ? moneda.Decimales : 2;
                }
                catch
                {
                    decimales = 2;
                }
            }
            else
            {
                // The scale display is cleared and its configuration reloaded before DecimalPoint
                // is read, so the value comes fresh from the scale.
                display.Scale.ClearDisplay();
                display.Scale.LoadConfiguration();
                decimales = display.Scale.Configuration.DecimalPoint;
            }

            Configuration configuration = Container.Instance.Get<Configuration>();
            display.SetCapacity(configuration.Capacity);
            display.SetCurrency(configuration.CurrencyInitials, decimales);

            IStepInfoDisplay stepDisplay = Container.Instance.Get<IStepInfoDisplay>();
            if (stepDisplay != null)
                stepDisplay.SetStep(configuration.Capacity);
        }

        private void FinalizarInicializacion()
        {
            // Both steps run only outside back-office mode. Each sits in its own empty catch, so a
            // failure in one neither skips the other nor stops startup.
            if (!HelperConfigManager.IsBackOffice)
            {
                try
                {
                    ModelConfiguracionRegional modelConfiguracionRegional = new ModelConfiguracionRegional();
                    string cultura = modelConfiguracionRegional.GetCulturaTeclado();
                    if (!string.IsNullOrEmpty(cultura))
                    {
                        Controls.Teclado.SetCultura(cultura);
                        modelConfiguracionRegional.AsignarPaisFromCulturaTeclado(cultura);
                    }
                }
                catch { }

                try
                {
                    ModelConfiguracionAutoservicio.TraspasarFamiliaAutoservicioToArticulosAutoservicio();
                }
                catch { }
            }

            IControllerPresentacion controllerPresentacion = Container.Instance.Get<IControllerPresentacion>();
            controllerPresentacion.ShowPresentacionDefecto(TargetScreen.Back);
            controllerPresentacion.ActivarControlInactividad(true);

            ControlConexion.Instance.Initialize();

            // Close must come last because it hides the view and sets ViewInicializacion to null.
            Close(ResultTestSistema.Ok);
        }

        /// <summary>
        /// Cierra el Controlador
        /// </summary>
        public override void Close(object args)
        {
            // DataContext is cleared before hiding so that the view no longer binds to this
            // controller.
            ViewInicializacion.DataContext = null;
            ViewManager.HideView(ViewInicializacion);
            ViewInicializacion = null;

            base.Close(args);
        }
    }
}
