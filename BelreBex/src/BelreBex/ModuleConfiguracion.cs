/*
 * Holds two modules, configuration and sales query, built the same way. Each constructor registers
 * its data services and views in the shared container, then creates its controller and subscribes
 * to its OnClosed. Execute starts the controller. When it closes, the result passes to the base
 * Module's Close and out through IModule.OnClosed. Several of the same services are registered in
 * both modules and in others, so each construction registers them again.
 */
using DRADEVO.Base;
using DRADEVO.DataService;
using DRADEVO.Modules.Configuracion;
using DRADEVO.Modules.ConsultaVentas;

namespace BelreBex
{
    public class ModuleConfiguracion : Module, IModule
    {
        private IControllerConfiguracion controller = null;

        public ModuleConfiguracion()
        {
            RegisterServices();
            RegisterViews();
            controller = new ControllerConfiguracion();
            controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {
            // The configuration controller can reach almost every data area, so this module
            // registers the widest set of services.
            Container.Instance.RegisterType<IDataServiceUsuario>(typeof(DataServiceUsuario));

            //Datos
            Container.Instance.RegisterType<IDataServiceArticulo>(typeof(DataServiceArticulo));
            Container.Instance.RegisterType<IDataServiceTipoVenta>(typeof(DataServiceTipoVenta));
            Container.Instance.RegisterType<IDataServiceMoneda>(typeof(DataServiceMoneda));
            Container.Instance.RegisterType<IDataServiceTarifa>(typeof(DataServiceTarifa));
            Container.Instance.RegisterType<IDataServiceMedioPago>(typeof(DataServiceMedioPago));
            Container.Instance.RegisterType<IDataServiceTrazabilidad>(typeof(DataServiceTrazabilidad));
            Container.Instance.RegisterType<IDataServiceCodigoBarras>(typeof(DataServiceCodigoBarras));
            Container.Instance.RegisterType<IDataServiceSeguridad>(typeof(DataServiceSeguridad));
            Container.Instance.RegisterType<IDataServicePlantillasTiquet>(typeof(DataServicePlantillasTiquet));
            Container.Instance.RegisterType<IDataServiceEmpresa>(typeof(DataServiceEmpresa));
            Container.Instance.RegisterType<IDataServiceCotizacion>(typeof(DataServiceCotizacion));
            Container.Instance.RegisterType<IDataServiceCliente>(typeof(DataServiceCliente));
            Container.Instance.RegisterType<IDataServiceVenta>(typeof(DataServiceVenta));
            Container.Instance.RegisterType<IDataServiceEtiqueta>(typeof(DataServiceEtiqueta));
            Container.Instance.RegisterType<IDataServiceDocumento>(typeof(DataServiceDocumento));
            Container.Instance.RegisterType<IDataServiceImpuesto>(typeof(DataServiceImpuesto));
            Container.Instance.RegisterType<IDataServicePresentacion>(typeof(DataServicePresentacion));
            Container.Instance.RegisterType<IDataServiceStock>(typeof(DataServiceStock));
            // La serie activa y los registros de entrada de la configuración de venta, también en back office.
            Container.Instance.RegisterType<IDataServiceSerieDocumento>(typeof(DataServiceSerieDocumento));
            Container.Instance.RegisterType<IDataServiceRegistroEntrada>(typeof(DataServiceRegistroEntrada));
        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewConfiguracion>(typeof(ViewConfiguracion));
            // This registers ViewManager as a type, while MainWindow registered an IViewManager
            // instance built with Shell. What the container then returns for IViewManager depends
            // on how it treats both registrations.
            Container.Instance.RegisterType<IViewManager>(typeof(ViewManager));
        }

        public void Execute(object args)
        {
            controller.Execute();            
        }

        void controller_OnClosed(object sender, ClosedEventArgs e)
        {
            // The controller reference is dropped before Close, so this module must not be
            // executed again once closed.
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

    /// <summary>
    /// Sales query module. Unlike ModuleConfiguracion, it keeps its controller after it closes.
    /// </summary>
    public class ModuleConsultaVentas : Module, IModule
    {
        private IControllerConsultaVentas controller = null;

        public ModuleConsultaVentas()
        {
            RegisterServices();
            RegisterViews();
            controller = new ControllerConsultaVentas();
            controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {
            // The company, document and ticket-template services match those of ModuleArqueo.
            // Security and user are added here.
            Container.Instance.RegisterType<IDataServiceEmpresa>(typeof(DataServiceEmpresa));
            Container.Instance.RegisterType<IDataServiceDocumento>(typeof(DataServiceDocumento));
            Container.Instance.RegisterType<IDataServicePlantillasTiquet>(typeof(DataServicePlantillasTiquet));
            Container.Instance.RegisterType<IDataServiceSeguridad>(typeof(DataServiceSeguridad));
            Container.Instance.RegisterType<IDataServiceUsuario>(typeof(DataServiceUsuario));
            // Vista de etiquetas y tiquets, abonos: también se llega aquí desde el back office, sin el módulo de venta.
            Container.Instance.RegisterType<IDataServiceEtiqueta>(typeof(DataServiceEtiqueta));
            Container.Instance.RegisterType<IDataServiceCodigoBarras>(typeof(DataServiceCodigoBarras));
            Container.Instance.RegisterType<IDataServiceMoneda>(typeof(DataServiceMoneda));
            Container.Instance.RegisterType<IDataServiceSerieDocumento>(typeof(DataServiceSerieDocumento));
            Container.Instance.RegisterType<IDataServiceStock>(typeof(DataServiceStock));
        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewConsultaVentas>(typeof(ViewConsultaVentas));
        }

        public void Execute(object args)
        {
            controller.Execute();
        }

        void controller_OnClosed(object sender, ClosedEventArgs e)
        {
            // The controller's result is passed on unchanged to listeners.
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
