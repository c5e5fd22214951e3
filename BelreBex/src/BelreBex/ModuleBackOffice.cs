/*
 * Wraps the back office controller as a module. It registers the security data service and the
 * view before creating the controller. When the controller closes, the chosen menu option is
 * translated into the TypeModule to run next and passed to Close.
 */
using DRADEVO.Base;
using DRADEVO.DataService;
using DRADEVO.Modules.BackOffice;

namespace BelreBex
{
    public class ModuleBackOffice : Module, IModule
    {
        private IControllerBackOffice controller = null;

        public ModuleBackOffice()
        {
            RegisterServices();
            RegisterViews();
            controller = new ControllerBackOffice();
            controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {
            Container.Instance.RegisterType<IDataServiceSeguridad>(typeof(DataServiceSeguridad));
        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewBackOffice>(typeof(ViewBackOffice));
        }

        public void Execute(object args)
        {
            controller.Execute();
        }

        void controller_OnClosed(object sender, ClosedEventArgs e)
        {
            // Configuration, statistics and sales query map to their modules, and SalirAplicacion
            // maps to None. Any other value reaches no case, so Close is not called. A null result
            // makes the cast throw.
            switch ((OpcionMenuBackupOffice)e.Result)
            {
                case OpcionMenuBackupOffice.EjecutarModuloConfiguracion:
                    Close(TypeModule.Configuracion);
                    break;
                case OpcionMenuBackupOffice.EjecutarModuloEstadistica:
                    Close(TypeModule.Estadistica);
                    break;
                case OpcionMenuBackupOffice.EjecutarModuloConsultaVentas:
                    Close(TypeModule.ConsultaVentas);
                    break;
                case OpcionMenuBackupOffice.SalirAplicacion:
                    Close(TypeModule.None);
                    break;
            }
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
