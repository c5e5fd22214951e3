/*
 * Describes the system settings region: an initializer and a close event that carries
 * ClosedEventArgs.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionConfiguracionSistema
    {
        void Initialize();

        event EventHandler<ClosedEventArgs> OnClosed;
    }
}
