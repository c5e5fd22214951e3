using DRADEVO.Entities;
using DRADEVO.Base;
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace DRADEVO.DataService
{
    /// <summary>
    /// SQL, parámetros y construcción de Cliente para la tabla Cliente.
    /// </summary>
    public static class SqlHelperCliente
    {
        #region Datamap

        /// <summary>
        /// El orden de los campos fija el de las columnas que Build lee por posición.
        /// </summary>
        public static DataMap GetDataMap()
        {
            DataMap dataMap = new DataMap();
            dataMap.TableName = "Cliente";
            dataMap.AddKeyField("IdCliente", "IdCliente", false);
            dataMap.AddField("Codigo");
            dataMap.AddField("Nombre");
            dataMap.AddField("NIF");
            dataMap.AddField("Direccion");
            dataMap.AddField("CodigoPostal");
            dataMap.AddField("Poblacion");
            dataMap.AddField("Provincia");
            dataMap.AddField("Telefono");
            dataMap.AddField("Email");
            return dataMap;
        }

        #endregion

        #region SQL

        /// <summary>
        /// Select de un cliente; el llamante añade el parámetro @IdCliente.
        /// </summary>
        public static string GetSelect(int idCliente)
        {
            DataMap dataMap = GetDataMap();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("SELECT {0} FROM Cliente C", dataMap.GetSelectFields("C")));
            sql.AppendLine("WHERE C.IdCliente = @IdCliente");
            return sql.ToString();
        }

        public static string GetInsert()
        {
            DataMap dataMap = GetDataMap();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("INSERT INTO {0} ", dataMap.TableName));
            sql.AppendLine(dataMap.InsertFields);
            return sql.ToString();
        }

        public static string GetUpdate()
        {
            DataMap dataMap = GetDataMap();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format(" UPDATE {0} SET", dataMap.TableName));
            sql.AppendLine(dataMap.UpdateFields);
            sql.AppendLine("WHERE IdCliente = @IdCliente");
            return sql.ToString();
        }

        #endregion

        /// <summary>
        /// Lee las columnas 0 a 9 en el orden del DataMap.
        /// </summary>
        public static Cliente Build(IDataReader dr)
        {
            Cliente cliente = new Cliente();
            cliente.IdCliente = DataReaderHelper.GetInt(dr, 0);
            cliente.Codigo = DataReaderHelper.GetString(dr, 1);
            cliente.Nombre = DataReaderHelper.GetString(dr, 2);
            cliente.NIF = DataReaderHelper.GetString(dr, 3);
            cliente.Direccion = DataReaderHelper.GetString(dr, 4);
            cliente.CodigoPostal = DataReaderHelper.GetString(dr, 5);
            cliente.Poblacion = DataReaderHelper.GetString(dr, 6);
            cliente.Provincia = DataReaderHelper.GetString(dr, 7);
            cliente.Telefono = DataReaderHelper.GetString(dr, 8);
            cliente.Email = DataReaderHelper.GetString(dr, 9);
            cliente.ClearState();
            return cliente;
        }

        #region SQLCOMANDS

        public static void SetParametrosCommand(SqlCommand command, Cliente cliente)
        {
            command.Parameters.Add(new SqlParameter("@IdCliente", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Codigo", SqlDbType.NVarChar, 13));
            command.Parameters.Add(new SqlParameter("@Nombre", SqlDbType.NVarChar, 255));
            command.Parameters.Add(new SqlParameter("@NIF", SqlDbType.NVarChar, 35));
            command.Parameters.Add(new SqlParameter("@Direccion", SqlDbType.NVarChar, 80));
            command.Parameters.Add(new SqlParameter("@CodigoPostal", SqlDbType.NVarChar, 15));
            command.Parameters.Add(new SqlParameter("@Poblacion", SqlDbType.NVarChar, 80));
            command.Parameters.Add(new SqlParameter("@Provincia", SqlDbType.NVarChar, 80));
            command.Parameters.Add(new SqlParameter("@Telefono", SqlDbType.NVarChar, 35));
            command.Parameters.Add(new SqlParameter("@Email", SqlDbType.NVarChar, 50));

            if (cliente != null)
            {
                command.Parameters[0].Value = cliente.IdCliente;
                command.Parameters[1].Value = ParamsHelper.GetStringOrDBNull(cliente.Codigo);
                command.Parameters[2].Value = ParamsHelper.GetStringOrDBNull(cliente.Nombre);
                command.Parameters[3].Value = ParamsHelper.GetStringOrDBNull(cliente.NIF);
                command.Parameters[4].Value = ParamsHelper.GetStringOrDBNull(cliente.Direccion);
                command.Parameters[5].Value = ParamsHelper.GetStringOrDBNull(cliente.CodigoPostal);
                command.Parameters[6].Value = ParamsHelper.GetStringOrDBNull(cliente.Poblacion);
                command.Parameters[7].Value = ParamsHelper.GetStringOrDBNull(cliente.Provincia);
                command.Parameters[8].Value = ParamsHelper.GetStringOrDBNull(cliente.Telefono);
                command.Parameters[9].Value = ParamsHelper.GetStringOrDBNull(cliente.Email);
            }
        }

        #endregion SQLCOMANDS
    }
}
