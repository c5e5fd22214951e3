/*
 * Builds licence requests for this program and converts them to and from encrypted form.
 * GestorLicencias.CrearPeticion gathers the hashed hardware IDs, and each field is RSA-encrypted
 * with the public key from KeyLicencia. The result is either wrapped into bytes by
 * HelperSerializacion or written to a file named after the serial. The read methods reverse this
 * with the private key, so bytes must go back through LeerBytesPeticion and files through
 * LeerFicheroPeticion.
 */
using System;
using System.Xml.Serialization;

namespace DRADEVO.Utils
{
    public class GeneradorPeticiones
    {
        /// <summary>
        /// Stamped into every request; GeneradorLicencias.IsTerminalRegistrado rejects any licence
        /// whose IdPrograma differs from it.
        /// </summary>
        public const int ID_PROGRAMA = 8;
        
        private GestorLicencias FGestor;

        public GeneradorPeticiones()
        {
            FGestor = new GestorLicencias();
        }

        #region serializado(bytes) y deserializado(fichero) peticiones
        public byte[] CrearBytesPeticion(string serialHardware, string orden, int idIdioma)
        {
            Peticion peticion = FGestor.CrearPeticion(serialHardware, orden, idIdioma, ID_PROGRAMA, 1);
            byte[] datosEncriptados = FGestor.Encriptar(peticion, new KeyLicencia().PublicKey);
            return HelperSerializacion.SerializarBytes(datosEncriptados);
        }

        public bool CrearFicheroPeticion(string serialHardware, string orden, int idIdioma)
        {
            bool result =false;
            Peticion peticion = FGestor.CrearPeticion(serialHardware, orden, idIdioma, ID_PROGRAMA, 1);
            byte[] datosEncriptados = FGestor.Encriptar(peticion, new KeyLicencia().PublicKey);
            string fullPath = AppDomain.CurrentDomain.BaseDirectory + serialHardware + ".hio";
            result = HelperSerializacion.CrearFicheroBinario(fullPath, datosEncriptados);
            return result;
        }

        public Peticion LeerBytesPeticion(byte[] peticion)
        {
            byte[] datosDeserializados = HelperSerializacion.DeserializarBytes(peticion);
            return FGestor.DesencriptarPeticion(datosDeserializados, new KeyLicencia().PrivateKey);
        }

        public Peticion LeerFicheroPeticion(string fullPath)
        {
            byte[] datosDeserializados = HelperSerializacion.LeerFicheroBinario(fullPath);
            return FGestor.DesencriptarPeticion(datosDeserializados, new KeyLicencia().PrivateKey);
        }
        #endregion
    }
}
