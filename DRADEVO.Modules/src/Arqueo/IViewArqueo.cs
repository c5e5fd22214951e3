using DRADEVO.Base;

namespace DRADEVO.Modules.Arqueo
{
    /// <summary>
    /// Vista del arqueo, que recibe el controlador como DataContext.
    /// </summary>
    public interface IViewArqueo : IView, IRegion
    {
    }
}
