using System.Collections.Generic;
using System.Text;

namespace DRADEVO.Base
{
    /// <summary>
    /// Indica que campos se deben incluir en una sentencia SQL y
    /// como mapear esos campos a las propiedades de una entidad
    /// </summary>
    public class FieldMap
    {
        /// <summary>
        /// Nombre de la propiedad donde se copiaran los datos
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// Nombre del campo al cual sera assignada esta propiadad
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Si es readonly el campo no se incluye en los insert ni en los update
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Indica si este campos forma parte de la clave unica.
        /// Normalmente el _id
        /// </summary>
        public bool IsKey { get; set; }
    }

    /// <summary>
    /// Contiene informacion de como se debe mapear todos los campos de una
    /// tabla y como se deben crear los insert y los update statement a
    /// partir de los campos a los que se debe hacer referecia
    /// </summary>
    public class DataMap
    {
        public DataMap()
        {
            //Inicializa fields
            fields = new List<FieldMap>();
        }

        public string TableName { get; set; }

        //De momento publicos por si es necesario recorrerlos
        public List<FieldMap> Fields
        {
            get { return this.fields; }
        }

        List<FieldMap> fields;

        /// <summary>
        /// Concadena los campos que conforman las columnas del procedimiento
        /// </summary>
        /// <returns></returns>
        public string GetSelectFields(string tableAlias)
        {
            // Lists every field in insertion order, read-only ones included. Example: alias "a"
            // with fields Id and Nombre gives "a.Id , a.Nombre". An empty map gives an empty
            // string.
            StringBuilder sb = new StringBuilder();
            string comma = "";
            foreach (FieldMap fieldMap in this.Fields)
            {
                sb.Append(string.Format("{0}{1}.{2}", comma, tableAlias, fieldMap.FieldName));
                comma = " , ";
            }

            return sb.ToString();
        }

        /// <summary>
        /// Concadena los campos que debe contener el insert
        /// </summary>
        /// <returns></returns>
        public string InsertFields
        {
            get
            {
                // Read-only fields are skipped in both lists. Both loops walk Fields in the same
                // order, so each column lines up with the @parameter of the same name. Example: Id
                // read-only, Nombre, Precio gives " (Nombre , Precio )", a line break, " VALUES (
                // ", a line break, then "@Nombre , @Precio )".
                StringBuilder sb = new StringBuilder();

                sb.Append(" (");
                string comma = "";
                foreach (FieldMap fieldMap in this.Fields)
                {
                    if (!fieldMap.IsReadOnly)
                    {
                        sb.Append(string.Format("{0}{1}", comma, fieldMap.FieldName));
                        comma = " , ";
                    }
                }

                sb.AppendLine(" )");

                sb.AppendLine(" VALUES ( ");
                comma = "";
                foreach (FieldMap fieldMap in this.Fields)
                {
                    if (!fieldMap.IsReadOnly)
                    {
                        sb.Append(string.Format("{0}@{1}", comma, fieldMap.FieldName));
                        comma = " , ";
                    }
                }

                sb.Append(" )");


                return sb.ToString();
            }
        }

        /// <summary>
        /// Concadena los campos que debe contener el insert de actualización
        /// </summary>
        /// <returns></returns>
        public string UpdateFields
        {
            get
            {
                // Key and read-only fields are left out. Example: Id key, Nombre, Precio gives
                // "Nombre=@Nombre , Precio=@Precio". If every field is a key or read-only, the
                // result is empty.
                StringBuilder sb = new StringBuilder();

                string comma = "";
                foreach (FieldMap fieldMap in this.Fields)
                {
                    if (!fieldMap.IsKey && !fieldMap.IsReadOnly)
                    {
                        sb.Append(string.Format("{0}{1}=@{1}", comma, fieldMap.FieldName));
                        comma = " , ";
                    }
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// A key field is still written by InsertFields unless isReadOnly is true, and it is never
        /// written by UpdateFields.
        /// </summary>
        public void AddKeyField(string fieldName, string propertyName, bool isReadOnly)
        {
            FieldMap fieldMap = new FieldMap();
            fieldMap.IsKey = true;
            fieldMap.FieldName = fieldName;
            fieldMap.PropertyName = propertyName;
            fieldMap.IsReadOnly = isReadOnly;

            this.Fields.Add(fieldMap);
        }

        /// <summary>
        /// Column and property share the name, and the field is writable and not a key.
        /// </summary>
        public void AddField(string fieldName)
        {
            AddField(fieldName, fieldName, false);
        }

        public void AddField(string fieldName, string propertyName, bool isReadOnly)
        {
            FieldMap fieldMap = new FieldMap();
            fieldMap.FieldName = fieldName;
            fieldMap.PropertyName = propertyName;
            fieldMap.IsReadOnly = isReadOnly;

            this.Fields.Add(fieldMap);
        }


    }
}
