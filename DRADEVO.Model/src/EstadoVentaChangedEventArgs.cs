/*
 * Carries the new sale state and the sale type to handlers of the state-change delegate. Both
 * values are set once in the constructor and are read-only afterwards.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class EstadoVentaChangedEventArgs : EventArgs
    {
        public EstadoVentaChangedEventArgs(EstadoVenta estado, TipoVenta tipoVenta)
        {
            this.Estado = estado;
            this.TipoVenta = tipoVenta;
        }

        public DRADEVO.Entities.TipoVenta TipoVenta { get; private set; }


        public EstadoVenta Estado
        {
            get;
            private set;
        }
    }

    public delegate void EstadoVentaChangedEventHandler(object sender, EstadoVentaChangedEventArgs e);
}
