/*
 * Drives the application's screen flow by chaining modules. Each ExecuteModule method creates or
 * reuses a module, subscribes to its OnClosed and calls Execute; each close handler then reads
 * e.Result to choose the next module. Start runs initialization first, and its ResultTestSistema
 * leads to sales or back office on success, to the licence or installation module on failure, or
 * to shutdown. HelperConfigManager.IsBackOffice splits the flow: a till returns to sales after
 * side screens, while a back-office install returns to the back-office module. Most modules are
 * released on close and rebuilt on the next visit, but the sales module is kept and reused.
 */
using System;
using System.Windows;
using DRADEVO.Base;
using DRADEVO.Modules.Inicializacion;
using DRADEVO.Modules.Configuracion;
using DRADEVO.Modules.Venta;
using DRADEVO.DataService;
using DRADEVO.Replicacion;
using DRADEVO.Modules.Instalacion;
using DRADEVO.Modules.ConsultaVentas;
using DRADEVO.Modules.Estadistica;
using DRADEVO.Modules.ControlPresencia;
using DRADEVO.Modules.Arqueo;


namespace BelreBex
{
    public class ModuleManager : IModuleManager
    {        
        /// <summary>
        /// Each field holds its module while that module is open, and its close handler
        /// unsubscribes and nulls it. The exception is venta, which stays between visits and is
        /// discarded only after a backup restore or a language change.
        /// </summary>
        private ModuleInicializacion inicializacion;
        private ModuleConfiguracion configuracion;
        private ModuleInstalacion instalacion;              
        private ModuleConsultaVentas consultaVentas;                
        private ModuleVenta venta;
        private ModuleEstadistica estadistica;
        private ModuleControlPresencia controlPresencia;
        private ModuleLicencia licencia;
        private ModuleArqueo arqueo;
        private ModuleBackOffice backOffice;

        public IModule CurrentModule { get; set; }

        //*************************************************************
        //
        //*************************************************************
        public void Start()
        {
            // Every run of the flow goes back through ExecuteModuleInicializacion, including the
            // restarts after licence, installation or configuration changes.
            this.ExecuteModuleInicializacion();          
        }
        
        //*************************************************************
        //
        //*************************************************************
        public void ExecuteModuleInicializacion()
        {
            // Always a fresh instance, with no reuse check as in the other Execute methods,
            // because inicializacion_OnClosed nulls the field.
            this.inicializacion = new ModuleInicializacion();
            this.inicializacion.OnClosed += new ClosedEventHandler(inicializacion_OnClosed);
            this.inicializacion.Execute(null);
        }

        //*************************************************************
        //
        //*************************************************************
        private void inicializacion_OnClosed(Object sender, ClosedEventArgs e)
        {            
            // Direct cast, so the result must be a boxed ResultTestSistema.
            ResultTestSistema result = (ResultTestSistema)e.Result;

            // Removing with a new delegate works because delegates compare equal by target and
            // method, so this detaches the handler added in ExecuteModuleInicializacion.
            this.inicializacion.OnClosed -= new ClosedEventHandler(inicializacion_OnClosed);
            this.inicializacion = null;

            // Any value without a case here starts no module.
            switch (result)
            {
                case ResultTestSistema.Ok:

                    // A till opens sales without its menu. A back-office install opens
                    // ReplicationServer first, and that server is closed again only when back
                    // office exits with TypeModule.None.
                    if (!HelperConfigManager.IsBackOffice)
                        this.ExecuteModuleVenta(false);
                    else
                    {
                        ReplicationServer.Instance.Open();
                        this.ExecuteModuleBackOffice();
                    }

                    break;

                case ResultTestSistema.LicenseInvalid:
                    ExecuteModuleLicencia();
                    break;

                // All three connection or database failures go to installation, whose true result
                // loops back to initialization.
                case ResultTestSistema.SharedConnectionInvalid:
                case ResultTestSistema.DatabaseNotConfigured:
                case ResultTestSistema.LocalConnectionInvalid:
                    ExecuteModuleInstalacion();
                    break;

                case ResultTestSistema.UnknownError:
                    Application.Current.Shutdown();
                    break;                
            }
        }
                          
