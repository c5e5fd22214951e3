/*
 * Currency entity that tracks edits and formats amounts. Setters store a value only when it
 * differs, then raise a property-changed notification, and most of them also set IsModified.
 * GetMascara builds a .NET custom numeric format string from the decimal count and the currency
 * initials, and FormatearImporte applies that mask to an amount. IsEmpty treats a currency with no
 * description and no nonzero piece amounts as blank.
 */
using System;
using DRADEVO.Base;
using System.Collections.ObjectModel;

namespace DRADEVO.Entities
{
    public class Moneda : Entidad, IFormatMoneda
    {
        #region - Properties set/get -
        public int IdMoneda
        {
            get;
            set;
        }
        string descripcion;
        public string Descripcion
        {
            get { return descripcion; }
            set
            {
                // Comparing first means reassigning the same value neither marks the entity
                // modified nor raises a change event.
                if (descripcion != value)
                {
                    descripcion = value;
                    IsModified = true;
                    SendPropertyChanged("Descripcion");
                }
            }
        }
        int decimales;
        public int Decimales
        {
            get { return decimales; }
            set 
            {
                if (decimales != value)
                {
                    decimales = value;
                    IsModified = true;
                    SendPropertyChanged("Decimales");
                }
            }
        }
        string iniciales;
        public string Iniciales
        {
            get { return iniciales; }
            set
            {
                if (iniciales != value)
                {
                    iniciales = value;
                    IsModified = true;
                    SendPropertyChanged("Iniciales");
                }
            }
        }
        bool mostrarInicialesDelante;
        public bool MostrarInicialesDelante
        {
            get { return mostrarInicialesDelante; }
            set
            {
                if (mostrarInicialesDelante != value)
                {
                    mostrarInicialesDelante = value;
                    IsModified = true;
                    SendPropertyChanged("MostrarInicialesDelante");
                }
            }
        }
        byte[] imagen;
        public byte[] Imagen
        {
            get { return imagen; }
            // Unlike the other setters there is no equality check, so every assignment, even of
            // the same array, sets IsModified and notifies.
            set
            {
                imagen = value;
                IsModified = true;
                SendPropertyChanged("Imagen");
            }
        }
        bool isMonedaPrincipal;
        public bool IsMonedaPrincipal
        {
            get { return isMonedaPrincipal; }
            set
            {
                // This flag notifies bindings but leaves IsModified untouched, as do IsVisible,
                // IsEnabled, IsSelectedInLibrary and CotizacionDefecto.
                if (isMonedaPrincipal != value)
                {
                    isMonedaPrincipal = value;
                    SendPropertyChanged("IsMonedaPrincipal");
                }
            }
        }
        bool isVisible=true;
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    SendPropertyChanged("IsVisible");
                }
            }
        } 
        bool isEnabled = true;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    SendPropertyChanged("IsEnabled");
                }
            }
        }
        bool isSelectedInLibrary;
        public bool IsSelectedInLibrary
        {
            get { return isSelectedInLibrary; }
            set
            {
                if (isSelectedInLibrary != value)
                {
                    isSelectedInLibrary = value;
                    SendPropertyChanged("IsSelectedInLibrary");
                }
            }
        }
        /// <summary>
        /// Plain auto-properties, so changes here raise no notification and do not set IsModified.
        /// </summary>
        public bool MultiplicarCotizacion
        {
            get;
            set;
        }
        public bool UsarCotizacionDefecto
        {
            get;
            set;
        }

        bool isDescatalogada;
        public bool IsDescatalogada
        {
            get { return isDescatalogada; }
            set
            {
                if (isDescatalogada != value)
                {
                    isDescatalogada = value;
                    IsModified = true;
                    SendPropertyChanged("IsDescatalogada");
                }
            }
        }
        decimal cotizacionDefecto;
        public decimal CotizacionDefecto
        {
            get { return cotizacionDefecto; }
            set
            {
                if (cotizacionDefecto != value)
                {
                    cotizacionDefecto = value;
                    SendPropertyChanged("CotizacionDefecto");
                }
            }
        }

        ObservableCollection<PiezaMoneda> piezas;
        public ObservableCollection<PiezaMoneda> Piezas
        {
            get { return piezas; }
            set
            {
                // This is a reference comparison: assigning a different collection counts as a
                // change even if its items match, and edits inside the collection raise nothing
                // here.
                if (this.piezas != value)
                {
                    this.piezas = value;
                    SendPropertyChanged("Piezas");
                }
            }
        }
        
        #endregion

        #region - Functions -

        /// <summary>
        /// True only when Descripcion is null or empty and no piece has a nonzero Importe; a null
        /// or empty Piezas list counts as empty. Any description at all makes it false.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (String.IsNullOrEmpty(this.Descripcion))
                {
                    if (Piezas != null && Piezas.Count > 0)
                    {
                        foreach (PiezaMoneda pieza in Piezas)
                        {
                            if (pieza.Importe != 0.0m)
                                return false;
                        }
                    }
                    return true;
                }
                else
                    return false;
            }
        }
        /// <summary>
        /// With separators, 2 decimals and trailing initials "EUR", the mask is "###,###,###,##0.00
        /// EUR". The "0" before the point keeps a leading zero for amounts under 1.
        /// </summary>
        public string GetMascara(bool mostrarSeparadorMiles, bool mostrarInicialesMoneda)
        {
            string mascara;

            //Los decimales se formatean añadiendo a la máscara tantos ceros como decimales tenga la moneda
            if(mostrarSeparadorMiles)
                mascara = "###,###,###,##0";
            else
                mascara = "#0";
            
            // With zero or negative Decimales there is no decimal point, so formatted amounts are
            // rounded to whole units.
            if (Decimales > 0)
            {
                mascara += ".";
                for (int i = 0; i < Decimales; i++)
                {
                    mascara += "0";
                }

            }

            // The initials are added only on request, with one space between them and the number.
            if (mostrarInicialesMoneda)
            {
                //Si está toggled el mostrarInicialesDelante
                //coloca las iniciales delante, si no detrás
                if (this.MostrarInicialesDelante)
                    mascara = Iniciales + " " + mascara;
                else
                    mascara = mascara + " " + Iniciales;
            }

            return mascara;
        }

        /// <summary>
        /// Unlike the other overload, this one never uses a thousands separator, always adds the
        /// initials and takes the decimal count from the argument rather than from Decimales. For
        /// example, 3 decimals with leading initials "USD" gives "USD #0.000". If Iniciales is
        /// null, concatenation treats it as empty, which leaves only the space next to the number.
        /// </summary>
        public string GetMascara(int decimales)
        {
            string mascara = "#0";
            //Los decimales se formatean añadiendo a la máscara tantos ceros como decimales tenga la moneda
            if (decimales > 0)
            {
                mascara += ".";
                for (int i = 0; i < decimales; i++)
                {
                    mascara += "0";
                }

            }

            //Si está toggled el mostrarInicialesDelante
            //coloca las iniciales delante, si no detrás
            if (this.MostrarInicialesDelante)
                mascara = Iniciales + " " + mascara;
            else
                mascara = mascara + " " + Iniciales;

            return mascara;
        }

        public string FormatearImporte(decimal importe, bool mostrarSeparadorMiles, bool mostrarInicialesMoneda)
        {
            // The mask is applied with the current culture, so the group and decimal symbols
            // follow it. For example, 1234.5m with 2 decimals and trailing "EUR" gives "1,234.50
            // EUR" in an English culture.
            return importe.ToString(GetMascara(mostrarSeparadorMiles, mostrarInicialesMoneda));
        }
        #endregion

    }
}
