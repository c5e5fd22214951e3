/*
 * Sets up the sales module by registering data-service and view types in the shared Container,
 * then constructing a ControllerVenta and relaying its close event to the base Module.
 * Registration happens before the controller is constructed, so those types are already in the
 * Container when it is created. If the controller constructor throws, the error is shown in a
 * message box, and closing that specific box shuts the application down. Execute forwards its
 * argument to the controller as a bool, and IModule's Close and OnClosed are passed straight to
 * the base class.
 */
using System;
using System.Windows;
using DRADEVO.Base;
using DRADEVO.Modules.Venta;
using DRADEVO.Recursos;
using DRADEVO.DataService;

namespace BelreBex
{
    public class ModuleVenta : Module, IModule
    {
        IControllerVenta controller;
        /// <summary>
        /// Identifies the message box shown for a controller construction error, so the close
        /// handler can tell that box apart from any other.
        /// </summary>
        Guid idMsgBoxErrorInstaciacion;

        public ModuleVenta()
        {
            //Construimos los servicios(DAL) y los registramos en el container
            RegisterServices();
            //Construimos las ventanas y las registramos en el container
            RegisterViews();

            // If ControllerVenta throws, controller stays null and Execute later does nothing.
            try
            {
                //Creamos el controller y nos subcribimos a sus eventos
                controller = new ControllerVenta();
                controller.OnClosed += controller_OnClosed;
            }
            catch (Exception ex)
            {
                // Any failure while reporting the error is swallowed, so the constructor finishes
                // with a null controller and no message box.
                try
                {
                    IViewManager viewManagerInstance = Container.Instance.Get<IViewManager>();
                    // The handler is attached before the box is shown and only then is the
                    // returned id stored for comparison.
                    viewManagerInstance.OnMessageBoxClosed += viewManager_OnMessageBoxClosed;

                    idMsgBoxErrorInstaciacion = viewManagerInstance.ShowMessageBox(
                        MessageType.Information, new string[] { Strings.Get("sError"), ex.Message });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Registra los Services contra el Container
        /// </summary>
        public void RegisterServices()
        {
            //Servicios

            Container.Instance.RegisterType<IDataServiceUsuario>(typeof(DataServiceUsuario));
            // Each interface is mapped to one concrete data-service class; the calls have no
            // dependence on each other's order.
            Container.Instance.RegisterType<IDataServiceArticulo>(typeof(DataServiceArticulo));
            Container.Instance.RegisterType<IDataServiceMedioPago>(typeof(DataServiceMedioPago));
            Container.Instance.RegisterType<IDataServiceDocumento>(typeof(DataServiceDocumento));
            Container.Instance.RegisterType<IDataServiceTipoVenta>(typeof(DataServiceTipoVenta));
            Container.Instance.RegisterType<IDataServiceMoneda>(typeof(DataServiceMoneda));
            Container.Instance.RegisterType<IDataServiceImpuesto>(typeof(DataServiceImpuesto));
            Container.Instance.RegisterType<IDataServiceEtiqueta>(typeof(DataServiceEtiqueta));
            Container.Instance.RegisterType<IDataServiceTarifa>(typeof(DataServiceTarifa));
            Container.Instance.RegisterType<IDataServiceSeguridad>(typeof(DataServiceSeguridad));
            Container.Instance.RegisterType<IDataServicePlantillasTiquet>(typeof(DataServicePlantillasTiquet));
            Container.Instance.RegisterType<IDataServiceEmpresa>(typeof(DataServiceEmpresa));
            Container.Instance.RegisterType<IDataServiceCodigoBarras>(typeof(DataServiceCodigoBarras));
            Container.Instance.RegisterType<IDataServiceCliente>(typeof(DataServiceCliente));
            Container.Instance.RegisterType<IDataServiceTrazabilidad>(typeof(DataServiceTrazabilidad));
            Container.Instance.RegisterType<IDataServiceLote>(typeof(DataServiceLote));
            Container.Instance.RegisterType<IDataServiceRegistroEntrada>(typeof(DataServiceRegistroEntrada));
            Container.Instance.RegisterType<IDataServiceArqueo>(typeof(DataServiceArqueo));
            Container.Instance.RegisterType<IDataServiceInformeArqueo>(typeof(DataServiceInformeArqueo));
            Container.Instance.RegisterType<IDataServiceVenta>(typeof(DataServiceVenta));
            Container.Instance.RegisterType<IDataServiceStock>(typeof(DataServiceStock));
            Container.Instance.RegisterType<IDataServiceSerieDocumento>(typeof(DataServiceSerieDocumento));
        }

        /// <summary>
        /// Registra las Vistas contra el Container
        /// </summary>
        public void RegisterViews()
        {
            //Vistas
            Container.Instance.RegisterType<IViewVenta>(typeof(ViewVenta));
            // The two sales windows are registered the same way as the services.
            Container.Instance.RegisterType<IViewEdicionVenta>(typeof(ViewEdicionVenta));
        }

        /// <summary>
        /// Landing point para arrancar el módulo
        /// </summary>
        /// <param name="args"></param>
        public void Execute(object args)
        {
            // args is unboxed to bool, so a null argument throws NullReferenceException and a
            // non-bool argument throws InvalidCastException.
            if (controller != null)
                controller.Execute((bool)args);
        }

        /// <summary>
        /// Passes the controller's result to Module.Close, which ends the module with that result.
        /// </summary>
        void controller_OnClosed(object sender, ClosedEventArgs e)
        {
            Close(e.Result);
        }

        #region Manejadores de eventos

        /// <summary>
        /// The handler removes itself on its first call, whichever message box triggered it.
        /// </summary>
        void viewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            (sender as IViewManager).OnMessageBoxClosed -= viewManager_OnMessageBoxClosed;
            // Only the box opened for the construction error stops the application.
            if (e.IdMessageBox == idMsgBoxErrorInstaciacion)
            {
                Application.Current.Shutdown();
            }
        }

        #endregion

        /// <summary>
        /// Explicit interface implementation that calls the base Module's Close with the same
        /// value.
        /// </summary>
        void IModule.Close(object e)
        {
            base.Close(e);
        }

        /// <summary>
        /// Handlers added through IModule are stored on the base class's OnClosed event.
        /// </summary>
        event ClosedEventHandler IModule.OnClosed
        {
            add { base.OnClosed += value; }
            remove { base.OnClosed -= value; }
        }

    }
}
