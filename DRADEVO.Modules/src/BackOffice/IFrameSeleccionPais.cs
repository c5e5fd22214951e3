/*
 * Region with a parameterless Initialize that reports the chosen region through an event.
 */
using System;

namespace DRADEVO.Modules.BackOffice
{
    public interface IFrameSeleccionPais : Base.IRegion
    {
        void Initialize();

        event EventHandler<RegionSeleccionadaEventArgs> OnRegionSeleccionada;
    }
}