        //*************************************************************
        //
        //*************************************************************
        public void ExecuteModuleVenta(Boolean showMenu)
        {      
            // On the first visit, or the first after venta was discarded, replication is stopped,
            // reconfigured and restarted before ModuleVenta is built, so changed settings take
            // effect. venta_OnClosed never nulls the field, so later visits reuse the same module.
            if (this.venta == null)
            {
                // Replication Close and again Open            
                Replication.Instance.Stop();
                Replication.Instance.Configure();
                Replication.Instance.Start();

                this.venta = new ModuleVenta();                
                this.venta.OnClosed += new ClosedEventHandler(venta_OnClosed);  
            }
            else
            {
                // On reuse, replication is configured and started again only when IsEnabled
                // reports it stopped; a running replication is left alone.
                if(!Replication.Instance.IsEnabled)
                {
                    // Si esta parada volvemos a configurarla y arrancarla
                    Replication.Instance.Configure();
                    Replication.Instance.Start();
                }
            }
 
            // showMenu becomes the module argument; callers pass true only after a cancelled
            // configuration or statistics screen.
            this.venta.Execute(showMenu);
        }

        //*************************************************************
        //
        //*************************************************************
        private void venta_OnClosed(Object sender, ClosedEventArgs e)
        {
            // Direct cast to MotivoCierreVenta. The sales module stays subscribed and kept; each
            // reason opens a side module that later calls ExecuteModuleVenta to come back, and
            // unlisted values do nothing.
            MotivoCierreVenta modo = (MotivoCierreVenta)e.Result;

            switch (modo)
            {
                case MotivoCierreVenta.IrConfiguracion:
                    ExecuteModuleConfiguracion();
                    break;

                case MotivoCierreVenta.IrConsultaVentas:
                    ExecuteModuleConsultaVentas();
                    break;

                case MotivoCierreVenta.IrEstadistica:
                    ExecuteModuleEstadistica();
                    break;

                case MotivoCierreVenta.IrControlPresencia:
                    ExecuteModuleControlPresencia();
                    break;

                case MotivoCierreVenta.IrArqueo:
                    ExecuteModuleArqueo();
                    break;

                case MotivoCierreVenta.SalirPrograma:
                    Application.Current.Shutdown();
                    break;
            }
        }        

        //*************************************************************
        //  Apertura del Modulo Configuracion
        //*************************************************************
        public void ExecuteModuleConfiguracion()
        {
            // Reuses an instance if one is still held; the close handler nulls it, so normally a
            // new one is built.
            if (this.configuracion == null)
            {
                this.configuracion = new ModuleConfiguracion();
                this.configuracion.OnClosed += new ClosedEventHandler(configuracion_OnClosed);
            }
            
            this.configuracion.Execute(null);
        }
                
        //*************************************************************
        //
        //*************************************************************
        private void configuracion_OnClosed(Object sender, ClosedEventArgs e)
        {
            // The module is detached and released before the result is acted on, because the
            // branches below may call ExecuteModuleConfiguracion again and must get a fresh
            // instance.
            this.configuracion.OnClosed -= new ClosedEventHandler(configuracion_OnClosed);
            this.configuracion = null;

            // 'as' yields null for any other result type, and a null result takes the plain return
            // path below.
            ResultConfiguracion result = e.Result as ResultConfiguracion;

            // A restored backup or a changed language invalidates the live sales module, so it is
            // unsubscribed and dropped and the next ExecuteModuleVenta rebuilds it and restarts
            // replication. Example: a language change on a till sets venta to null, initialization
            // runs, and on Ok a new ModuleVenta is built.
            if( result != null && (result.CopiaSeguridadRestaurada || result.IdiomaAplicacionCambiado) )
            {
                if (venta != null)
                {
                    venta.OnClosed -= new ClosedEventHandler(venta_OnClosed);
                    venta = null;
                }

                if (HelperConfigManager.IsBackOffice)
                {
                    ExecuteModuleConfiguracion();
                }
                else
                {
                    ExecuteModuleInicializacion();
                }
            }            
            else if (!HelperConfigManager.IsBackOffice)
            {
                // A cancelled configuration returns to sales with showMenu true; a saved
                // configuration or a null result returns with false.
                if (result != null && result.ConfiguracionCancelada)
                    this.ExecuteModuleVenta(true);
                else
                    this.ExecuteModuleVenta(false);
            }
            else
            {
                // With nothing to reload, back office returns to the back-office module.
                this.ExecuteModuleBackOffice();
            }
        }

