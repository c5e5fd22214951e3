using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    /// <summary>
    /// SQL, parámetros y construcción de Sistema para la tabla Sistema (una sola fila).
    /// IdPresentacion no está en el mapa: lo guarda DataServicePresentacion.
    /// </summary>
    public static class SqlHelperSistema
    {
        #region Datamap

        /// <summary>
        /// El orden de los campos fija el de las columnas que Build lee por posición.
        /// </summary>
        public static DataMap GetDataMap()
        {
            DataMap dataMap = new DataMap();
            dataMap.TableName = "Sistema";
            dataMap.AddKeyField("IdSistema", "IdSistema", false);
            dataMap.AddField("ImpuestosIncluidos");
            dataMap.AddField("IdMonedaPrincipal");
            dataMap.AddField("IdImpuestoDefecto");
            dataMap.AddField("PermisosVenta");
            dataMap.AddField("PermisosSubTotal");
            dataMap.AddField("TipoNumeracionTiquets");
            dataMap.AddField("IdEtiquetaDefecto");
            dataMap.AddField("IdTiquetDefecto");
            dataMap.AddField("DestinoPresentacion");
            dataMap.AddField("UsarControlPresencia");
            dataMap.AddField("MinutosInactividad");
            dataMap.AddField("MostrarConInactividad");
            dataMap.AddField("OcultarDisplayConInactividad");
            return dataMap;
        }

        #endregion

        #region SQL

        /// <summary>
        /// La fila de Sistema con las descripciones del tiquet, la etiqueta y el impuesto por defecto.
        /// </summary>
        public static string GetSelect()
        {
            DataMap dataMap = GetDataMap();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("SELECT TOP(1) {0},", dataMap.GetSelectFields("S")));
            sql.AppendLine("PT.Descripcion, PE.Descripcion, I.Descripcion");
            sql.AppendLine("FROM Sistema S");
            sql.AppendLine("LEFT JOIN PlantillaTiquet PT ON PT.IdPlantillaTiquet = S.IdTiquetDefecto");
            sql.AppendLine("LEFT JOIN PlantillaEtiqueta PE ON PE.IdPlantilla = S.IdEtiquetaDefecto");
            sql.AppendLine("LEFT JOIN Impuesto I ON I.IdImpuesto = S.IdImpuestoDefecto");
            return sql.ToString();
        }

        public static string GetInsert()
        {
            DataMap dataMap = GetDataMap();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("INSERT INTO {0} ", dataMap.TableName));
            sql.AppendLine(dataMap.InsertFields);
            return sql.ToString();
        }

        public static string GetUpdate()
        {
            DataMap dataMap = GetDataMap();
            // Los permisos solo los escriben SetPermisosVenta y SetPermisosSubTotal; GetSelect los lee y GetInsert los inserta.
            foreach (FieldMap fieldMap in dataMap.Fields)
                if (fieldMap.FieldName.StartsWith("Permisos")) fieldMap.IsReadOnly = true;
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format(" UPDATE {0} SET", dataMap.TableName));
            sql.AppendLine(dataMap.UpdateFields);
            sql.AppendLine("WHERE IdSistema = @IdSistema");
            return sql.ToString();
        }

        #endregion

        /// <summary>
        /// Lee las columnas 0 a 13 del mapa y, detrás, las tres descripciones de GetSelect.
        /// </summary>
        public static Sistema Build(IDataReader dr)
        {
            Sistema sistema = new Sistema();
            sistema.IdSistema = DataReaderHelper.GetGuid(dr, 0);
            sistema.ImpuestosIncluidos = DataReaderHelper.GetBoolean(dr, 1);
            sistema.IdMonedaPrincipal = DataReaderHelper.GetInt(dr, 2);
            sistema.IdImpuestoDefecto = DataReaderHelper.GetInt(dr, 3);
            sistema.PermisosVenta = DataReaderHelper.GetString(dr, 4);
            sistema.PermisosSubTotal = DataReaderHelper.GetString(dr, 5);
            sistema.TipoNumeracionTiquets = DataReaderHelper.GetSmallInt(dr, 6);
            sistema.IdEtiquetaDefecto = DataReaderHelper.GetInt(dr, 7);
            sistema.IdTiquetDefecto = DataReaderHelper.GetInt(dr, 8);
            sistema.DestinoPresentacion = DataReaderHelper.GetSmallInt(dr, 9);
            sistema.UsarControlPresencia = DataReaderHelper.GetBoolean(dr, 10);
            sistema.MinutosInactividad = DataReaderHelper.GetSmallInt(dr, 11);
            sistema.MostrarConInactividad = DataReaderHelper.GetBoolean(dr, 12);
            sistema.OcultarDisplayConInactividad = DataReaderHelper.GetBoolean(dr, 13);
            sistema.DescripcionTiquetDefecto = DataReaderHelper.GetString(dr, 14);
            sistema.DescripcionEtiquetaDefecto = DataReaderHelper.GetString(dr, 15);
            sistema.DescripcionImpuestoDefecto = DataReaderHelper.GetString(dr, 16);
            sistema.IsNew = false;
            sistema.IsModified = false;
            return sistema;
        }

        #region SQLCOMANDS

        public static void SetParametrosCommand(SqlCommand command, Sistema sistema)
        {
            command.Parameters.Add(new SqlParameter("@IdSistema", SqlDbType.UniqueIdentifier));
            command.Parameters.Add(new SqlParameter("@ImpuestosIncluidos", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@IdMonedaPrincipal", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdImpuestoDefecto", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@PermisosVenta", SqlDbType.NVarChar, 30));
            command.Parameters.Add(new SqlParameter("@PermisosSubTotal", SqlDbType.NVarChar, 30));
            command.Parameters.Add(new SqlParameter("@TipoNumeracionTiquets", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@IdEtiquetaDefecto", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdTiquetDefecto", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@DestinoPresentacion", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@UsarControlPresencia", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@MinutosInactividad", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@MostrarConInactividad", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@OcultarDisplayConInactividad", SqlDbType.Bit));

            if (sistema != null)
            {
                command.Parameters[0].Value = sistema.IdSistema;
                command.Parameters[1].Value = sistema.ImpuestosIncluidos;
                command.Parameters[2].Value = sistema.IdMonedaPrincipal;
                command.Parameters[3].Value = sistema.IdImpuestoDefecto;
                command.Parameters[4].Value = ParamsHelper.GetStringOrDBNull(sistema.PermisosVenta);
                command.Parameters[5].Value = ParamsHelper.GetStringOrDBNull(sistema.PermisosSubTotal);
                command.Parameters[6].Value = sistema.TipoNumeracionTiquets;
                command.Parameters[7].Value = sistema.IdEtiquetaDefecto;
                command.Parameters[8].Value = sistema.IdTiquetDefecto;
                command.Parameters[9].Value = sistema.DestinoPresentacion;
                command.Parameters[10].Value = sistema.UsarControlPresencia;
                command.Parameters[11].Value = sistema.MinutosInactividad;
                command.Parameters[12].Value = sistema.MostrarConInactividad;
                command.Parameters[13].Value = sistema.OcultarDisplayConInactividad;
            }
        }

        #endregion SQLCOMANDS
    }
}
