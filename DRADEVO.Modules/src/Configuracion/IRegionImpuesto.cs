/*
 * Describes the tax editing region, with its model, an initializer and a close event.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionImpuesto
    {
        IModelEdicionImpuesto Model { get; }

        void Inicializar();

        event EventHandler<EventArgs> OnClosed;
    }
}
