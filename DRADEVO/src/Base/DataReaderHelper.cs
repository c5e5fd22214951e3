using System;
using System.Text;
using System.Data;

namespace DRADEVO.Base
{
    /// <summary>
    /// Every getter maps a database null to a fixed default instead of throwing: 0, false, null,
    /// DateTime.MinValue or Guid.Empty. Because of this, a stored zero and a null look the same to
    /// the caller. Where that difference matters, use GetIntNullable or call IsDBNull yourself. The
    /// typed reader calls expect the column to already hold the requested type; no conversion
    /// between types is attempted. DebuggerStepThrough makes the debugger step over these helpers.
    /// </summary>
    public static class DataReaderHelper
    {
        /// <summary>
        /// Obtiene un short a partir de la posición de una columna. Si DB es null, retorna 0.
        /// </summary>
        /// <param name="reader">IDataReader</param>
        /// <param name="index">Posición de la columna.</param>
        /// <returns>Valor</returns>
        [System.Diagnostics.DebuggerStepThrough()]
        public static short GetSmallInt(IDataReader reader, int index)
        {
            // The null check has to come before the typed read, because typed readers do not
            // accept null values.
            if (reader.IsDBNull(index))
                return 0;
            else
                return reader.GetInt16(index);
        }

        /// <summary>
        /// The name overloads resolve the ordinal on every call. An unknown column name makes
        /// GetOrdinal throw instead of returning the default.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]
        public static short GetSmallInt(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
                return 0;
            else
                return reader.GetInt16(reader.GetOrdinal(columnName));
        }

        /// <summary>
        /// Used for NUMERIC_PRECISION, which is tinyint in INFORMATION_SCHEMA, so a NULL precision
        /// becomes 0.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]
        public static Byte GetByte(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                return 0;
            }
            else
            {
                return reader.GetByte(index);
            }
        }

