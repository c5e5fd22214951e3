using System.Windows.Media.Imaging;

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

        private BitmapImage bitmapImage;
        /// <summary>
        /// Imagen ya decodificada para mostrarla; la asigna quien carga los usuarios.
        /// </summary>
        public BitmapImage BitmapImage
        {
            get { return bitmapImage; }
            set
            {
                if (bitmapImage != value)
                {
                    bitmapImage = value;
                    SendPropertyChanged("BitmapImage");
                }
            }
        }
    }
}
