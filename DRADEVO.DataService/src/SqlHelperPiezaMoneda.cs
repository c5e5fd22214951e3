/*
 * Builds the SQL text and parameter bindings for PiezaMoneda records and turns result rows into
 * PiezaMoneda objects. A DataMap created on each call names the table, the key and the columns.
 * GetInsert, GetUpdate and GetSelectPiezasMoneda take their column text from that map. Parameter
 * setup has two steps: SetParametrosCommand declares the typed parameters and fills them only when
 * it is given a piece, while SetValuesCommand fills an already declared set. This lets one command
 * be reused for many pieces.
 */
using System.Text;
using System.Data;
using System.Data.SqlClient;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.DataService
{
    public static class SqlHelperPiezaMoneda
    {
        public static DataMap GetDataMapPiezaMoneda()
        {
            // The map is rebuilt on every call, so each statement built from it sees the same
            // field list.
            DataMap dataMap = new DataMap() { TableName = "PiezaMoneda" };
            dataMap.AddKeyField("IdPiezaMoneda", "IdPiezaMoneda", false);
            dataMap.AddField("IdMoneda");
            dataMap.AddField("Importe");
            dataMap.AddField("Posicion");
            dataMap.AddField("Imagen");

            return dataMap;
        }

        public static string GetInsert()
        {
            DataMap dataMap = GetDataMapPiezaMoneda();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(" INSERT INTO {0} ", dataMap.TableName));
            sb.AppendLine(dataMap.InsertFields);

            return sb.ToString();
        }

        public static string GetUpdate()
        {
            DataMap dataMap = GetDataMapPiezaMoneda();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(" UPDATE {0} SET", dataMap.TableName));
            sb.AppendLine(dataMap.UpdateFields);
            // The key is matched through @IdPiezaMoneda, which SetParametrosCommand declares along
            // with the other columns.
            sb.AppendLine("WHERE IdPiezaMoneda = @IdPiezaMoneda");

            return sb.ToString();
        }

        public static string GetSelectPiezasMoneda()
        {
            DataMap dataMap = GetDataMapPiezaMoneda();
            StringBuilder strSql = new StringBuilder();
            // The PM alias is passed to GetSelectFields so the column list matches the FROM alias.
            // The caller must supply @IdMoneda, and rows come back in Posicion order.
            strSql.AppendLine(string.Format("SELECT {0} FROM PiezaMoneda PM", dataMap.GetSelectFields("PM")));
            strSql.AppendLine("WHERE PM.IdMoneda = @IdMoneda");
            strSql.AppendLine("ORDER BY PM.Posicion");

            return strSql.ToString();
        }

        public static PiezaMoneda BuildPiezaMoneda(IDataReader reader)
        {
            // Columns are read by position 0 to 4, so the select must list IdPiezaMoneda,
            // IdMoneda, Importe, Posicion and Imagen in that order.
            PiezaMoneda dataMap = new PiezaMoneda();
            dataMap.IdPiezaMoneda = DataReaderHelper.GetInt(reader, 0);
            dataMap.IdMoneda = DataReaderHelper.GetInt(reader, 1);
            dataMap.Importe = DataReaderHelper.GetDecimal(reader, 2);
            dataMap.Posicion = DataReaderHelper.GetSmallInt(reader, 3);
            dataMap.Imagen = DataReaderHelper.GetBytes(reader, 4);
            dataMap.ClearState();

            return dataMap;
        }

        public static void SetParametrosCommand(SqlCommand command, PiezaMoneda piezaMoneda)
        {
            command.Parameters.Add(new SqlParameter("@IdPiezaMoneda", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdMoneda", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Importe", SqlDbType.Money));
            // Importe is bound as Money with precision 12 and scale 6. Imagen is declared with
            // size int.MaxValue, so images of any length up to that size can be sent.
            command.Parameters["@Importe"].Precision = 12;
            command.Parameters["@Importe"].Scale = 6;
            command.Parameters.Add(new SqlParameter("@Posicion", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@Imagen", SqlDbType.Image, int.MaxValue));

            // With a null piece, only the parameters are declared, and SetValuesCommand supplies
            // the values before each later execution.
            if (piezaMoneda != null)
                SqlHelperPiezaMoneda.SetValuesCommand(command, piezaMoneda);
        }

        public static void SetValuesCommand(SqlCommand command, PiezaMoneda piezaMoneda)
        {
            if (piezaMoneda != null)
            {
                command.Parameters["@IdPiezaMoneda"].Value = piezaMoneda.IdPiezaMoneda;
                command.Parameters["@IdMoneda"].Value = piezaMoneda.IdMoneda;
                command.Parameters["@Importe"].Value = piezaMoneda.Importe;
                command.Parameters["@Posicion"].Value = piezaMoneda.Posicion;
                command.Parameters["@Imagen"].Value = ParamsHelper.GetImageOrDBNull(piezaMoneda.Imagen);
            }
        }       
    }
}
