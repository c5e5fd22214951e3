using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;
using System.Net.NetworkInformation;
using System.Management;
using System.ComponentModel;

namespace DRADEVO.Utils
{
    public class RegistroTerminal : INotifyPropertyChanged
    {
        private const string HOSTNAME_CONEXION = "www.registro-licencias.example";

        private GeneradorPeticiones FGeneradorPeticiones;
        private GeneradorLicencias FGeneradorLicencias;

        private string FNumeroLicencia;

        public RegistroTerminal()
        {
            FGeneradorPeticiones = new GeneradorPeticiones();
            FGeneradorLicencias = new GeneradorLicencias();
        }

        #region Propiedades
        /// <summary>
        /// Propiedad que indica si está funcionando el servidor donde está alojado el
        /// servicio wcf.
        /// </summary>
        public bool IsServidorDisponible
        {
            get {  return IsServerListening();}
        }
        
        /// <summary>
        /// Propiedad que indica si existe conexión a internet
        /// </summary>
        public bool IsConexionInternetDisponible
        {
            get { return IsInternetDisponible(); }
        }

        /// <summary>
        /// Propiedad que devuelve la licencia de este terminal a partir de los ficheros
        /// con extensión .lic que se encuentran en el directorio donde está la aplicación
        /// </summary>
        public string NumeroLicencia 
        {
            get { return FNumeroLicencia; }
            set { FNumeroLicencia = value; }
        }

        public string Direccion { get; set; }
        #endregion

        #region métodos de la clase
        /// <summary>
        /// Método que llama al servicio wcf para registrar el terminal
        /// en linea. Habrá que comprobar si existe conexión.
        /// </summary>
        /// <param name="serialHardware">cadena de texto que identifica
        /// el terminal</param>
        /// <param name="orden">código rny de la compañía</param>
        /// <returns>
        /// Devuelve un identificador:
        /// 0 -> INFO_LICENCE_OBTAINED = "Licencia obtenida y grabada correctamente";
	    /// 1 -> INFO_LICENCE_ALREADY_REQUESTED = "Ya existe una petición para este terminal";
        /// 2 -> ERROR_REQUEST_FORMST_ERROR = "Error en el formato de la petición"; 
        /// 3 -> ERROR_CANT_REQUEST_REGISTER = "No se puede recibir la petición de registro. Inténtelo más tarde";
        /// 4 -> ERROR_SERVICE_NOT_AVAILABLE = "El servicio no está disponible temporalmente";
        /// 5 -> ERROR_ACCES_FILE = "Error al acceder al fichero de petición";
        /// 6 -> ERROR_NOT_EXIST_BLOB_FILE = "No existe el fichero de petición";
        /// 7 -> ERROR_NOT_AUTORIZE = "Error de autentificación en el cliente. Contacte con su proveedor de servicio";
        /// 8-> ERROR_NO_LICENCE_REGISTERED = "No hay licencia registrada para este terminal";
        /// </returns>
        public ResultRegistroServidorLicencias RegistrarEnLinea(string serialHardware, string orden, int idIdioma)
        {
            if (serialHardware == "")
            {
                return ResultRegistroServidorLicencias.LicenciaNoValida;
            }
            return (ResultRegistroServidorLicencias)Registrar(FGeneradorPeticiones.CrearBytesPeticion(serialHardware, orden, idIdioma));
        }

        public int RegistrarEnLinea(string fileName)
        {
            int result = 8;
            byte[] buffer = new byte[0];
            try
            {
                string fullPath = AppDomain.CurrentDomain.BaseDirectory + fileName;
                if (File.Exists(fullPath))
                {
                    FileStream fstream = File.OpenRead(fullPath);
                    buffer = new byte[fstream.Length];
                    fstream.Read(buffer, 0, buffer.Length);
                    fstream.Close();
                }
                else
                {
                    result = 6;
                }
            }
            catch(Exception)
            {
                result = 5;
            }
            if (result != 5 && result != 6)
                result = Registrar(buffer);
            if (result == 0)
                try
                {
                    File.Delete(fileName);
                }
                catch(Exception ex)
                {
                }

            return result;
        }

        /// <summary>
        /// Método que crea un fichero de petición para que se remita al fabricante
        /// para generar la licencia
        /// </summary>
        /// <param name="numeroLicencia">serial hardware del terminal</param>
        /// <param name="orden">es el código de la orden en terminales mastertouch o el 
        /// código de tienda en registro de terminales xchange</param>
        /// <param name="idIdioma">identificador del idioma</param>
        /// <returns>true si se ha creado el fichero, false en caso contrario</returns>
        public bool CrearFicheroPeticion(string numeroLicencia, string orden, int idIdioma)
        {
            return FGeneradorPeticiones.CrearFicheroPeticion(numeroLicencia, orden, idIdioma);
        }

