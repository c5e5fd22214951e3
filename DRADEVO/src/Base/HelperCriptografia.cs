/*
 * Pairs a method that turns a string into a byte array with one that takes a byte array and
 * returns a string.
 */
using DRADEVO.Recursos;

namespace DRADEVO.Base
{
    public class HelperCriptografia
    {
        public byte[] Encriptar(string datosAEncriptar)
        {
            return null;
        }

        public string Desencriptar(byte[] data)
        {
            return null; 
        }
    }
}
