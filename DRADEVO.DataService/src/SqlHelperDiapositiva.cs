/*
 * Maps the Diapositiva table to the slide entity and builds the SQL text and parameters for
 * reading, inserting and updating its rows. GetDataMap is the shared column list: GetSelect,
 * GetInsert and GetUpdate all take the table and fields from it, and Build reads a selected row
 * back by column position. SetParametrosCommand declares the eight parameters and SetValuesCommand
 * fills them by index, so a command can be prepared once without values and refilled for each
 * slide.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperDiapositiva
    {
        public static DataMap GetDataMap()
        {
            var result = new DataMap { TableName = "Diapositiva" };

            // The order of these fields is the order Build reads by ordinal (0 to 7) and the order
            // SetParametrosCommand adds parameters, so adding or moving a field means changing all
            // three together.
            result.AddKeyField("IdDiapositiva", "IdDiapositiva", false);
            result.AddField("IdPresentacion");
            result.AddField("Posicion");
            result.AddField("Imagen");
            result.AddField("OffsetImagenX");
            result.AddField("OffsetImagenY");
            result.AddField("TipoAjusteImagen");
            result.AddField("PathImagen");

            return result;
        }

        public static string GetSelect(Guid idPresentacion)
        {
            var dataMap = GetDataMap();

            var sb = new StringBuilder();
            // The alias D is passed to GetSelectFields for the column list; the caller must supply
            // @IdPresentacion, and ORDER BY Posicion returns one presentation's slides in their
            // position order.
            sb.AppendLine(string.Format("SELECT {0} FROM {1} D", dataMap.GetSelectFields("D"), dataMap.TableName));
            sb.AppendLine("WHERE IdPresentacion=@IdPresentacion");
            sb.AppendLine("ORDER BY Posicion");

            return sb.ToString();
        }

        public static Diapositiva Build(IDataReader reader)
        {
            var result = new Diapositiva();

            result.IdDiapositiva = DataReaderHelper.GetGuid(reader, 0);
            result.IdPresentacion = DataReaderHelper.GetGuid(reader, 1);
            result.Posicion = DataReaderHelper.GetSmallInt(reader, 2);
            result.Imagen = DataReaderHelper.GetBytes(reader, 3);
            result.OffsetImagenX = DataReaderHelper.GetDouble(reader, 4);
            result.OffsetImagenY = DataReaderHelper.GetDouble(reader, 5);
            // The stored smallint is cast straight to the enum, so a value with no named member is
            // kept as its number rather than rejected.
            result.TipoAjusteImagen = (Diapositiva.TipoAjuste)DataReaderHelper.GetSmallInt(reader, 6);
            result.PathImagen = DataReaderHelper.GetString(reader, 7);
            // Runs only after every setter has filled the entity, so the state it clears is the
            // one reached by loading the row.
            result.ClearState();

            return result;
        }

        public static string GetInsert()
        {
            var sb = new StringBuilder();
            var datamap = GetDataMap();

            sb.AppendLine(string.Format("INSERT INTO {0}", datamap.TableName));
            sb.AppendLine(datamap.InsertFields);

            return sb.ToString();
        }

        public static string GetUpdate()
        {
            var dataMap = GetDataMap();

            var sb = new StringBuilder();
            sb.AppendLine(string.Format("UPDATE {0} SET", dataMap.TableName));
            sb.AppendLine(dataMap.UpdateFields);
            sb.AppendLine("WHERE IdDiapositiva=@IdDiapositiva");

            return sb.ToString();
        }

        public static void SetParametrosCommand(SqlCommand command, Diapositiva diapositiva)
        {
            command.Parameters.Add(new SqlParameter("@IdDiapositiva", SqlDbType.UniqueIdentifier));
            command.Parameters.Add(new SqlParameter("@IdPresentacion", SqlDbType.UniqueIdentifier));
            command.Parameters.Add(new SqlParameter("@Posicion", SqlDbType.SmallInt));
            // Declaring the size as int.MaxValue lets the image parameter carry a byte array of
            // any length.
            command.Parameters.Add(new SqlParameter("@Imagen", SqlDbType.Image, int.MaxValue));
            command.Parameters.Add(new SqlParameter("@OffsetImagenX", SqlDbType.Float));
            command.Parameters.Add(new SqlParameter("@OffsetImagenY", SqlDbType.Float));
            command.Parameters.Add(new SqlParameter("@TipoAjusteImagen", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@PathImagen", SqlDbType.NVarChar, 255));

            // With a null slide the parameters are only declared, to be filled later through
            // SetValuesCommand.
            if (diapositiva != null)
            {
                SetValuesCommand(command, diapositiva);
            }
        }

        public static void SetValuesCommand(SqlCommand command, Diapositiva diapositiva)
        {
            // Values are set by position, so this relies on the parameters having been added in
            // SetParametrosCommand's order; the enum goes back as the same smallint that Build
            // reads.
            command.Parameters[0].Value = diapositiva.IdDiapositiva;
            command.Parameters[1].Value = diapositiva.IdPresentacion;
            command.Parameters[2].Value = diapositiva.Posicion;
            command.Parameters[3].Value = ParamsHelper.GetImageOrDBNull(diapositiva.Imagen);
            command.Parameters[4].Value = diapositiva.OffsetImagenX;
            command.Parameters[5].Value = diapositiva.OffsetImagenY;
            command.Parameters[6].Value = (short)diapositiva.TipoAjusteImagen;            
            command.Parameters[7].Value = ParamsHelper.GetStringOrDBNull(diapositiva.PathImagen);            
        }
    }
}
