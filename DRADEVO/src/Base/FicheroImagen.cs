using System;
using System.Windows.Media.Imaging;
using DRADEVO.Recursos;
using System.Windows;

namespace DRADEVO.Base
{
    /// <summary>
    /// Fichero de imagen
    /// </summary>
    public class FicheroImagen : Fichero
    {
        #region Variables del Miembro

        BitmapImage imagen;
        bool isPreview;
        bool isLoadingPreview=false;
        #endregion

        #region Constructores

        /// <summary>
        /// Constructor a partir de nombre y directorio del fichero
        /// </summary>
        /// <param name="nombre">Nombre del fichero</param>
        /// <param name="directorio">Directorio del fichero</param>
        /// <param name="imagen">Imagen embebida en el fichero</param>
        public FicheroImagen(string nombre, string directorio, BitmapImage imagen)
            : base(nombre, directorio, TipoFichero.Imagen)
        {
            // Goes through the property so that PropertyChanged("Imagen") is raised even during
            // construction.
            Imagen = imagen;
        }

        /// <summary>
        /// Constructor a partir de un objeto FileInfo. Util si nos devuelve un explorador de ficheros de io
        /// </summary>
        /// <param name="fileInfo">Info de fichero aportada por un objeto IO</param>
        public FicheroImagen(System.IO.FileInfo fileInfo)
            : base(fileInfo, TipoFichero.Imagen)
        {
        }

        #endregion

        #region Propiedades Publicas
            

            /// <summary>        
            /// Dimensiones de la imagen
            /// </summary>
            public string DimensionesImagen
            {
                get 
                {
                    if (imagen != null)
                    {
                        // For example, "640 x 480". The result is empty while no image is set; the
                        // FileInfo constructor leaves it unset.
                        return imagen.PixelWidth.ToString() + " x " + imagen.PixelHeight.ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
            }

            /// <summary>
            /// Indica si se esta cargando la vista previa de la imagen
            /// </summary>
            public bool IsLoadingPreview
            {
                get { return isLoadingPreview; }
                set { 
                    isLoadingPreview = value; 
                    // Notifies on every set, even when the value does not change.
                    this.SendPropertyChanged("IsLoadingPreview"); 
                }
            }

            /// <summary>
            /// Array de bytes de la imagen
            /// </summary>
            public byte[] BytesImagen { get; set; }
            

            /// <summary>
            /// Indica si esta imagen es una vista previa
            /// </summary>
            public bool IsPreview
            {
                get { return isPreview; }
                // Unlike IsLoadingPreview and Imagen, this raises no PropertyChanged, so bound
                // views do not refresh when it changes.
                set { isPreview = value; }
            }

            /// <summary>
            /// Extension del fichero
            /// </summary>
            public string Extension
            {
                get 
                {
                    // Takes everything after the first dot. "foto.final.jpg" gives "final.jpg". A
                    // name with no dot gives the whole name, because IndexOf returns -1 and -1 + 1
                    // is 0.
                    return Nombre.Substring(Nombre.IndexOf('.') + 1);
                }                
            }

            public BitmapImage Imagen
            {
                get { return imagen; }
                set 
                { 
                    imagen = value;
                    this.SendPropertyChanged("Imagen");
                }
            }

            /// <summary>
            /// Tamanhyo de la vista previa
            /// </summary>
            public Size SizePreview { get; set; }

            public Guid IdThreadGeneracionPreview { get; set; }

        #endregion

        #region Metodos Publicos

            /// <summary>
            /// Indica si la extension pasada es de un tipo de fichero de imagen
            /// </summary>
            /// <param name="extension">Extemsion del fichero</param>
            /// <returns>Si la extension corresponde a un fichero de imagen</returns>
            public static bool IsExtensionImagen(string extension)
            {
                if (string.IsNullOrEmpty(extension))
                {
                    return false;
                }
                else
                {
                    string ext = extension;
                    //quitar el punto si fuera necesario
                    if (extension.StartsWith("."))
                    {
                        // Only one leading dot is removed, so ".jpg" becomes "jpg".
                        ext = extension.Substring(1, extension.Length - 1);
                    }

                    //hacer la comparación en mayusculas
                    ext = ext.ToUpper();

                    // Matching ignores case and an optional leading dot: ".png", "PNG" and "Png"
                    // all pass. Only these four spellings are accepted, so "JPEG" or "TIF" returns
                    // false.
                    switch (ext)
	                {
                        case "JPG":
                        case "BMP":
                        case "PNG":
                        case "GIF":                        
                            return true;
	                    
                        default:
                            return false;
	                }
                }
            }

        #endregion

    }
}
