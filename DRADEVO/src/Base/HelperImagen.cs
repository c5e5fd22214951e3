using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DRADEVO.Base
{
    /// <summary>
    /// Carga, reducción, recorte y codificación de imágenes. Las imágenes que devuelve están
    /// congeladas, así que se pueden crear en un hilo y usar en otro.
    /// </summary>
    public static class HelperImagen
    {
        /// <summary>
        /// Carga la imagen del fichero y la reduce, si hace falta, para que quepa en size
        /// manteniendo su proporción. Devuelve los bytes codificados en el formato pedido.
        /// </summary>
        public static byte[] ReducirImagen(string path, Size size, TipoImagen tipo)
        {
            BitmapSource imagen = GetBitmapImageFromPath(path);
            if (imagen == null)
                return null;
            if (imagen.PixelWidth > size.Width || imagen.PixelHeight > size.Height)
            {
                Size reducida = CalcularProporcionImagenReducida(imagen.PixelWidth, imagen.PixelHeight, size);
                imagen = new TransformedBitmap(imagen, new ScaleTransform(reducida.Width / imagen.PixelWidth, reducida.Height / imagen.PixelHeight));
            }
            return GetBytes(imagen, tipo);
        }

        /// <summary>
        /// Tamaño que cabe en maxSize con la proporción de la imagen: 400x200 en 100x100 da 100x50.
        /// </summary>
        public static Size CalcularProporcionImagenReducida(int width, int height, Size maxSize)
        {
            if (width <= 0 || height <= 0)
                return new Size(0, 0);
            double escala = Math.Min(maxSize.Width / width, maxSize.Height / height);
            return new Size(width * escala, height * escala);
        }

        /// <summary>
        /// Null si el fichero no existe o no es una imagen.
        /// </summary>
        public static BitmapImage GetBitmapImageFromPath(string path)
        {
            try
            {
                return GetBitmapImageFromBytes(File.ReadAllBytes(path));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static byte[] GetBitmapBytesFromPath(string path)
        {
            return File.ReadAllBytes(path);
        }

        /// <summary>
        /// Null si no hay bytes.
        /// </summary>
        public static BitmapImage GetBitmapImageFromBytes(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return null;
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.StreamSource = new MemoryStream(bytes);
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            return bitmapImage;
        }

        public static byte[] GetBytesImagenFromPNG(BitmapSource imagen)
        {
            return GetBytes(imagen, TipoImagen.png);
        }

        /// <summary>
        /// Vuelve a codificar la imagen en el formato dado y la carga como BitmapImage.
        /// </summary>
        public static BitmapImage TransformToBitmapImage(BitmapSource imagen, TipoImagen tipo)
        {
            return GetBitmapImageFromBytes(GetBytes(imagen, tipo));
        }

        /// <summary>
        /// Miniatura que cabe en size, sin ampliar las imágenes pequeñas.
        /// </summary>
        public static BitmapImage CreatePreviewImage(BitmapImage imagen, Size size)
        {
            BitmapSource preview = imagen;
            if (imagen.PixelWidth > size.Width || imagen.PixelHeight > size.Height)
            {
                Size reducida = CalcularProporcionImagenReducida(imagen.PixelWidth, imagen.PixelHeight, size);
                preview = new TransformedBitmap(imagen, new ScaleTransform(reducida.Width / imagen.PixelWidth, reducida.Height / imagen.PixelHeight));
            }
            return TransformToBitmapImage(preview, TipoImagen.png);
        }

        public static BitmapSource CortarImagen(Rect rect, BitmapSource imagen)
        {
            CroppedBitmap cortada = new CroppedBitmap(imagen, new Int32Rect((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height));
            cortada.Freeze();
            return cortada;
        }

        /// <summary>
        /// Mide, coloca y dibuja el elemento con el tamaño dado.
        /// </summary>
        public static BitmapSource CreateImageFromVisual(UIElement visual, double width, double height)
        {
            visual.Measure(new Size(width, height));
            visual.Arrange(new Rect(0, 0, width, height));
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Ceiling(width), (int)Math.Ceiling(height), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }

        private static byte[] GetBytes(BitmapSource imagen, TipoImagen tipo)
        {
            BitmapEncoder encoder;
            switch (tipo)
            {
                case TipoImagen.jpg:
                    encoder = new JpegBitmapEncoder();
                    break;
                case TipoImagen.bmp:
                    encoder = new BmpBitmapEncoder();
                    break;
                default:
                    encoder = new PngBitmapEncoder();
                    break;
            }
            encoder.Frames.Add(BitmapFrame.Create(imagen));
            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);
                return ms.ToArray();
            }
        }
    }
}
