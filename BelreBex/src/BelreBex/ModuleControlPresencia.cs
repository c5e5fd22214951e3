/*
 * ControlPresencia module. It registers the entry-record and user data services and its view, then
 * creates the controller. Execute passes its argument to the controller, and the controller's
 * close result is relayed through the base Module's Close.
 */
using DRADEVO.Base;
using DRADEVO.DataService;
using DRADEVO.Modules.ControlPresencia;

namespace BelreBex
{
    public class ModuleControlPresencia : Module, IModule
    {
        private IControllerControlPresencia controller = null;

        public ModuleControlPresencia()
        {
            RegisterServices();
            RegisterViews();
            controller = new ControllerControlPresencia();
            controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {
            Container.Instance.RegisterType<IDataServiceRegistroEntrada>(typeof(DataServiceRegistroEntrada));
            Container.Instance.RegisterType<IDataServiceUsuario>(typeof(DataServiceUsuario));
        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewControlPresencia>(typeof(ViewControlPresencia));
        }

        public void Execute(object args)
        {
            // args is forwarded unchanged. Its expected content is decided by the controller.
            controller.Execute(args);
        }

        void controller_OnClosed(object sender, ClosedEventArgs e)
        {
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
