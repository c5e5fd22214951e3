/*
 * Wraps the Arqueo controller as an application module. The constructor registers the company,
 * document and ticket-template data services and the view, then creates the controller and
 * subscribes to its close. Execute starts the controller. When it closes, its result goes through
 * the base Module's Close to IModule.OnClosed listeners.
 */
using DRADEVO.Base;
using DRADEVO.DataService;
using DRADEVO.Modules.Arqueo;

namespace BelreBex
{
    public class ModuleArqueo : Module, IModule
    {
        private IControllerArqueo controller = null;

        public ModuleArqueo()
        {
            RegisterServices();
            RegisterViews();
            controller = new ControllerArqueo();
            controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {
            Container.Instance.RegisterType<IDataServiceEmpresa>(typeof(DataServiceEmpresa));
            Container.Instance.RegisterType<IDataServiceDocumento>(typeof(DataServiceDocumento));
            Container.Instance.RegisterType<IDataServicePlantillasTiquet>(typeof(DataServicePlantillasTiquet));
        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewArqueo>(typeof(ViewArqueo));
        }

        public void Execute(object args)
        {
            controller.Execute();
        }

        void controller_OnClosed(object sender, ClosedEventArgs e)
        {
            Close(e.Result);
        }

        void IModule.Close(object e)
        {
            Close(e);
        }

        /// <summary>
        /// The explicit interface event forwards to base OnClosed, so subscribing through IModule
        /// or through Module reaches the same handlers.
        /// </summary>
        event ClosedEventHandler IModule.OnClosed
        {
            add { base.OnClosed += value; }
            remove { base.OnClosed -= value; }
        }
    }
}
