/*
 * Describes the security region, with an initializer and a close event.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionSeguridad : IRegion
    {
        void Initialize();

        event EventHandler OnClosed;
    }
}
