using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.ConsultaVentas
{
    /// <summary>
    /// Controlador de la consulta de ventas: crea el modelo y muestra la vista.
    /// </summary>
    public class ControllerConsultaVentas : Controller, IControllerConsultaVentas
    {
        public ControllerConsultaVentas()
        {
            Model = new ModelConsultaVentas();
        }

        public IViewConsultaVentas View { get; private set; }

        public IModelConsultaVentas Model { get; private set; }

        public void Execute()
        {
            View = Container.Instance.Get<IViewConsultaVentas>();
            View.DataContext = this;
            ViewManager.ShowView(View);
        }

        public override void Close(object args)
        {
            if (View != null)
            {
                View.DataContext = null;
                ViewManager.HideView(View);
            }
            base.Close(args);
        }
    }
}
