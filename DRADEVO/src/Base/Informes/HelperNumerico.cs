using System;
using System.Text;
using System.Printing;

namespace DRADEVO.Base.Informes
{
    public static class HelperNumerico
    {
        /// <summary>
        /// Añadimos un array de bytes a otro mediante el método AddBytesToArray(ref byte[] array, byte[] bytesToAdd).
        /// </summary>
        /// <param name="array">referencia al array original que será redimensionado.</param>
        /// <param name="bytesToAdd">array que será agregado al array original.</param>
        public static void AddBytesToArray(ref byte[] array, byte[] bytesToAdd)
        {
            int numOrig = array.Length;
            System.Array.Resize<byte>(ref array, array.Length + bytesToAdd.Length);

            int j = 0;
            for (int i = numOrig; i < array.Length; i++)
            {
                array[i] = bytesToAdd[j];
                j++;
            }
        }

        /// <summary>
        /// Añadimos una cadena de caracteres    a otro mediante el método AddBytesToArray(ref byte[] array, string cadena).
        /// </summary>
        /// <param name="array">referencia al array original que será redimensionado.</param>
        /// <param name="cadena">cadena de caracteres que será agregado al array original.</param>
        public static void AddBytesToArray(ref byte[] array, string cadena)
        {
            // Non-ASCII characters are encoded as '?' by the ASCII encoding.
            HelperNumerico.AddBytesToArray(ref array, System.Text.Encoding.ASCII.GetBytes(cadena));
        }

        /// <summary>
        /// Comprobamos si el número introducido es un número 
        /// </summary>
        public static bool IsNumeric(string cadena)
        {
            bool result = true;
            for (int i = 0; i < cadena.Length; i++) 
            {
                // A non-ASCII character becomes '?' (63), so it counts as non-numeric.
                byte[] letra = System.Text.Encoding.ASCII.GetBytes(new char[]{cadena[i]});
                if (letra[0] < 48 || letra[0] > 57)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Comprobamos si un código de barras es comprobamos mediante cadena es alfanumerico o no.
        /// </summary>
        /// <param name="cadena">cadena de caracteres de código de barra.</param>
        /// <returns>Valor lógico.</returns>
        public static bool IsAlfaNumeric(string cadena)
        {
            byte[] letras = System.Text.Encoding.ASCII.GetBytes(cadena);
            for (int i = 0; i < letras.Length; i++)
                if (letras[i] < 48 || letras[i] > 57 && letras[i] < 65 || letras[i] > 90 && letras[i] < 97 || letras[i] > 122)
                    return false;
            return true;
        }
    }
    
}
