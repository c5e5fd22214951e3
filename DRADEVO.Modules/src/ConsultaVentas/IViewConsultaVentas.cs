using DRADEVO.Base;

namespace DRADEVO.Modules.ConsultaVentas
{
    /// <summary>
    /// Vista de la consulta de ventas, que recibe el controlador como DataContext.
    /// </summary>
    public interface IViewConsultaVentas : IView, IRegion
    {
    }
}
