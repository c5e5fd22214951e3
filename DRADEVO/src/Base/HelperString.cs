using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DRADEVO.Base
{
    /// <summary>
    /// Utilidades de texto: relleno a una longitud fija, repetición, conversión de números y
    /// listas separadas. Capitalizar también se usa como método de extensión.
    /// </summary>
    public static class HelperString
    {
        /// <summary>
        /// Rellena por la izquierda hasta la longitud dada: ("7", "0", 3) da "007". Un texto igual
        /// o más largo se devuelve tal cual; null cuenta como vacío.
        /// </summary>
        public static string FillTextWithCharacter(string texto, string caracter, int longitud)
        {
            texto = texto ?? "";
            if (texto.Length >= longitud)
                return texto;
            return Repeat(caracter, longitud - texto.Length) + texto;
        }

        /// <summary>
        /// Rellena por la derecha hasta la longitud dada: ("7", "0", 3) da "700".
        /// </summary>
        public static string FillTextWithCharacterRight(string texto, string caracter, int longitud)
        {
            texto = texto ?? "";
            if (texto.Length >= longitud)
                return texto;
            return texto + Repeat(caracter, longitud - texto.Length);
        }

        public static string Repeat(string texto, int veces)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < veces; i++)
                sb.Append(texto);
            return sb.ToString();
        }

        /// <summary>
        /// Cierto si el texto no está vacío y solo tiene cifras.
        /// </summary>
        public static bool IsNumeric(string texto)
        {
            if (string.IsNullOrEmpty(texto))
                return false;
            foreach (char c in texto)
            {
                if (c < '0' || c > '9')
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Convierte con la cultura actual; un texto vacío da 0.
        /// </summary>
        public static decimal ConvertToDecimal(string valor)
        {
            if (string.IsNullOrEmpty(valor))
                return 0;
            return decimal.Parse(valor, NumberStyles.Number, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Sustituye el carácter de la posición indicada (desde 0); una posición fuera del texto lo
        /// deja igual.
        /// </summary>
        public static string ReplaceChar(string texto, int posicion, string caracter)
        {
            if (texto == null || posicion < 0 || posicion >= texto.Length)
                return texto;
            return texto.Substring(0, posicion) + caracter + texto.Substring(posicion + 1);
        }

        public static string GetElementosListadoSeparados<T>(IEnumerable<T> elementos, string separador)
        {
            return string.Join(separador, elementos);
        }

        /// <summary>
        /// Primera letra en mayúscula, con la cultura de la aplicación.
        /// </summary>
        public static string Capitalizar(this string texto)
        {
            if (string.IsNullOrEmpty(texto))
                return texto;
            return char.ToUpper(texto[0], DRADEVO.Recursos.Strings.Cultura) + texto.Substring(1);
        }
    }
}
