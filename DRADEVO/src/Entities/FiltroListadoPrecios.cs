/*
 * Filter for the price listing: an optional Tarifa together with either a Seccion or a Familia.
 * Setting Seccion or Familia to a non-null value clears the other, as in the article filter, but
 * none of these setters raise PropertyChanged, so bindings do not see these changes. IsEmpty,
 * Clear and Clone work on all three settings.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class FiltroListadoPrecios :NotifyPropertyClass, IFiltro
    {
        #region fields
        /// <summary>
        /// At most one of seccion and familia is non-null at any time.
        /// </summary>
        private Seccion seccion;

        private Familia familia;

        #endregion

        #region Constructor

        /// <summary>
        /// A new Guid is generated per instance, including clones.
        /// </summary>
        public FiltroListadoPrecios()
        {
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
                if (seccion != value)
                {
                    seccion = value;
                    // Calls the Familia setter; with a null value that setter leaves Seccion
                    // alone, so the calls stop there.
                    if (value != null)
                        this.Familia = null;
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
                    // Mirrors the Seccion setter: only a non-null Familia clears the section.
                    if (value != null)
                        this.Seccion = null;
                } 
            }
        }

        /// <summary>
        /// Independent of Seccion and Familia: setting it never clears either one.
        /// </summary>
        public Tarifa Tarifa { get; set; }

        /// <summary>
        /// True only when all three settings are null; a filter with just a Tarifa is not empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return this.Tarifa == null && this.Seccion == null && this.Familia == null; }
        }

        #endregion

        #region metodos

        /// <summary>
        /// All three assignments are needed, because assigning null never clears the other
        /// property.
        /// </summary>
        public void Clear()
        {
            this.Seccion = null;
            this.Familia = null;
            this.Tarifa = null;
        }

        /// <summary>
        /// Makes new objects holding only the id and Descripcion of Familia, Seccion and Tarifa, so
        /// the copy shares no references with the original.
        /// </summary>
        public FiltroListadoPrecios Clone()
        {
            var clone = new FiltroListadoPrecios();
            if (this.Familia != null)
            {
                clone.Familia = new Familia();
                clone.Familia.IdFamilia = this.Familia.IdFamilia;
                clone.Familia.Descripcion = this.familia.Descripcion;
            }

            // When Familia was copied, Seccion is null, so this branch never clears the copied
            // Familia.
            if (this.Seccion != null)
            {
                clone.Seccion= new Seccion();
                clone.Seccion.IdSeccion = this.Seccion.IdSeccion;
                clone.Seccion.Descripcion = this.Seccion.Descripcion;
            }

            if (this.Tarifa != null)
            {
                clone.Tarifa = new Tarifa();
                clone.Tarifa.IdTarifa = this.Tarifa.IdTarifa;
                clone.Tarifa.Descripcion = this.Tarifa.Descripcion;
            }
            return clone;
        }

        #endregion
    }
}
