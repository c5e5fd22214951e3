/*
 * Filter for the article listing that selects either one Seccion or one Familia, never both.
 * Assigning a non-null value to either property clears the other through its setter, so each
 * change raises PropertyChanged for both names. Clone builds a detached copy, and IsEmpty reports
 * when neither filter is set.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class FiltroListadoArticulos :NotifyPropertyClass , IFiltro
    {
        #region fields

        /// <summary>
        /// Holds at most one non-null value together with familia; the setters enforce this.
        /// </summary>
        private Seccion seccion;

        private Familia familia;

        #endregion

        #region Constructor

        public FiltroListadoArticulos()
        {
            // Every instance, clones included, gets a fresh Guid, so Id never matches between a
            // filter and its copy.
            this.Id = Guid.NewGuid();
        }

        #endregion

        #region Properties

        public Guid Id { get; private set; }

        public Seccion Seccion
        {
            get { return seccion; }
            set 
            {
                // Only a real change raises notifications, and this guard also stops the two
                // setters from calling each other endlessly.
                if (seccion != value)
                {
                    seccion = value;
                    // Clearing goes through the Familia setter, so "Familia" is raised before
                    // "Seccion"; setting null never clears the other property, so the call chain
                    // stops after one step.
                    if (seccion != null)
                        this.Familia = null;
                    this.SendPropertyChanged("Seccion");
                }
            }
        }

        public Familia Familia
        {
            get { return familia; }
            set 
            {
                if (familia != value)
                {
                    familia = value;
                    if (familia != null)
                        this.Seccion = null;
                    this.SendPropertyChanged("Familia");
                }
            }
        }

        /// <summary>
        /// Derived value with no change notification of its own; bound views refresh only through
        /// the Seccion or Familia notifications.
        /// </summary>
        public bool IsEmpty
        {
            get { return seccion == null && familia == null; }
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// Makes new Seccion and Familia objects and copies only IdSeccion with Nombre, or
        /// IdFamilia with Descripcion, so editing the copy never touches the original.
        /// </summary>
        public FiltroListadoArticulos Clone()
        {
            var clone = new FiltroListadoArticulos();
            // At most one of the two branches runs, so the order of the copies never triggers
            // cross-clearing.
            if (this.Seccion != null)
            {
                clone.Seccion = new Seccion();
                clone.Seccion.IdSeccion = this.Seccion.IdSeccion;
                clone.Seccion.Nombre = this.Seccion.Nombre;
            }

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
