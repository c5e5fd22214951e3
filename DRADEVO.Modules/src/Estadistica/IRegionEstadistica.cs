/*
 * The base contract for statistics regions: their controller, an initializer and a close event.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Modules.Estadistica
{
    public interface IRegionEstadistica
    {

        IControllerEstadistica Controller { get; }
        void Initialize();

        event EventHandler OnClosed;
    }
}
