/*
 * Builds the SQL text and parameters for the PlantillaTiquet table, whose rows hold an integer id
 * and a description. Every statement builder starts from the same DataMap, so the column list and
 * its order come from GetDataMap. BuildPlantilla then reads columns 0 and 1 by position, which
 * matches that key-then-Descripcion order. Callers pair each SQL string with its parameter setter:
 * GetSelect with SetParametrosSelect on the same filter, and GetInsert or GetUpdate with
 * SetParametrosUpdateInsert.
 */
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperPlantillasTiquet
    {
        public static DataMap GetDataMap()
        {
            var map = new DataMap { TableName = "PlantillaTiquet" };
            // The key field is added first so it becomes column 0 in generated select lists, which
            // BuildPlantilla relies on.
            map.AddKeyField("IdPlantillaTiquet", "IdPlantillaTiquet", false);
            map.AddField("Descripcion");

            return map;
        }

        public static string GetSelect(string filtro)
        {
            var map = GetDataMap();

            var sql = new StringBuilder();

            sql.AppendLine(string.Format("SELECT {0} FROM {1} P", map.GetSelectFields("P"), map.TableName));
            // The LIKE condition is added only for a non-empty filter, the same test
            // SetParametrosSelect uses when deciding whether to add the parameter.
            if (!string.IsNullOrEmpty(filtro))
            {
                sql.AppendLine("WHERE P.Descripcion LIKE @Descripcion");
            }
            sql.AppendLine("ORDER BY P.Descripcion");

            return sql.ToString();
        }

        public static string GetSelectById()
        {
            var map = GetDataMap();

            var sql = new StringBuilder();

            sql.AppendLine(string.Format("SELECT {0} FROM {1} P", map.GetSelectFields("P"), map.TableName));
            sql.AppendLine("WHERE P.IdPlantillaTiquet = @IdPlantillaTiquet");

            return sql.ToString();
        }

        public static string GetSelectPorDefecto()
        {
            var map = GetDataMap();

            var sql = new StringBuilder();

            sql.AppendLine(string.Format("SELECT {0} FROM {1} P", map.GetSelectFields("P"), map.TableName));
            // Picks the template whose id equals IdTiquetDefecto from one row of Sistema; if that
            // id matches no template, the result has no rows.
            sql.AppendLine("WHERE P.IdPlantillaTiquet = (SELECT TOP(1) IdTiquetDefecto FROM Sistema)");
            return sql.ToString();
        }


        public static string GetInsert()
        {
            var map = GetDataMap();

            var sql = new StringBuilder();

            // The variable is not named @IdPlantillaTiquet, so a command that also carries that
            // parameter (SetParametrosUpdateInsert) does not declare the same name twice.
            sql.AppendLine("DECLARE @IdNuevaPlantilla INT");
            // The new id is one above the current maximum, or 1 for an empty table; with ids 1 to
            // 7 present, the new row gets 8.
            sql.AppendLine("SELECT @IdNuevaPlantilla = COALESCE( MAX(IdPlantillaTiquet) + 1 , 1 ) FROM PlantillaTiquet;");
            sql.AppendLine(string.Format(" INSERT INTO {0} ", map.TableName));
            sql.AppendLine(map.InsertFields.Replace("@IdPlantillaTiquet", "@IdNuevaPlantilla"));
            // Returns the generated id as the batch's single scalar result, so the caller can read
            // it with ExecuteScalar.
            sql.AppendLine("SELECT @IdNuevaPlantilla");

            return sql.ToString();
        }

        public static string GetUpdate()
        {
            var map = GetDataMap();

            var sql = new StringBuilder();

            sql.AppendLine(string.Format(" UPDATE {0} SET", map.TableName));
            sql.AppendLine(map.UpdateFields);
            sql.AppendLine("WHERE IdPlantillaTiquet = @IdPlantillaTiquet");

            return sql.ToString();
        }

        public static string GetDelete()
        {
            var sql = new StringBuilder();

            sql.AppendLine(string.Format(" DELETE FROM PlantillaTiquet"));
            sql.AppendLine("WHERE IdPlantillaTiquet = @IdPlantillaTiquet");

            return sql.ToString();
        }

        public static void SetParametrosUpdateInsert(SqlCommand command, PlantillaTiquet plantilla)
        {
            // The same parameter set serves insert and update; on insert the passed
            // IdPlantillaTiquet value is not used, the batch's declared variable is.
            command.Parameters.Add(new SqlParameter("@IdPlantillaTiquet", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Descripcion", SqlDbType.NVarChar, 50));
            command.Parameters["@IdPlantillaTiquet"].Value = plantilla.IdPlantillaTiquet;
            command.Parameters["@Descripcion"].Value = ParamsHelper.GetStringOrDBNull(plantilla.Descripcion);
        }

        public static void SetParametrosSelect(SqlCommand command, string filtro)
        {
            if (!string.IsNullOrEmpty(filtro))
            {
                command.Parameters.Add(new SqlParameter("@descripcion", SqlDbType.NVarChar, 80));
                // Wraps the filter for a contains match, so "caja" becomes "%caja%" and matches
                // descriptions with that text anywhere.
                command.Parameters["@descripcion"].Value = "%" + filtro + "%";
            }
        }

        public static PlantillaTiquet BuildPlantilla(IDataReader dr)
        {
            return new PlantillaTiquet
            {
                IdPlantillaTiquet = DataReaderHelper.GetInt(dr, 0),
                Descripcion = DataReaderHelper.GetString(dr, 1)
            };
        }
    }
}
