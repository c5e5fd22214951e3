
namespace DRADEVO.Entities
{
    /// <summary>
    /// Línea de descripción extendida de un artículo; NumLinea es su posición, desde 0.
    /// </summary>
    public class ArticuloDescripcion : DRADEVO.Base.Entidad
    {
        public int IdArticulo { get; set; }

        private short numLinea;
        public short NumLinea
        {
            get { return numLinea; }
            set
            {
                if (numLinea != value)
                {
                    numLinea = value;
                    IsModified = true;
                    SendPropertyChanged("NumLinea");
                }
            }
        }

        private string descripcion;
        public string Descripcion
        {
            get { return descripcion; }
            set
            {
                if (descripcion != value)
                {
                    descripcion = value;
                    IsModified = true;
                    SendPropertyChanged("Descripcion");
                }
            }
        }
    }
}
