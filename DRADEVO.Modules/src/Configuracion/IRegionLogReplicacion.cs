/*
 * Describes the replication log region, with an initializer and a close event.
 */
using System;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionLogReplicacion
    {
        void Inicializar();

        event EventHandler<EventArgs> OnClosed;
    }
}
