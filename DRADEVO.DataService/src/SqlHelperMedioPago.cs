/*
 * Builds the SQL text and parameters for reading and writing payment-method rows in the MedioPago
 * table, and turns result rows back into MedioPago entities. GetDataMap is the shared column list
 * that every SELECT, INSERT and UPDATE builder starts from. Build reads columns by position, and
 * SetValuesCommand fills parameters by position, so both depend on the field order declared in
 * GetDataMap. Callers get only SQL text from the SELECT builders and must attach the named
 * parameters that text uses.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Media.Animation;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.DataService
{
    public static class SqlHelperMedioPago
    {
        public static DataMap GetDataMap()
        {
            // A new map is built on every call, so no state is shared between the SQL builders.
            DataMap map = new DataMap() { TableName = "MedioPago" };

            map.AddKeyField("IdMedioPago", "IdMedioPago", false);
            // Build reads ordinals 1 to 8 in the same order the fields are added here, so
            // reordering or inserting a field needs matching changes in Build,
            // SetParametrosCommand and SetValuesCommand.
            map.AddField("Descripcion");
            map.AddField("IsMetalico");
            map.AddField("IsACredito");
            map.AddField("AdmiteCambio");
            map.AddField("Imagen");
            map.AddField("DispositivoCobroElectronico");
            map.AddField("TipoCobroElectronico");
            map.AddField("IsDescatalogado");

            return map;
        }

        public static string GetSelect(FiltroMedioPago filtro)
        {
            DataMap map = GetDataMap();

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(String.Format("SELECT {0} FROM MedioPago MP", map.GetSelectFields("MP")));
            // A null filter adds no WHERE clause and returns every row, including discontinued
            // ones.
            if (filtro != null)
            {
                // Four outcomes are possible: hidden discontinued rows with a description filter,
                // hidden discontinued rows only, a description filter only, or no WHERE clause
                // when VerDescatalogados is true and Descripcion is empty. When Descripcion is
                // non-empty, the caller must add @Descripcion to the command.
                if (!filtro.VerDescatalogados && !String.IsNullOrEmpty(filtro.Descripcion))
                {
                    // The LIKE wraps the value in wildcards, so a description of "ta" matches any
                    // description containing "ta".
                    sb.AppendLine("WHERE MP.IsDescatalogado = 0 AND MP.Descripcion LIKE '%'+@Descripcion+'%'");
                }
                else if (!filtro.VerDescatalogados)
                {
                    sb.AppendLine("WHERE MP.IsDescatalogado = 0");
                }
                else if (!String.IsNullOrEmpty(filtro.Descripcion))
                {
                    sb.AppendLine("WHERE MP.Descripcion LIKE '%'+@Descripcion+'%'");
                }
            }
            
            return sb.ToString();
        }
        
        public static string GetSelect(int idMedioPago)
        {
            DataMap map = GetDataMap();

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(String.Format("SELECT {0} FROM MedioPago MP", map.GetSelectFields("MP")));
            // The caller must supply @IdMedioPago.
            sb.AppendLine("WHERE IdMedioPago=@IdMedioPago");

            return sb.ToString();
        }

        public static string GetSelectMedioPagoDefectoTerminal()
        {
            DataMap map = GetDataMap();

            StringBuilder sb = new StringBuilder();            

            // This returns at most one row: the payment method whose id is stored as the default
            // on the terminal named by @NombreTerminal.
            sb.AppendLine(String.Format("SELECT TOP(1) {0} FROM MedioPago MP", map.GetSelectFields("MP")));
            // With an inner join, a terminal with no matching payment method yields no rows.
            sb.AppendLine("INNER JOIN Terminal T ON (T.IdMedioPagoDefecto = MP.IdMedioPago)");   
            sb.AppendLine("WHERE T.NombreTerminal= @NombreTerminal");

            return sb.ToString();
        }

        public static string GetSelectMedioPagoMetalico()
        {
            var map = GetDataMap();

            StringBuilder sb = new StringBuilder();

            // This returns at most one row among those with IsMetalico = 1.
            sb.AppendLine(String.Format("SELECT TOP(1) {0} FROM MedioPago MP", map.GetSelectFields("MP")));
            sb.AppendLine("WHERE MP.IsMetalico = 1");

            return sb.ToString();
        }

        public static MedioPago Build(IDataReader dr)
        {
            MedioPago medioPago = new MedioPago();
            medioPago.IdMedioPago = DataReaderHelper.GetInt(dr, 0);
            medioPago.Descripcion = DataReaderHelper.GetString(dr, 1);
            medioPago.IsMetalico = DataReaderHelper.GetBoolean(dr, 2);
            medioPago.IsACredito = DataReaderHelper.GetBoolean(dr, 3);
            medioPago.AdmiteCambio = DataReaderHelper.GetBoolean(dr, 4);
            medioPago.Imagen = DataReaderHelper.GetBytes(dr, 5);
            medioPago.DispositivoCobroElectronico = DataReaderHelper.GetString(dr, 6);
            medioPago.TipoCobroElectronico = DataReaderHelper.GetString(dr, 7);
            medioPago.IsDescatalogado = DataReaderHelper.GetBoolean(dr, 8);

            // ClearState runs only after all nine properties have been assigned from the reader.
            medioPago.ClearState();
            return medioPago;
        }

        public static string GetInsert()
        {
            DataMap map = GetDataMap();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format(" INSERT INTO {0} ", map.TableName));
            // The column and value lists come from the map, so the parameter names must match the
            // ones added in SetParametrosCommand.
            sb.AppendLine(map.InsertFields);

            return sb.ToString();
        }  

        public static string GetUpdate()
        {
            DataMap map = GetDataMap();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format(" UPDATE {0} SET", map.TableName));
            sb.AppendLine(map.UpdateFields);
            // The key is used only in the WHERE clause.
            sb.AppendLine("WHERE IdMedioPago = @IdMedioPago");

            return sb.ToString();
        }

        public static void SetParametrosCommand(SqlCommand command, MedioPago medioPago)
        {
            // The nine parameters are added in the fixed order that SetValuesCommand indexes from
            // 0 to 8.
            command.Parameters.Add(new SqlParameter("@IdMedioPago", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Descripcion", SqlDbType.NVarChar, 50));
            command.Parameters.Add(new SqlParameter("@IsMetalico", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@IsACredito", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@AdmiteCambio", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@Imagen", SqlDbType.Image, Int32.MaxValue));
            command.Parameters.Add(new SqlParameter("@DispositivoCobroElectronico", SqlDbType.NVarChar, 30));
            command.Parameters.Add(new SqlParameter("@TipoCobroElectronico", SqlDbType.NVarChar, 30));
            command.Parameters.Add(new SqlParameter("@IsDescatalogado", SqlDbType.Bit));

            // With a null entity, the parameters are only declared, and values can be assigned
            // later through SetValuesCommand.
            if (medioPago != null)
            {
                SetValuesCommand(command, medioPago);
            }
        }

        public static void SetValuesCommand(SqlCommand command, MedioPago medioPago)
        {
            // A null entity leaves whatever values the parameters already hold.
            if (medioPago != null)
            {
                command.Parameters[0].Value = medioPago.IdMedioPago;
                // Text and image values go through ParamsHelper so that they can become DBNull,
                // while the int and bit values are assigned directly.
                command.Parameters[1].Value = ParamsHelper.GetStringOrDBNull(medioPago.Descripcion);
                command.Parameters[2].Value = medioPago.IsMetalico;
                command.Parameters[3].Value = medioPago.IsACredito;
                command.Parameters[4].Value = medioPago.AdmiteCambio;
                command.Parameters[5].Value = ParamsHelper.GetImageOrDBNull(medioPago.Imagen);
                command.Parameters[6].Value = ParamsHelper.GetStringOrDBNull(medioPago.DispositivoCobroElectronico);
                command.Parameters[7].Value = ParamsHelper.GetStringOrDBNull(medioPago.TipoCobroElectronico);
                command.Parameters[8].Value = medioPago.IsDescatalogado;
            }
        }
    }
}
