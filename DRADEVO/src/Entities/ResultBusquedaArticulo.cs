using DRADEVO.Base;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Only Referencia and Descripcion raise PropertyChanged, and they raise it on every set, even
    /// when the value is unchanged.
    /// </summary>
    public class ResultBusquedaArticulo : Entidad
    {
        private string referencia;

        private string descripcion;

        /// <summary>
        /// Determina el tipo de búsqueda realizada la cúal a encontrado o no un artículo
        /// </summary>
        public TipoBusquedaArticulo TipoBusqueda { get; set; }
        
        /// <summary>
        /// Es el texto que se ha introducido para buscar el artículo
        /// </summary>
        public string TextoABuscar { get; set; }

        public bool IsArticuloEncontrado { get; set; }
        
        /// <summary>
        /// Identificador del artículo encontrado
        /// </summary>
        public int IdArticulo { get; set; }

        public string Referencia
        {
            get { return referencia; }
            set 
            {
                referencia = value;
                this.SendPropertyChanged("Referencia");
            }
        }

        public string Descripcion
        {
            get { return descripcion; }
            set 
            {
                descripcion = value;
                this.SendPropertyChanged("Descripcion");
            }
        }

        /// <summary>
        /// other must not be null. Descripcion and Referencia are copied last, so their
        /// notifications arrive after all other fields are updated.
        /// </summary>
        public void Assign(ResultBusquedaArticulo other)
        {
            this.TextoABuscar = other.TextoABuscar;
            this.IsArticuloEncontrado = other.IsArticuloEncontrado;
            this.TipoBusqueda = other.TipoBusqueda;
            this.IdArticulo = other.IdArticulo;
            this.Descripcion = other.Descripcion;
            this.Referencia = other.Referencia;
        }

        /// <summary>
        /// Strings are reset to empty rather than null. TipoBusqueda keeps its previous value.
        /// </summary>
        public void Clear()
        {
            this.TextoABuscar = "";
            this.IsArticuloEncontrado = false;
            this.IdArticulo = 0;
            this.Descripcion = "";
            this.Referencia = "";
        }
    }
}
