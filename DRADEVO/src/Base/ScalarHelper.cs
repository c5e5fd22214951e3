using System;

namespace DRADEVO.Base
{
    /// <summary>
    /// Clase de utilidad para tratar con la obtencion de datos de las propiedades de un DataRow.
    /// Sirve para realizar la conversion de tipos de una forma mas sencilla, por ejemplo diciendo que si el valor nulo
    /// devuelve cero evitando asi las capturas de excepciones.
    /// </summary>
    public static class ScalarHelper
    {
        /// <summary>
        /// Obtiene un decimal. Si el parametro pasado es DBNull.Value o su valor es null
        /// devulve cero.
        /// </summary>
        /// <param name="value">Valor a convertir a decimal</param>
        /// <returns>El valor</returns>
        public static decimal GetDecimal(object value)
        {

            // Null and DBNull both give 0, so a missing value and a stored zero look the same to
            // the caller.
            if ((value == null) || (value == DBNull.Value))
            {
                return 0;
            }
            else
            {
                // This is an unbox, not a conversion: the boxed value must be exactly a decimal. A
                // boxed double or int throws InvalidCastException.
                return (decimal)value;
            }
        }

        /// <summary>
        /// Obtiene un entero. Si el parametro pasado es DBNull.Value o su valor es null
        /// devulve cero.
        /// </summary>
        /// <param name="value">Valor a convertir</param>
        /// <returns>El valor</returns>
        public static int GetInt(object value)
        {
            if ((value == null) || (value == DBNull.Value))
            {
                return 0;
            }
            else
            {
                // The boxed value must be exactly an int. A boxed long, short or decimal throws
                // InvalidCastException.
                return (int)value;
            }
        }


        /// <summary>
        /// Obtiene un entero. Si el parametro pasado es DBNull.Value o su valor es null
        /// devulve cero.
        /// </summary>
        /// <param name="value">Valor a convertir</param>
        /// <returns>El valor</returns>
        public static short GetSmallInt(object value)
        {
            if ((value == null) || (value == DBNull.Value))
            {
                return 0;
            }
            else
            {
                // The boxed value must be exactly a short. A boxed int throws even when the number
                // would fit.
                return (short)value;
            }
        }

        /// <summary>
        /// Obtiene un entero de 64. Si el parametro pasado es DBNull.Value o su valor es null
        /// devulve cero.
        /// </summary>
        /// <param name="value">Valor a convertir</param>
        /// <returns>El valor</returns>
        public static long GetLong(object value)
        {
            if ((value == null) || (value == DBNull.Value))
            {
                return 0L;
            }
            else
            {
                // The boxed value must be exactly a long. A boxed int is not widened and throws.
                return (long)value;
            }
        }

        /// <summary>
        /// Obtiene un booleano. Si el parametro pasado es DBNull.Value o su valor es null
        /// devulve false.
        /// </summary>
        /// <param name="value">Valor a convertir</param>
        /// <returns>El valor</returns>
        public static bool GetBoolean(object value)
        {
            if ((value == null) || (value == DBNull.Value))
            {
                return false;
            }
            else
            {
                return (bool)value;
            }
        }

        public static Guid GetGuid(object value)
        {
            if ((value == null) || (value == DBNull.Value))
            {
                return Guid.Empty;
            }
            else
            {
                return (Guid)value;
            }
        }
       
    }
}
