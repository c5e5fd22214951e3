/*
 * Runs the back-office screen. Execute gets the view from the container, binds this controller as
 * the view's DataContext and shows it, then builds the configuration and shop models and picks a
 * region. If back office is not configured, the configuration region is shown; otherwise a new
 * shop opens the shop wizard and an existing one opens the menu. Close unbinds and hides the view.
 * When the argument names the configuration, statistics or sales-query module, it first loads
 * permissions with the key from BackdoorLoginUsuario, then the base close runs. Execute must run
 * before Close, because Close uses View.
 */
using System;
using System.ComponentModel;

using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Model;

namespace DRADEVO.Modules.BackOffice
{
    public class ControllerBackOffice : Controller, IControllerBackOffice
    {
        private IModelTienda model;
        
        public IViewBackOffice View { get; private set; }
        
        public IModelTienda Model
        {
            get
            {
                return this.model;
            }
            set
            {
                // The change notification is raised only when the reference differs, so assigning
                // the same model again does not refresh bindings.
                if (this.model != value)
                {
                    this.model = value;
                    this.SendPropertyChanged("Model");
                }
            }
        }

        public IModelConfiguracionBackOffice ModelConfiguracionBackOffice { get; private set; }

        public void Execute()
        {
            // The view is created and shown before the try block, so it stays on screen even if
            // building the models below throws.
            this.View = Container.Instance.Get<IViewBackOffice>();
            this.View.DataContext = this;
            this.ViewManager.ShowView(this.View);

            try
            { 
                this.ModelConfiguracionBackOffice = new ModelConfiguracionBackOffice();
                this.Model = new ModelTienda();
                // Initialize must run before the checks below, which read Tienda from this model.
                this.Model.Initialize();

                if (this.ModelConfiguracionBackOffice.IsBackOfficeConfigurado())
                {
                    if (this.Model.Tienda.IsNew)                    
                    {                        
                        this.View.ShowRegion(TipoRegionBackOffice.AsistenteTienda);    
                    }
                    else
                    {                        
                        this.View.ShowRegion(TipoRegionBackOffice.Menu);
                    }
                }
                else
                {
                    this.View.ShowRegion(TipoRegionBackOffice.Configuracion);
                }
            }
            catch (Exception ex)
            {
                // Any failure while creating or initializing the models ends up here as an error
                // message box, and no region is chosen by this call.
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        public override void Close(object args)
        {
            this.View.DataContext = null;
            this.ViewManager.HideView(this.View);
            
            // A null argument skips the permission step. A non-null argument is unboxed as
            // OpcionMenuBackupOffice, and values other than the three module cases fall through
            // without loading permissions.
            if (args != null)
            {                
                switch ((OpcionMenuBackupOffice)args)
                {
                    case OpcionMenuBackupOffice.EjecutarModuloConfiguracion:
                    case OpcionMenuBackupOffice.EjecutarModuloEstadistica:
                    case OpcionMenuBackupOffice.EjecutarModuloConsultaVentas:

                        // sacar la clave del usuario 'backdoor'
                        try
                        {
                            String clave = new BackdoorLoginUsuario().GetClave();
                            IPermisosService permisosService = Container.Instance.Get<DRADEVO.Model.IPermisosService>();
                            permisosService.LoadPermisos(clave);
                        }
                        catch (Exception ex)
                        {

                            // A failure while getting the key or loading permissions is reported
                            // but does not stop the close, so base.Close still runs.
                            this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                        }
                        
                        break;

                }


            }

            base.Close(args);
        }
    }
}
