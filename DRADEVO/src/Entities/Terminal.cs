using System;
using System.Runtime.Serialization;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Configuración de la balanza local (fila de la tabla Terminal). Viaja por el servicio de control
    /// remoto. Los setters marcan la entidad como modificada y notifican solo cuando el valor cambia.
    /// </summary>
    [DataContract]
    public class Terminal : DRADEVO.Base.Entidad
    {
        // Valores de TipoConexion.
        public const short SERVIDOR_RED = 0;
        public const short CLIENTE_RED = 1;
        public const short SIN_CONEXION = 2;

        /// <summary>
        /// Copia de los valores, para comparar después con la configuración editada.
        /// </summary>
        public Terminal Clone()
        {
            return (Terminal)this.MemberwiseClone();
        }

        [DataMember]
        public Guid IdBalanza { get; set; }

        private string nombreTerminal;
        [DataMember]
        public string NombreTerminal
        {
            get { return nombreTerminal; }
            set
            {
                if (nombreTerminal != value)
                {
                    nombreTerminal = value;
                    IsModified = true;
                    SendPropertyChanged("NombreTerminal");
                }
            }
        }

        private int numero;
        [DataMember]
        public int Numero
        {
            get { return numero; }
            set
            {
                if (numero != value)
                {
                    numero = value;
                    IsModified = true;
                    SendPropertyChanged("Numero");
                }
            }
        }

        private int idSeccion;
        [DataMember]
        public int IdSeccion
        {
            get { return idSeccion; }
            set
            {
                if (idSeccion != value)
                {
                    idSeccion = value;
                    IsModified = true;
                    SendPropertyChanged("IdSeccion");
                }
            }
        }

        private int idTipoVenta;
        [DataMember]
        public int IdTipoVenta
        {
            get { return idTipoVenta; }
            set
            {
                if (idTipoVenta != value)
                {
                    idTipoVenta = value;
                    IsModified = true;
                    SendPropertyChanged("IdTipoVenta");
                }
            }
        }

        private string culturaTeclado;
        [DataMember]
        public string CulturaTeclado
        {
            get { return culturaTeclado; }
            set
            {
                if (culturaTeclado != value)
                {
                    culturaTeclado = value;
                    IsModified = true;
                    SendPropertyChanged("CulturaTeclado");
                }
            }
        }

        private bool isDataBaseInicializada;
        [DataMember]
        public bool IsDataBaseInicializada
        {
            get { return isDataBaseInicializada; }
            set
            {
                if (isDataBaseInicializada != value)
                {
                    isDataBaseInicializada = value;
                    IsModified = true;
                    SendPropertyChanged("IsDataBaseInicializada");
                }
            }
        }

        private short tipoConexion;
        [DataMember]
        public short TipoConexion
        {
            get { return tipoConexion; }
            set
            {
                if (tipoConexion != value)
                {
                    tipoConexion = value;
                    IsModified = true;
                    SendPropertyChanged("TipoConexion");
                }
            }
        }

        private string direccionIPServidor;
        [DataMember]
        public string DireccionIPServidor
        {
            get { return direccionIPServidor; }
            set
            {
                if (direccionIPServidor != value)
                {
                    direccionIPServidor = value;
                    IsModified = true;
                    SendPropertyChanged("DireccionIPServidor");
                }
            }
        }

        private bool isConectadoCentral;
        [DataMember]
        public bool IsConectadoCentral
        {
            get { return isConectadoCentral; }
            set
            {
                if (isConectadoCentral != value)
                {
                    isConectadoCentral = value;
                    IsModified = true;
                    SendPropertyChanged("IsConectadoCentral");
                }
            }
        }

        private string direccionIPCentral;
        [DataMember]
        public string DireccionIPCentral
        {
            get { return direccionIPCentral; }
            set
            {
                if (direccionIPCentral != value)
                {
                    direccionIPCentral = value;
                    IsModified = true;
                    SendPropertyChanged("DireccionIPCentral");
                }
            }
        }

        private string nombreDatabaseCentral;
        [DataMember]
        public string NombreDatabaseCentral
        {
            get { return nombreDatabaseCentral; }
            set
            {
                if (nombreDatabaseCentral != value)
                {
                    nombreDatabaseCentral = value;
                    IsModified = true;
                    SendPropertyChanged("NombreDatabaseCentral");
                }
            }
        }

        private bool isBalanzaBackup;
        [DataMember]
        public bool IsBalanzaBackup
        {
            get { return isBalanzaBackup; }
            set
            {
                if (isBalanzaBackup != value)
                {
                    isBalanzaBackup = value;
                    IsModified = true;
                    SendPropertyChanged("IsBalanzaBackup");
                }
            }
        }

        private Guid idPresentacion;
        [DataMember]
        public Guid IdPresentacion
        {
            get { return idPresentacion; }
            set
            {
                if (idPresentacion != value)
                {
                    idPresentacion = value;
                    IsModified = true;
                    SendPropertyChanged("IdPresentacion");
                }
            }
        }

        private bool mostrarVideoModoInactivo;
        [DataMember]
        public bool MostrarVideoModoInactivo
        {
            get { return mostrarVideoModoInactivo; }
            set
            {
                if (mostrarVideoModoInactivo != value)
                {
                    mostrarVideoModoInactivo = value;
                    IsModified = true;
                    SendPropertyChanged("MostrarVideoModoInactivo");
                }
            }
        }

        private string rutaVideoModoInactivo;
        [DataMember]
        public string RutaVideoModoInactivo
        {
            get { return rutaVideoModoInactivo; }
            set
            {
                if (rutaVideoModoInactivo != value)
                {
                    rutaVideoModoInactivo = value;
                    IsModified = true;
                    SendPropertyChanged("RutaVideoModoInactivo");
                }
            }
        }

        private bool repercutirStockVentasEnvasado;
        [DataMember]
        public bool RepercutirStockVentasEnvasado
        {
            get { return repercutirStockVentasEnvasado; }
            set
            {
                if (repercutirStockVentasEnvasado != value)
                {
                    repercutirStockVentasEnvasado = value;
                    IsModified = true;
                    SendPropertyChanged("RepercutirStockVentasEnvasado");
                }
            }
        }

        private long idPais;
        [DataMember]
        public long IdPais
        {
            get { return idPais; }
            set
            {
                if (idPais != value)
                {
                    idPais = value;
                    IsModified = true;
                    SendPropertyChanged("IdPais");
                }
            }
        }

        private bool incluirVentasEnvasadoEnArqueo;
        [DataMember]
        public bool IncluirVentasEnvasadoEnArqueo
        {
            get { return incluirVentasEnvasadoEnArqueo; }
            set
            {
                if (incluirVentasEnvasadoEnArqueo != value)
                {
                    incluirVentasEnvasadoEnArqueo = value;
                    IsModified = true;
                    SendPropertyChanged("IncluirVentasEnvasadoEnArqueo");
                }
            }
        }

        private string descripcionMostrador;
        [DataMember]
        public string DescripcionMostrador
        {
            get { return descripcionMostrador; }
            set
            {
                if (descripcionMostrador != value)
                {
                    descripcionMostrador = value;
                    SendPropertyChanged("DescripcionMostrador");
                }
            }
        }

        private string descripcionTipoVenta;
        [DataMember]
        public string DescripcionTipoVenta
        {
            get { return descripcionTipoVenta; }
            set
            {
                if (descripcionTipoVenta != value)
                {
                    descripcionTipoVenta = value;
                    SendPropertyChanged("DescripcionTipoVenta");
                }
            }
        }
    }
}
