/*
 * Holds an exchange rate for a currency and lets it be edited from either direction. Factor is the
 * stored rate. FactorEdicion shows it as-is or inverted, depending on a flag that
 * CambiarMonedaReferencia toggles while swapping the two currency labels. Changing Factor marks
 * the entity modified and refreshes every property derived from it.
 */
namespace DRADEVO.Entities
{
    using System;
    using DRADEVO.Base;

    public class Cotizacion : Entidad
    {
        public int IdCotizacion { get; set; }
        public int IdMoneda { get; set; }
        public DateTime Fecha { get; set; }

        private decimal factor;
        public decimal Factor
        {
            get
            {
                return factor;
            }
            set
            {
                if (factor != value)
                {
                    factor = value;
                    IsModified = true;
                    // LabelFactor and FactorEdicion are computed from factor, so bindings to them
                    // need their own notifications.
                    SendPropertyChanged("LabelFactor");
                    SendPropertyChanged("FactorEdicion");
                    SendPropertyChanged("Factor");
                }
            }
        }

        private bool isEdicionInvertida;
        /// <summary>
        /// When inverted, Factor 0.8 shows as 1.25, and typing 1.25 stores 0.8. Zero maps to zero
        /// in both directions instead of dividing by zero. Decimal division rounds at 28 digits, so
        /// values such as 3 may not round-trip exactly.
        /// </summary>
        public decimal FactorEdicion
        {
            get
            {
                decimal factorEdicion = 0.0m;
                if (isEdicionInvertida)
                {
                    if (Factor != 0.0m)
                    {
                        factorEdicion = 1 / Factor;
                    }
                }
                else
                {
                    factorEdicion = Factor;
                }
                return factorEdicion;
            }
            set
            {
                if (isEdicionInvertida)
                {
                    Factor = value != 0.0m ? 1 / value : 0.0m;
                }
                else
                {
                    Factor = value;
                }
            }
        }

        public string LabelFactor
        {
            get
            {
                // An unset rate displays as 1.000000. Six decimals are always shown, e.g. 0.8
                // becomes "0.800000". The label uses the stored rate, never the inverted one.
                decimal factorAux = factor == 0.0m ? 1.00m : factor;
                string textoCotizacion = factorAux.ToString("############0.000000");
                return textoCotizacion;
            }
        }

        private bool isEditable;
        public bool IsEditable
        {
            get
            {
                return isEditable;
            }
            set
            {
                if (isEditable != value)
                {
                    isEditable = value;
                    SendPropertyChanged("IsEditable");
                }
            }
        }


        private string inicialesMonedaReferencia;
        public string InicialesMonedaReferencia
        {
            get
            {
                return inicialesMonedaReferencia;
            }
            set
            {
                if (inicialesMonedaReferencia != value)
                {
                    inicialesMonedaReferencia = value;
                    SendPropertyChanged("InicialesMonedaReferencia");
                }
            }
        }

        private string inicialesMonedaCotizacion;
        public string InicialesMonedaCotizacion
        {
            get
            {
                return inicialesMonedaCotizacion;
            }
            set
            {
                if (inicialesMonedaCotizacion != value)
                {
                    inicialesMonedaCotizacion = value;
                    SendPropertyChanged("InicialesMonedaCotizacion");
                }
            }
        }

        /// <summary>
        /// Only the view direction changes and Factor is untouched, so IsModified is not set.
        /// </summary>
        public void CambiarMonedaReferencia()
        {
            isEdicionInvertida = !isEdicionInvertida;
            string otherMoneda = inicialesMonedaReferencia;
            InicialesMonedaReferencia = InicialesMonedaCotizacion;
            InicialesMonedaCotizacion = otherMoneda;
            SendPropertyChanged("FactorEdicion");
        }
    }
}
