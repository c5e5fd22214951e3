/*
 * Extends IToolBarDouble with enabling or disabling a single command by its integer id.
 */
using DRADEVO.Controls;

namespace DRADEVO.Modules
{
    public interface IToolBarFicha : IToolBarDouble
    {
        void SetComandoEnabled(int idComando, bool enabled);
    }
}
