/*
 * Builds the SQL text and parameters for the Familia table from one DataMap, and turns reader rows
 * back into Familia objects. GetSelect joins FamiliasSeccion and adds the Posicion column only
 * when the filter names a section, and Build reads Posicion under the same condition, so both must
 * receive the same filter. The insert and update strings come from the map and are meant to be
 * paired with SetParametrosCommand, which binds one parameter for each of the eight mapped
 * columns.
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
    public class SqlHelperFamilia
    {
        /// <summary>
        /// A new map is built on each call, and every builder below starts from it. A column added
        /// here therefore appears in their SELECT lists and must also be read in Build and bound in
        /// SetParametrosCommand.
        /// </summary>
        public static DataMap GetDataMap()
        {
            DataMap map = new DataMap
            {
                TableName = "Familia"
            };
            map.AddKeyField("IdFamilia", "IdFamilia", false);
            map.AddField("Descripcion");
            map.AddField("IdGlobal");
            map.AddField("Imagen");
            map.AddField("Color");
            map.AddField("IdTipoFichaTrazabilidad");
            map.AddField("IdPlantillaEtiqueta");
            map.AddField("Codigo");
            

            return map;
        }

        /// <summary>
        /// When filtro.IdSeccion is null the query reads all families; otherwise it reads only the
        /// families linked to that section, together with their position in it.
        /// </summary>
        public static string GetSelect(FiltroFamilia filtro)
        {
            DataMap map = GetDataMap();
            StringBuilder strB = new StringBuilder();

            if (filtro.IdSeccion != null)
            {
                strB.AppendLine(string.Format("SELECT {0}, FS.POSICION FROM Familia F", map.GetSelectFields("F")));
            }
            else
            {
                strB.AppendLine(string.Format("SELECT {0} FROM Familia F", map.GetSelectFields("F")));
            }

            if (filtro.IdSeccion != null)
            {
                strB.AppendLine("INNER JOIN FamiliasSeccion FS ON (F.IdFamilia = FS.IdFamilia)");
                // The section id is written into the SQL text itself, so this query needs no bound
                // parameters.
                strB.AppendLine(string.Format("WHERE FS.IdSeccion = {0}", filtro.IdSeccion));
                
                // Inside a section, ordering by position wins over ordering by description when
                // both flags are set. Without a section only description ordering is possible, and
                // with neither flag no ORDER BY is added.
                if(filtro.OrdenarPorPosicion)
                    strB.AppendLine("ORDER BY FS.Posicion");
                else if (filtro.OrdenarPorDescripcion)
                    strB.AppendLine("ORDER BY F.Descripcion");
            }
            else if (filtro.OrdenarPorDescripcion)
            {
                strB.AppendLine("ORDER BY F.Descripcion");
            }
            return strB.ToString();
        }

        public static string GetSelectPorDescripcion(bool isFiltroVacio)
        {
            DataMap map = GetDataMap();
            StringBuilder strB = new StringBuilder();

            strB.AppendLine(string.Format("SELECT {0} FROM Familia F", map.GetSelectFields("F")));
            if (isFiltroVacio == false)
            {
                strB.AppendLine("WHERE F.Descripcion LIKE @descripcion");
            }

            strB.AppendLine("ORDER BY F.Descripcion");
            return strB.ToString();
        }

        public static string GetSelectPorId()
        {
            DataMap map = GetDataMap();
            StringBuilder strB = new StringBuilder();

            strB.AppendLine(string.Format("SELECT {0} FROM Familia F", map.GetSelectFields("F")));
            strB.AppendLine("WHERE F.IdFamilia =@IdFamilia");

            return strB.ToString();
        }

        /// <summary>
        /// Columns are read by name, so their order in the SELECT does not matter. Posicion is read
        /// only when a filter with a section is given, because only that query returns the column;
        /// a null filter skips it.
        /// </summary>
        public static Familia Build(IDataReader dr, FiltroFamilia filtro)
        {
            Familia familia = new Familia();

            familia.IdFamilia = DataReaderHelper.GetInt(dr, "IdFamilia");
            familia.IdGlobal = DataReaderHelper.GetGuid(dr, "IdGlobal");
            familia.Descripcion = DataReaderHelper.GetString(dr, "Descripcion");
            familia.Imagen = DataReaderHelper.GetBytes(dr, "Imagen");
            familia.Color = DataReaderHelper.GetString(dr, "Color");
            familia.IdTipoFichaTrazabilidad = DataReaderHelper.GetInt(dr, "IdTipoFichaTrazabilidad");
            familia.Codigo = DataReaderHelper.GetString(dr, "Codigo");
            familia.IdPlantillaEtiqueta = DataReaderHelper.GetInt(dr, "IdPlantillaEtiqueta");
           
            if (filtro != null)
            {
                if (filtro.IdSeccion != null)
                {
                    familia.Posicion = DataReaderHelper.GetInt(dr, "Posicion");
                }
            }

            familia.ClearState();


            return familia;
        }

        public static string GetInsert()
        {
            DataMap map = GetDataMap();
            StringBuilder strB = new StringBuilder();
            strB.AppendLine(string.Format(" INSERT INTO {0} ", map.TableName));
            strB.AppendLine(map.InsertFields);
            return strB.ToString();
        }

        public static string GetUpdate()
        {
            DataMap map = GetDataMap();
            StringBuilder strB = new StringBuilder();
            strB.AppendLine(string.Format(" UPDATE {0} SET", map.TableName));
            strB.AppendLine(map.UpdateFields);
            strB.AppendLine("WHERE IdFamilia = @IdFamilia");
            return strB.ToString();
        }

        /// <summary>
        /// Este parámetro agrega los parámetros luego de haber generado el comand text
        /// </summary>
        /// <param name="command"></param>
        /// <param name="familia"></param>
        public static void SetParametrosCommand(SqlCommand command, Familia familia)
        {
            // Parameters are added with fixed sizes (Descripcion 40, Color 15, Codigo 12
            // characters) and are then filled by name, so the order of these Add calls does not
            // affect the values.
            command.Parameters.Add(new SqlParameter("@IdFamilia", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdGlobal", SqlDbType.UniqueIdentifier));
            command.Parameters.Add(new SqlParameter("@Descripcion", SqlDbType.NVarChar, 40));
            command.Parameters.Add(new SqlParameter("@Color", SqlDbType.VarChar, 15));
            command.Parameters.Add(new SqlParameter("@Imagen", SqlDbType.Image));
            command.Parameters.Add(new SqlParameter("@IdTipoFichaTrazabilidad", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Codigo", SqlDbType.NVarChar,12));
            command.Parameters.Add(new SqlParameter("@IdPlantillaEtiqueta", SqlDbType.Int));
           
            command.Parameters["@IdFamilia"].Value = familia.IdFamilia;
            command.Parameters["@IdGlobal"].Value = familia.IdGlobal;
            command.Parameters["@Descripcion"].Value = ParamsHelper.GetStringOrDBNull(familia.Descripcion);
            command.Parameters["@Color"].Value = ParamsHelper.GetStringOrDBNull(familia.Color);
            command.Parameters["@Imagen"].Value = ParamsHelper.GetImageOrDBNull(familia.Imagen);
            command.Parameters["@Codigo"].Value = ParamsHelper.GetStringOrDBNull(familia.Codigo);

            // A zero id is stored as NULL rather than 0. For example, IdTipoFichaTrazabilidad 0 is
            // sent as DBNull, while 3 is sent as 3; IdPlantillaEtiqueta follows the same rule
            // below.
            if (familia.IdTipoFichaTrazabilidad == 0)
                command.Parameters["@IdTipoFichaTrazabilidad"].Value = DBNull.Value;
            else
                command.Parameters["@IdTipoFichaTrazabilidad"].Value = familia.IdTipoFichaTrazabilidad;

            if (familia.IdPlantillaEtiqueta == 0)
                command.Parameters["@IdPlantillaEtiqueta"].Value = DBNull.Value;
            else
                command.Parameters["@IdPlantillaEtiqueta"].Value = familia.IdPlantillaEtiqueta;
        }
    }
}
