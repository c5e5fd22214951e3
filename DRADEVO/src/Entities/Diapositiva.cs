/*
 * Represents one presentation slide: stored image bytes, a position, drag offsets and how the
 * image is fitted to a target area of 1024x768 (4:3) or 1024x576 (16:9). ChangeImagen and
 * Restaurar load a file from disk, shrink it to the target area and reset the offsets and fit
 * mode. AjustarImagen either keeps a drag offset or crops the image to the visible region and
 * stores the result as new bytes. The pixel size of the stored image is cached and decoded again
 * only after Imagen changes. Setters also raise notifications for the computed properties that
 * depend on them.
 */
using System;
using System.Linq;
using System.IO;
using DRADEVO.Base;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Printing;
using System.Xml.Serialization;

namespace DRADEVO.Entities
{
    public class Diapositiva : DRADEVO.Base.Entidad, IPosicionable
    {
        private byte[] imagen;
        private int posicion;
        private double offsetImagenX;
        private double offsetImagenY;
        private string pathImagen;
        private TipoAjuste ajuste;
        private ProporcionPantalla proporcionPantalla;

        /// <summary>
        /// Cached pixel size of imagen. Null means it has not been read yet. GetPixelSize fills it,
        /// and the Imagen setter clears it.
        /// </summary>
        private Nullable<Size> pixelSize = null;  //Tamaño de la imagen original (en pixeles).
        /// <summary>
        /// Pixel size captured when Imagen was last set. IsSizeMultiplo uses this value, not the
        /// fitted display size.
        /// </summary>
        private Size currentSize = new Size(0, 0);  //Tamaño actual

        public enum TipoAjuste { Stretch, Vertical, Horizontal };

        public Diapositiva()
        {
            // A new slide is fitted by height by default: it takes the target height, and its
            // width follows the image's aspect ratio.
            TipoAjusteImagen = TipoAjuste.Vertical;
        }

        public System.Guid IdDiapositiva { get; set; }
        public System.Guid IdPresentacion { get; set; }

        public byte[] Imagen
        {
            get { return imagen; }
            set
            {
                if (imagen != value)
                {
                    imagen = value;
                    // The cache is cleared before GetPixelSize runs, otherwise the previous
                    // image's size would be returned and stored in currentSize.
                    pixelSize = null;
                    currentSize = GetPixelSize();
                    this.IsModified = true;
                    SendPropertyChanged("SizeDiapositiva");
                    SendPropertyChanged("Imagen");
                }
            }
        }

        public int Posicion
        {
            get { return posicion; }
            set
            {
                if (posicion != value)
                {
                    posicion = value;
                    this.IsModified = true;
                    SendPropertyChanged("LabelNumeroDiapositiva");
                    SendPropertyChanged("Posicion");
                }
            }
        }

        public TipoAjuste TipoAjusteImagen
        {
            get { return ajuste; }
            set
            {
                if (ajuste != value)
                {
                    ajuste = value;
                    this.IsModified = true;
                    SendPropertyChanged("SizeDiapositiva");
                    SendPropertyChanged("TipoAjusteImagen");
                }
            }
        }

        /// <summary>
        /// Display size of the image inside the target area, worked out from the image's
        /// height-to-width ratio. Example with a 16:9 target (1024x576) and a 2000x1000 image
        /// (ratio 0.5): Vertical gives 576 high by 1152 wide, Horizontal gives 1024 wide by 512
        /// high, and Stretch gives 1024x576. Vertical can exceed the target width, and Horizontal
        /// can exceed the target height.
        /// </summary>
        public Size SizeDiapositiva
        {
            get
            {
                //Obtenemos el tamaño original de la imagen
                Size rosizePresentacion = GetPixelSize();
                // With no image the pixel size is 0x0, so this ratio is 0/0, which is NaN, and the
                // Vertical and Horizontal cases produce NaN dimensions.
                double size_presentacion = (double)rosizePresentacion.Height / (double)rosizePresentacion.Width;

                //Obtenemos el tamaño del paginador (area imprimible)
                Size page = GetAjusteDiapositiva();

                switch (TipoAjusteImagen)
                {
                    case TipoAjuste.Stretch:
                        rosizePresentacion.Height = page.Height;
                        rosizePresentacion.Width = page.Width;
                        break;
                    case TipoAjuste.Vertical:
                        rosizePresentacion.Height = page.Height;
                        rosizePresentacion.Width = page.Height / size_presentacion;
                        break;
                    case TipoAjuste.Horizontal:
                        rosizePresentacion.Width = page.Width;
                        rosizePresentacion.Height = page.Width * size_presentacion;
                        break;
                }
                return rosizePresentacion;
            }
        }

        public double OffsetImagenX
        {
            get { return offsetImagenX; }
            set
            {
                if (offsetImagenX != value)
                {
                    offsetImagenX = value;
                    this.IsModified = true;
                    SendPropertyChanged("OffsetImagenX");
                }
            }
        }

