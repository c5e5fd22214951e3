/*
 * Gets and sets the Terminal record.
 */
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelTerminal
    {
        Terminal GetTerminal();
        void SetTerminal(Terminal terminal);
    }
}
