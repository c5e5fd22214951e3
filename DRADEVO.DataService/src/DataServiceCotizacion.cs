using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    /// <summary>
    /// Cotizaciones (factor de cambio por moneda y fecha) de la base de datos local.
    /// </summary>
    public class DataServiceCotizacion : DataServiceLocal, IDataServiceCotizacion
    {
        /// <summary>
        /// Las cotizaciones de las últimas "top" fechas con cotización, de la más antigua a la más
        /// reciente.
        /// </summary>
        public List<Cotizacion> GetCotizacionesMoneda(int top)
        {
            List<Cotizacion> cotizaciones = new List<Cotizacion>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT C.IdCotizacion, C.IdMoneda, C.Fecha, C.Factor FROM Cotizacion C");
                sql.AppendLine("WHERE C.Fecha IN (SELECT DISTINCT TOP(@Top) Fecha FROM Cotizacion ORDER BY Fecha DESC)");
                sql.AppendLine("ORDER BY C.Fecha");
                SqlCommand command = new SqlCommand(sql.ToString(), connection);
                command.Parameters.AddWithValue("@Top", top);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        Cotizacion cotizacion = new Cotizacion();
                        cotizacion.IdCotizacion = DataReaderHelper.GetInt(dr, 0);
                        cotizacion.IdMoneda = DataReaderHelper.GetInt(dr, 1);
                        cotizacion.Fecha = DataReaderHelper.GetDateTime(dr, 2);
                        cotizacion.Factor = DataReaderHelper.GetDecimal(dr, 3);
                        cotizacion.ClearState();
                        cotizaciones.Add(cotizacion);
                    }
                }
            }
            return cotizaciones;
        }

        public Cotizacion GetCotizacion(int idMoneda)
        {
            return GetCotizacion(idMoneda, DateTime.Today);
        }

        public Cotizacion GetCotizacion(int idMoneda, DateTime fecha)
        {
            return new DataServiceMoneda().GetCotizacion(idMoneda, fecha);
        }

        /// <summary>
        /// Guarda el factor de cada cotización en su moneda y fecha, creándola si no existe.
        /// </summary>
        public void Save(List<Cotizacion> cotizaciones)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("IF EXISTS (SELECT IdCotizacion FROM Cotizacion WHERE IdMoneda = @IdMoneda AND Fecha = @Fecha)");
            sql.AppendLine("  UPDATE Cotizacion SET Factor = @Factor WHERE IdMoneda = @IdMoneda AND Fecha = @Fecha");
            sql.AppendLine("ELSE");
            sql.AppendLine("  INSERT INTO Cotizacion (IdCotizacion, IdMoneda, Fecha, Factor)");
            sql.AppendLine("  SELECT COALESCE(MAX(IdCotizacion) + 1, 1), @IdMoneda, @Fecha, @Factor FROM Cotizacion");

            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                SqlTransaction transaction = connection.BeginTransaction();
                try
                {
                    foreach (Cotizacion cotizacion in cotizaciones)
                    {
                        SqlCommand command = new SqlCommand(sql.ToString(), connection, transaction);
                        command.Parameters.AddWithValue("@IdMoneda", cotizacion.IdMoneda);
                        command.Parameters.AddWithValue("@Fecha", cotizacion.Fecha);
                        command.Parameters.AddWithValue("@Factor", cotizacion.Factor);
                        command.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }
    }
}
