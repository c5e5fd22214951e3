/*
 * Describes the devices region, with an initializer and a close event.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionDispositivos
    {
        void Initialize();

        event EventHandler OnClosed;
    }
}