        public double OffsetImagenY
        {
            get { return offsetImagenY; }
            set
            {
                if (offsetImagenY != value)
                {
                    offsetImagenY = value;
                    this.IsModified = true;
                    SendPropertyChanged("OffsetImagenY");
                }
            }
        }

        public string PathImagen
        {
            get { return pathImagen; }
            set
            {
                if (pathImagen != value)
                {
                    pathImagen = value;
                    this.IsModified = true;
                    // ExisteFicheroImagenOriginal depends on the path, so it is notified along
                    // with PathImagen.
                    SendPropertyChanged("ExisteFicheroImagenOriginal");
                    SendPropertyChanged("PathImagen");
                }
            }
        }

        public string LabelOriginalResolution
        {
            get
            {
                // Returns an empty string when the original file is missing, unreadable or has a
                // zero dimension. Otherwise it returns text such as "1920 x 1080", because the "#"
                // format drops a trailing ".0".
                string s = "";
                Size resolution = GetOriginalResolution();
                if (resolution.Width != 0 && resolution.Height != 0)
                {
                    string x;
                    string y;

                    x = resolution.Width.ToString("#########.#");
                    y = resolution.Height.ToString("#########.#");
                    s = string.Format("{0} x {1}", x, y);
                }
                return s;
            }
        }

        public string LabelNumeroDiapositiva
        {
            get
            {
                // The label counts from one, so position 0 shows as "1".
                return (posicion + 1).ToString();
            }
        }

        public bool ExisteFicheroImagenOriginal
        {
            get
            {
                bool result = false;
                if (!string.IsNullOrEmpty(pathImagen))
                {
                    // File.Exists returns false rather than throwing for a missing or invalid
                    // path.
                    result = System.IO.File.Exists(pathImagen);
                }
                return result;
            }
        }

        public ProporcionPantalla ProporcionPantalla
        {
            get { return proporcionPantalla; }
            set
            {
                if (proporcionPantalla != value)
                {
                    proporcionPantalla = value;
                    // This setter raises only its own notification. It leaves IsModified unchanged
                    // and does not notify SizeDiapositiva.
                    SendPropertyChanged("ProporcionPantalla");
                }
            }
        }

        /// <summary>
        /// Reloads the image from pathImagen, shrunk to the target area, and resets the offsets and
        /// the fit mode. If the file no longer exists, nothing changes. If shrinking fails, Imagen
        /// becomes null and the cached pixel size becomes 0x0.
        /// </summary>
        public void Restaurar()
        {
            if (System.IO.File.Exists(pathImagen))
            {
                try
                {
                    Size ajuste = GetAjusteDiapositiva();
                    Size maxSize = new Size(ajuste.Width, ajuste.Height);
                    Imagen = HelperImagen.ReducirImagen(pathImagen, maxSize, TipoImagen.png);
                }
                catch
                {
                    Imagen = null;
                }
                OffsetImagenX = 0;
                OffsetImagenY = 0;
                TipoAjusteImagen = TipoAjuste.Vertical;
            }
        }

        public void ChangeImagen(string pathImagen)
        {
            if (System.IO.File.Exists(pathImagen))
            {
                // The path is stored before loading, so it keeps the new value even when shrinking
                // fails and Imagen becomes null.
                this.PathImagen = pathImagen;
                try
                {
                    Size ajuste = GetAjusteDiapositiva();
                    Size maxSize = new Size(ajuste.Width, ajuste.Height);
                    Imagen = HelperImagen.ReducirImagen(this.pathImagen, maxSize, TipoImagen.png);
                }
                catch
                {
                    Imagen = null;
                }
                OffsetImagenX = 0;
                OffsetImagenY = 0;
                TipoAjusteImagen = TipoAjuste.Vertical;
                // The PathImagen setter does not raise LabelOriginalResolution, and it raises
                // nothing when the path is unchanged. These two notifications make the labels
                // refresh even when the same file is chosen again.
                SendPropertyChanged("LabelOriginalResolution");
                SendPropertyChanged("ExisteFicheroImagenOriginal");
            }
        }

        /// <summary>
        /// Decodes the bytes only when the cache is empty. Any decoding error caches 0x0, so no
        /// retry happens until Imagen is set to a different value.
        /// </summary>
        private Size GetPixelSize()
        {
            try
            {
                if(!pixelSize.HasValue)
                {
                    if (imagen != null)
                    {
                        BitmapImage bsTemp = HelperImagen.GetBitmapImageFromBytes(imagen);
                        pixelSize = new Size(bsTemp.PixelWidth, bsTemp.PixelHeight);
                    }
                    else
                    {
                        pixelSize = new Size(0, 0);
                    }
                }
            }
            catch
            {
                pixelSize = new Size(0, 0);
            }
            return pixelSize.Value;
        }

