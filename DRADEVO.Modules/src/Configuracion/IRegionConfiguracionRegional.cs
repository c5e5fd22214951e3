/*
 * Describes the regional settings region. It exposes its model and a nested system-date frame, and
 * it reports closing with ClosedEventArgs.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionConfiguracionRegional
    {
        IModelConfiguracionRegional Model { get; }

        IFrameConfiguracionFechaSistema FrameConfiguracionFechaSistema { get; }

        void Inicializar();

        event EventHandler<ClosedEventArgs> OnClosed;
    }
}
