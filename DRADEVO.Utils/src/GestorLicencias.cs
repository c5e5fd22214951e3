/*
 * Turns Peticion and Licencia objects into RSA ciphertext and back, builds requests from the local
 * hardware, and implements the nine-digit licence number scheme. Each object flattens to a string
 * array, and each string is encrypted on its own, so decryption splits the bytes into 128-byte
 * blocks. A licence number is two check digits plus seven digits derived from a serial, shuffled
 * by TransponerDigitos; GetNumeroSerie and IsLicenciaValida undo that shuffle.
 */
using System;
using System.Text;

namespace DRADEVO.Utils
{
    /// <summary>
    /// Clase que implementa la encriptación de las licencias tanto del lado del cliente
    /// como del lado del generador, también obtiene los datos hardware del equipo.
    /// </summary>
    class GestorLicencias
    {
        private const long SEMILLA1 = 9949313;
		private const long SEMILLA3 = 5114745;

        /// <summary>
        /// Equals SEMILLA1 - SEMILLA3, so for any positive numSerie below it SEMILLA1 - numSerie
        /// stays above SEMILLA3, which lets GetNumeroSerie pick the right constant by range alone.
        /// </summary>
        private const long INTERVALO_SEMILLA = 4834568;

        private Criptografia FCriptografia;
        private HardwarePC FHardwarePC;
        
        public GestorLicencias()
        {
            FCriptografia = new Criptografia();
            FHardwarePC = new HardwarePC();
        }

        #region propiedades
        public HardwarePC HardwarePC
        {
            get { return FHardwarePC; }
        }

        public Criptografia Criptografia
        {
            get { return FCriptografia; }
        }
        #endregion

        #region encriptación
        public byte[] Encriptar(Licencia licencia, string publicKey)
        {
            return Encriptar(licencia.ToArrayString(), publicKey);
        }

        public byte[] Encriptar(Peticion peticion, string publicKey)
        {
            return Encriptar(peticion.ToArrayString(), publicKey);
        }

        /// <summary>
        /// Encrypts each field separately with OAEP padding and appends the ciphertexts in field
        /// order; a null field becomes an empty array and adds no bytes.
        /// </summary>
        private byte[] Encriptar(string[] datos, string publicKey)
        {
            byte[] datosEncriptados = new byte[0];
            for (int i = 0; i < datos.Length; i++)
            {
                HelperArray.AddBytesToArray(ref datosEncriptados, FCriptografia.Encriptar(datos[i], publicKey));
            }
            return datosEncriptados;
        }
        #endregion

        #region desencriptación
        public Licencia DesencriptarLicencia(byte[] licenciaEncriptada, string privateKey)
        {
            return new Licencia(Desencriptar(licenciaEncriptada, privateKey));
        }

        public Peticion DesencriptarPeticion(byte[] peticionEncriptada, string privateKey)
        {
            return new Peticion(Desencriptar(peticionEncriptada, privateKey));
        }

        /// <summary>
        /// Treats the input as back-to-back 128-byte ciphertext blocks, one per field, which
        /// matches a 1024-bit RSA key; a length that is not a multiple of 128 makes the inner loop
        /// read past the end and throw. Each block is decoded as UTF-16 to mirror
        /// Criptografia.Encriptar(string).
        /// </summary>
        private string[] Desencriptar(byte[] datos, string privateKey)
        {
            string[] lic = new string[0];
            byte[] bytesAux = new byte[128];
            int j = 0;
            int i = 0;
            while (i < datos.Length)
            {
                for (int k = 0; k < bytesAux.Length; k++)
                {
                    bytesAux[k] = datos[i];
                    i++;
                }
                Array.Resize(ref lic, lic.Length + 1);
                lic[j] = Encoding.Unicode.GetString(this.Criptografia.Desencriptar(bytesAux, privateKey));
                j++;
            }
            return lic;
        }
        #endregion

