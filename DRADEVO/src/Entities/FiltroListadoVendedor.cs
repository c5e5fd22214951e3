/*
 * Filter on Nombre with a fresh Guid per instance. It is empty when Nombre is null or empty.
 */
using DRADEVO.Base;
using System;

namespace DRADEVO.Entities
{
    public class FiltroListadoVendedor: IFiltro
    {
        #region Constructor

        public FiltroListadoVendedor(): base()
        {
            this.Id = Guid.NewGuid();
        }

        #endregion

        #region IFiltro Members

        public Guid Id { get; private set; }
        
        #endregion

        #region Miembros

        public string Nombre { get; set; }

        #endregion

        #region Propiedades

        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(this.Nombre);
            }
        }

        #endregion

        #region Funciones

        public bool AreEquals(FiltroListadoVendedor filtro)
        {
            bool areEqual = false;

            if (filtro != null)
            {
                // Only names are compared, with plain ==, so a null name and an empty one are not
                // equal even though both make IsEmpty true.
                areEqual = (filtro.Nombre == this.Nombre);
            }

            return areEqual;
        }

        #endregion
    }
}