        #region ***** MODULE INSTALACION *****

        //*************************************************************
        //
        //*************************************************************
        public void ExecuteModuleInstalacion()
        {
            if (this.instalacion == null)
            {
                this.instalacion = new ModuleInstalacion();
                this.instalacion.OnClosed += new ClosedEventHandler(instalacion_OnClosed);
            }

            this.instalacion.Execute(null);
        }

        //*************************************************************
        //
        //*************************************************************
        private void instalacion_OnClosed(Object sender, ClosedEventArgs e)
        {
            this.instalacion.OnClosed -= new ClosedEventHandler(instalacion_OnClosed);
            this.instalacion = null;

            // The result must be a boxed Boolean: true reruns initialization to test the new
            // setup, and false shuts the application down.
            if ((Boolean)e.Result == true)
                this.ExecuteModuleInicializacion();
            else
                Application.Current.Shutdown();
        }

        #endregion ******************

        #region ***** MODULE CONSULTA VENTAS *****

        //*************************************************************
        //
        //*************************************************************
        public void ExecuteModuleConsultaVentas()
        {
            if (this.consultaVentas == null)
            {
                this.consultaVentas = new ModuleConsultaVentas();
                this.consultaVentas.OnClosed += new ClosedEventHandler(consultaVentas_OnClosed);
            }

            this.consultaVentas.Execute(null);
        }

        //*************************************************************
        //
        //*************************************************************
        private void consultaVentas_OnClosed(Object sender, ClosedEventArgs e)
        {
            this.consultaVentas.OnClosed -= new ClosedEventHandler(consultaVentas_OnClosed);
            this.consultaVentas = null;

            // The return target depends on the install type, not on who opened the screen: a till
            // goes to sales without the menu, and back office goes to its own module.
            if (!HelperConfigManager.IsBackOffice)
                this.ExecuteModuleVenta(false);
            else
                this.ExecuteModuleBackOffice();
        }

        #endregion *******************

        #region ***** MODULE ARQUEO *****

        //*************************************************************
        //
        //*************************************************************
        public void ExecuteModuleArqueo()
        {
            if (this.arqueo == null)
            {
                this.arqueo = new ModuleArqueo();
                this.arqueo.OnClosed += new ClosedEventHandler(arqueo_OnClosed);
            }

            this.arqueo.Execute(null);
        }

        //*************************************************************
        //
        //*************************************************************
        private void arqueo_OnClosed(Object sender, ClosedEventArgs e)
        {
            // The result is not read; closing always leads back to sales without the menu, since
            // this class opens the module only from venta_OnClosed.
            this.arqueo.OnClosed -= new ClosedEventHandler(arqueo_OnClosed);
            this.arqueo = null;

            this.ExecuteModuleVenta(false);
        }

        #endregion *******************


        #region ***** MODULE ESTADISTICA *****

        //*************************************************************
        //
        //*************************************************************
        public void ExecuteModuleEstadistica()
        {
            if (this.estadistica == null)
            {
                this.estadistica = new ModuleEstadistica();
                this.estadistica.OnClosed += new ClosedEventHandler(estadistica_OnClosed);
            }

            this.estadistica.Execute(null);
        }