        /// <summary>
        /// Método que rellena la lista con los ficheros del directorio de la aplicación
        /// que cumplen el patrón indicado
        /// </summary>
        public void BuscarFicheros(IList<string> listaFicheros, string extension)
        {
            listaFicheros.Clear();
            string[] ficheros = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, extension);
            for (int i = 0; i < ficheros.Length; i++)
            {
                listaFicheros.Add(Path.GetFullPath(ficheros[i]));
            }
        }

        /// <summary>
        /// Método que comprueba si el terminal ha sido registrado, para ello se recupera la
        /// licencia de los ficheros .lic y se comprueba la clave hardware
        /// </summary>
        /// <returns>true si el terminal está registrado, false en caso contrario</returns>
        public bool IsTerminalRegistrado()
        {
            List<string> listaFicheros = new List<string>();
            BuscarFicheros(listaFicheros, "*.lic");
            foreach (string ficheroLicencia in listaFicheros)
            {
                try
                {
                    Licencia licencia = FGeneradorLicencias.LeerFicheroLicencia(ficheroLicencia);
                    if (FGeneradorLicencias.IsTerminalRegistrado(licencia))
                    {
                        NumeroLicencia = licencia.NumeroLicencia;
                        return true;
                    }
                }
                catch(Exception ex)
                { 
                }
            }
            return false;
        }

        /// <summary>
        /// Método que comprueba si la licencia es válida, se comprueban con el algoritmo
        /// de autenticación las dos primeras cifras que deben corresponder con la suma de
        /// las 7 últimas convenientemente transformadas
        /// </summary>
        /// <param name="numeroLicencia">licencia proporcionada</param>
        /// <returns>true si es válida, false en caso contrario</returns>
        public bool IsLicenciaValida(string numeroLicencia)
        {
            return FGeneradorLicencias.IsLicenciaValida(numeroLicencia);
        }

        /// <summary>
        /// Método que comprueba si la cadena a introducir es un serial hardware válido
        /// </summary>
        /// <param name="terminalType">tipo de terminal</param>
        /// <param name="serialHardware">serial hardware a comprobar</param>
        /// <returns>true es válido, false en caso contrario</returns>
        public bool IsSerialHardwareValido(int terminalType, string serialHardware)
        {
            return FGeneradorLicencias.IsSerialHardwareValido(terminalType, serialHardware);
        }
        #endregion

        #region métodos privados
        private int Registrar(byte[] peticion)
        {
            int result = 8;
            LicenseGateway conexion = new LicenseGateway();
            if (IsServerListening())
            {
                Direccion = conexion.Direccion;
                byte[] licencia = conexion.Service.GetLicencia(peticion);
                result = licencia[licencia.Length-1];
                if (result == 0)
                {
                    Licencia l = FGeneradorLicencias.LeerBytesLicencia(licencia);
                    FGeneradorLicencias.CrearFicheroLicencia(l);
                }
            }
            else
            {
                result = 4;
            }
            return result;
        }

        private bool IsServerListening()
        {
            bool result = false;
            LicenseGateway conexion = new LicenseGateway();
            try
            {
                result = conexion.Service.IsListening();
            }
            catch
            {
                return false;
            }
            return result;
        }

        private void RenombrarTerminal(string nombre)
        {
            string objPath = "Win32_ComputerSystem.Name='" + Environment.MachineName + "'";
            try
            {
                using (ManagementObject o = new ManagementObject(new ManagementPath(objPath)))
                {
                    // Obtención de parámetros requeridos
                    ManagementBaseObject to = o.GetMethodParameters("Rename");
                    to["Name"] = nombre;

                    // Invoca a método
                    ManagementBaseObject outParams = o.InvokeMethod("Rename", to, null);
                    uint returnValue = (UInt32)outParams.Properties["ReturnValue"].Value;
                }
            }
            catch(Exception)
            {
            	   
            }
        }

        private bool IsInternetDisponible()
        {
            bool result = false;
            try
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    UdpClient testSocket = new UdpClient();
                    testSocket.Connect(HOSTNAME_CONEXION, 80);
                    result = true;
                }
            }
            catch(Exception)
            {
            }
            return result;
        }
        #endregion

        #region implementación INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
              
        protected void SendPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion

    }
}
