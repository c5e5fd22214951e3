/*
 * Starts the whole application from the main window's constructor. It registers shared services in
 * the container, picks a real or mock scale, loads the scale settings and keeps a backup of them,
 * and sets printers, the Tef device, the display and the remote control server. It then hands
 * control to ModuleManager. Order matters: ViewManager needs Shell from InitializeComponent, and
 * the display reads the scale already registered. Typed text is forwarded to IControlTeclado.
 * Unhandled UI exceptions are shown and end the app, and on exit the presentation controller is
 * disposed.
 */
using System;
using System.IO;
using System.Configuration;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Model;
using DRADEVO.Modules;
using System.Diagnostics;

namespace BelreBex
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // The window must be focusable for the Focus call further down to succeed.
            this.Focusable = true;

            //gestionamos los errores no capturados por el framework.
            Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);

            //registramos la salida de la aplicación.           
            Application.Current.Exit += new ExitEventHandler(Current_Exit);

            #region Configuración escala

            // Only when no .config file exists yet, one is written with IsBackOffice set from
            // whether Data\Office.txt exists; an existing file keeps its setting. For example, a
            // first start with Data\Office.txt present saves "True".
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            if (config.HasFile == false)
            {
                bool isBackOffice = File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"\Data\Office.txt");

                // Removing first ensures that Add leaves a single IsBackOffice entry.
                config.AppSettings.Settings.Remove("IsBackOffice");
                config.AppSettings.Settings.Add("IsBackOffice", isBackOffice.ToString());
                config.Save(ConfigurationSaveMode.Modified);                
                // Saving alone leaves ConfigurationManager's cached appSettings unchanged; the
                // refresh makes later reads in this process see the new value.
                ConfigurationManager.RefreshSection("appSettings");
            }

            #endregion

            //registramos los servicios más importantes antes de arrancar.
            Container.Instance.RegisterInstance<IControlsCultureManager>(new ControlsCultureManager(this));
            new ModelIdioma().InitializeCulture();
            Container.Instance.RegisterInstance<ILocalConnectionFactory>(new LocalConnectionFactory());
            Container.Instance.RegisterInstance<ISharedConnectionFactory>(new SharedConnectionFactory());
            // ViewManager takes the Shell element, which exists only after InitializeComponent.
            Container.Instance.RegisterInstance<IViewManager>(new ViewManager(Shell));
            // These three are registered as types, unlike the instances around them.
            Container.Instance.RegisterType<IMessagePopup>(typeof(MessagePopup));
            Container.Instance.RegisterType<IMessageBox>(typeof(DRADEVO.Controls.MessageBox));
            Container.Instance.RegisterType<ICursorEspera>(typeof(CursorEspera));
            Container.Instance.RegisterInstance<IControlTeclado>(new ControlTeclado());
            Container.Instance.RegisterInstance<IDescriptionDisplay>(new DescriptionDisplay());
            Container.Instance.RegisterInstance<IStepInfoDisplay>(new StepInfoDisplay());

            //registramos la escala e internamente cargamos los parámetros de la escala.
            if (HelperConfigManager.IsBackOffice || HelperConfigManager.UseMockScale)
            {
                // Either IsBackOffice or UseMockScale is enough to register MockScale instead of
                // Scale.
                Container.Instance.RegisterInstance<EPELSA.IScale>(new MockScale());
            }
            else
            {
                Container.Instance.RegisterInstance<EPELSA.IScale>(new EPELSA.Scale());
            }

            LoadScaleConfiguration();

            #region Configuración del TPV con servidor de externos

            // Errors loading the external printer settings are swallowed, so ExternalPrinter keeps
            // its previous value.
            try
            {
                var conf = new DRADEVO.Base.Dispositivos.ExternalPrinterConfiguration();
                conf.Load();
                DRADEVO.Base.Dispositivos.ServidorImpresion.ExternalPrinter = conf.PrinterName;
            }
            catch { }

            #endregion

            #region Configuración del TEF

            try
            {
                // A failed load leaves ExternalDevices.Tef unassigned and startup continues.
                DRADEVO.Base.Dispositivos.ExternalDevices.Tef = new TefXmlSerializer().Load();
            }
            catch (Exception)
            {
            }

            #endregion

            #region Display

            // The display and DisplayPresentacion both take the scale registered above, so this
            // block must stay after that registration.
            EPELSA.IDisplay display = new EPELSA.Display();
            display.Scale = DRADEVO.Base.Container.Instance.Get<EPELSA.IScale>();
            Container.Instance.RegisterInstance<EPELSA.IDisplay>(display);
            DRADEVO.Modules.DisplayPresentacion.Initialize(DRADEVO.Base.Container.Instance.Get<EPELSA.IScale>());

            #endregion

            #region Configuración Remote Control

            // The server gets the window's dispatcher before Open. A failure to open is only shown
            // with its stack trace, and startup continues without it.
            RemoteControlServer.Dispatcher = this.Dispatcher;

            try
            {
                RemoteControlServer.Instance.Open();                
            }
            catch(Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace);
            }

            #endregion

            Container.Instance.RegisterInstance<IPermisosService>(new PermisosService());
            // Current_Exit resolves this controller to dispose it.
            Container.Instance.RegisterInstance<IControllerPresentacion>(new ControllerPresentacion());


            this.Focus();
            this.PreviewTextInput +=new TextCompositionEventHandler(MainWindow_PreviewTextInput);

            // ControlConexion is given the UI dispatcher before any module starts.
            ControlConexion.Instance.UIDispatcher = this.Dispatcher;

            //arrancamos la aplicación.
            ModuleManager moduleManager = new ModuleManager();

            // If starting the modules throws, the message goes through the view manager and
            // shutdown is requested. The constructor still returns normally afterwards.
            try
            {
                moduleManager.Start();
            }
            catch (Exception ex)
            {
                Container.Instance.Get<IViewManager>().ShowMessageBox(MessageType.Error, ex.Message);
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Reconciles the scale settings file with its backup. If the file exists but still holds
        /// factory values and a backup exists, the backup is restored and loaded again. If the file
        /// is missing, any backup is restored before loading. For example, on a fresh machine with
        /// a backup, Restore then Load gives non-default values, which are backed up again.
        /// </summary>
        private void LoadScaleConfiguration()
        {
            var config = new EPELSA.Configuration();

            try
            {
                BackupConfiguration backup = new BackupConfiguration();

                if (backup.ExistsConfiguration())
                {
                    config.Load();
                    // A file that holds only factory values loses to an existing backup.
                    if (backup.IsDefaultConfiguration(config) && backup.ExistsBackup())
                    {
                        backup.Restore();
                        config.Load();
                    }
                }
                else
                {
                    if (backup.ExistsBackup())
                    {
                        backup.Restore();
                    }

                    config.Load();
                }

                // Only non-default settings are backed up, so factory values never overwrite a
                // good backup.
                if (backup.IsDefaultConfiguration(config) == false)
                {
                    backup.Backup(config);
                }

                // These printer names come from the settings as finally loaded, after any restore.
                DRADEVO.Base.Dispositivos.ServidorImpresion.PackingPrinter = config.PackingPrinter;
                DRADEVO.Base.Dispositivos.ServidorImpresion.ReceiptPrinter = config.ReceiptPrinter;
            }
            finally
            {
                // The config is registered even when a step above throws, possibly still with
                // factory values. The exception still leaves the constructor.
                Container.Instance.RegisterInstance<EPELSA.Configuration>(config);
            }            
        }

        void MainWindow_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The keyboard handler is resolved from the container on every text event.
            var controlTeclado = Container.Instance.Get<IControlTeclado>();
            controlTeclado.TextReceived(e.Text);
        }

        void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {

            // The trace is cut to at most 3200 characters; Math.Min keeps Substring in range for
            // shorter traces, e.g. length 500 gives Substring(0, 500).
            var messageStackTrace = e.Exception.StackTrace.Substring(0, Math.Min(3200, e.Exception.StackTrace.Length));

            System.Windows.MessageBox.Show(e.Exception.Message + Environment.NewLine + messageStackTrace, "ScalePos UnHandled Exception", MessageBoxButton.OK);
            // Marking it handled stops WPF's default crash, and the app is then shut down.
            e.Handled = true;
            Application.Current.Shutdown();
        }

        void Current_Exit(object sender, ExitEventArgs e)
        {            
            try
            {
                try
                {
                    // Any error in this cleanup is swallowed so exit continues. The handler
                    // unsubscribes itself in the finally.
                    new HelperTaskBar().Show();           

                    var controllerShell = Container.Instance.Get<IControllerPresentacion>();           
                    controllerShell.Dispose();
                }
                catch { }
            }
            finally
            {                          
                Application.Current.Exit -= Current_Exit;
            }
        }
   }
}
