/*
 * Bindable entity holding four integer counters. Each setter stores the value and then raises a
 * change notification under the property's own name.
 */
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class NumeracionDocumentos : Entidad
    {
        private int numeroFactura;

        public int NumeroFactura
        {
            get { return numeroFactura; }
            // These setters notify on every assignment, even when the value is unchanged, unlike
            // entities that compare before notifying. The name strings must match the property
            // names for bindings to update.
            set 
            { 
                numeroFactura = value;
                SendPropertyChanged("NumeroFactura");
            }
        }

        private int numeroTiquet;

        public int NumeroTiquet
        {
            get { return numeroTiquet; }
            set 
            { 
                numeroTiquet = value;
                SendPropertyChanged("NumeroTiquet");
            }
        }

        private int numeroEnvasado;

        public int NumeroEnvasado
        {
            get { return numeroEnvasado; }
            set 
            {
                numeroEnvasado = value;
                SendPropertyChanged("NumeroEnvasado");
            }
        }

        private int numeroAutoServicio;

        public int NumeroAutoServicio
        {
            get { return numeroAutoServicio; }
            set 
            {
                numeroAutoServicio = value;
                SendPropertyChanged("NumeroAutoServicio");
            }
        }
    }
}
