/*
 * Carries a number picked on an entry control, with flags for percentage, cancellation and an
 * empty value. The first constructor takes the cancel flag and leaves Id at 0. The second takes an
 * Id and always sets Cancelado false.
 */
using System;

namespace DRADEVO.Controls
{
    public class NumeroSeleccionadoEventArgs : EventArgs
    {
        public NumeroSeleccionadoEventArgs(double value, bool valueIsPorcentaje, bool cancelado, bool isEmptyValue)
        {
            Value = value;
            Cancelado = cancelado;
            ValueIsPorcentaje = valueIsPorcentaje;
            this.IsEmptyValue = isEmptyValue;
        }

        public NumeroSeleccionadoEventArgs(int id, double value, bool valueIsPorcentaje, bool isEmptyValue)
        {
            Id = id;
            Value = value;
            Cancelado = false;
            ValueIsPorcentaje = valueIsPorcentaje;
            this.IsEmptyValue = isEmptyValue;
        }

        public int Id { get; private set; }
        public Double Value { get; private set; }
        public bool ValueIsPorcentaje { get; private set; }
        public bool Cancelado { get; private set; }
        public bool IsEmptyValue { get; private set; }
    }
}
