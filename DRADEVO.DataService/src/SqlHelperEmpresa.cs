/*
 * Maps the Empresa table to the Empresa entity. GetDataMapEmpresa lists the ten columns, and the
 * SQL methods build INSERT, UPDATE and a single-row SELECT from it. SetParametrosCommand supplies
 * every parameter that any of those statements uses. Build reads a result row by position into an
 * entity and then resets its state. Each statement is keyed on @IdEmpresa, so that value must be
 * set before the command runs.
 */
using DRADEVO.Entities;
using DRADEVO.Base;
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace DRADEVO.DataService
{
    public static class SqlHelperEmpresa
    {
        #region Datamap

        /// <summary>
        /// The column order here, from IdEmpresa through Logo, is the ordinal layout that Build
        /// reads, index 0 to 9.
        /// </summary>
        public static DataMap GetDataMapEmpresa() {
            DataMap dataMap = new DataMap();
            dataMap.TableName = "Empresa";
            dataMap.AddKeyField("IdEmpresa","IdEmpresa",false);
            dataMap.AddField("IdFiscal");
            dataMap.AddField("Nombre");
            dataMap.AddField("Direccion");
            dataMap.AddField("CodigoPostal");
            dataMap.AddField("Poblacion");
            dataMap.AddField("Provincia");
            dataMap.AddField("Telefono");
            dataMap.AddField("Email");
            dataMap.AddField("Logo");
            return dataMap;
        }

        #endregion

        #region SQL

        public static string GetInsert() {
            DataMap dataMap = GetDataMapEmpresa();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("INSERT INTO {0} ",dataMap.TableName));
            sql.AppendLine(dataMap.InsertFields);
            return sql.ToString();
        }

        public static string GetUpdate() {
            DataMap dataMap = GetDataMapEmpresa();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format(" UPDATE {0} SET",dataMap.TableName));
            sql.AppendLine(dataMap.UpdateFields);
            sql.AppendLine("WHERE IdEmpresa = @IdEmpresa");            
            return sql.ToString();
        }

        public static string GetSelect()
        {
            DataMap dataMap = GetDataMapEmpresa();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("SELECT {0}", dataMap.GetSelectFields("E")));
            sql.AppendLine("FROM Empresa E");
            sql.AppendLine("WHERE E.IdEmpresa=@IdEmpresa");

            return sql.ToString();
        }

        #endregion


        public static Empresa Build(IDataReader dr)
        {
            Empresa empresa = new Empresa();
            // IdEmpresa is a smallint column, so it is read with GetSmallInt and sent back as
            // SqlDbType.SmallInt in SetParametrosCommand.
            empresa.IdEmpresa = DataReaderHelper.GetSmallInt(dr, 0);
            empresa.IdFiscal = DataReaderHelper.GetString(dr, 1);
            empresa.Nombre = DataReaderHelper.GetString(dr, 2);
            empresa.Direccion = DataReaderHelper.GetString(dr, 3);
            empresa.CodigoPostal = DataReaderHelper.GetString(dr, 4);
            empresa.Poblacion = DataReaderHelper.GetString(dr, 5);
            empresa.Provincia = DataReaderHelper.GetString(dr, 6);
            empresa.Telefono = DataReaderHelper.GetString(dr, 7);
            empresa.Email = DataReaderHelper.GetString(dr, 8);
            // Logo holds binary data, which is read as a byte array and written back as an Image
            // parameter.
            empresa.Logo = DataReaderHelper.GetBytes(dr, 9);

            // Runs only after every property is assigned, so any change tracking triggered by
            // those setters is reset before the entity is returned.
            empresa.ClearState();
            return empresa;
        }




        #region SQLCOMANDS

        public static void SetParametrosCommand(SqlCommand command, Empresa empresa) {
            command.Parameters.Add(new SqlParameter("@IdEmpresa", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@IdFiscal", SqlDbType.NVarChar, 35));
            command.Parameters.Add(new SqlParameter("@Nombre", SqlDbType.NVarChar, 250));
            command.Parameters.Add(new SqlParameter("@Direccion", SqlDbType.NVarChar, 80));
            command.Parameters.Add(new SqlParameter("@CodigoPostal", SqlDbType.NVarChar, 15));
            command.Parameters.Add(new SqlParameter("@Poblacion", SqlDbType.NVarChar, 80));
            command.Parameters.Add(new SqlParameter("@Provincia", SqlDbType.NVarChar, 80));
            command.Parameters.Add(new SqlParameter("@Telefono", SqlDbType.NVarChar, 35));
            command.Parameters.Add(new SqlParameter("@Email", SqlDbType.NVarChar, 50));
            command.Parameters.Add(new SqlParameter("@Logo", SqlDbType.Image));

            // With a null empresa the parameters are created but get no values, leaving the caller
            // to assign them before running the command.
            if (empresa != null)
            {
                // Indexes 0 to 9 follow the order of the Add calls above, so adding or reordering
                // a parameter means renumbering these lines.
                command.Parameters[0].Value = empresa.IdEmpresa;
                command.Parameters[1].Value = ParamsHelper.GetStringOrDBNull(empresa.IdFiscal);
                command.Parameters[2].Value = ParamsHelper.GetStringOrDBNull(empresa.Nombre);
                command.Parameters[3].Value = ParamsHelper.GetStringOrDBNull(empresa.Direccion);
                command.Parameters[4].Value = ParamsHelper.GetStringOrDBNull(empresa.CodigoPostal);
                command.Parameters[5].Value = ParamsHelper.GetStringOrDBNull(empresa.Poblacion);
                command.Parameters[6].Value = ParamsHelper.GetStringOrDBNull(empresa.Provincia);
                command.Parameters[7].Value = ParamsHelper.GetStringOrDBNull(empresa.Telefono);
                command.Parameters[8].Value = ParamsHelper.GetStringOrDBNull(empresa.Email);
                command.Parameters[9].Value = ParamsHelper.GetImageOrDBNull(empresa.Logo);

            }
        }


        #endregion SQLCOMANDS        
    }
}
