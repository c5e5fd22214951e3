/*
 * Installation module. It registers the system, user, article and document data services, its
 * view, and the message box and popup types, then creates the controller. The controller's close
 * result is relayed through the base Module's Close.
 */
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.DataService;
using DRADEVO.Modules.Instalacion;

namespace BelreBex
{
    public class ModuleInstalacion : Module, IModule
    {
        private IControllerInstalacion controller = null;

        public ModuleInstalacion()
        {
            RegisterServices();
            RegisterViews();
            controller = new ControllerInstalacion();
            controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {
            Container.Instance.RegisterType<IDataServiceSistema>(typeof(DataServiceSistema));
            Container.Instance.RegisterType<IDataServiceUsuario>(typeof(DataServiceUsuario));
            Container.Instance.RegisterType<IDataServiceArticulo>(typeof(DataServiceArticulo));
            Container.Instance.RegisterType<IDataServiceDocumento>(typeof(DataServiceDocumento));
        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewInstalacion>(typeof(ViewInstalacion));
            // Resolves to DRADEVO.Controls.MessageBox, because System.Windows is not imported in this
            // file.
            Container.Instance.RegisterType<IMessageBox>(typeof(MessageBox));
            // MainWindow also registers this type; registering it here keeps this module's own
            // setup complete.
            Container.Instance.RegisterType<IMessagePopup>(typeof(MessagePopup));
        }

        public void Execute(object args)
        {
            controller.Execute();
        }

        void controller_OnClosed(object sender, ClosedEventArgs e)
        {
            // The controller is released on close, so a later Execute on this module would throw
            // NullReferenceException.
            controller = null;
            Close(e.Result);
        }

        void IModule.Close(object e)
        {
            Close(e);
        }

        event ClosedEventHandler IModule.OnClosed
        {
            add { base.OnClosed += value; }
            remove { base.OnClosed -= value; }
        }
    }
}
