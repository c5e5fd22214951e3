/*
 * Describes the customer editing region, which is initialized with one customer. It exposes its
 * editing model and a close event.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionEdicionCliente
    {
        IModelEdicionCliente ModelEdicionCliente { get; }

        void Inicializar(Cliente cliente);

        event EventHandler<ClosedEventArgs> OnClosed;
    }
}
