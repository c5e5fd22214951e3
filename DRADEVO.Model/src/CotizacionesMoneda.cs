/*
 * Wraps the exchange-rate history of one currency, quoted against a main currency, as a bindable
 * source. The constructor copies the incoming list into a GenericVirtualSource and stamps both
 * currencies' initials on every rate. It then makes only the last rate editable and selects it as
 * Current. The Moneda and SourceCotizaciones setters raise a change notification only when the
 * value actually changes.
 */
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class CotizacionesMoneda : NotifyPropertyClass
    {
        public CotizacionesMoneda(Moneda monedaPrincipal, Moneda moneda, List<Cotizacion> cotizaciones) 
        {
            this.monedaPrincipal = monedaPrincipal;
            this.Moneda = moneda;
            this.SourceCotizaciones = new GenericVirtualSource<Cotizacion>();
            // The source gets its own copy of the list, but the Cotizacion objects themselves are
            // shared. The loop below therefore changes the same instances the source exposes, and
            // the caller's list keeps seeing those changes too.
            this.SourceCotizaciones.SetValues(new List<Cotizacion>(cotizaciones));

            for (int i = 0; i < cotizaciones.Count; i++)
            {
                Cotizacion cotizacion = cotizaciones[i];
                cotizacion.InicialesMonedaReferencia = monedaPrincipal.Iniciales;
                cotizacion.InicialesMonedaCotizacion = moneda.Iniciales;
                // Only the last element becomes editable and Current; with three rates, index 2 is
                // editable and indexes 0 and 1 are not. With an empty list the loop never runs and
                // Current is left unset.
                if (i == cotizaciones.Count - 1)
                {
                    cotizacion.IsEditable = true;
                    this.SourceCotizaciones.Current = cotizacion;
                }
                else
                {
                    cotizacion.IsEditable = false;
                }
            }

        }

        #region Properties

        private Moneda moneda;
        public Moneda Moneda
        {
            get { return moneda; }
            set
            {
                if (moneda != value)
                {
                    this.moneda = value;
                    SendPropertyChanged("Moneda");
                }
            }
        }

        /// <summary>
        /// Stored without a property, so it raises no change notification; the constructor reads
        /// its initials for each rate.
        /// </summary>
        private Moneda monedaPrincipal;

        private GenericVirtualSource<Cotizacion> sourceCotizaciones;
        public GenericVirtualSource<Cotizacion> SourceCotizaciones
        {
            get { return sourceCotizaciones; }
            set
            {
                if (sourceCotizaciones != value)
                {
                    sourceCotizaciones = value;
                    SendPropertyChanged("SourceCotizaciones");
                }
            }
        }

        #endregion
    }
}
