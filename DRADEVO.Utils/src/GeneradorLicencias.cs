using System;

namespace DRADEVO.Utils
{
    /// <summary>
    /// Clase que implementa un generador de licencias
    /// </summary>
    public class GeneradorLicencias
    {
        private GestorLicencias FGestor;

        #region constructor, destructor e inicialización
        public GeneradorLicencias()
        {
            FGestor = new GestorLicencias();
        }
        #endregion


        #region serializado(bytes) y deserializado(fichero) licencias
        /// <summary>
        /// The file must hold a licence encrypted with the matching public key; it is read with the
        /// private key from KeyLicencia.
        /// </summary>
        public Licencia LeerFicheroLicencia(string fullPath)
        {
            byte[] datosDeserializados = HelperSerializacion.LeerFicheroBinario(fullPath);
            return FGestor.DesencriptarLicencia(datosDeserializados, new KeyLicencia().PrivateKey);
        }

        public Licencia LeerBytesLicencia(byte[] licencia)
        {
            byte[] datosDeserializados = HelperSerializacion.DeserializarBytes(licencia);
            return FGestor.DesencriptarLicencia(datosDeserializados, new KeyLicencia().PrivateKey);
        }

        /// <summary>
        /// Default extension ".lic".
        /// </summary>
        public bool CrearFicheroLicencia(Licencia licencia)
        {
            return CrearFicheroLicencia(licencia, ".lic");
        }

        public bool CrearFicheroLicencia(Licencia licencia, string extension)
        {
            byte[] datosEncriptados = FGestor.Encriptar(licencia, new KeyLicencia().PublicKey);
            // Written in the application's base directory and named after the licence number, so
            // two licences with the same number share a path.
            string fullPath = AppDomain.CurrentDomain.BaseDirectory + licencia.NumeroLicencia + extension;

            return HelperSerializacion.CrearFicheroBinario(fullPath, datosEncriptados);
        }

        /// <summary>
        /// Copies the request's fields and device hashes into a licence under the given number,
        /// then encrypts it.
        /// </summary>
        public byte[] CrearBytesLicencia(string numeroLicencia, Peticion peticion)
        {
            Licencia licencia = FGestor.CrearLicencia(numeroLicencia, peticion);
            byte[] datosEncriptados = FGestor.Encriptar(licencia, new KeyLicencia().PublicKey);
            return HelperSerializacion.SerializarBytes(datosEncriptados);
        }
        #endregion

        #region otros métodos de la clase
        /// <summary>
        /// Método que comprueba si el terminal ha sido registrado con una licencia válida 
        /// para el programa y el hardware de este terminal
        /// </summary>
        /// <param name="licencia">licencia a comprobar</param>
        /// <returns>true si está registrado, false en caso contrario</returns>
        public bool IsTerminalRegistrado(Licencia licencia)
        {
            if (licencia == null)
                return false;
            //comprobar que la licencia está asociada a este programa
            if (licencia.IdPrograma != GeneradorPeticiones.ID_PROGRAMA)
                return false;
            //comprobar que la licencia es válida para el hardware de este terminal
            FGestor.HardwarePC.GetHardware();
            // GetHardware must run first. It reloads the raw identifiers, and these loops then
            // replace them in place with their hashes, the form the request stored. Running the
            // loops again without reloading would hash the hashes.
            for (int i = 0; i < FGestor.HardwarePC.DevicesID.Length; i++)
            {
                FGestor.HardwarePC.DevicesID[i] = FGestor.Criptografia.CalcularHash(FGestor.HardwarePC.DevicesID[i]);
            }
            for (int i = 0; i < FGestor.HardwarePC.NetAdapters.Count; i++)
            {
                FGestor.HardwarePC.NetAdapters[i] = FGestor.Criptografia.CalcularHash(FGestor.HardwarePC.NetAdapters[i]);
            }
            return licencia.IsHardwareEquals(FGestor.HardwarePC);
        }

        public bool IsLicenciaValida(string numeroLicencia)
        {
            return FGestor.IsLicenciaValida(numeroLicencia);
        }

        public bool IsSerialHardwareValido(int terminalType, string serialHardware)
        {
            return FGestor.IsSerialHardwareValido(terminalType, serialHardware);
        }
        #endregion
    }
}
