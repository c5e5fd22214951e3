/*
 * Converts values into SqlCommand parameter values by turning the fallbacks DataReaderHelper
 * produces for NULL back into DBNull.Value. A value that was read as empty is therefore written as
 * SQL NULL, not as 0, an empty Guid or the minimum date.
 */
using System;
using System.Data.SqlClient;

namespace DRADEVO.Replicacion
{
    public static class ParamsHelper
    {
        public static object GetStringOrDBNull(string value)
        {
            // Both null and an empty string go to DBNull, so an empty string is stored as NULL.
            if (string.IsNullOrEmpty(value))
            {
                return DBNull.Value;
            }
            return value;
        }

        public static object GetGuidOrDBNull(Guid value)
        {
            if (value == Guid.Empty)
            {
                return DBNull.Value;
            }
            return value;
        }

        public static object GetImageOrDBNull(byte[] value)
        {
            if (value == null || value.Length == 0)
            {
                return DBNull.Value;
            }
            return value;

        }

        public static object GetIntOrDBNull(Nullable<int> value)
        {
            if (!value.HasValue)
            {
                return DBNull.Value;
            }

            return value;
        }

        public static object GetDateOrDBNull(DateTime value)
        {
            if (value == DateTime.MinValue)
            {
                return DBNull.Value;
            }

            return value;
        }
    }
}
