/*
 * Describes the payment-method editing region, which is initialized with one payment method. It
 * exposes its model along with dispose and close members.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionEdicionMedioPago
    {
        IModelEdicionMedioPago ModelEdicionMedioPago { get; }

        void Initialize(MedioPago medioPago);
        void Dispose();

        event EventHandler<EventArgs> OnClosed;
    }
}
