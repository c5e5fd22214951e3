using System.Windows.Controls;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Especialicaction de EditFrame usada en ventanas tabuladas
    /// </summary>
    public abstract class EditFrameTabbed : EditFrame
    {
        /// <summary>
        /// Only subclasses can construct this. It adds nothing to EditFrame beyond marking screens
        /// used in tabbed windows.
        /// </summary>
        protected EditFrameTabbed()
        {
        }
    }
}
