/*
 * Region with a parameterless Initialize that signals closing through OnClosed.
 */
using System;

namespace DRADEVO.Modules.BackOffice
{
    public interface IRegionTienda : Base.IRegion
    {
        void Initialize();

        event EventHandler<EventArgs> OnClosed;
    }
}
