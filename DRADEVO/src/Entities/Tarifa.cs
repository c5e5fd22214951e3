/*
 * Rate entity with an id and a description. Assigning a different Descripcion sets IsModified and
 * raises a change notification, while assigning an equal value does nothing.
 */
namespace DRADEVO.Entities
{
    public class Tarifa : Base.Entidad
    {
        private string descripcion;
        public int IdTarifa { get; set; }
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
