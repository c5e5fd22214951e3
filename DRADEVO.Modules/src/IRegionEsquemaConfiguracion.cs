/*
 * Configuration schema region exposing its configuration controller and a closing event.
 */
using System;

using DRADEVO.Modules.Configuracion;

namespace DRADEVO.Modules
{
    public interface IRegionEsquemaConfiguracion
    {
        IControllerConfiguracion Controller { get; }

        event EventHandler OnClosed;
    }
}
