/*
 * Builds the SQL text and parameters for the TipoVenta table and maps a read row into a TipoVenta
 * entity. GetDataMap defines the columns once, and the select, insert and update texts are
 * generated from it. Build reads the result by ordinal, so the map's order must match it.
 * Parameters can be declared and filled in one step. They can also be declared once with
 * SetParametrosCommand(command, null) and filled later by SetValuesCommand, which lets one command
 * be reused for several entities.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using System.Data;
using DRADEVO.Entities;
using DRADEVO.Base;
namespace DRADEVO.DataService
{
    ///---------------------------------------------------------------------------
    /// <summary>
    /// Clase auxiliar de TipoVenta
    /// </summary>
    ///---------------------------------------------------------------------------
    public static class SqlHelperTipoVenta
    {
        /// <summary>
        /// Key first, then 15 fields. Build reads them as ordinals 0 to 15 in this order, so a
        /// column inserted in the middle shifts every later read.
        /// </summary>
        public static DataMap GetDataMap()
        {
            DataMap dataMap = new DataMap();
            dataMap.TableName = "TipoVenta";

            dataMap.AddKeyField("IdTipoVenta", "IdTipoVenta", false);
            dataMap.AddField("Descripcion");
            dataMap.AddField("Venta_ImprimirEtiqueta");
            dataMap.AddField("Venta_ImpresoraEtiqueta");
            dataMap.AddField("Venta_FormatoEtiqueta");
            dataMap.AddField("Total_ImprimirTiquet");
            dataMap.AddField("Total_ImpresoraTiquet");
            dataMap.AddField("Total_FormatoTiquet");
            dataMap.AddField("Total_ImprimirEtiqueta");
            dataMap.AddField("Total_ImpresoraEtiqueta");
            dataMap.AddField("Total_FormatoEtiqueta");
            dataMap.AddField("CobrarVenta");
            dataMap.AddField("IdFamiliaPorDefecto");
            dataMap.AddField("ZoomArticulos");
			dataMap.AddField("PosicionDisplay");
			dataMap.AddField("AbrirCajon");
			
            return dataMap;
        }
        public static string GetSelectAll()
        {
            DataMap dataMap = GetDataMap();
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(String.Format(@"SELECT {0} FROM TipoVenta TV", dataMap.GetSelectFields("TV")));
            return builder.ToString();
        }
        public static string GetSelectOne()
        {
            DataMap dataMap = GetDataMap();
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(String.Format(@"SELECT {0} FROM TipoVenta TV WHERE TV.IdTipoVenta = @IdTipoVenta", dataMap.GetSelectFields("TV")));
            return builder.ToString();
        }
        /// <summary>
        /// Returns the sale type of each terminal, one row per terminal. With two terminals on the
        /// same type, that type comes back twice. A terminal whose IdTipoVenta is NULL, as the
        /// terminal helper saves a zero, yields no row because of the INNER JOIN.
        /// </summary>
        public static string GetSelectTipoVentaDefectoTerminal()
        {
            DataMap dataMap = GetDataMap();
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(String.Format(@"SELECT {0} FROM TipoVenta TV", dataMap.GetSelectFields("TV")));
            builder.AppendLine(@"INNER JOIN Terminal T ON (T.IdTipoVenta = TV.IdTipoVenta)");
            return builder.ToString();
        }
        #region Construye una entidad
        /// <summary>
        /// Unlike the terminal Build, no joined column follows the mapped ones, so the last ordinal
        /// read is 15. The column order must match GetDataMap.
        /// </summary>
        public static TipoVenta Build(IDataReader dr)
        {
			TipoVenta entity = new TipoVenta();
            entity.IdTipoVenta = (int)DataReaderHelper.GetInt(dr, 0);
            entity.Descripcion = (string)DataReaderHelper.GetString(dr, 1);
            entity.Venta_ImprimirEtiqueta = (bool)DataReaderHelper.GetBoolean(dr, 2);
            entity.Venta_ImpresoraEtiqueta = (short)DataReaderHelper.GetSmallInt(dr, 3);
            entity.Venta_FormatoEtiqueta = (int)DataReaderHelper.GetInt(dr, 4);
            entity.Total_ImprimirTiquet = (bool)DataReaderHelper.GetBoolean(dr, 5);
            entity.Total_ImpresoraTiquet = (short)DataReaderHelper.GetSmallInt(dr, 6);
            entity.Total_FormatoTiquet = (int)DataReaderHelper.GetInt(dr, 7);
            entity.Total_ImprimirEtiqueta = (bool)DataReaderHelper.GetBoolean(dr, 8);
            entity.Total_ImpresoraEtiqueta = (short)DataReaderHelper.GetSmallInt(dr, 9);
            entity.Total_FormatoEtiqueta = (int)DataReaderHelper.GetInt(dr, 10);
            entity.CobrarVenta = (bool)DataReaderHelper.GetBoolean(dr, 11);
            entity.IdFamiliaPorDefecto = (int)DataReaderHelper.GetInt(dr, 12);
            entity.ZoomArticulos = (short)DataReaderHelper.GetSmallInt(dr, 13);
			entity.PosicionDisplay = (short)DataReaderHelper.GetSmallInt(dr, 14);
			entity.AbrirCajon = DataReaderHelper.GetBoolean(dr, 15);
            entity.ClearState();

			return entity;
     
		}
        #endregion
        #region INSERT, UPDATE, DELETE Metodos
        /// <summary>
        /// Only the table name is written here. The rest is the map's InsertFields, bound through
        /// SetParametrosCommand and SetValuesCommand.
        /// </summary>
        public static string GetInsert()
        {
            DataMap dataMap = GetDataMap();
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(String.Format(@" INSERT INTO {0} ", dataMap.TableName));
            builder.AppendLine(dataMap.InsertFields);            
            return builder.ToString();
        }
        public static string GetUpdate()
        {
            DataMap dataMap = GetDataMap();
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(String.Format(@" UPDATE {0} SET", dataMap.TableName));
            builder.AppendLine(dataMap.UpdateFields);
            builder.AppendLine(@"WHERE IdTipoVenta = @IdTipoVenta");

            return builder.ToString();
        }
        /// <summary>
        /// Declares the 16 typed parameters and fills them only when an entity is given. A null
        /// entity leaves them declared with no value, ready for SetValuesCommand.
        /// </summary>
        public static void SetParametrosCommand(SqlCommand command, TipoVenta tipoVenta)
        {
            command.Parameters.Add(new SqlParameter("@IdTipoVenta", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Descripcion", SqlDbType.NVarChar, 50));
            command.Parameters.Add(new SqlParameter("@Venta_ImprimirEtiqueta", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@Venta_ImpresoraEtiqueta", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@Venta_FormatoEtiqueta", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Total_ImprimirTiquet", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@Total_ImpresoraTiquet", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@Total_FormatoTiquet", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Total_ImprimirEtiqueta", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@Total_ImpresoraEtiqueta", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@Total_FormatoEtiqueta", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@CobrarVenta", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@IdFamiliaPorDefecto", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@ZoomArticulos", SqlDbType.SmallInt));
			command.Parameters.Add(new SqlParameter("@PosicionDisplay", SqlDbType.SmallInt));
			command.Parameters.Add(new SqlParameter("@AbrirCajon", SqlDbType.Bit));
			if (tipoVenta != null)
				SetValuesCommand(command, tipoVenta);
        }
        /// <summary>
        /// Assigns every declared parameter from the entity. It looks parameters up by name, so
        /// SetParametrosCommand must have run first on this command. A null entity is ignored and
        /// the previous values stay, so a reused command would repeat the last entity's values.
        /// </summary>
        public static void SetValuesCommand(SqlCommand command, TipoVenta tipoVenta)
        {
		    if (tipoVenta != null)
            {
                // Zero ids are sent as 0, not NULL, unlike in the terminal helper. Only
                // Descripcion goes through GetStringOrDBNull.
                command.Parameters["@IdTipoVenta"].Value = tipoVenta.IdTipoVenta;
                command.Parameters["@Descripcion"].Value = ParamsHelper.GetStringOrDBNull(tipoVenta.Descripcion);
                command.Parameters["@Venta_ImprimirEtiqueta"].Value = tipoVenta.Venta_ImprimirEtiqueta;
                command.Parameters["@Venta_ImpresoraEtiqueta"].Value = tipoVenta.Venta_ImpresoraEtiqueta;
                command.Parameters["@Venta_FormatoEtiqueta"].Value = tipoVenta.Venta_FormatoEtiqueta;
                command.Parameters["@Total_ImprimirTiquet"].Value = tipoVenta.Total_ImprimirTiquet;
                command.Parameters["@Total_ImpresoraTiquet"].Value = tipoVenta.Total_ImpresoraTiquet;
                command.Parameters["@Total_FormatoTiquet"].Value = tipoVenta.Total_FormatoTiquet;
                command.Parameters["@Total_ImprimirEtiqueta"].Value = tipoVenta.Total_ImprimirEtiqueta;
                command.Parameters["@Total_ImpresoraEtiqueta"].Value = tipoVenta.Total_ImpresoraEtiqueta;
                command.Parameters["@Total_FormatoEtiqueta"].Value = tipoVenta.Total_FormatoEtiqueta;
                command.Parameters["@CobrarVenta"].Value = tipoVenta.CobrarVenta;
                command.Parameters["@IdFamiliaPorDefecto"].Value = tipoVenta.IdFamiliaPorDefecto;
                command.Parameters["@ZoomArticulos"].Value = tipoVenta.ZoomArticulos;
				command.Parameters["@PosicionDisplay"].Value = tipoVenta.PosicionDisplay;
				command.Parameters["@AbrirCajon"].Value = tipoVenta.AbrirCajon;
			
            }
        }
        #endregion
         

    }
}