        /// <summary>
        /// Returns true when the stored image's proportions match the target area to within one
        /// pixel. Example for 4:3 (ratio 1024/768 ≈ 1.333): a 1200x900 image gives |900 × 1.333 −
        /// 1200| = 0, so true. A 1200x800 image gives about 133, so false. An image with a zero
        /// dimension returns false.
        /// </summary>
        public bool IsSizeMultiplo()
        {
            bool respuesta = false;
            if (currentSize.Height != 0 && currentSize.Width != 0)  
            {
                //Obtenemos el ancho y alto de ajuste en la instancia máquina
                Size ajuste = GetAjusteDiapositiva();
                //Relación Anch/Alt en instancia máquina
                double ratio_ventana = ajuste.Width / ajuste.Height;
                //Obtenemos el valor absoluto de la diferencia de relaciones entre la diapositiva y la instancia máquina
                double residuo = Math.Abs((currentSize.Height * ratio_ventana) - currentSize.Width);
                // el residuo tiene que ser < 1 porque si no aparecería en la imagen un margen blanco inferior o superior
                respuesta = (residuo < 1);
            }
            return respuesta;
        }

        /// <summary>
        /// Reads the original file from disk on every call, so it reports the file's resolution
        /// rather than that of the shrunk stored bytes. The default Size is 0x0 when the file is
        /// absent.
        /// </summary>
        private Size GetOriginalResolution()
        {
            Size result;
            result = new Size();

            if (this.ExisteFicheroImagenOriginal)
            {
                try
                {
                    byte[] bytesOriginal = HelperImagen.GetBitmapBytesFromPath(pathImagen);
                    BitmapImage bsTemp = HelperImagen.GetBitmapImageFromBytes(bytesOriginal);
                    result.Width = bsTemp.PixelWidth;
                    result.Height = bsTemp.PixelHeight;
                }
                catch
                {
                    result = new Size(0, 0);
                }
            }
            return result;
        }

        public Size GetAjusteDiapositiva()
        {
            Size result;
            result = new Size();
            // Any other ProporcionPantalla value returns 0x0, which makes the fitted sizes and
            // ratios derived from it zero or NaN.
            switch(this.ProporcionPantalla)
            {
                case ProporcionPantalla.Rectangular4x3:
                    result.Width = 1024;
                    result.Height = 768;
                    break;
                case ProporcionPantalla.Panoramica16x9:
                    result.Width = 1024;
                    result.Height = 576;
                    break;
            }
            return result;
        }

        /// <summary>
        /// If the fitted image lies within the target area, the drag offsets are simply stored.
        /// Otherwise the offsets are reset and the image is cropped. Each offset is converted from
        /// display units to source pixels by dividing by the display-to-pixel scale, then a region
        /// with the target's aspect ratio is cut from that point and stored as new PNG bytes. Any
        /// exception is caught and ignored, leaving whatever values were already set.
        /// </summary>
        public void AjustarImagen(double offsetX, double offsetY)
        {
            try
            {
                Size ajuste = GetAjusteDiapositiva();

                if (this.SizeDiapositiva.Width <= ajuste.Width && this.SizeDiapositiva.Height <= ajuste.Height)
                {
                    //Si la imagen es más pequeña que la instancia: aplicamos desplazamiento de imagen según el valor del arrastre del raton 
                    OffsetImagenX = offsetX;
                    OffsetImagenY = offsetY;
                }
                else
                {
                    //Caso imagen más grande que la instancia: Salvamos la imagen ajustada la ventana
                    OffsetImagenY = 0;
                    OffsetImagenX = 0;
                    // The current bytes are decoded before Imagen is replaced at the end of this
                    // branch.
                    BitmapImage b = HelperImagen.GetBitmapImageFromBytes(this.imagen);
                    Size orignalSize = this.GetPixelSize();

                    double proporcionWidth = this.SizeDiapositiva.Width / orignalSize.Width;
                    double proporciionHeight = this.SizeDiapositiva.Height / orignalSize.Height;

                    double min_ancho = Math.Min(ajuste.Width, this.SizeDiapositiva.Width);
                    double min_alto = Math.Min(ajuste.Height, this.SizeDiapositiva.Height);

                    //El punto de partida debe de estar desfasado debido al desplazamiento de la imagen
                    Point puntoPartida = new Point(Math.Abs(offsetX / proporcionWidth), Math.Abs(offsetY / proporciionHeight));

                    // wid holds the crop height in source pixels and he the crop width. Size takes
                    // width first, so he is passed first. Example: a 16:9 target with a 2000x1000
                    // image in Vertical fit displays at 1152x576, a scale of 0.576. Then wid = 576
                    // / 0.576 = 1000 and he = 1000 × 1024 / 576 ≈ 1777.8.
                    double wid = (min_alto / (proporciionHeight));
                    double he = wid * (ajuste.Width / ajuste.Height);

                    Size cut_size = new Size(he, wid);
                    BitmapSource bsCortada = HelperImagen.CortarImagen(new Rect(puntoPartida, cut_size), b);

                    BitmapImage newImage = HelperImagen.TransformToBitmapImage(bsCortada, Base.TipoImagen.png);
                    // Setting Imagen again clears the pixel size cache and marks the slide
                    // modified with the cropped image.
                    Imagen = HelperImagen.GetBytesImagenFromPNG(newImage);
                }
            }
            catch
            { }
        }
    }

}
