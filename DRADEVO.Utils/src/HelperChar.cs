/*
 * Character-class checks on ASCII codes; non-ASCII characters encode as '?' and so fail both
 * tests.
 */
using System.Text;

namespace DRADEVO.Utils
{
    public static class HelperChar
    {
        /// <summary>
        /// True only if every character is 0-9; an empty string returns true and null throws.
        /// </summary>
        public static bool IsNumeric(string cadena)
        {
            bool resultado = true;
            for (int i = 0; i < cadena.Length; i++)
            {
                byte[] numBytes = System.Text.Encoding.ASCII.GetBytes(new char[] { cadena[i] });
                if (numBytes[0] < 48 || numBytes[0] > 57)
                {
                    resultado = false;
                    break;
                }
            }
            return resultado;
        }

        /// <summary>
        /// True only for ASCII letters and digits; an empty string also returns true.
        /// </summary>
        public static bool IsAlfaNumeric(string cadena)
        {
            byte[] numBytes = System.Text.Encoding.ASCII.GetBytes(cadena);
            for (int i = 0; i < numBytes.Length; i++)
            {
                if (numBytes[i] < 48 || (numBytes[i] > 57 && numBytes[i] < 65) || (numBytes[i] > 90 && numBytes[i] < 97) || numBytes[i] > 122)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
