/*
 * Reads and writes security profiles in the PerfilSeguridad table. Each method opens its own
 * connection from GetConnection, and the connection closes when its using block ends.
 * SqlHelperSeguridad supplies most of the SQL text, the parameters and the row-to-profile mapping.
 * Every profile read is marked as neither new nor modified, so it counts as already stored. Two
 * queries are built here instead: a password uniqueness count, and a scan that decides whether any
 * profile has a password set. Null and empty passwords are treated alike throughout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public class DataServiceSeguridad : DataServiceLocal, IDataServiceSeguridad
    {
        /// <summary>
        /// Obtiene los perfiles de seguridad según un filtro pasado por parámetros
        /// </summary>
        /// <param name="filtro">Texto que filtra los perfiles (en principio el campo descripción)</param>
        public IList<PerfilSeguridad> GetPerfilesSeguridad(string filtro)
        {
            // The list stays empty, not null, when no row matches the filter.
            IList<PerfilSeguridad> perfiles = new List<PerfilSeguridad>();

            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                // The same filtro goes to GetSelect and to SetParametrosSelect, so the parameters
                // that are set must match the placeholders the select text contains for that
                // filter.
                string selectStr = SqlHelperSeguridad.GetSelect(filtro);
                SqlCommand command = new SqlCommand(selectStr, connection);
                SqlHelperSeguridad.SetParametrosSelect(command, filtro);

                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        PerfilSeguridad perfil = SqlHelperSeguridad.BuildPerfilSeguridad(dr);
                        // Clearing both flags makes the loaded profile read as an unchanged,
                        // stored profile rather than a new one.
                        perfil.IsModified = false;
                        perfil.IsNew = false;
                        perfiles.Add(perfil);
                    }
                }
            }
            return perfiles;
        }

        /// <summary>
        /// Obtiene los datos de un perfil de seguridad según el identificador
        /// </summary>
        public PerfilSeguridad GetPerfilSeguridad(Guid idPerfilSeguridad)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                string selectStr = SqlHelperSeguridad.GetSelectById();
                SqlCommand command = new SqlCommand(selectStr, connection);
                command.Parameters.AddWithValue("@IdPerfilSeguridad", idPerfilSeguridad);

                using (IDataReader dr = command.ExecuteReader())
                {
                    // Only the first row is used, and null is returned when no profile has this
                    // id.
                    if (dr.Read())
                    {
                        PerfilSeguridad perfil = SqlHelperSeguridad.BuildPerfilSeguridad(dr);
                        perfil.IsModified = false;
                        perfil.IsNew = false;
                        return perfil;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Recupera un perfil de seguridad por el password
        /// Cuando se introduce un perfil sin password, se obtiene el primer perfil sin password de la lista.
        /// </summary>
        public PerfilSeguridad GetPerfilSeguridadByPassword(string password)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                // Null and empty passwords both choose the no-password variant of the select,
                // which gets no @password parameter. The first row it returns is used, so when
                // several profiles lack a password only one of them comes back.
                bool noPassword = string.IsNullOrEmpty(password);
                string selectStr = SqlHelperSeguridad.GetSelectByPassword(noPassword);
                SqlCommand command = new SqlCommand(selectStr, connection);

                if (!noPassword)
                {
                    command.Parameters.AddWithValue("@password", password);
                }

                using (IDataReader dr = command.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        PerfilSeguridad perfil = SqlHelperSeguridad.BuildPerfilSeguridad(dr);
                        perfil.IsModified = false;
                        perfil.IsNew = false;
                        return perfil;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Comprueba que el password introducido para un perfil de seguridad no exista ya
        /// </summary>
        /// <returns>Devuelve true si el password es único, false en caso contrario</returns>
        public bool ComprobarPasswordUnico(string password, Guid idPerfilSeguridad)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                StringBuilder sb = new StringBuilder();
                // Counts the profiles other than idPerfilSeguridad that already use this password.
                // Leaving out the profile's own id lets a profile being edited keep its current
                // password.
                sb.AppendLine("SELECT COUNT(IdPerfilSeguridad) FROM PerfilSeguridad");
                if (String.IsNullOrEmpty(password))
                {
                    // An empty or null password matches both NULL and '' stored values, so two
                    // profiles without a password count as a clash.
                    sb.AppendLine("WHERE (Password IS NULL OR Password ='')");
                }
                else
                {
                    sb.AppendLine("WHERE Password =@password ");
                }
                sb.AppendLine("AND (IdPerfilSeguridad <> @idPerfilSeguridad)");
                string selectStr = sb.ToString();

                using (SqlCommand command = new SqlCommand(selectStr, connection))
                {
                    // @password is added even in the empty-password branch, whose SQL does not
                    // reference it.
                    command.Parameters.AddWithValue("@password", ParamsHelper.GetStringOrDBNull(password));
                    command.Parameters.AddWithValue("@idPerfilSeguridad", idPerfilSeguridad);

                    object num = command.ExecuteScalar();

                    // Example: password "abc" held by two other profiles gives a count of 2 and
                    // returns false, while "abc" held only by this profile gives 0 and returns
                    // true. A null or DBNull scalar falls through to false.
                    if ((num != null) && (num != DBNull.Value))
                    {
                        int count = (int)num;
                        if (count == 0)
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Añade un nuevo perfil de seguridad
        /// </summary>
        public void InsertPerfilSeguridad(PerfilSeguridad perfil)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                string commandStr = SqlHelperSeguridad.GetInsert();
                using (SqlCommand command = new SqlCommand(commandStr, connection))
                {
                    // Insert and update share SetParametrosUpdateInsert, so the SQL from GetInsert
                    // and GetUpdate must use the same parameter names.
                    SqlHelperSeguridad.SetParametrosUpdateInsert(command, perfil);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Actualiza los datos de un perfil de seguridad
        /// </summary>
        public void UpdatePerfilSeguridad(PerfilSeguridad perfil)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                string commandStr = SqlHelperSeguridad.GetUpdate();
                using (SqlCommand command = new SqlCommand(commandStr, connection))
                {
                    SqlHelperSeguridad.SetParametrosUpdateInsert(command, perfil);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Elimina un perfil de seguridad
        /// </summary>
        public void DeletePerfilSeguridad(PerfilSeguridad perfil)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                string commandStr = SqlHelperSeguridad.GetDelete();
                using (SqlCommand command = new SqlCommand(commandStr, connection))
                {
                    // Only the id is needed, and the rest of the profile is ignored.
                    command.Parameters.AddWithValue("@IdPerfilSeguridad", perfil.IdPerfilSeguridad);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Comprobar si hay algún perfil de seguridad configurado
        /// </summary>
        public bool IsSeguridadConfigurada()
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                string password = "";
                SqlCommand command = new SqlCommand("SELECT Password FROM PerfilSeguridad", connection);

                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // Reads every row's password and returns true at the first non-empty one.
                        // No rows, or only NULL or empty passwords, give false.
                        password = DataReaderHelper.GetString(dr, 0);
                        if (!string.IsNullOrEmpty(password))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
    }
}
