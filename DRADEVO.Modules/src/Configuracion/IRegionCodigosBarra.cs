/*
 * Describes a barcode region that can be initialized and raises a close event.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionCodigosBarra : IRegion
    {
        void Initialize();
        event EventHandler OnClosed;
    }
}
