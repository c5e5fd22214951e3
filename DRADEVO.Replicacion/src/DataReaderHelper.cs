/*
 * Reads typed column values from an IDataReader row and turns a database NULL into a fixed
 * fallback instead of calling the typed getter. The fallbacks are 0 for numbers, false,
 * DateTime.MinValue and Guid.Empty, or null for strings, byte arrays and the nullable int. Each
 * method checks IsDBNull first and only then calls the matching getter, so the reader must already
 * be positioned on a row by Read. Overloads taking a column name resolve it with GetOrdinal and
 * otherwise behave like the index overloads. TableMappings uses the index form to read
 * INFORMATION_SCHEMA rows.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Diagnostics;
using System.Windows;

namespace DRADEVO.Replicacion
{
    /// <summary>
    /// Stateless: every method works only on the reader passed in and keeps nothing between calls.
    /// </summary>
    public static class DataReaderHelper
    {
        #region метод - GetSmallInt

        /// <summary>
        /// DebuggerStepThrough makes the debugger step over these wrappers, so stepping into a call
        /// does not stop inside them. A NULL smallint yields 0, which cannot be told apart from a
        /// stored 0.
        /// </summary>
        [DebuggerStepThrough]
        public static Int16 GetSmallInt(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                return 0;
            }
            else
            {
                // The column must really hold a smallint; SqlDataReader's typed getters do not
                // convert, so an int column read here raises InvalidCastException.
                return reader.GetInt16(index);
            }
        }

        [DebuggerStepThrough]
        public static Int16 GetSmallInt(IDataReader reader, string columnName)
        {
            // GetOrdinal runs twice, once for the NULL check and once for the read; on
            // SqlDataReader an unknown name throws IndexOutOfRangeException before any NULL check
            // happens.
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
            {
                return 0;
            }
            else
            {
                return reader.GetInt16(reader.GetOrdinal(columnName));
            }
        }

        #endregion

        #region метод - GetByte

        [DebuggerStepThrough]
        public static Byte GetByte(IDataReader reader, int index)
        {
            // LoadSchema uses this for NUMERIC_PRECISION, which INFORMATION_SCHEMA reports as
            // tinyint and leaves NULL for non-numeric columns, so those columns get precision 0.
            if (reader.IsDBNull(index))
            {
                return 0;
            }
            else
            {
                return reader.GetByte(index);
            }
        }

        #endregion

        #region метод - GetInt
        
        [DebuggerStepThrough]
        public static int GetInt(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                // A NULL int and a stored 0 both come back as 0; callers that must tell them apart
                // use GetIntNullable.
                return 0;
            }
            else
            {
                return reader.GetInt32(index);
            }
        }

        [DebuggerStepThrough]
        public static int GetInt(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
            {
                return 0;
            }
            else
            {
                return reader.GetInt32(reader.GetOrdinal(columnName));
            }
        }

        #endregion

        #region метод - GetIntNullable

        [DebuggerStepThrough]
        public static Nullable<int> GetIntNullable(IDataReader reader, int index)
        {
            // Keeps NULL distinct from 0 by returning an empty Nullable<int>;
            // ParamsHelper.GetIntOrDBNull turns that back into DBNull when writing.
            if (reader.IsDBNull(index))
            {
                return null;
            }
            else
            {
                return reader.GetInt32(index);
            }
        }

        [DebuggerStepThrough]
        public static Nullable<int> GetIntNullable(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
            {
                return null;
            }
            else
            {
                return reader.GetInt32(reader.GetOrdinal(columnName));
            }
        }



        #endregion

        #region метод - GetLong
        
        [DebuggerStepThrough]
        public static long GetLong(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                // NULL bigint becomes 0.
                return 0;
            }
            else
            {
                return reader.GetInt64(index);
            }
        }

        [DebuggerStepThrough]
        public static long GetLong(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
            {
                return 0;
            }
            else
            {
                return reader.GetInt64(reader.GetOrdinal(columnName));
            }
        }

        #endregion

        #region метод - GetString
        
        [DebuggerStepThrough]
        public static string GetString(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                // Unlike the numeric helpers, NULL comes back as null rather than an empty string,
                // so callers must check for null before using the result.
                return null;
            }
            else
            {
                return reader.GetString(index);
            }
        }

        [DebuggerStepThrough]
        public static string GetString(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
            {
                return null;
            }
            else
            {
                return reader.GetString(reader.GetOrdinal(columnName));
            }
        }

        #endregion
        
        #region метод - GetDecimal

        [DebuggerStepThrough]
        public static decimal GetDecimal(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                // A NULL decimal becomes 0m, the same as a stored zero.
                return 0;
            }
            else
            {
                return reader.GetDecimal(index);
            }
        }

        [DebuggerStepThrough]
        public static decimal GetDecimal(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
            {
                return 0;
            }
            else
            {
                return reader.GetDecimal(reader.GetOrdinal(columnName));
            }
        }

        #endregion

        #region метод - GetDouble

        [DebuggerStepThrough]
        public static double GetDouble(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                return 0;
            }
            else
            {
                // GetDouble matches the SQL float type; a SQL real column needs GetFloat below
                // instead.
                return reader.GetDouble(index);
            }
        }

        [DebuggerStepThrough]
        public static double GetDouble(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
            {
                return 0;
            }
            else
            {
                return reader.GetDouble(reader.GetOrdinal(columnName));
            }
        }

        #endregion

        #region метод - GetFloat

        [DebuggerStepThrough]
        public static float GetFloat(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                return 0;
            }
            else
            {
                // Reads a SQL real column as a 32-bit float; NULL becomes 0.
                return reader.GetFloat(index);
            }
        }

        [DebuggerStepThrough]
        public static float GetFloat(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
            {
                return 0;
            }
            else
            {
                return reader.GetFloat(reader.GetOrdinal(columnName));
            }
        }

        #endregion

        #region метод - GetDateTime
        
        [DebuggerStepThrough]
        public static DateTime GetDateTime(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                // DateTime.MinValue stands for NULL, and ParamsHelper.GetDateOrDBNull maps
                // MinValue back to DBNull, so a NULL date survives a read-then-write round trip.
                return DateTime.MinValue;
            }
            else
            {
                return reader.GetDateTime(index);
            }
        }

        [DebuggerStepThrough]
        public static DateTime GetDateTime(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
            {
                return DateTime.MinValue;
            }
            else
            {
                return reader.GetDateTime(reader.GetOrdinal(columnName));
            }
        }

        #endregion

        #region метод - GetBoolean
        
        [DebuggerStepThrough]
        public static bool GetBoolean(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                // A NULL bit reads as false.
                return false;
            }
            else
            {
                return reader.GetBoolean(index);
            }
        }

        [DebuggerStepThrough]
        public static bool GetBoolean(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
            {
                return false;
            }
            else
            {
                return reader.GetBoolean(reader.GetOrdinal(columnName));
            }
        }

        #endregion

        #region метод - GetBytes

        [DebuggerStepThrough]
        public static byte[] GetBytes(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                return null;
            }
            else
            {
                // The indexer returns the whole column value as one object, instead of
                // IDataReader.GetBytes, which copies into a caller-supplied buffer. The cast
                // throws InvalidCastException if the column is not binary.
                return (byte[])reader[index];
            }
        }

        [DebuggerStepThrough]
        public static byte[] GetBytes(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
            {
                return null;
            }
            else
            {
                return (byte[])reader[reader.GetOrdinal(columnName)];
            }
        }

        #endregion

        #region метод - GetGuid
        
        [DebuggerStepThrough]
        public static Guid GetGuid(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                // Guid.Empty marks NULL, and ParamsHelper.GetGuidOrDBNull maps it back to DBNull
                // when writing.
                return Guid.Empty;
            }
            else
            {
                return reader.GetGuid(index);
            }
        }

        [DebuggerStepThrough]
        public static Guid GetGuid(IDataReader reader, string columnName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(columnName)))
            {
                return Guid.Empty;
            }
            else
            {
                return reader.GetGuid(reader.GetOrdinal(columnName));
            }
        } 
        #endregion
    }
}
