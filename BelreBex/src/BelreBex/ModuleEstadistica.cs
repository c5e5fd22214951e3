/*
 * Builds the statistics module. Its constructor registers the data services and views it needs in
 * the shared Container, then creates a ControllerEstadistica and subscribes to that controller's
 * close. Execute only starts the controller and ignores its argument. When the controller closes,
 * the module drops its reference and passes the controller's result to its own Close. After that
 * the controller field is null, so an instance serves one run, and ModuleManager builds a new one
 * after each close.
 */
using System;
using DRADEVO.Controls;
using DRADEVO.Base;
using DRADEVO.Modules.Estadistica;
using DRADEVO.DataService;


namespace BelreBex
{
    public class ModuleEstadistica : Module, IModule
    {
        /// <summary>
        /// Set in the constructor and cleared in controller_OnClosed; Execute dereferences it, so
        /// Execute must not be called once the close event has fired.
        /// </summary>
        private IControllerEstadistica controller;

        //*************************************************************
        //
        //*************************************************************
        public ModuleEstadistica()
        {
            // Registration runs before the controller is constructed, so if the controller looks
            // up any of these interfaces in Container while being built, they are already mapped.
            this.RegisterServices();
            this.RegisterViews();

            this.controller = new ControllerEstadistica();
            // Subscribed once here and never removed; the handler instead drops this module's
            // reference to the controller when it fires.
            this.controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        //*************************************************************
        //
        //*************************************************************
        public void RegisterServices()
        {
            // Each call maps an interface to a concrete DRADEVO.DataService class; some of them,
            // such as IDataServiceTipoVenta, are also registered by ModuleInicializacion with the
            // same class.
            Container.Instance.RegisterType<IDataServiceSeguridad>(typeof(DRADEVO.DataService.DataServiceSeguridad));
            Container.Instance.RegisterType<IDataServiceEstadistica>(typeof(DRADEVO.DataService.DataServiceEstadistica));
            Container.Instance.RegisterType<IDataServiceDocumento>(typeof(DRADEVO.DataService.DataServiceDocumento));
            Container.Instance.RegisterType<IDataServiceEmpresa>(typeof(DRADEVO.DataService.DataServiceEmpresa));
            Container.Instance.RegisterType<IDataServiceTipoVenta>(typeof(DRADEVO.DataService.DataServiceTipoVenta));
            Container.Instance.RegisterType<IDataServiceUsuario>(typeof(DRADEVO.DataService.DataServiceUsuario));
            Container.Instance.RegisterType<IDataServiceTrazabilidad>(typeof(DRADEVO.DataService.DataServiceTrazabilidad));
            Container.Instance.RegisterType<IDataServiceCliente>(typeof(DRADEVO.DataService.DataServiceCliente));
            Container.Instance.RegisterType<IDataServiceMoneda>(typeof(DRADEVO.DataService.DataServiceMoneda));
            Container.Instance.RegisterType<IDataServiceArqueo>(typeof(DRADEVO.DataService.DataServiceArqueo));
            Container.Instance.RegisterType<IDataServiceMedioPago>(typeof(DRADEVO.DataService.DataServiceMedioPago));
            Container.Instance.RegisterType<IDataServiceInformeArqueo>(typeof(DRADEVO.DataService.DataServiceInformeArqueo));
            // Listado de tiquets (plantillas, código de barras) y de precios (tarifas).
            Container.Instance.RegisterType<IDataServicePlantillasTiquet>(typeof(DRADEVO.DataService.DataServicePlantillasTiquet));
            Container.Instance.RegisterType<IDataServiceCodigoBarras>(typeof(DRADEVO.DataService.DataServiceCodigoBarras));
            Container.Instance.RegisterType<IDataServiceEtiqueta>(typeof(DRADEVO.DataService.DataServiceEtiqueta));
            Container.Instance.RegisterType<IDataServiceTarifa>(typeof(DRADEVO.DataService.DataServiceTarifa));
        }

        //*************************************************************
        //
        //*************************************************************
        public void RegisterViews()
        {
            // Besides the statistics view, the message popup and message box types are registered
            // here too, with the same classes ModuleInicializacion uses.
            Container.Instance.RegisterType<IViewEstadistica>(typeof(ViewEstadistica));
            Container.Instance.RegisterType<IMessagePopup>(typeof(MessagePopup));
            Container.Instance.RegisterType<IMessageBox>(typeof(MessageBox));
        }

        //*************************************************************
        //
        //*************************************************************
        public void Execute(Object args)
        {
            // args is not forwarded, so the controller runs with no input from the caller.
            this.controller.Execute();
        }

        //*************************************************************
        //
        //*************************************************************
        private void controller_OnClosed(Object sender, ClosedEventArgs e)
        {
            // The field is cleared before Close, so this module holds no controller by the time
            // the close is reported.
            this.controller = null;
            this.Close(e.Result);
        }

        #region MÉTODOS Y EVENTOS DE LA INTERFACE IModule ******************************

        //*************************************************************
        //
        //*************************************************************
        void IModule.Close(Object e)
        {
            // The explicit interface member forwards to Module.Close, so calls through an IModule
            // reference and through the class end in the same base method.
            base.Close(e);
        }

        //*************************************************************
        //
        //*************************************************************
        event ClosedEventHandler IModule.OnClosed
        {
            // add and remove forward to Module's event, so a handler attached through IModule and
            // one attached on the class itself, as ModuleManager does, land in one event list.
            add
            {
                base.OnClosed += value;
            }
            remove
            {
                base.OnClosed -= value;
            }
        }

        #endregion ********************************************************************
    }
}
