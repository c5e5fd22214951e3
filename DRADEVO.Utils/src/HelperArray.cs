/*
 * Grows byte arrays by appending: each call resizes the caller's array and copies the new bytes
 * after the old ones, so every append reallocates. The string overload encodes with the system
 * default code page.
 */
using System;
using System.Text;

namespace DRADEVO.Utils
{
    public static class HelperArray
    {
        public static void AddBytesToArray(ref byte[] array, byte[] bytesToAdd)
        {
            int dim = array.Length;
            Array.Resize(ref array, array.Length + bytesToAdd.Length);
            int j = 0;
            for (int i = dim; i < array.Length; i++)
            {
                array[i] = bytesToAdd[j];
                j++;
            }
        }

        public static void AddBytesToArray(ref byte[] array, string cadena)
        {
            AddBytesToArray(ref array, System.Text.Encoding.Default.GetBytes(cadena));
        }
    }
}
