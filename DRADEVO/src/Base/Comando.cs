using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DRADEVO.Base
{
    /// <summary>
    /// Menu option bound to the UI. Constructors assign fields directly, raising no notification;
    /// only NombreImagen and Imagen go through their setters there.
    /// </summary>
    public class Comando : NotifyPropertyClass, IComando
    {
        private int id;
        private string titulo;
        private string subTitulo;
        private BitmapImage imagen;
        private string nombreImagen;
        /// <summary>
        /// Commands start visible, enabled and selectable.
        /// </summary>
        private bool isVisible = true;
        private bool isEnabled = true;
        private bool porDefecto;
        private bool alineacionDerecha;
        private bool isSelected;
        private int selectionGroup;
        private Brush color;
        private double margin;
        private int position;
        private bool canSelectItem = true;

        /// <summary>
        /// Leaves NombreImagen, Imagen and all texts null.
        /// </summary>
        public Comando() { }
        /// <summary>
        /// Constructor que crea un comando vacío.
        /// </summary>
        /// <param name="id">El identificador del comando</param>
        public Comando(int id) : this(id, "", "", "", false) { }
        /// <summary>
        /// Constructor que crea un comando sin imagen.
        /// </summary>
        /// <param name="id">El identificador del comando</param>
        /// <param name="titulo">El título del comando</param>
        public Comando(int id, string titulo) : this(id, titulo, "", "", false) { }
        
        /// <summary>
        /// Constructor que crea un comando con imagen.
        /// </summary>
        /// <param name="id">El identificador del comando</param>
        /// <param name="titulo">El título del comando</param>
        /// <param name="imagen">La imagen del comando en formato BitmapImage</param>
        public Comando(int id, string titulo, BitmapImage imagen)
        {
            // This constructor never sets NombreImagen, so it stays null while Imagen holds the
            // given image.
            this.id = id;
            this.titulo = titulo;
            Imagen = imagen;
        }

        /// <summary>
        /// Constructor que crea un comando con imagen.
        /// </summary>
        /// <param name="id">El identificador del comando</param>
        /// <param name="titulo">El título del comando</param>
        /// <param name="imagePath">La ruta al archivo de la imagen del comando</param>
        public Comando(int id, string titulo, string imagePath) : this(id, titulo, "", imagePath, false) { }

        /// <summary>
        /// Constructor que crea un comando con imagen.
        /// </summary>
        /// <param name="id">El identificador del comando</param>
        /// <param name="titulo">El título del comando</param>
        /// <param name="imagePath">La ruta al archivo de la imagen del comando</param>
        /// <param name="alineacionDcha">Alineación a la derecha</param>
        public Comando(int id, string titulo, string imagePath, bool alineacionDcha) : this(id, titulo, "", imagePath, alineacionDcha) { }

        /// <summary>
        /// Constructor que crea un comando con imagen.
        /// </summary>
        /// <param name="id">El identificador del comando</param>
        /// <param name="titulo">El título del comando</param>
        /// <param name="subtitulo">El título secundario del comando</param>
        /// <param name="imagePath">La ruta al archivo de la imagen del comando</param>
        /// <param name="alineacionDcha">Alineación a la derecha</param>
        public Comando(int id, string titulo, string subtitulo, string imagePath, bool alineacionDcha)
        {
            this.id = id;
            this.titulo = titulo;
            this.subTitulo = subtitulo;
            // Goes through the setter so the image is looked up in application resources; the
            // shorter constructors pass "", which leaves Imagen null.
            NombreImagen = imagePath;
            this.alineacionDerecha = alineacionDcha;
        }

        /// <summary>
        /// Propiedad de lectura/escritura que recupera o establece el identificador del comando.
        /// </summary>
        public int Id
        {
            set
            {
                // Id notifies only on change, while Titulo, SubTitulo, Imagen and the flags notify
                // on every set.
                if (id != value)
                {
                    id = value;
                    SendPropertyChanged("Id");
                }
            }
            get { return id; }
        }

        /// <summary>
        /// Propiedad de lectura/escritura que recupera o establece el título del comando.
        /// </summary>
        public string Titulo
        {
            set
            {
                titulo = value;
                SendPropertyChanged("Titulo");
            }
            get
            {
                return titulo;
            } 
        }

        /// <summary>
        /// Propiedad de lectura/escritura que recupera o establece el título secundario del comando.
        /// </summary>
        public string SubTitulo
        {
            set
            {
                subTitulo = value;
                SendPropertyChanged("SubTitulo");
            }
            get
            {
                return subTitulo;
            }
        }

        /// <summary>
        /// Propiedad de lectura/escritura que recupera o establece la imagen del comando.
        /// </summary>
        public BitmapImage Imagen
        {
            // Setting Imagen directly does not update NombreImagen, so the two can disagree.
            set
            {
                imagen = value;
                SendPropertyChanged("Imagen");
            }
            get { return imagen; }
        }

        /// <summary>
        /// Propiedad de lectura/escritura que recupera o establece el nombre de la imagen del comando.
        /// Además, establece la imagen del comando pasándole al nuevo nombre.
        /// </summary>
        public string NombreImagen
        {
            set
            {
                // Without a running WPF Application the new name is dropped entirely, not just the
                // image, so NombreImagen keeps its old value.
                if (nombreImagen != value && Application.Current != null)
                {
                    nombreImagen = value;
                    // A missing resource key gives a null image; a resource that is not a
                    // BitmapImage makes the cast throw.
                    if (!String.IsNullOrEmpty(nombreImagen))
                        this.Imagen = (BitmapImage)Application.Current.Resources[nombreImagen];
                    else
                        Imagen = null;
                }
            }
            get { return nombreImagen; }
        }

        /// <summary>
        /// Propiedad de lectura/escritura que recupera o establece si el comando es visible o no.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
                SendPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Propiedad de lectura/escritura que recupera o establece si el comando está habilitado para ser seleccionado.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                SendPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Propiedad de lectura/escritura que recupera o establece si el comando es el comando que se selecciona por defecto
        /// cuando se muestra la lista de comandos.
        /// </summary>
        public bool PorDefecto
        {
            get
            {
                return porDefecto;
            }
            set
            {
                porDefecto = value;
                SendPropertyChanged("PorDefecto");
            }
        }

        /// <summary>
        /// Setting IsSelected does not look at CanSelectItem; it is cleared only when CanSelectItem
        /// changes to false.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                SendPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Propiedad de lectura/escritura que recupera o establece si el título del comando se mostrará alineado a la derecha o a la izquierda.
        /// </summary>
        public bool AlineacionDerecha
        {
            get
            {
                return alineacionDerecha;
            }
            set
            {
                alineacionDerecha = value;
                SendPropertyChanged("AlineacionDerecha");
            }
        }
       
        /// <summary>
        /// Notifies only on change, like Position.
        /// </summary>
        public int SelectionGroup
        {
            get { return selectionGroup; }
            set
            {
                if (selectionGroup != value)
                {
                    selectionGroup = value;
                    SendPropertyChanged("SelectionGroup");
                }
            }
        }

        public bool CanSelectItem
        {
            get
            {
                return this.canSelectItem;
            }
            set
            {
                if (this.canSelectItem != value)
                {
                    this.canSelectItem = value;
                    // Clearing the selection first means listeners see IsSelected change before
                    // CanSelectItem. Turning CanSelectItem back on does not restore the selection.
                    if (this.IsSelected && this.canSelectItem == false)
                        this.IsSelected = false;
                    SendPropertyChanged("CanSelectItem");
                }
            }
        }

        public Brush Color
        {
            set
            {
                color = value;
                SendPropertyChanged("Color"); ;
            }
            get { return color; }
        }

        /// <summary>
        /// One double, not a Thickness, so sides cannot be set separately.
        /// </summary>
        public double Margin
        {
            get { return margin; }
            set
            {
                 margin = value;
                 SendPropertyChanged("Margin");
            }
        }

        public int Position
        {
            get { return position; }
            set
            {
                if (position != value)
                {
                    position = value;
                    SendPropertyChanged("Position");
                }
            }
        }
    }
}
