/*
 * Per-day sales summary with a date, four counters and five selection flags used by bindings. Each
 * flag setter ignores an assignment of the same value and otherwise raises a change notification
 * with the property's name. The date and counters are plain auto-properties that never notify, so
 * a binding only sees the value present when it reads the property.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class ResumenVentaDia : Entidad
    {
        #region Atributos y Propiedades
        public DateTime Fecha { get; set; }
        public int TiquetsCount { get; set; }
        public int VentasCount { get; set; }
        public int AutoServicioCount { get; set; }
        public int EnvasadoCount { get; set; }

        private bool isSelected;
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.SendPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Raises IsSelected without touching the field, so bindings re-read it even when the value
        /// has not changed, a case the setter's equality check would otherwise silence.
        /// </summary>
        public void RefreshIsSelected()
        {
            SendPropertyChanged("IsSelected");
        }

        /// <summary>
        /// The four per-category flags are independent of IsSelected and of each other; nothing in
        /// this class keeps them in step.
        /// </summary>
        private bool isTiquetSelected;
        public bool IsTiquetSelected
        {
            get { return this.isTiquetSelected; }
            set
            {
                if (this.isTiquetSelected != value)
                {
                    this.isTiquetSelected = value;
                    this.SendPropertyChanged("IsTiquetSelected");
                }
            }
        }

        private bool isVentaSelected;
        public bool IsVentaSelected
        {
            get { return this.isVentaSelected; }
            set
            {
                if (this.isVentaSelected != value)
                {
                    this.isVentaSelected = value;
                    this.SendPropertyChanged("IsVentaSelected");
                }
            }
        }

        private bool isEnvasadoSelected;
        public bool IsEnvasadoSelected
        {
            get { return this.isEnvasadoSelected; }
            set
            {
                if (this.isEnvasadoSelected != value)
                {
                    this.isEnvasadoSelected = value;
                    this.SendPropertyChanged("IsEnvasadoSelected");
                }
            }
        }

        private bool isAutoServicioSelected;
        public bool IsAutoServicioSelected
        {
            get { return this.isAutoServicioSelected; }
            set
            {
                if (this.isAutoServicioSelected != value)
                {
                    this.isAutoServicioSelected = value;
                    this.SendPropertyChanged("IsAutoServicioSelected");
                }
            }
        }

        #endregion
    }
}
