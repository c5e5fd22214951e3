/*
 * Builds SQL text, parameter sets and entity objects for two tables, Impuesto and TipoImpuesto,
 * each described by its own DataMap. An Impuesto row refers to up to three TipoImpuesto rows
 * through IdTipoImpuesto1 to IdTipoImpuesto3, and a zero id in any of them is written as NULL. The
 * Build methods read columns by ordinal, and the SetParametrosCommand overloads assign values by
 * index. Because of this, the field order of the maps, the Add calls and the value assignments
 * must stay aligned.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.DataService
{
    public static class SqlHelperImpuesto
    {
        /// <summary>
        /// The order here (key, Descripcion, then the three tax type ids) is the order in which
        /// BuildImpuesto reads ordinals 0 to 4, so reordering these calls must be matched there.
        /// </summary>
        public static DataMap GetDataMapImpuesto()
        {
            DataMap map = new DataMap
            {
                TableName = "Impuesto"
            };
            map.AddKeyField("IdImpuesto", "IdImpuesto", false);
            map.AddField("Descripcion");
            map.AddField("IdTipoImpuesto1");
            map.AddField("IdTipoImpuesto2");
            map.AddField("IdTipoImpuesto3");
          
            return map;
        }


        /// <summary>
        /// BuildTipoImpuesto reads ordinals 0 to 3 in this same order: key, Descripcion,
        /// Porcentaje, AplicarSobreAcumulado.
        /// </summary>
        public static DataMap GetDataMapTipoImpuesto()
        {
            DataMap map = new DataMap
            {
                TableName = "TipoImpuesto"
            };
            map.AddKeyField("IdTipoImpuesto", "IdTipoImpuesto", false);
            map.AddField("Descripcion");
            map.AddField("Porcentaje");
            map.AddField("AplicarSobreAcumulado");

            return map;
        }



        /// <summary>
        /// Returns every Impuesto row with no filter and no ORDER BY, so the rows come back in
        /// whatever order the server chooses.
        /// </summary>
        public static string GetSelectImpuestos()
        {
            DataMap map = GetDataMapImpuesto();
            StringBuilder strB = new StringBuilder();

            strB.AppendLine(string.Format("SELECT {0} FROM Impuesto I", map.GetSelectFields("I")));

            return strB.ToString();
        }

        public static string GetSelectImpuesto()
        {
            DataMap map = GetDataMapImpuesto();
            StringBuilder strB = new StringBuilder();

            strB.AppendLine(string.Format("SELECT {0} FROM Impuesto I", map.GetSelectFields("I")));           
            strB.AppendLine("WHERE I.IdImpuesto =@IdImpuesto");

            return strB.ToString();
        }




        /// <summary>
        /// Returns every TipoImpuesto row unfiltered and unordered, in the column order that
        /// BuildTipoImpuesto expects.
        /// </summary>
        public static string GetSelectTiposImpuesto()
        {
            DataMap map = GetDataMapTipoImpuesto();
            StringBuilder strB = new StringBuilder();

            strB.AppendLine(string.Format("SELECT {0} FROM TipoImpuesto TI", map.GetSelectFields("TI")));

            return strB.ToString();
        }

        /// <summary>
        /// Ordinals 0 to 4 follow the field order of GetDataMapImpuesto. A NULL tax type id is read
        /// back through DataReaderHelper.GetInt, which is the counterpart of writing 0 as NULL.
        /// </summary>
        public static Impuesto BuildImpuesto(IDataReader dr)
        {
            Impuesto impuesto = new Impuesto();

            impuesto.IdImpuesto = DataReaderHelper.GetInt(dr, 0);
            impuesto.Descripcion = DataReaderHelper.GetString(dr, 1);
            impuesto.IdTipoImpuesto1 = DataReaderHelper.GetInt(dr, 2);
            impuesto.IdTipoImpuesto2 = DataReaderHelper.GetInt(dr, 3);
            impuesto.IdTipoImpuesto3 = DataReaderHelper.GetInt(dr, 4);

            impuesto.ClearState();

            return impuesto;
        }

        /// <summary>
        /// Porcentaje is read as a decimal and AplicarSobreAcumulado as a boolean, at ordinals 2
        /// and 3.
        /// </summary>
        public static TipoImpuesto BuildTipoImpuesto(IDataReader dr)
        {
            TipoImpuesto tipoImpuesto = new TipoImpuesto();

            tipoImpuesto.IdTipoImpuesto = DataReaderHelper.GetInt(dr, 0);
            tipoImpuesto.Descripcion = DataReaderHelper.GetString(dr, 1);
            tipoImpuesto.Porcentaje = DataReaderHelper.GetDecimal(dr, 2);
            tipoImpuesto.AplicarSobreAcumulado = DataReaderHelper.GetBoolean(dr, 3);
            tipoImpuesto.ClearState();

            return tipoImpuesto;
        }

        public static string GetInsertImpuesto()
        {
            var map = GetDataMapImpuesto();
            var strB = new StringBuilder();
            strB.AppendLine(string.Format(" INSERT INTO {0} ", map.TableName));
            strB.AppendLine(map.InsertFields);
            return strB.ToString();
        }

        public static string GetInsertTipoImpuesto()
        {
            var map = GetDataMapTipoImpuesto();
            var strB = new StringBuilder();
            strB.AppendLine(string.Format(" INSERT INTO {0} ", map.TableName));
            strB.AppendLine(map.InsertFields);
            return strB.ToString();
        }

        public static string GetUpdateImpuesto()
        {
            var map = GetDataMapImpuesto();
            var strB = new StringBuilder();
            strB.AppendLine(string.Format(" UPDATE {0} SET", map.TableName));
            strB.AppendLine(map.UpdateFields);
            strB.AppendLine("WHERE IdImpuesto = @IdImpuesto");
            return strB.ToString();
        }


        public static string GetUpdateTipoImpuesto()
        {
            var map = GetDataMapTipoImpuesto();
            var strB = new StringBuilder();
            strB.AppendLine(string.Format(" UPDATE {0} SET", map.TableName));
            strB.AppendLine(map.UpdateFields);
            strB.AppendLine("WHERE IdTipoImpuesto = @IdTipoImpuesto");
            return strB.ToString();
        }
       

        /// <summary>
        /// Este parámetro agrega los parámetros luego de haber generado el comand text
        /// </summary>
        /// <param name="command"></param>
        /// <param name="impuesto"></param>
        public static void SetParametrosCommand(SqlCommand command, Impuesto impuesto)
        {
            // The parameters are added by name and type, with Descripcion limited to 50
            // characters. The values below are then assigned by position, so indices 0 to 4 refer
            // to these five Add calls in this order.
            command.Parameters.Add("@IdImpuesto", SqlDbType.Int);
            command.Parameters.Add("@Descripcion", SqlDbType.NVarChar,50);
            command.Parameters.Add("@IdTipoImpuesto1", SqlDbType.Int);
            command.Parameters.Add("@IdTipoImpuesto2", SqlDbType.Int);
            command.Parameters.Add("@IdTipoImpuesto3", SqlDbType.Int);


            // When impuesto is null the five parameters are still added but are left without
            // values.
            if (impuesto != null)
            {
                command.Parameters[0].Value = impuesto.IdImpuesto;
                command.Parameters[1].Value = ParamsHelper.GetStringOrDBNull(impuesto.Descripcion);

                // Each tax type id of 0 is sent as NULL. For example, ids 4, 0 and 0 are sent as
                // 4, NULL and NULL.
                if (impuesto.IdTipoImpuesto1 == 0)
                    command.Parameters[2].Value = DBNull.Value;
                else
                    command.Parameters[2].Value = impuesto.IdTipoImpuesto1;

                if (impuesto.IdTipoImpuesto2 == 0)
                    command.Parameters[3].Value = DBNull.Value;
                else
                    command.Parameters[3].Value = impuesto.IdTipoImpuesto2;

                if (impuesto.IdTipoImpuesto3 == 0)
                    command.Parameters[4].Value = DBNull.Value;
                else
                    command.Parameters[4].Value = impuesto.IdTipoImpuesto3;
              
            }
        }

        /// <summary>
        /// Adds the four TipoImpuesto parameters and fills them by index, in the same order as the
        /// Add calls.
        /// </summary>
        public static void SetParametrosCommand(SqlCommand command, TipoImpuesto tipoImpuesto)
        {
            command.Parameters.Add("@IdTipoImpuesto", SqlDbType.Int);
            command.Parameters.Add("@Descripcion", SqlDbType.NVarChar, 50); 
            command.Parameters.Add("@Porcentaje", SqlDbType.Decimal);  
            // With precision 12 and scale 6, Porcentaje holds up to six integer digits and six
            // decimals, so values range up to 999999.999999; for example, 21.5 is sent as
            // 21.500000.
            command.Parameters[2].Precision = 12;
            command.Parameters[2].Scale = 6;
            command.Parameters.Add("@AplicarSobreAcumulado", SqlDbType.Bit); 
           

                // Unlike the Impuesto overload, no zero-to-NULL conversion is done here:
                // Porcentaje and AplicarSobreAcumulado are sent as they are, and only Descripcion
                // can become DBNull.
                command.Parameters[0].Value = tipoImpuesto.IdTipoImpuesto;
                command.Parameters[1].Value = ParamsHelper.GetStringOrDBNull(tipoImpuesto.Descripcion);
                command.Parameters[2].Value = tipoImpuesto.Porcentaje;
                command.Parameters[3].Value = tipoImpuesto.AplicarSobreAcumulado;
        }
    }
}
