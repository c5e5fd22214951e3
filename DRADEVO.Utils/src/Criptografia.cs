using System;
using System.Text;
using System.Security.Cryptography;

namespace DRADEVO.Utils
{
    /// <summary>
    /// La clase implementa las funciones criptográficas necesarias, RSA para
    /// encriptar y desencriptar y SHA512 para calcular el hash.
    /// </summary>
    public class Criptografia
    {
        /// <summary>
        /// Uses OAEP padding (second argument true) and a single RSA call, so the input must fit
        /// one block. Returns null instead of throwing when the key or the data is rejected.
        /// </summary>
        public byte[] Encriptar(byte[] datosAEncriptar, string publicKey)
        {
            try
            {
                RSACryptoServiceProvider rsaKey = new RSACryptoServiceProvider();
                rsaKey.FromXmlString(publicKey);
                return rsaKey.Encrypt(datosAEncriptar, true);
            }
            catch (CryptographicException e)
            {
                System.Console.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Null text gives an empty array, not an encrypted block. Text is encoded as UTF-16, two
        /// bytes per character; readers decode it with the same encoding.
        /// </summary>
        public byte[] Encriptar(string datosAEncriptar, string publicKey)
        {
            if (datosAEncriptar == null)
                return new byte[0];
            return Encriptar(System.Text.Encoding.Unicode.GetBytes(datosAEncriptar), publicKey);
        }

        /// <summary>
        /// Needs the private key and OAEP, matching Encriptar. Returns null when decryption fails.
        /// </summary>
        public byte[] Desencriptar(byte[] datos, string privateKey)
        {
            try
            {
                RSACryptoServiceProvider rsaKey = new RSACryptoServiceProvider();
                rsaKey.FromXmlString(privateKey);
                return rsaKey.Decrypt(datos, true);
            }
            catch (CryptographicException e)
            {
                System.Console.WriteLine(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Método para calcular un hash de 512 bits
        /// </summary>
        /// <param name="data">datos a los que calcular el hash</param>
        /// <returns>hash</returns>
        public byte[] CalcularHash(byte[] data)
        {
            SHA512Managed HashTool = new SHA512Managed();
            return HashTool.ComputeHash(data);
        }

        /// <summary>
        /// Método que calcula el hash de una cadena
        /// </summary>
        /// <param name="data">cadena a la que calcular el hash</param>
        /// <returns>Hash de la cadena en formato string de formato Unicode</returns>
        public string CalcularHash(string data)
        {
            // Null gives an empty string rather than a hash; GestorLicencias.CrearPeticion pads it
            // to 32 zeros.
            if (data == null)
                return "";
            SHA512Managed hashTool = new SHA512Managed();
            // The 64 hash bytes are read back as UTF-16, giving a 32-character string of arbitrary
            // characters rather than hex.
            return Encoding.Unicode.GetString(hashTool.ComputeHash(System.Text.Encoding.Unicode.GetBytes(data))); 
        }

        public byte[] CalcularHashSHA1(byte[] data)
        {
            SHA1Managed hashTool = new SHA1Managed();
            return hashTool.ComputeHash(data);
        }

        /// <summary>
        /// Método que devuelve las claves asociadas al fabricante, en las que solo se publicitará
        /// la clave privada, la pública queda reservada para la empresas registradora de licencias
        /// </summary>
        /// <returns>un array de 2 con las claves pública y privada respectivamente</returns>
        public string[] CrearKeys() 
        {
            // Index 0 holds only the public parameters, index 1 public and private. The key has
            // the provider's default size, and GestorLicencias.Desencriptar reads 128-byte blocks,
            // so the two must agree.
            string[] result = new string[2];
            RSACryptoServiceProvider RSAKey = new RSACryptoServiceProvider();
            result[0] = RSAKey.ToXmlString(false);
            result[1] = RSAKey.ToXmlString(true);
            return result;
        }
    }
}
