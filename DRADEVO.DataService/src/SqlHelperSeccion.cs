/*
 * Provides SQL, parameters and row mapping for the Seccion table. Listing queries join Tarifa and
 * Presentacion to pull in their descriptions. GetDataMap describes the base columns that
 * GetInsert, GetUpdate and SetParametrosCommand work with. GetSelect adds a name filter and
 * sorting according to FiltroSeccion, and Build reads each joined row back by column name.
 */
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public class SqlHelperSeccion
    {
        #region Datamap

        public static DataMap GetDataMap()        {
            DataMap dataMap = new DataMap();
            dataMap.TableName = "Seccion";
            dataMap.AddKeyField("IdSeccion","IdSeccion", false);
            dataMap.AddField("Nombre");
            dataMap.AddField("IdTarifa");
            dataMap.AddField("Codigo");
            dataMap.AddField("IdPresentacion");
            return dataMap;
        }

        #endregion

        #region SQL

        /// <summary>
        /// The filter is dereferenced directly, so callers must pass an instance, even an empty
        /// one.
        /// </summary>
        public static string GetSelect(FiltroSeccion filtro)
        {
            DataMap dataMap = GetDataMap();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("SELECT {0},", dataMap.GetSelectFields("S")));
            sql.AppendLine("T.Descripcion as DescripcionTarifa,");
            sql.AppendLine("P.Descripcion as DescripcionPresentacion");
            sql.AppendLine("FROM Seccion S");
            // LEFT JOINs keep sections that have no tarifa or presentacion, and the two
            // description columns then come back NULL.
            sql.AppendLine("LEFT JOIN Tarifa T ON S.IdTarifa = T.IdTarifa");
            sql.AppendLine("LEFT JOIN Presentacion P ON S.IdPresentacion=P.IdPresentacion");
            if (!string.IsNullOrEmpty(filtro.Nombre))
            {
                // Matches by prefix only: @Nombre "Car" finds "Carne" but not "Bicarbonato".
                sql.AppendLine("WHERE S.Nombre LIKE @Nombre+'%'");
            }
            if (filtro.OrdenarAlfabeticamente)
            {
                sql.AppendLine("ORDER BY Nombre");
            }

            return sql.ToString();
        }

        #endregion

        #region Build

        /// <summary>
        /// Reads by column name rather than by position because the select list mixes the mapped
        /// columns with the two joined descriptions.
        /// </summary>
        public static Seccion Build(IDataReader dr, FiltroSeccion filtro)
        {
            Seccion seccion = new Seccion();
            seccion.IdSeccion = DataReaderHelper.GetInt(dr, "IdSeccion");
            seccion.Nombre = DataReaderHelper.GetString(dr, "Nombre");
            seccion.IdTarifa = DataReaderHelper.GetInt(dr, "IdTarifa");
            seccion.Codigo = DataReaderHelper.GetInt(dr, "Codigo");
            seccion.IdPresentacion = DataReaderHelper.GetGuid(dr, "IdPresentacion");
            seccion.NombreTarifa = DataReaderHelper.GetString(dr, "DescripcionTarifa");
            seccion.DescripcionPresentacion = DataReaderHelper.GetString(dr, "DescripcionPresentacion");

            // Called last so that the property assignments above don't leave the new Seccion
            // flagged as changed.
            seccion.ClearState();
            return seccion;
        }


        #endregion

        public static string GetInsert() {
            DataMap dataMap = GetDataMap();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format(" INSERT INTO {0} ",dataMap.TableName));
            sql.AppendLine(dataMap.InsertFields);
            return sql.ToString();
        }

        public static string GetUpdate() {
            DataMap dataMap = GetDataMap();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("UPDATE {0} SET",dataMap.TableName));
            sql.AppendLine(dataMap.UpdateFields);
            sql.AppendLine("WHERE IdSeccion = @IdSeccion");            
            return sql.ToString();
        }


        /// <summary>
        /// Only Nombre passes through GetStringOrDBNull, while the numeric and Guid fields are sent
        /// exactly as stored on the entity.
        /// </summary>
        public static void SetParametrosCommand(SqlCommand command, Seccion seccion) {
            command.Parameters.Add(new SqlParameter("@IdSeccion", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Nombre", SqlDbType.NVarChar, 100));
            command.Parameters.Add(new SqlParameter("@IdTarifa", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Codigo", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdPresentacion", SqlDbType.UniqueIdentifier));

            command.Parameters["@IdSeccion"].Value = seccion.IdSeccion;
            command.Parameters["@Nombre"].Value = ParamsHelper.GetStringOrDBNull(seccion.Nombre);
            command.Parameters["@IdTarifa"].Value = seccion.IdTarifa;
            command.Parameters["@Codigo"].Value = seccion.Codigo;
            command.Parameters["@IdPresentacion"].Value = seccion.IdPresentacion;
        }
    }
}
