/*
 * Describes the backup region, with its model, an initializer and a close event that carries
 * ClosedEventArgs.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionCopiaSeguridad
    {
        IModelCopiaSeguridad Model { get; }

        void Inicializar();

        event EventHandler<ClosedEventArgs> OnClosed;
    }
}
