/*
 * Describes the attendance region, with its model, an initializer and a close event.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.ControlPresencia
{
    public interface IRegionControlPresencia : IRegion
    {
        IModelControlPresencia Model { get; }

        void Inicializar();

        event EventHandler<EventArgs> OnClosed;
    }
}
