using DRADEVO.Controls;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Barra de herramientas doble de la ventana principal.
    /// </summary>
    public interface IToolBarPrincipal : IToolBarDouble
    {
    }
}
