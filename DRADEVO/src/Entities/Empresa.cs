/*
 * An entity for a company's data. Each settable field marks the entity modified and raises a
 * property-changed notification only when the new value differs, and the logo bytes can be read as
 * a BitmapImage. IdEmpresa is an auto-property, so changing it neither marks the entity modified
 * nor notifies.
 */
using DRADEVO.Base;
using System.Windows.Media.Imaging;

namespace DRADEVO.Entities
{
    public class Empresa : Entidad
    {
        /// <summary>
        /// A constant of type short, matching the type of IdEmpresa.
        /// </summary>
        public const short ID_EMPRESA_DEFECTO = 1;

        //Miembros
        private string idFiscal;
        private string nombre;
        private string direccion;
        private string codigoPostal;
        private string poblacion;
        private string provincia;
        private string telefono;
        private string email;
        private byte[] logo;
        
        //Propiedades
        public short IdEmpresa { get; set; }

        /// <summary>
        /// Each setter below compares, stores, sets IsModified, then raises the change for the
        /// property's own name. For strings the comparison is by value, so setting the same text
        /// again changes nothing.
        /// </summary>
        public string IdFiscal
        {
            get
            {
                return this.idFiscal;
            }
            set
            {
                if (this.idFiscal != value)
                {
                    this.idFiscal = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("IdFiscal");
                }
            }
        }

        public string Nombre
        {
            get
            {
                return this.nombre;
            }
            set
            {
                if (this.nombre != value)
                {
                    this.nombre = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("Nombre");
                }
            }
        }

        public string Direccion
        {
            get
            {
                return this.direccion;
            }
            set
            {
                if (this.direccion != value)
                {
                    this.direccion = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("Direccion");
                }
            }
        }

        public string CodigoPostal
        {
            get
            {
                return this.codigoPostal;
            }
            set
            {
                if (this.codigoPostal != value)
                {
                    this.codigoPostal = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("CodigoPostal");
                }
            }
        }

        public string Poblacion
        {
            get
            {
                return this.poblacion;
            }
            set
            {
                if (this.poblacion != value)
                {
                    this.poblacion = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("Poblacion");
                }
            }
        }

        public string Provincia
        {
            get
            {
                return this.provincia;
            }
            set
            {
                if (this.provincia != value)
                {
                    this.provincia = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("Provincia");
                }
            }
        }

        public string Telefono
        {
            get
            {
                return this.telefono;
            }
            set
            {
                if (this.telefono != value)
                {
                    this.telefono = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("Telefono");
                }
            }
        }

        public string Email
        {
            get
            {
                return this.email;
            }
            set
            {
                if (this.email != value)
                {
                    this.email = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("Email");
                }
            }
        }

        public byte[] Logo
        {
            get
            {
                return this.logo;
            }
            set
            {
                // Unlike the string properties, the byte array is compared by reference, so a new
                // array with equal content still counts as a change.
                if (this.logo != value)
                {
                    this.logo = value;
                    // Only Logo is notified here, so a binding on ImagenLogo sees the new image
                    // only when it reads the property again.
                    this.IsModified = true;
                    this.SendPropertyChanged("Logo");
                }
            }
        }

        /// <summary>
        /// Unlike ArticuloImagen, nothing is cached here: each read decodes the bytes into a new,
        /// unfrozen BitmapImage.
        /// </summary>
        public BitmapImage ImagenLogo
        {
            get
            {
                // A null logo gives a null image.
                if (this.logo != null)
                {
                    BitmapImage imagen = new BitmapImage();
                    System.IO.MemoryStream ms = new System.IO.MemoryStream(this.logo);
                    // Rewinds the stream to its start before it is handed to the bitmap as its
                    // source.
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    imagen.BeginInit();
                    imagen.StreamSource = ms;
                    imagen.EndInit();

                    return imagen;
                }
                else 
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// All fields start null, so every string property and the logo stay null until set.
        /// </summary>
        public Empresa()
        {
            
        }
    }
}
