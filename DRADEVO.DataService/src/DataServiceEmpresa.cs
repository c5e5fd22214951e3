/*
 * Reads and writes the single Empresa record. GetEmpresa looks up only the row with key 1 and maps
 * it through SqlHelperEmpresa. SaveEmpresa uses the entity's IsNew flag to choose between the
 * insert and update SQL, and SqlHelperEmpresa binds the parameters.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public class DataServiceEmpresa : DataServiceLocal, IDataServiceEmpresa
    {
        #region Métodos Publicos
        /// <summary>
        /// Obtiene la Empresa almacenada en base de datos
        /// </summary>
        /// <returns>La empresa en caso de existir, null en caso contrario</returns>
        public Empresa GetEmpresa()
        {
            Empresa empresa = null;
            using (SqlConnection conn = GetConnection())
            {
                conn.Open();

                String sql = SqlHelperEmpresa.GetSelect();
                SqlCommand command = new SqlCommand(sql, conn);
                // The key is fixed to 1 and passed as a short, so no other Empresa row is ever
                // read here.
                command.Parameters.AddWithValue("@IdEmpresa", (short)1);

                using (IDataReader dr = command.ExecuteReader())
                {
                    // Only the first row is mapped. When nothing matches, empresa stays null and
                    // that is what the caller gets.
                    if (dr != null && dr.Read())
                        empresa = SqlHelperEmpresa.Build(dr);
                }
            }
            return empresa;
        }

        /// <param name="empresa">Empresa a guardar</param>
        public void SaveEmpresa(Empresa empresa)
        {
            // A null entity returns before any connection is opened, so nothing is written.
            if (empresa == null)
                return;
            
            using (SqlConnection conn = GetConnection())
            {
                conn.Open();

                String sql = empresa.IsNew
                    ? SqlHelperEmpresa.GetInsert()
                    : SqlHelperEmpresa.GetUpdate();

                SqlCommand command = new SqlCommand(sql, conn);
                SqlHelperEmpresa.SetParametrosCommand(command, empresa);

                command.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
