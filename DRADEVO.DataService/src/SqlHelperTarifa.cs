/*
 * Provides the SQL and mapping for the Tarifa table. A DataMap of IdTarifa and Descripcion drives
 * the select, insert and update text. SetParametrosCommand binds both values, and Build reads them
 * back by ordinal. Callers that run GetSelect with an id filter, or GetUpdate, must bind
 * @IdTarifa.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperTarifa
    {
        #region GetDataMap

        public static DataMap GetDataMap()
        {
            DataMap dataMap = new DataMap
                                  {
                                      TableName = "Tarifa",
                                      
                                  };
            dataMap.AddKeyField("IdTarifa", "IdTarifa", false);
            dataMap.AddField("Descripcion");
            return dataMap;
        }
        #endregion
        
        #region get

        public static string GetSelect(FiltroTarifa filtro)
        {
            DataMap dataMap = GetDataMap();

            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendLine(String.Format("SELECT {0} FROM Tarifa T", dataMap.GetSelectFields("T")));
            // filtro must not be null because its properties are read directly. The WHERE clause
            // appears only when IdTarifa has a value, and the ORDER BY only when
            // OrdenarAlfabeticamente is set.
            if (filtro.IdTarifa.HasValue)
                sqlBuilder.AppendLine("WHERE IdTarifa=@IdTarifa");

            if (filtro.OrdenarAlfabeticamente)
            {
                sqlBuilder.AppendLine("ORDER BY Descripcion");
            }
            
            return sqlBuilder.ToString();
        }

        /// <summary>
        /// Returns one Tarifa that is assigned to a Seccion which has a Terminal. The query has no
        /// ORDER BY, so when several rows match, the server decides which one comes back.
        /// </summary>
        public static string GetSelectTarifaDefectoMostrador()
        {
            DataMap dataMap = GetDataMap();
           
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendLine(String.Format("SELECT TOP(1) {0} FROM Tarifa T", dataMap.GetSelectFields("T")));
            sqlBuilder.AppendLine("INNER JOIN Seccion S ON (S.IdTarifa = T.IdTarifa)");
            sqlBuilder.AppendLine("INNER JOIN Terminal TER ON (S.IdSeccion = TER.IdSeccion)");
            
            return sqlBuilder.ToString();
        }

        /// <summary>
        /// Ordinal 0 is read as IdTarifa and ordinal 1 as Descripcion, so the select list must keep
        /// that order.
        /// </summary>
        public static Tarifa Build(IDataReader dr)
        {
            return new Tarifa
                       {
                           IdTarifa = DataReaderHelper.GetInt(dr, 0),
                           Descripcion = DataReaderHelper.GetString(dr, 1),
                       };
        }
        #endregion
        
        #region save
        
        public static string GetInsert()
        {
            DataMap dataMap = GetDataMap();
            
            StringBuilder sqlBuilder = new StringBuilder();
            // The insert column list comes entirely from the map, so a field added there must also
            // get a parameter in SetParametrosCommand.
            sqlBuilder.AppendLine(String.Format(" INSERT INTO {0} ",dataMap.TableName));
            sqlBuilder.AppendLine(dataMap.InsertFields);
            return sqlBuilder.ToString();
        }

        public static string GetUpdate()
        {
            DataMap dataMap = GetDataMap();
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendLine(String.Format("UPDATE {0} SET",dataMap.TableName));
            sqlBuilder.AppendLine(dataMap.UpdateFields);
            sqlBuilder.AppendLine("WHERE IdTarifa = @IdTarifa");
            
            return sqlBuilder.ToString();
        }

        /// <summary>
        /// Both declares and fills the parameters, so it must be called only once on a fresh
        /// command, or Add would repeat the names. tarifa must not be null. Descripcion is declared
        /// as NVarChar of size 50.
        /// </summary>
        public static void SetParametrosCommand(SqlCommand command, Tarifa tarifa)
        {
            command.Parameters.Add(new SqlParameter("@IdTarifa", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Descripcion", SqlDbType.NVarChar, 50));

            command.Parameters["@IdTarifa"].Value = tarifa.IdTarifa;
            command.Parameters["@Descripcion"].Value = ParamsHelper.GetStringOrDBNull(tarifa.Descripcion);
        }
        #endregion
                
    }
}
