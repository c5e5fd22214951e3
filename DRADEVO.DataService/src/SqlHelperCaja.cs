/*
 * Describes the Caja table to DataMap, with key IdCaja and field Numero, and turns one reader row
 * into a Caja.
 */
using System.Data.SqlClient;
using System.Data;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperCaja
    {
        #region GetDataMap

        public static DataMap GetDataMap()
        {
            DataMap dataMap = new DataMap
            {
                TableName = "Caja",

            };
            dataMap.AddKeyField("IdCaja", "IdCaja", false);
            dataMap.AddField("Numero");
            return dataMap;
        }
        #endregion

        #region get

        /// <summary>
        /// Reads by ordinal, so the query feeding it must return IdCaja first and Numero second.
        /// </summary>
        public static Caja Build(IDataReader dr)
        {
            return new Caja
            {
                IdCaja = DataReaderHelper.GetInt(dr, 0),
                Numero = DataReaderHelper.GetInt(dr, 1),
            };
        }
        #endregion



    }
}
