/*
 * Stock entry for an article that can be bound and selected. Each setter stores the value and
 * notifies only when it changes. Changing Unidades, UltimoAcumulado or IsPorPeso also notifies the
 * computed label that depends on it, so bound text refreshes. IsPorPeso switches those labels
 * between three decimals with kg and whole numbers with U.
 */
using DRADEVO.Base;
using System;

namespace DRADEVO.Entities
{
    public class Stock : Entidad, ISeleccionable
    {
        #region Miembros

        private int idArticulo;
        private decimal unidades;
        /// <summary>
        /// Zero is the value for which LabelUltimoAcumulado shows nothing.
        /// </summary>
        private decimal ultimoAcumulado = 0.0M;
        private string descripcionArticulo;
        private string descripcionFamilia;
        private string codigoArticulo;
        private bool isPorPeso;
        private bool isSelected;

        #endregion

        #region Propiedades

        public int IdArticulo
        {
            get { return idArticulo; }
            set
            {
                if (idArticulo != value)
                {
                    this.idArticulo = value;
                    this.SendPropertyChanged("IdArticulo");
                }
            }
        }

        public string CodigoArticulo
        {
            get { return codigoArticulo; }
            set
            {
                if (codigoArticulo != value)
                {
                    this.codigoArticulo = value;
                    this.SendPropertyChanged("CodigoArticulo");
                }
            }
        }

        public string DescripcionArticulo
        {
            get { return descripcionArticulo; }
            set
            {
                if (descripcionArticulo != value)
                {
                    this.descripcionArticulo = value;
                    this.SendPropertyChanged("DescripcionArticulo");
                }
            }
        }

        public string DescripcionFamilia
        {
            get { return descripcionFamilia; }
            set
            {
                if (descripcionFamilia != value)
                {
                    this.descripcionFamilia = value;
                    this.SendPropertyChanged("DescripcionFamilia");
                }
            }
        }

        public decimal Unidades
        {
            get { return unidades; }
            set
            {
                if (unidades != value)
                {
                    this.unidades = value;
                    // Unidades is the only property here that marks the entity as modified.
                    this.IsModified = true;
                    // LabelUnidades is computed from Unidades, so it has to be notified here, or
                    // bound text would keep showing the old amount.
                    this.SendPropertyChanged("LabelUnidades");
                    this.SendPropertyChanged("Unidades");
                }
            }
        }

        public decimal UltimoAcumulado
        {
            get { return ultimoAcumulado; }
            set
            {
                if (ultimoAcumulado != value)
                {
                    this.ultimoAcumulado = value;
                    // The signed label is computed from this value, so it is notified as well.
                    this.SendPropertyChanged("LabelUltimoAcumulado");
                    this.SendPropertyChanged("UltimoAcumulado");
                }
            }
        }

        public bool IsPorPeso
        {
            get { return isPorPeso; }
            set
            {
                if (isPorPeso != value)
                {
                    this.isPorPeso = value;
                    // The unit format of LabelUnidades depends on this flag.
                    this.SendPropertyChanged("LabelUnidades");
                    this.SendPropertyChanged("IsPorPeso");
                }
            }
        }

        //Etiqueta para mostrar unidades con o sin decimales
        public string LabelUnidades
        {
            get
            {
                if (this.isPorPeso)
                {
                    // For example, 1.5 shows as "1.500 kg", with the decimal separator taken from
                    // the current culture.
                    return this.Unidades.ToString("0.000") + " kg";
                }
                else
                {
                    // The "0" format rounds to a whole number. For example, 2.6 shows as "3 U".
                    return this.Unidades.ToString("0") + " U";
                }
            }
        }

        //Etiqueta para mostrar el último turno/arqueo con o sin decimales
        public string LabelUltimoAcumulado
        {
            get
            {
                string label = "";
                // Zero gives an empty label. Positive values get an explicit plus, and negatives
                // keep their minus. For example, 0.25 by weight gives "+0.250 kg" and -2 by units
                // gives "-2 U".
                if (UltimoAcumulado != 0.0M)
                {
                    if (UltimoAcumulado > 0)
                        label = "+";
                    if (this.isPorPeso)
                        label = label + this.UltimoAcumulado.ToString("0.000") + " kg";
                    else
                        label = label + this.UltimoAcumulado.ToString("0") + " U";
                }
                return label;
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    this.isSelected = value;
                    // SelectedChanged fires before PropertyChanged, and the new value is already
                    // stored when it does.
                    this.SendSelectedChanged(value);
                    this.SendPropertyChanged("IsSelected");
                }
            }
        }


        /// <summary>
        /// Raised only when IsSelected actually changes, carrying the new value.
        /// </summary>
        public event EventHandler<SelectedChangedEventArgs> SelectedChanged;
        void SendSelectedChanged(bool isSelected)
        {
            if (SelectedChanged != null)
                SelectedChanged(this, new SelectedChangedEventArgs(isSelected));
        }

        #endregion

    }
}