        //*************************************************************
        //
        //*************************************************************
        private void estadistica_OnClosed(Object sender, ClosedEventArgs e)
        {
            this.estadistica.OnClosed -= new ClosedEventHandler(estadistica_OnClosed);
            this.estadistica = null;

            if(!HelperConfigManager.IsBackOffice)
            {
                // Example: a ResultEstadistica with ConfiguracionCancelada true gives showMenu
                // true, while a null result or another result type gives false.
                ResultEstadistica result = e.Result as ResultEstadistica;
                Boolean showMenu = (result != null && result.ConfiguracionCancelada);

                this.ExecuteModuleVenta(showMenu);
            }
            else
            {
                this.ExecuteModuleBackOffice();
            }
        }

        #endregion *************************        

        #region ***** MODULE CONTROL PRESENCIA *****

        //*************************************************************
        //
        //*************************************************************
        private void ExecuteModuleControlPresencia()
        {
            // This method is private and called only from venta_OnClosed, which is why its close
            // handler always returns to sales.
            if (this.controlPresencia == null)
            {
                this.controlPresencia = new ModuleControlPresencia();
                this.controlPresencia.OnClosed += new ClosedEventHandler(controlPresencia_OnClosed);
            }

            this.controlPresencia.Execute(null);
        }

        //*************************************************************
        //
        //*************************************************************
        private void controlPresencia_OnClosed(Object sender, ClosedEventArgs e)
        {
            this.controlPresencia.OnClosed -= new ClosedEventHandler(controlPresencia_OnClosed);
            this.controlPresencia = null;

            this.ExecuteModuleVenta(false);
        }

        #endregion ******************

        #region ***** MODULE LICENCIA *****

        //*************************************************************
        //
        //*************************************************************
        private void ExecuteModuleLicencia()
        {
            if (this.licencia == null)
            {
                this.licencia = new ModuleLicencia();
                this.licencia.OnClosed += new ClosedEventHandler(licencia_OnClosed);
            }

            this.licencia.Execute(null);
        }

        //*************************************************************
        //
        //*************************************************************
        private void licencia_OnClosed(Object sender, ClosedEventArgs e)
        {
            this.licencia.OnClosed -= new ClosedEventHandler(licencia_OnClosed);
            this.licencia = null;

            // The licence result is ignored; initialization runs again, so the license is tested
            // anew and LicenseInvalid can loop back here.
            this.ExecuteModuleInicializacion();
        }

        #endregion **********************

        #region ***** MODULE BACKOFFICE *****

        //*************************************************************
        //
        //*************************************************************
        private void ExecuteModuleBackOffice()
        {            
            // Rebuilt on each visit because its close handler nulls it. It is reached from a
            // successful initialization and from the returns out of other modules when
            // IsBackOffice is true.
            if(this.backOffice == null)
            {
                this.backOffice = new ModuleBackOffice();
                this.backOffice.OnClosed += new ClosedEventHandler(backOffice_OnClosed);
            }

            this.backOffice.Execute(null);
        }

        //*************************************************************
        //
        //*************************************************************
        private void backOffice_OnClosed(Object sender, ClosedEventArgs e)
        {
            this.backOffice.OnClosed -= new ClosedEventHandler(backOffice_OnClosed);
            this.backOffice = null;

            // Direct cast: the back-office result must be a TypeModule naming the next module, and
            // values without a case open nothing.
            TypeModule typeModule = (TypeModule)e.Result;

            switch(typeModule)
            {
                case TypeModule.ConsultaVentas:
                    ExecuteModuleConsultaVentas();
                    break;

                case TypeModule.Estadistica:
                    ExecuteModuleEstadistica();
                    break;

                case TypeModule.Configuracion:
                    ExecuteModuleConfiguracion();
                    break;

                case TypeModule.None:
                    //Close application.
                    ReplicationServer.Instance.Close();
                    Application.Current.Shutdown();
                    break;
            }
           
        }

        #endregion *************
    }
}
