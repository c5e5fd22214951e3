/*
 * Reads and writes object properties by name through reflection, and caches each PropertyInfo
 * lookup in a dictionary held by the instance. Both accessors share that cache, so a lookup made
 * by the getter is reused by the setter for the same type and name. A third overload ignores the
 * name and reads a DataRow column by index.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;

namespace DRADEVO.Base.Informes
{
    public class HelperReflexion
    {
        /// <summary>
        /// The key is the type's ToString() plus "." plus the property name. A failed lookup is
        /// stored as null, so a missing property is searched for only once per key.
        /// </summary>
        private Dictionary<String, PropertyInfo> FProperties;

        public HelperReflexion()
        {
            FProperties = new Dictionary<String, PropertyInfo>();
        }

        /// <summary>
        /// Scans the public properties in order and returns the first whose name matches exactly,
        /// with case counted, or null if none does.
        /// </summary>
        private PropertyInfo GetPropertyInfo(Type tipoEntidad, string nombrePropiedad)
        {
            PropertyInfo info = null;
            foreach (PropertyInfo i in tipoEntidad.GetProperties())
            {
                if (i.Name == nombrePropiedad)
                {
                    info = i;
                    break;
                }
            }
            return info;
        }

        public object GetValueByPropertyName(object item, string nombrePropiedad)
        {
            PropertyInfo info = null;
            // item must not be null, because GetType is called on it to build the key.
            string id = item.GetType().ToString() + "." + nombrePropiedad;
            // Recuperamos del diccionario el property info necesario
            if (FProperties.ContainsKey(id))
                info = FProperties[id];
            else
            {
                info = GetPropertyInfo(item.GetType(), nombrePropiedad);
                FProperties.Add(id, info);
            }

            if (info != null)
                return info.GetValue(item, null);

            return null;
        }

        public void SetValueByPropertyName(object item, string nombrePropiedad, object value)
        {
            PropertyInfo info = null;

            string id = item.GetType().ToString() + "." + nombrePropiedad;
            if (FProperties.ContainsKey(id))
                info = FProperties[id];
            else
            {
                info = GetPropertyInfo(item.GetType(), nombrePropiedad);
                FProperties.Add(id, info);
            }

            if (info != null)
            {
                // Int properties go through Convert.ToInt32, so a value such as 12L or the string
                // "12" can be assigned; a null value becomes 0. Other property types receive the
                // value unchanged.
                if (info.PropertyType == typeof(int))
                {
                    info.SetValue(item, Convert.ToInt32(value), null);
                }
                else
                {
                    info.SetValue(item, value, null);
                }
            }
        }

        /// <summary>
        /// Devuelve el valor del la propiedad del resultset para el indice indicado
        /// </summary>
        public object GetValueByPropertyName(object item, string nombrePropiedad, int indice)
        {
            // nombrePropiedad is not used here: for a DataRow, indice 2 returns the third column's
            // value, and any other item yields null.
            if (item is DataRow)
                return (item as DataRow)[indice];
            else
                return null;
        }
    }

}
