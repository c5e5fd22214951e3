/*
 * An entity that holds a product image as raw bytes and exposes it as a WPF BitmapImage, built on
 * first read and cached until the bytes change.
 */
using DRADEVO.Base;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Threading;

namespace DRADEVO.Entities
{
    public class ArticuloImagen : Entidad
    {
        /// <summary>
        /// Starts true so that the first read of BitmapImage decodes the bytes.
        /// </summary>
        private bool seDebeRegenerarBitmapImage = true;

        public int IdArticulo { get; set; }

        private byte[] imagen;
        public byte[] Imagen
        {
            get
            {
                return imagen;
            }
            set
            {
                // Arrays are compared by reference, so assigning a different array with equal
                // content still marks the entity modified and rebuilds the bitmap.
                if (imagen != value)
                {
                    imagen = value;
                    seDebeRegenerarBitmapImage = true;
                    IsModified = true;
                    SendPropertyChanged("BitmapImage");
                    SendPropertyChanged("Imagen"); 
                }
            }
        }

        Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        BitmapImage bitmapImage;
        public BitmapImage BitmapImage
        {
            get
            {


                if (seDebeRegenerarBitmapImage)
                {
                    if (imagen != null)
                    {
                        var newBitmapImage = new BitmapImage();
                        MemoryStream ms = new MemoryStream(imagen);
                        ms.Seek(0, SeekOrigin.Begin);
                        newBitmapImage.BeginInit();                        
                        newBitmapImage.StreamSource = ms;
                        newBitmapImage.EndInit();
                        // Freezing makes the bitmap read-only, so it can be used from threads
                        // other than the one that created it.
                        newBitmapImage.Freeze();
                        bitmapImage = newBitmapImage;                        
                    }
                    else
                    {
                        bitmapImage = null;
                    }
                    seDebeRegenerarBitmapImage = false;
                }
                return bitmapImage;                
            }
        }

        public void AsignarImagenFromFichero(string filePath)
        {

            // An image loaded from a file is reduced to a 150 by 130 size and stored as PNG bytes
            // through the Imagen setter, which raises the change notifications.
            Size size = new Size(150, 130);
            Imagen = HelperImagen.ReducirImagen(filePath, size, TipoImagen.png);
        }
    }
}
