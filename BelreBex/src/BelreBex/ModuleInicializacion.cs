/*
 * Runs the start-up test as a module. The constructor registers the system, initialization,
 * article, sale-type and presentation data services, plus the start-up view and the message
 * dialogs, then creates a ControllerInicializacion and hooks its close. Execute starts the
 * controller and ignores args. The close handler clears the controller and hands its result to
 * Close, and ModuleManager reads that result as a ResultTestSistema to choose what runs next.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Modules.Inicializacion;
using DRADEVO.DataService;
using DRADEVO.Controls;
using DRADEVO.Replicacion;

namespace BelreBex
{
    public class ModuleInicializacion : Module, IModule
    {
        /// <summary>
        /// Null after the close event; ModuleManager builds a new ModuleInicializacion for every
        /// pass, so each instance runs once.
        /// </summary>
        private IControllerInicializacion controller;

        public ModuleInicializacion()
        {
            // Services and views are registered before the controller below is constructed, the
            // same order ModuleEstadistica uses.
            this.RegisterServices();
            this.RegisterViews();

            this.controller = new ControllerInicializacion();
            this.controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        //*************************************************************
        //
        //*************************************************************
        public void RegisterServices()
        {
            Container.Instance.RegisterType<IDataServiceSistema>(typeof(DataServiceSistema));
            Container.Instance.RegisterType<IDataServiceInicializacion>(typeof(DataServiceInicializacion));
            Container.Instance.RegisterType<IDataServiceArticulo>(typeof(DataServiceArticulo));
            Container.Instance.RegisterType<IDataServiceTipoVenta>(typeof(DataServiceTipoVenta));
            Container.Instance.RegisterType<IDataServicePresentacion>(typeof(DataServicePresentacion));
        }

        //*************************************************************
        //
        //*************************************************************
        public void RegisterViews()
        {            
            // ModuleManager runs this module before any other at start-up, so it registers the
            // message dialogs itself rather than relying on another module's registrations.
            Container.Instance.RegisterType<IViewInicializacion>(typeof(ViewInicializacion));
            Container.Instance.RegisterType<IMessageBox>(typeof(MessageBox));
            Container.Instance.RegisterType<IMessagePopup>(typeof(MessagePopup));            
        }

        //*************************************************************
        //
        //*************************************************************
        public void Execute(Object args)
        {
            this.controller.Execute();
        }

        //*************************************************************
        //
        //*************************************************************
        private void controller_OnClosed(Object sender, ClosedEventArgs e)
        {
            this.controller = null;
            // The result is passed unchanged, and ModuleManager casts it directly to
            // ResultTestSistema, so it must be a value of that enum.
            this.Close(e.Result);
        }

        #region MÉTODOS Y EVENTOS DE LA INTERFACE IModule ******************************

        //*************************************************************
        //
        //*************************************************************
        void IModule.Close(Object e)
        {
            base.Close(e);
        }

        //*************************************************************
        //
        //*************************************************************
        event ClosedEventHandler IModule.OnClosed
        {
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
