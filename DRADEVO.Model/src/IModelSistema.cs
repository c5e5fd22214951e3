/*
 * Loads and saves system settings and exposes the terminal record editor.
 */
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelSistema
    {
        IModelFichaTerminal FichaTerminal { get; }

        void Load();
        void Save();
    }
}
