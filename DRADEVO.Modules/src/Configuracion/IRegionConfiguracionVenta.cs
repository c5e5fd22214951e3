/*
 * Describes the sales settings region, with an initializer and a close event.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionConfiguracionVenta
    {
        void Initialize();

        event EventHandler OnClosed;
    }
}
