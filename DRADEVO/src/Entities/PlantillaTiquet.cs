/*
 * Ticket template entity: a description, a list of elements and a list for removed elements, with
 * both lists created empty by the constructor. GetNuevaPosicion and ExisteTipoElemento each scan
 * Elementos and treat a null list like an empty one.
 */
using System.Collections.Generic;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class PlantillaTiquet : Entidad
    {
        #region Miembros de la entidad

        private string descripcion;

        private IList<ElementoTiquet> elementos;
        private IList<ElementoTiquet> elementosBorrados;

        #endregion Miembros de la entidad

        #region Constructor

        public PlantillaTiquet()
        {
            elementos = new List<ElementoTiquet>();
            elementosBorrados = new List<ElementoTiquet>();
        }

        #endregion Constructor

        #region Propiedades de la entidad

        public int IdPlantillaTiquet { get; set; }

        public string Descripcion
        {
            get { return descripcion; }
            set { if (descripcion != value) { descripcion = value; IsModified = true; SendPropertyChanged("Descripcion"); } }
        }

        public IList<ElementoTiquet> Elementos
        {
            get { return elementos; }
            // Replaces the list without a change notice or IsModified, and accepts null.
            set { elementos = value; }
        }

        public IList<ElementoTiquet> ElementosBorrados
        {
            // There is no setter: callers change the list itself, which the constructor always
            // creates.
            get { return elementosBorrados; }
        }

        #endregion Propiedades de la entidad

        #region Métodos públicos

        /// <summary>
        /// Returns one above the highest Posicion, not the count: positions 1, 4 and 2 give 5. An
        /// empty list gives 0, and if every position is below 0 the result is 1.
        /// </summary>
        public int GetNuevaPosicion()
        {
            int ret = 0;
            if ((Elementos != null) && (Elementos.Count > 0))
            {
                foreach (ElementoTiquet elemento in Elementos)
                {
                    if (elemento.Posicion > ret)
                        ret = elemento.Posicion;
                }
                return (ret + 1);
            }
            else
                return ret;
        }

        /// <summary>
        /// Stops at the first element whose TipoElemento matches the argument.
        /// </summary>
        public bool ExisteTipoElemento(short tipoElemento)
        {
            bool ret = false;
            if ((Elementos != null) && (Elementos.Count > 0))
            {
                foreach (ElementoTiquet elemento in Elementos)
                {
                    if (elemento.TipoElemento == tipoElemento)
                    {
                        ret = true;
                        break;
                    }
                }
            }
            return ret;
        }

        #endregion Métodos públicos
    }
}
