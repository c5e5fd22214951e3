/*
 * Carries the payment method chosen in the search region to the subscribers of its selection
 * event.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    public class MedioPagoSeleccionadoEventArgs : EventArgs
    {
        public MedioPagoSeleccionadoEventArgs(MedioPago medioPago)
        {
            MedioPago = medioPago;
        }

        public MedioPago MedioPago { get; private set; }
    }
}
