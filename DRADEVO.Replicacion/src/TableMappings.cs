/*
 * Describes the replicated tables and builds SQL text from their live schema. TableMappings
 * registers a fixed list of table names at construction. On first use of a table, GetTableInfo
 * reads its columns and primary key from INFORMATION_SCHEMA into a cached TableInfo of FieldSchema
 * entries. The string builders and the update, insert and delete generators all go through that
 * cache. The generated statements use @column placeholders matching FieldSchema.ParameterName, and
 * each tags its change with the updater's id through the SQL Server change tracking context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using DRADEVO.Base;

namespace DRADEVO.Replicacion
{
    /// <summary>
    /// One column as read by LoadSchema: Type is parsed from the DATA_TYPE text, Precision and
    /// Escala are 0 for non-numeric columns, and Size is 0 when the column has no character length.
    /// </summary>
    public class FieldSchema
    {
        public string Name { get; set; }
        public SqlDbType Type { get; set; }
        public int Size { get; set; }
        public byte Precision { get; set; }
        public int Escala { get; set; }
        public string ParameterName { get { return string.Format("@{0}", Name); } }
    }

    /// <summary>
    /// Cache entry for one table. It starts empty with IsLoaded false and is filled only by
    /// TableMappings.GetTableInfo.
    /// </summary>
    public class TableInfo
    {
        // Almacena los nombres de los campos de la tabla

        List<string> fieldNames;

        // Almacena las columnas que conforman la clave primaria de la tabla
        List<string> primaryKeys;

        // Schema de la tabla.
        List<FieldSchema> schema;

        public TableInfo(string tableName)
        {
            fieldNames = new List<string>();
            primaryKeys = new List<string>();
            schema = new List<FieldSchema>();
            TableName = tableName;
            IsLoaded = false;
        }

        public string TableName { get; set; }
        /// <summary>
        /// GetTableInfo replaces this list wholesale on load, so a reference taken before loading
        /// keeps pointing at the old empty list.
        /// </summary>
        public List<string> PrimaryKeys
        {
            get
            {
                return primaryKeys;
            }
            set
            {
                primaryKeys = value;
            }
        }
        /// <summary>
        /// Unlike the key list, GetTableInfo clears and refills this same list object, in the
        /// column order of Schema.
        /// </summary>
        public List<string> FieldNames
        {
            get
            {
                return fieldNames;
            }
            set
            {
                fieldNames = value;
            }
        }
        public List<FieldSchema> Schema
        {
            get
            {
                return schema;
            }
            set
            {
                schema = value;
            }
        }
        /// <summary>
        /// Once true, GetTableInfo never rereads the schema, even if the table changes in the
        /// database.
        /// </summary>
        public bool IsLoaded { get; set; }
    }

    public class TableMappings
    {
        /// <summary>
        /// Shared instance, so the per-table cache is built once and reused by every caller of it.
        /// </summary>
        public static readonly TableMappings Instance = new TableMappings();

        private enum TableGroup
        {
            master=0,
            document=1
        }

        /// <summary>
        /// Keyed by the exact table name passed in; the default comparer is case-sensitive, so
        /// "Stock" and "stock" would be cached as separate entries.
        /// </summary>
        Dictionary<string, TableInfo> mappings;

        // Almacena los nombres de las tablas de tipo maestro
        List<string> masterTables;
        // Almacena los nombres de las tablas de tipo documento
        List<string> documentTables;


        public TableMappings()
        {
            mappings = new Dictionary<string, TableInfo>();
            masterTables = new List<string>();
            documentTables = new List<string>();

            #region Tablas Maestros

            // MasterTables keeps this registration order. AddMapping uses Dictionary.Add, so
            // listing a name twice throws during construction.
            AddMapping("Sistema", TableGroup.master);
            AddMapping("Balanza", TableGroup.master);
            AddMapping("Empresa", TableGroup.master);
            AddMapping("PerfilSeguridad", TableGroup.master);
            AddMapping("Usuario", TableGroup.master);
            AddMapping("UsuarioImagen", TableGroup.master);
            AddMapping("UsuariosSeccion", TableGroup.master);
            AddMapping("Impuesto", TableGroup.master);
            AddMapping("TipoImpuesto", TableGroup.master);
            AddMapping("MedioPago", TableGroup.master);
            AddMapping("Cliente", TableGroup.master);
            AddMapping("Moneda", TableGroup.master);
            AddMapping("PiezaMoneda", TableGroup.master);
            AddMapping("Cotizacion", TableGroup.master);
            AddMapping("TRAZA_TipoFicha", TableGroup.master);
            AddMapping("TRAZA_CampoTipoFicha", TableGroup.master);
            AddMapping("TRAZA_LookUp", TableGroup.master);
            AddMapping("TRAZA_ValorLookUp", TableGroup.master);
            AddMapping("TRAZA_Ficha", TableGroup.master);
            AddMapping("TRAZA_CampoFicha", TableGroup.master);
            AddMapping("ConfigCodigoBarras", TableGroup.master);
            AddMapping("PlantillaEtiqueta", TableGroup.master);
            AddMapping("ElementoEtiqueta", TableGroup.master);
            AddMapping("PlantillaTiquet", TableGroup.master);
            AddMapping("ElementoTiquet", TableGroup.master);
            AddMapping("Articulo", TableGroup.master);
            AddMapping("ArticuloDescripcion", TableGroup.master);
            AddMapping("ArticuloImagen", TableGroup.master);
            AddMapping("ArticuloReferencia", TableGroup.master);
            AddMapping("CodigoBarra", TableGroup.master);
            AddMapping("Tarifa", TableGroup.master);
            AddMapping("Precio", TableGroup.master);
            AddMapping("Familia", TableGroup.master);
            AddMapping("ArticulosFamilia", TableGroup.master);
            AddMapping("Seccion", TableGroup.master);
            AddMapping("FamiliasSeccion", TableGroup.master);
            AddMapping("EstiloFamilia", TableGroup.master);
            AddMapping("RegistroEntradaActivo", TableGroup.master);
            AddMapping("Presentacion", TableGroup.master);
            AddMapping("Diapositiva", TableGroup.master);
            AddMapping("Favorito", TableGroup.master);
            AddMapping("Stock", TableGroup.master);
            #endregion
        }
        public List<string> MasterTables
        {
            get
            {
                return masterTables;
            }
        }
        public List<string> DocumentTables
        {
            get
            {
                return documentTables;
            }
        }

        /// <summary>
        /// Builds a comma-separated key list; with keys Id and Linea and alias "a" it returns
        /// "a.Id,a.Linea", and a null or empty alias drops the prefix.
        /// </summary>
        public string GetPrimaryKeysAsString(SqlConnection connection, string tableName, string alias)
        {
            TableInfo info = GetTableInfo(connection, tableName);

            StringBuilder sb = new StringBuilder();
            string coma = "";
            foreach (string primaryKey in info.PrimaryKeys)
            {
                sb.Append(coma);
                if (!string.IsNullOrEmpty(alias))
                {
                    sb.Append(alias);
                    sb.Append(".");
                }
                sb.Append(primaryKey);
                coma = ",";
            }
            return sb.ToString();
        }      

        public string GetFieldsAsString(SqlConnection connection, string tableName, string alias)
        {
            TableInfo info = GetTableInfo(connection, tableName);

            StringBuilder sb = new StringBuilder();
            string coma = "";
            foreach (string fieldName in info.FieldNames)
            {
                sb.Append(coma);
                // Unlike GetPrimaryKeysAsString, the alias and dot are always written, so an empty
                // alias gives ".Col" entries and callers must pass one.
                sb.Append(alias);
                sb.Append(".");
                sb.Append(fieldName);
                coma = ",";
            }
            return sb.ToString();
        }

        /// <summary>
        /// Joins on the key columns using the same column name on both sides: keys Id and Linea
        /// with aliases p and s give "p.Id = s.Id AND p.Linea = s.Linea".
        /// </summary>
        public string GetInnerJoinFieldsAsString(SqlConnection connection, string tableName, string alias1, string alias2)
        {
            TableInfo info = GetTableInfo(connection, tableName);

            StringBuilder sb = new StringBuilder();
            string and = "";

            foreach (string primaryKey in info.PrimaryKeys)
            {
                sb.Append(and);
                // p.Id = s.IdPieza and 
                sb.Append(string.Format("{0}.{1} = {2}.{1}", alias1, primaryKey, alias2));
                and = " AND ";
            }
            return sb.ToString();
        }

        /// <summary>
        /// Busca la información de la tabla.
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        TableInfo GetTableInfo(SqlConnection connection, string tableName)
        {
            // Si la tabla no existe, la creo.
            if (!mappings.ContainsKey(tableName))
            {
                // Tables outside the registered list are accepted and cached on first request, but
                // they are not added to MasterTables or DocumentTables.
                mappings.Add(tableName, new TableInfo(tableName));
            }
            if (!mappings[tableName].IsLoaded)
            {
                // The connection is opened here if needed and left open; the caller still owns it
                // and must close it.
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                // Schema is loaded before the field names are rebuilt from it, so FieldNames
                // mirrors Schema in ORDINAL_POSITION order.
                mappings[tableName].Schema = LoadSchema(connection, tableName);
                mappings[tableName].FieldNames.Clear();
                foreach (FieldSchema field in mappings[tableName].Schema)
                {
                    mappings[tableName].FieldNames.Add(field.Name);
                }

                mappings[tableName].PrimaryKeys = GetPrimaryKeys(connection, tableName);
                // IsLoaded is set last, so if LoadSchema or GetPrimaryKeys throws, the entry stays
                // unloaded and the next call tries again.
                mappings[tableName].IsLoaded = true;
            }
            
            return mappings[tableName];
        }
        public string GetUpdateSQL(SqlConnection connection, string tableName, Guid idUpdater)
        {
            TableInfo info = GetTableInfo(connection, tableName);

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("DECLARE @Uploader varbinary(128);");
            // The Guid's 36-character text, not its 16 raw bytes, is cast to varbinary. WITH
            // CHANGE_TRACKING_CONTEXT then records it with the change, so change tracking can show
            // which updater made it.
            sb.AppendLine(string.Format("SET @Uploader = CAST('{0}' AS varbinary(128));", idUpdater.ToString()));
            sb.AppendLine("WITH CHANGE_TRACKING_CONTEXT (@Uploader)");
            
            // Example: fields Id and Nombre with key Id give "UPDATE T SET Nombre = @Nombre WHERE
            // Id = @Id". Key columns are left out of SET and appear only in WHERE.
            sb.AppendLine(string.Format("UPDATE {0} SET ", tableName));
            string coma = "";
            foreach (string fieldName in info.FieldNames)
            {
                if (!info.PrimaryKeys.Contains(fieldName))
                {
                    sb.AppendLine(string.Format("{0}{1} = @{1}", coma, fieldName));
                    coma = ",";
                }
            }
            sb.AppendLine(" WHERE ");
            string and = "";
            foreach (string primaryKey in info.PrimaryKeys)
            {
                sb.AppendLine(string.Format("{0}{1} = @{1}", and, primaryKey));
                and = " AND ";
            }

            return sb.ToString();
        }
        public string GetInsertSQL(SqlConnection connection, string tableName, Guid idUpdater)
        {
            TableInfo info = GetTableInfo(connection, tableName);

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("DECLARE @Uploader varbinary(128);");
            sb.AppendLine(string.Format("SET @Uploader = CAST('{0}' AS varbinary(128));", idUpdater.ToString()));
            sb.AppendLine("WITH CHANGE_TRACKING_CONTEXT (@Uploader)");
            
            // Every column, keys included, is inserted with a matching @column placeholder, so the
            // caller must add a parameter for each FieldSchema returned by GetSchema.
            sb.AppendLine(string.Format("INSERT INTO {0} (", tableName));
            string coma = "";
            foreach (string fieldName in info.FieldNames)
            {
                sb.Append(string.Format("{0}{1}", coma, fieldName));
                coma = ",";
            }
            sb.AppendLine(")");
            sb.Append("VALUES (");
            coma = "";
            foreach (string fieldName in info.FieldNames)
            {
                sb.Append(string.Format("{0}@{1}", coma, fieldName));
                coma = ",";
            }
            sb.AppendLine(")");
            return sb.ToString();
        }
        public string GetDeleteSQL(SqlConnection connection, string tableName, Guid idUpdater)
        {
            TableInfo info = GetTableInfo(connection, tableName);

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("DECLARE @Uploader varbinary(128);");
            sb.AppendLine(string.Format("SET @Uploader = CAST('{0}' AS varbinary(128));", idUpdater.ToString()));
            sb.AppendLine("WITH CHANGE_TRACKING_CONTEXT (@Uploader)");
            
            // Only the key columns are matched, so the caller needs parameters just for the fields
            // returned by GetPrimaryKeysSchema.
            sb.AppendLine(string.Format("DELETE FROM {0} WHERE", tableName));
            string and = "";
            foreach (string primaryKey in info.PrimaryKeys)
            {
                sb.Append(string.Format("{0}{1} = @{1}", and, primaryKey));
                and = " AND ";
            }
            return sb.ToString();
        }

        public List<FieldSchema> GetSchema(SqlConnection connection, string tableName)
        {
            TableInfo info = GetTableInfo(connection, tableName);
            // Returns the cached list itself, so any change the caller makes to it alters the
            // cache.
            return info.Schema;
        }

        public List<FieldSchema> GetPrimaryKeysSchema(SqlConnection connection, string tableName)
        {
            TableInfo info = GetTableInfo(connection, tableName);
            List<FieldSchema> keys = new List<FieldSchema>();
            foreach (string key in info.PrimaryKeys)
            {
                // Keys come out in PrimaryKeys order, each paired with its FieldSchema by exact
                // name; a key with no matching column is skipped.
                foreach (FieldSchema field in info.Schema)
                {
                    if (field.Name == key)
                    {
                        keys.Add(field);
                        break;
                    }
                }
            }
            return keys;
        }

        
        /// <summary>
        /// Calcula la cantidad de registros por páginas a generar.
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public int GetRecordsPerPage(string tableName)
        {
            // Matching is by exact, case-sensitive name: "Diapositiva" gets 2 records per page,
            // the six tables listed above get 40, and any other name, registered or not, gets
            // 1000.
            switch (tableName)
            {
                case "UsuarioImagen":
                case "Moneda":
                case "PiezaMoneda":
                case "ArticuloImagen":
                case "MedioPago":
                case "Familia":
                    return 40;
                case "Diapositiva":
                    return 2;
                default:
                    return 1000;
            }
        }

        #region methods - private
        /// <summary>
        /// Guarda en content un Mapeo de la tabla.
        /// </summary>
        /// <param name="tableName">Nombre de la Tabla a Mapear</param>
        private void AddMapping(string tableName, TableGroup group)
        {

                // Only the name is stored here; GetTableInfo reads the schema later, on first use.
                mappings.Add(tableName, new TableInfo(tableName));
                switch (group)
                {
                    case TableGroup.master: masterTables.Add(tableName); break;
                    case TableGroup.document: documentTables.Add(tableName); break;
                }
        }

        private List<FieldSchema> LoadSchema(SqlConnection connection, string tableName)
        {
            List<FieldSchema> schema = new List<FieldSchema>();
            // Filters by TABLE_NAME alone and orders by ORDINAL_POSITION, so columns come out in
            // table definition order.
            string sql = "SELECT COLUMN_NAME, DATA_TYPE, NUMERIC_PRECISION, NUMERIC_SCALE, CHARACTER_MAXIMUM_LENGTH FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @TableName ORDER BY ORDINAL_POSITION";
            SqlCommand command = new SqlCommand(sql, connection);
            command.Parameters.AddWithValue("@TableName", tableName);
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    FieldSchema info = new FieldSchema();
                    info.Name = DataReaderHelper.GetString(reader, 0);
                    string type = DataReaderHelper.GetString(reader, 1);
                    // SqlDbType has no Numeric member, so "numeric" is mapped to Decimal by hand.
                    // Other names are parsed ignoring case, so "nvarchar" becomes
                    // SqlDbType.NVarChar, and a name with no SqlDbType member makes Enum.Parse
                    // throw ArgumentException.
                    if (type == "numeric")
                    {
                        info.Type = SqlDbType.Decimal;
                    }
                    else
                    {
                        info.Type = (SqlDbType)Enum.Parse(typeof(SqlDbType), type, true);
                    }
                    info.Precision = DataReaderHelper.GetByte(reader, 2);
                    info.Escala = DataReaderHelper.GetInt(reader, 3);
                    // CHARACTER_MAXIMUM_LENGTH is NULL, and so 0 here, for non-character types,
                    // and -1 for max-length types.
                    info.Size = DataReaderHelper.GetInt(reader, 4);
                    schema.Add(info);
                }
            }
            return schema;
        }

        private List<string> GetPrimaryKeys(SqlConnection connection, string tableName)
        {
            List<string> primaryKeys = new List<string>();
            StringBuilder sql = new StringBuilder();
            // Joins table constraints to key column usage on the constraint name to list the
            // columns of the table's PRIMARY KEY constraint; a table without one yields an empty
            // list.
            sql.AppendLine(" SELECT c.COLUMN_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS pk, ");
            sql.AppendLine(" INFORMATION_SCHEMA.KEY_COLUMN_USAGE c ");
            sql.AppendLine(" WHERE pk.TABLE_NAME = @TableName AND CONSTRAINT_TYPE = 'PRIMARY KEY'");
            sql.AppendLine(" AND c.TABLE_NAME = pk.TABLE_NAME and c.CONSTRAINT_NAME = pk.CONSTRAINT_NAME");
            SqlCommand command = new SqlCommand(sql.ToString(), connection);
            command.Parameters.AddWithValue("@TableName", tableName);
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    primaryKeys.Add(DataReaderHelper.GetString(reader, 0));
                }
            }
            return primaryKeys;
        }
        #endregion
    }
}
