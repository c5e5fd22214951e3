/*
 * Describes the article grid region, with its controller, a settable article source and a virtual
 * keyboard hook.
 */
using DRADEVO.Controls;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionGridArticulo
    {
        IControllerEdicionArticulo Controller { get; }

        void AssignKeyboard(IVirtualKeyboard virtualKeyboard);

        ISourceArticulo ItemsSource { get; set; }
        
    }
}