        #region la fábrica
        /// <summary>
        /// Reads the hardware first so DevicesID is current, then stores the SHA-512 string of each
        /// of the eight slots at the same index of Devices.
        /// </summary>
        public Peticion CrearPeticion(string serialHardware, string orden, int idIdioma, int idPrograma, int version)
        {
            HardwarePC.GetHardware();
            Peticion peticion = new Peticion(serialHardware, orden, idIdioma, idPrograma, version);
            string hash = FCriptografia.CalcularHash(HardwarePC.DevicesID[0]);
            // CalcularHash returns an empty string for a null slot, for example TARJETA_RED when
            // no Ethernet adapter was found, and padding then stores 32 '0' characters instead.
            peticion.Devices[0] = (hash.Length<32) ? RellenarCadena(hash) : hash;
            hash = FCriptografia.CalcularHash(HardwarePC.DevicesID[1]);
            peticion.Devices[1] = (hash.Length < 32) ? RellenarCadena(hash) : hash;
            hash = FCriptografia.CalcularHash(HardwarePC.DevicesID[2]);
            peticion.Devices[2] = (hash.Length < 32) ? RellenarCadena(hash) : hash;
            hash = FCriptografia.CalcularHash(HardwarePC.DevicesID[3]);
            peticion.Devices[3] = (hash.Length < 32) ? RellenarCadena(hash) : hash;
            hash = FCriptografia.CalcularHash(HardwarePC.DevicesID[4]);
            peticion.Devices[4] = (hash.Length < 32) ? RellenarCadena(hash) : hash;
            hash = FCriptografia.CalcularHash(HardwarePC.DevicesID[5]);
            peticion.Devices[5] = (hash.Length < 32) ? RellenarCadena(hash) : hash;
            hash = this.Criptografia.CalcularHash(HardwarePC.DevicesID[6]);
            peticion.Devices[6] = (hash.Length < 32) ? RellenarCadena(hash) : hash;
            hash = FCriptografia.CalcularHash(HardwarePC.DevicesID[7]);
            peticion.Devices[7] = (hash.Length < 32) ? RellenarCadena(hash) : hash;
            return peticion;
        }

        public Licencia CrearLicencia(string numeroLicencia, Peticion peticion)
        {
            return new Licencia(numeroLicencia, peticion);
        }

        /// <summary>
        /// Appends '0' until the string is 32 characters long; a string of 32 or more comes back
        /// unchanged.
        /// </summary>
        private string RellenarCadena(string cadena)
        {
            string st = cadena;
            int lon = 32 - cadena.Length;
            for (int i = 0; i < lon; i++)
            {
                st += "0";
            }
            return st;
        }
        #endregion

        #region validación número de serie y número de licencia
        /// <summary>
        /// Type 5 accepts 8 to 14 characters, every other type exactly 14; a null serial throws.
        /// </summary>
        public bool IsSerialHardwareValido(int terminalType, string serialHardware)
        {
            if (terminalType == 5)
                return serialHardware.Length >= 8 && serialHardware.Length <= 14;
            else
                return serialHardware.Length == 14;
        }

        /// <summary>
        /// Example: numSerie 1000 ends in an even digit, so semilla = 9949313 - 1000 = 9948313; its
        /// check digits are 19, giving 199948313, which is shuffled to 119948393. A serial at or
        /// above INTERVALO_SEMILLA leaves semilla at 0 and yields 000000000.
        /// </summary>
        public string GetNumeroLicencia(long numSerie)
        {
            long semilla = 0;
            int aux = Convert.ToInt32(numSerie.ToString().Substring(numSerie.ToString().Length - 1, 1));
            if (numSerie < INTERVALO_SEMILLA)
            {
                if (aux % 2 == 0)
                    semilla = SEMILLA1 - numSerie;
                else
                    semilla = SEMILLA3 - numSerie;
            }
            return TransponerDigitos(CalcularCRC(semilla.ToString()) + semilla.ToString("0000000"), false);
        }
        
