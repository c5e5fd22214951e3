/*
 * Builds SQL text and parameters for the Presentacion table from one DataMap whose field order
 * sets the select column order that Build reads by position. Build turns two small-integer columns
 * into the WPF VerticalAlignment and the ProporcionPantalla enums, and SetValuesCommand sends them
 * back as numbers. SetParametrosCommand declares all eight parameters and fills them only when
 * given an entity, so a caller can declare once and set values later through SetValuesCommand.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows;

using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperPresentacion
    {
        public static DataMap GetDataMap()
        {
            DataMap datamap = new DataMap
                                  {
                                      TableName = "Presentacion"
                                  };
            datamap.AddKeyField("IdPresentacion", "IdPresentacion", false);
            datamap.AddField("Descripcion");
            datamap.AddField("MostrarVentaEnSubTotal");
            datamap.AddField("MostrarVentaEnModoTPV");
            datamap.AddField("IntervaloEntreDiapositivas");
            datamap.AddField("PosicionDisplay");
            datamap.AddField("TransicionEntreDiapositivas");
            datamap.AddField("ProporcionPantalla");
            return datamap;
        }
        public static string GetSelect(string filtro)
        {
            DataMap datamap = GetDataMap();
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(string.Format("SELECT {0} FROM {1} P", datamap.GetSelectFields("P"), datamap.TableName));
            // An empty or null filter adds no WHERE clause, and the caller then needs no
            // @Descripcion parameter.
            if (!String.IsNullOrEmpty(filtro))
            {
                // Filters of up to three characters match at the start of the description, longer
                // ones anywhere in it: "ab" becomes LIKE 'ab%' and "jamon" LIKE '%jamon%'. Only
                // the longer branch applies LOWER to the parameter.
                if (filtro.Length <= 3)
                {
                    stringBuilder.AppendLine("WHERE LOWER(Descripcion) LIKE @Descripcion+'%'");
                }
                else
                {
                    stringBuilder.AppendLine("WHERE LOWER(Descripcion) LIKE + '%'+LOWER(@Descripcion)+'%'");        
                }
            }
            stringBuilder.AppendLine("ORDER BY P.Descripcion");
            return stringBuilder.ToString();
        }

        public static string GetSelect()
        {
            DataMap datamap = GetDataMap();
            // No WHERE and no ORDER BY, so every row comes back in whatever order the server
            // returns.
            string strGetSelect = string.Format("SELECT {0} FROM {1} P", datamap.GetSelectFields("P"),datamap.TableName);
            return strGetSelect;
        }

        public static string GetSelect(Guid idPresentacion)
        {
            DataMap datamap = GetDataMap();
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(string.Format("SELECT {0} FROM {1} P", datamap.GetSelectFields("P"), datamap.TableName));
            // The caller must add @IdPresentacion; this method only returns the text.
            stringBuilder.AppendLine("WHERE IdPresentacion=@IdPresentacion");
            return stringBuilder.ToString();
        }

        public static Presentacion Build(IDataReader reader)
        {
            var presentacion = new Presentacion
                                   {
                                        IdPresentacion = DataReaderHelper.GetGuid(reader, 0) ,
                                        Descripcion = DataReaderHelper.GetString(reader, 1) ,
                                        MostrarVentaEnSubTotal = DataReaderHelper.GetBoolean(reader, 2) ,
                                        MostrarVentaEnModoTPV = DataReaderHelper.GetBoolean(reader, 3),
                                        IntervaloEntreDiapositivas = DataReaderHelper.GetInt(reader, 4),
                                        PosicionDisplay= (VerticalAlignment) DataReaderHelper.GetSmallInt(reader, 5),
                                        TransicionEntreDiapositivas= DataReaderHelper.GetBoolean(reader, 6),
                                        ProporcionPantalla= (ProporcionPantalla) DataReaderHelper.GetSmallInt(reader, 7)
                                   };
            // Called only after every property is assigned, so it applies to the fully built row.
            presentacion.ClearState();
            return presentacion;
        }

        public static string GetInsert()
        {
            DataMap datamap = GetDataMap();
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(string.Format( "INSERT INTO {0}" , datamap.TableName));
            stringBuilder.AppendLine(datamap.InsertFields);
            // Parameter names in the DataMap's insert list must match those declared in
            // SetParametrosCommand.
            return stringBuilder.ToString();
        }

        public static string GetUpdate()
        {
            DataMap datamap = GetDataMap();
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(string.Format("UPDATE {0} SET", datamap.TableName));
            stringBuilder.AppendLine(datamap.UpdateFields);
            stringBuilder.AppendLine("WHERE IdPresentacion = @IdPresentacion");

            return stringBuilder.ToString();
        }

        public static void SetParametrosCommand(SqlCommand command, Presentacion presentacion)
        {
            // SetValuesCommand fills by index 0 to 7, so this add order must be kept and the
            // command must have no earlier parameters.
            command.Parameters.Add(new SqlParameter("@IdPresentacion", SqlDbType.UniqueIdentifier));
            command.Parameters.Add(new SqlParameter("@Descripcion", SqlDbType.NVarChar, 80));
            command.Parameters.Add(new SqlParameter("@MostrarVentaEnSubTotal", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@MostrarVentaEnModoTPV", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@IntervaloEntreDiapositivas", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@PosicionDisplay", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@TransicionEntreDiapositivas", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@ProporcionPantalla", SqlDbType.SmallInt));

            // With a null entity the parameters are only declared and stay without values until
            // SetValuesCommand runs.
            if (presentacion != null) 
            {
                SetValuesCommand(command, presentacion);
            }

        }

        public static void SetValuesCommand(SqlCommand command, Presentacion presentacion)
        {
            command.Parameters[0].Value = presentacion.IdPresentacion;
            command.Parameters[1].Value = ParamsHelper.GetStringOrDBNull(presentacion.Descripcion);
            command.Parameters[2].Value = presentacion.MostrarVentaEnSubTotal;
            command.Parameters[3].Value = presentacion.MostrarVentaEnModoTPV;
            command.Parameters[4].Value = presentacion.IntervaloEntreDiapositivas;
            // Enums are sent as plain numbers so the SmallInt parameters receive integers rather
            // than enum values.
            command.Parameters[5].Value = (int)presentacion.PosicionDisplay;
            command.Parameters[6].Value = presentacion.TransicionEntreDiapositivas;
            command.Parameters[7].Value = (short)presentacion.ProporcionPantalla;

        }
    }
}
