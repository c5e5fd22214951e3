using System.IO;
using System.Windows.Media.Imaging;
using System.Windows;

namespace DRADEVO.Base
{
    /// <summary>
    /// Representa un fichero de windows.
    /// </summary>
    public class Fichero : NotifyPropertyClass
    {
        #region Campos privados

        /// <summary>
        /// Nombre del fichero.
        /// </summary>
        private string nombre;

        /// <summary>
        /// Directorio del fichero.
        /// </summary>
        private string directorio;

        /// <summary>
        /// Tipo del fichero.
        /// </summary>
        private TipoFichero tipo;

        #endregion

        /// <summary>
        /// Construye el fichero.
        /// </summary>
        /// <param name="nombre">Nombre del fichero.</param>
        /// <param name="directorio">Directorio del fichero.</param>
        /// <param name="tipo">Tipo del fichero.</param>
        public Fichero(string nombre, string directorio, TipoFichero tipo)
        {
            this.Nombre = nombre;
            this.Directorio = directorio;
            this.Tipo = tipo;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fileInfo">Información del fichero.</param>
        /// <param name="tipo">Tipo del fichero.</param>
        public Fichero(FileInfo fileInfo, TipoFichero tipo)
        {
            // Only this constructor sets FullName; the one that takes a name and directory leaves
            // it null.
            this.Nombre = fileInfo.Name;
            this.Directorio = fileInfo.DirectoryName;
            this.FullName = fileInfo.FullName;
            this.Tipo = tipo;
        }

        /// <summary>
        /// Obtiene el nombre del fichero.
        /// </summary>
        public string Nombre
        {
            get
            {
                return this.nombre;
            }
            set
            {
                // Nombre and Directorio always raise PropertyChanged, even when the value is the
                // same; Tipo raises it only on a real change.
                this.nombre = value;
                this.SendPropertyChanged("Nombre");
            }
        }

        /// <summary>
        /// Obtiene el directorio del fichero.
        /// </summary>
        public string Directorio
        {
            get
            {
                return this.directorio;
            }
            set
            {
                this.directorio = value;
                this.SendPropertyChanged("Directorio");
            }
        }

        /// <summary>
        /// Obtiene el tipo del fichero.
        /// </summary>
        public TipoFichero Tipo
        {
            get
            {
                return this.tipo;
            }
            set
            {
                if(this.tipo != value)
                {
                    this.tipo = value;
                    this.SendPropertyChanged("Tipo");
                }
            }
        }

        /// <summary>
        /// FullName del fichero.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Imágen asociada al fichero.
        /// </summary>
        public virtual BitmapImage Imagen
        {
            // Imagen depends only on Tipo, but Tipo's setter raises only "Tipo", so bindings on
            // Imagen are not told when the type changes.
            get 
            {
                BitmapImage imagen = null;

                // The icons are looked up by key in the application resources and cast to
                // BitmapImage; a type with no case here gets null.
                switch (this.Tipo)
                {
                    case TipoFichero.MisImagenes:
                        return (BitmapImage)Application.Current.Resources["Img_Fotos"];

                    case TipoFichero.Directorio:
                        return (BitmapImage)Application.Current.Resources["Img_Carpeta"];

                    case TipoFichero.DirectorioAnterior:
                        return (BitmapImage)Application.Current.Resources["Img_CarpetaAnterior"];

                    case TipoFichero.CDRom:
                        return (BitmapImage)Application.Current.Resources["Img_CD"];

                    case TipoFichero.Extraible:
                        return (BitmapImage)Application.Current.Resources["Img_Camara"];

                    case TipoFichero.DiscoFijo:
                    case TipoFichero.DiscoRed:
                        return (BitmapImage)Application.Current.Resources["Img_DiscoDuro"];
                }

                return imagen;
            }
        }

    }
}
