
namespace DRADEVO.Entities
{
    /// <summary>
    /// Imagen (bytes) de un usuario, en su propia tabla; se graba con el usuario.
    /// </summary>
    public class UsuarioImagen : DRADEVO.Base.Entidad
    {
        public int IdUsuario { get; set; }

        private byte[] imagen;
        public byte[] Imagen
        {
            get { return imagen; }
            set
            {
                if (imagen != value)
                {
                    imagen = value;
                    IsModified = true;
                    SendPropertyChanged("Imagen");
                }
            }
        }
    }
}
