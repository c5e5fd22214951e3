/*
 * Licence module. RegisterServices is empty, so only the view is registered. Execute passes its
 * argument to the controller, and the close result is relayed through the base Module's Close.
 */
using DRADEVO.Base;
using DRADEVO.Modules.Licencia;

namespace BelreBex
{
    /// <summary>
    /// Declared without public, so the class is internal to this assembly, unlike the other
    /// modules.
    /// </summary>
    class ModuleLicencia : Module, IModule
    {
        private IControllerLicencia controller = null;

        public ModuleLicencia()
        {
            RegisterServices();
            RegisterViews();
            controller = new ControllerLicencia();
            controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {
 
        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewLicencia>(typeof(ViewLicencia));
        }

        public void Execute(object args)
        {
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
