/*
 * Describes a list panel whose data comes from an IVirtualSource.
 */
using System.Windows.Controls;
using DRADEVO.Base;

namespace DRADEVO.Modules.Estadistica
{
    public interface IPanelListBox
    {
        void SetDataSource(IVirtualSource source);
    }
}