        /// <summary>
        /// Needs at least nine characters and returns empty otherwise; invertir true undoes
        /// invertir false. Forward on 199948313, the first two characters move inward (919948313),
        /// then the first character moves to just before the last and the last-but-one moves to the
        /// front, giving 119948393; the inverse restores 199948313.
        /// </summary>
        private string TransponerDigitos(string cadena, bool invertir)
        {
            string result = "";
            if (cadena.Length < 9)
                return "";
            if (!invertir)
            {
                string aux = cadena.Substring(0, 1);
                result = cadena.Substring(1, cadena.Length - 1);
                result = result.Insert(2, aux);
                aux = cadena.Substring(1, 1);
                result = result.Substring(1, result.Length - 1);
                result = result.Insert(3, aux);
                string t0 = result.Substring(0, 1);
                string t1 = result.Substring(result.Length - 2, 1);
                string t2 = result.Substring(result.Length - 1, 1);
                result = result.Substring(1, result.Length - 3);
                result = result.Insert(0, t1);
                result = result.Insert(result.Length, t0);
                result = result.Insert(result.Length, t2);
            }
            else
            {
                result = cadena;
                string t1 = result.Substring(0, 1);
                string t2 = result.Substring(result.Length - 2, 1);
                string t3 = result.Substring(result.Length - 1, 1);
                result = result.Substring(1, result.Length - 3);
                result = result.Insert(0, t2);
                result = result.Insert(result.Length, t1);
                result = result.Insert(result.Length, t3);
                t1 = result.Substring(1, 1);
                t2 = result.Substring(3, 1);
                string t4 = result.Substring(0, 1);
                string t5 = result.Substring(2, 1);
                result = result.Substring(4, result.Length - 4);
                result = result.Insert(0, t1 + t2 + t4 + t5);
            }
            return result;
        }

        /// <summary>
        /// Sums the seven low digits, cubes the sum and keeps it modulo 97 as two digits: for
        /// 9948313 the sum is 37, 37^3 = 50653, and 50653 mod 97 = 19. Empty input gives an empty
        /// string.
        /// </summary>
        private string CalcularCRC(string numLicencia)
        {
            if (numLicencia == "")
                return "";
            double suma = 0;
            int crc = 0;
            long semilla = Convert.ToInt64(numLicencia);
            int valor = (int)semilla % 10000000;
            for (int i = 0; i < 7; i++)
            {
                suma += Convert.ToInt32(valor.ToString("0000000").Substring(i, 1));
            }
            suma = Math.Pow(suma, 3);
            crc = Convert.ToInt32(suma % 97);
            return crc.ToString("00");
        }

        /// <summary>
        /// Unshuffles, drops the two check digits and subtracts from the constant whose range the
        /// rest falls in: 119948393 gives 9948313, which lies in (SEMILLA3, SEMILLA1], so the
        /// serial is 1000. The check digits are not verified here.
        /// </summary>
        public long GetNumeroSerie(string licencia)
        {
            long semilla = 0;
            long num_licencia = Convert.ToInt64(TransponerDigitos(licencia, true).Substring(2, TransponerDigitos(licencia, true).Length - 2));
            if (num_licencia <= SEMILLA1 && num_licencia > SEMILLA3)
                semilla = SEMILLA1 - num_licencia;
            else
                semilla = SEMILLA3 - num_licencia;

            return semilla;
        }

        /// <summary>
        /// Valid only for nine ASCII digits whose first two, after unshuffling, equal CalcularCRC
        /// of the result: 119948393 unshuffles to 199948313, whose CRC is 19, so it passes. Null
        /// throws in IsNumeric.
        /// </summary>
        public bool IsLicenciaValida(string numLicencia)
        {
            //comprobaciones triviales
            if (!HelperChar.IsNumeric(numLicencia))
                return false;
            if (numLicencia.Length != 9)
                return false;
            string material = TransponerDigitos(numLicencia, true);
            return (CalcularCRC(material)==material.Substring(0,2));
        }
        #endregion

    }
}