        /// <summary>
        /// Obtiene un int a partir de la posición de una columna. Si DB es null, retorna 0.
        /// </summary>
        /// <param name="reader">IDataReader</param>
        /// <param name="index">Posición de la columna.</param>
        /// <returns>Valor</returns>
        [System.Diagnostics.DebuggerStepThrough()]
        public static int GetInt(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
                return 0;
            else
                return reader.GetInt32(index);
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public static int GetInt(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
                return 0;
            else
                return reader.GetInt32(reader.GetOrdinal(columnName));
        }


        /// <summary>
        /// Obtiene un int? a partir de la posición de una columna. Si DB es null, retorna (int?)null.
        /// </summary>
        /// <param name="reader">IDataReader</param>
        /// <param name="index">Posición de la columna.</param>
        /// <returns>Valor</returns>
        [System.Diagnostics.DebuggerStepThrough()]
        public static int? GetIntNullable(IDataReader reader, int index)
        {
            // Use this when a null column must stay distinguishable from a stored 0.
            if (reader.IsDBNull(index))
                return null;
            else
                return reader.GetInt32(index);
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public static int? GetIntNullable(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
                return null;
            else
                return reader.GetInt32(reader.GetOrdinal(columnName));
        }

        /// <summary>
        /// Obtiene un long a partir de la posición de una columna. Si DB es null, retorna 0.
        /// </summary>
        /// <param name="reader">IDataReader</param>
        /// <param name="index">Posición de la columna.</param>
        /// <returns>Valor</returns>
        [System.Diagnostics.DebuggerStepThrough()]
        public static Int64 GetLong(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
                return 0;
            else
                return reader.GetInt64(index);
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public static Int64 GetLong(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
                return 0;
            else
                return reader.GetInt64(reader.GetOrdinal(columnName));
        }

        /// <summary>
        /// Obtiene un string a partir de la posición de una columna. Si DB es null, retorna null.
        /// </summary>
        /// <param name="reader">IDataReader</param>
        /// <param name="index">Posición de la columna.</param>
        /// <returns>Valor</returns>
        [System.Diagnostics.DebuggerStepThrough()]
        public static string GetString(IDataReader reader, int index)
        {
            // A null column returns null, not an empty string, so callers must check before using
            // the result.
            if (reader.IsDBNull(index))
                return null;
            else
                return reader.GetString(index);
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public static string GetString(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
                return null;
            else
                return reader.GetString(reader.GetOrdinal(columnName));
        }

        /// <summary>
        /// Obtiene un decimal a partir de la posición de una columna. Si DB es null, retorna 0.
        /// </summary>
        /// <param name="reader">IDataReader</param>
        /// <param name="index">Posición de la columna.</param>
        /// <returns>Valor</returns>
        [System.Diagnostics.DebuggerStepThrough()]
        public static decimal GetDecimal(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
                return 0;
            else
                return reader.GetDecimal(index);
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public static decimal GetDecimal(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
                return 0;
            else
                return reader.GetDecimal(reader.GetOrdinal(columnName));
        }

        /// <summary>
        /// Obtiene un double a partir de la posición de una columna. Si DB es null, retorna 0.
        /// </summary>
        /// <param name="reader">IDataReader</param>
        /// <param name="index">Posición de la columna.</param>
        /// <returns>Valor</returns>
        [System.Diagnostics.DebuggerStepThrough()]
        public static double GetDouble(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
                return 0;
            else
                return Convert.ToDouble(reader.GetDouble(index));
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public static double GetDouble(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
                return 0;
            else
                return Convert.ToDouble(reader.GetDouble(reader.GetOrdinal(columnName)));
        }

        /// <summary>
        /// Obtiene un float a partir de la posición de una columna. Si DB es null, retorna 0.
        /// </summary>
        /// <param name="reader">IDataReader</param>
        /// <param name="index">Posición de la columna.</param>
        /// <returns>Valor</returns>
        [System.Diagnostics.DebuggerStepThrough()]
        public static float GetFloat(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
                return 0;
            else
                return Convert.ToSingle(reader.GetFloat(index));
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public static float GetFloat(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
                return 0;
            else
                return Convert.ToSingle(reader.GetFloat(reader.GetOrdinal(columnName)));
        }

        /// <summary>
        /// Obtiene un DateTime a partir de la posición de una columna. Si DB es null, retorna DateTime.MinValue.
        /// </summary>
        /// <param name="reader">IDataReader</param>
        /// <param name="index">Posición de la columna.</param>
        /// <returns>Valor</returns>
        [System.Diagnostics.DebuggerStepThrough()]
        public static DateTime GetDateTime(IDataReader reader, int index)
        {
            // DateTime.MinValue marks a null date. Callers have to compare against it, because it
            // is never a real stored value here.
            if (reader.IsDBNull(index))
                return DateTime.MinValue;
            else
                return reader.GetDateTime(index);
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public static DateTime GetDateTime(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
                return DateTime.MinValue;
            else
                return reader.GetDateTime(reader.GetOrdinal(columnName));
        }

        /// <summary>
        /// Obtiene un bool a partir de la posición de una columna. Si DB es null, retorna false.
        /// </summary>
        /// <param name="reader">IDataReader</param>
        /// <param name="index">Posición de la columna.</param>
        /// <returns>Valor</returns>
        [System.Diagnostics.DebuggerStepThrough()]
        public static Boolean GetBoolean(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
                return false;
            else
                return reader.GetBoolean(index);
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public static Boolean GetBoolean(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
                return false;
            else
                return reader.GetBoolean(reader.GetOrdinal(columnName));
        }

        /// <summary>
        /// Obtiene un byte() a partir de la posición de una columna. Si DB es null, retorna null.
        /// </summary>
        /// <param name="reader">IDataReader</param>
        /// <param name="index">Posición de la columna.</param>
        /// <returns>Valor</returns>
        [System.Diagnostics.DebuggerStepThrough()]
        public static byte[] GetBytes(IDataReader reader, int index)
        {
            // The whole value is read through the indexer and cast to a byte array, so a column
            // that is not binary fails at the cast.
            if (reader.IsDBNull(index))
                return null;
            else
                return (byte[])reader[index];
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public static byte[] GetBytes(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
                return null;
            else
                return (byte[])reader[reader.GetOrdinal(columnName)];
        }

        /// <summary>
        /// Obtiene un guid a partir de la posición de una columna. Si DB es null, retorna Guid.Empty.
        /// </summary>
        /// <param name="reader">IDataReader</param>
        /// <param name="index">Posición de la columna.</param>
        /// <returns>Valor</returns>
        [System.Diagnostics.DebuggerStepThrough()]
        public static Guid GetGuid(IDataReader reader, int index)
        {
            // Guid.Empty stands in for null, so a column that really stores the empty guid cannot
            // be told apart from null.
            if (reader.IsDBNull(index))
                return Guid.Empty;
            else
                return reader.GetGuid(index);
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public static Guid GetGuid(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
                return Guid.Empty;
            else
                return reader.GetGuid(reader.GetOrdinal(columnName));
        }
    }
}
