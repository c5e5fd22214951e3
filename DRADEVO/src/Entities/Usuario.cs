using DRADEVO.Base;
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Clase Usuario.
    /// </summary>
    [DataContract]
    public class Usuario : EntidadSeleccionable, IPosicionable
    {
        /// <summary>
        /// Constructor vacio para permitir la deserizalizacion.
        /// </summary>
        public Usuario()
            : base()
        {
            // Any add, remove or replace in Secciones marks the user as modified.
            this.Secciones = new ObservableCollection<Int32>();
            this.Secciones.CollectionChanged += Secciones_CollectionChanged;
        }

        /// <summary>
        /// Identificador del Usuario
        /// </summary>
        [DataMember]
        public Int32 IdUsuario { get; set; }

        /// <summary>
        /// Nombre del Usuario.
        /// </summary>
        private String nombre;
        [DataMember]
        public String Nombre
        {
            get
            {
                return nombre;
            }
            set
            {
                // Setters mark the user modified and notify only on a real change, so assigning
                // the same value keeps IsModified unchanged.
                if (nombre != value)
                {
                    nombre = value;
                    IsModified = true;
                    SendPropertyChanged("Nombre");
                }
            }
        }

        /// <summary>
        /// Id global, extraido del XML
        /// </summary>
        public Guid IdGlobal { get; set; }

        /// <summary>
        /// Passwor del Usuario.
        /// </summary>
        private String passwordRegistro;
        [DataMember]
        public String PasswordRegistro
        {
            get
            {
                return passwordRegistro;
            }
            set
            {
                if (passwordRegistro != value)
                {
                    passwordRegistro = value;
                    IsModified = true;
                    SendPropertyChanged("PasswordRegistro");
                }
            }
        }

        /// <summary>
        /// Obtiene el codigo del Usuario.
        /// </summary>
        private Int32 codigo;
        [DataMember]
        public Int32 Codigo
        {
            get
            {
                return this.codigo;
            }
            set
            {
                if (codigo != value)
                {
                    this.codigo = value;
                    IsModified = true;
                    // CodigoAsString is derived from Codigo, so it is notified as well.
                    SendPropertyChanged("CodigoAsString");
                    SendPropertyChanged("Codigo");
                }
            }
        }

        /// <summary>
        /// Obtiene el codigo del Usuario como string.
        /// </summary>
        public String CodigoAsString
        {
            get
            {
                return this.Codigo.ToString();
            }
        }

        /// <summary>
        /// Indica si el Usuario esta descatalogado.
        /// </summary>
        private Boolean isDescatalogado;
        [DataMember]
        public Boolean IsDescatalogado
        {
            get
            {
                return isDescatalogado;
            }
            set
            {
                if (isDescatalogado != value)
                {
                    isDescatalogado = value;
                    IsModified = true;
                    SendPropertyChanged("IsDescatalogado");
                }
            }
        }

        /// <summary>
        /// Posicion del usuario en la tabla.
        /// </summary>
        private int posicion;
        /// <summary>
        /// Posicion is not a DataMember, so it is not serialized, but changing it still marks the
        /// user modified.
        /// </summary>
        public int Posicion
        {
            get
            {
                return this.posicion;
            }
            set
            {
                if (this.posicion != value)
                {
                    this.posicion = value;
                    IsModified = true;
                    SendPropertyChanged("Posicion");
                }
            }
        }

        /// <summary>
        /// Obtiene o establece el UsuarioImagen asociado.
        /// </summary>
        private UsuarioImagen usuarioImagen;
        public UsuarioImagen UsuarioImagen
        {
            get
            {
                return this.usuarioImagen;
            }
            set
            {
                if (this.usuarioImagen != value)
                {
                    this.usuarioImagen = value;
                    IsModified = true;
                    SendPropertyChanged("UsuarioImagen");
                }
            }
        }

        /// <summary>
        /// Indica si todas las props. principales de Usuario están vacias.
        /// </summary>
        public Boolean IsEmpty
        {
            get
            {
                // Codigo and IdUsuario are ignored, so a user with only a code counts as empty.
                return (String.IsNullOrEmpty(Nombre) && 
                    String.IsNullOrEmpty(PasswordRegistro));
            }
        }

        /// <summary>
        /// Indica si el usuario tiene foto.
        /// </summary>
        private bool hasDocument;
        public bool HasDocument
        {
            get
            {
                return hasDocument;
            }
            set
            {
                // Unlike the serialized fields, this flag does not set IsModified.
                if (this.hasDocument != value)
                {
                    this.hasDocument = value;
                    SendPropertyChanged("HasDocument");
                }
            }
        }

        /// <summary>
        /// Indica si el usuario tiene foto en local.
        /// </summary>
        private bool hasDocumentLocal;
        public bool HasDocumentLocal
        {
            get
            {
                return this.hasDocumentLocal;
            }
            set
            {
                if (this.hasDocumentLocal != value)
                {
                    this.hasDocumentLocal = value;
                    SendPropertyChanged("HasDocumentLocal");
                }
            }
        }

        /// <summary>
        /// Establece y obtiene el registro de entrada activo.
        /// </summary>
        private RegistroEntradaActivo registroEntradaActivo;
        public RegistroEntradaActivo RegistroEntradaActivo
        {
            get
            {
                return this.registroEntradaActivo;
            }
            set
            {
                if (this.registroEntradaActivo != value)
                {
                    this.registroEntradaActivo = value;
                    SendPropertyChanged("RegistroEntradaActivo");
                }
            }
        }

        /// <summary>
        /// Codigo de la seccion a la que pertenece.
        /// </summary>
        public ObservableCollection<Int32> Secciones { get; private set; }

        private void Secciones_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            IsModified = true;
        }
    }
}
