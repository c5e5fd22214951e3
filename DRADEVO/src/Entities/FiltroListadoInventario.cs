/*
 * Filter for the inventory listing that combines an optional Familia with a flag to show only
 * articles with positive stock. The two settings are independent, unlike the section/family
 * filters, and each setter raises PropertyChanged only when its value changes. Clone produces a
 * detached copy with a new Id.
 */
using System;

using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Entities
{
    public class FiltroListadoInventario : NotifyPropertyClass, IFiltro
    {
        #region Fields

        private Familia familia;
        private bool mostrarArticulosConStockPositivo;
        
        #endregion

        #region Constructor

        /// <summary>
        /// Each instance gets a new Guid, so a clone has a different Id.
        /// </summary>
        public FiltroListadoInventario()
        {
            this.Id = Guid.NewGuid();
        }
        #endregion

        #region Properties

        public Familia Familia
        {
            get { return familia; }
            set
            {
                // Uses != on Familia, so assigning the same instance raises nothing and setting
                // null is allowed.
                if (familia != value)
                {
                    familia = value;
                    this.SendPropertyChanged("Familia");
                }
            }
        }

        public bool MostrarArticulosConStockPositivo
        {
            get { return mostrarArticulosConStockPositivo; }
            set
            {
                // Skipping unchanged values avoids redundant notifications to bindings.
                if (this.mostrarArticulosConStockPositivo != value)
                {
                    this.mostrarArticulosConStockPositivo = value;
                    this.SendPropertyChanged("MostrarArticulosConStockPositivo");
                }
            }
        }

        public Guid Id
        {
            get;
            private set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The flag is copied by value, and Familia is rebuilt from IdFamilia and Descripcion only.
        /// </summary>
        public FiltroListadoInventario Clone()
        {
            var clone = new FiltroListadoInventario();
            clone.MostrarArticulosConStockPositivo = this.MostrarArticulosConStockPositivo;
            // A null Familia stays null in the clone.
            if (this.Familia != null)
            {
                clone.Familia = new Familia();
                clone.Familia.IdFamilia = this.Familia.IdFamilia;
                clone.Familia.Descripcion = this.Familia.Descripcion;
            }
            return clone;
        }

        #endregion

    }
}
