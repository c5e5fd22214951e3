using System;

namespace DRADEVO.Base
{
    /// <summary>
    /// Converts between times and the integer hour code hhmm: 14:05 becomes 1405.
    /// </summary>
    public static class HelperHora
    {
        /// <summary>
        /// El metodo TimeToIdHora(hora) devuelve el campo idhora utilizado en todo el producto
        /// </summary>
        /// <param name="hora">Tipo deteminado por las propiedades de tipos de la base de datos</param>
        public static int TimeToIdHora(DateTime hora)
        {
            // Seconds and smaller units are dropped: 09:30:59 gives 930.
            return hora.Hour * 100 + hora.Minute;
        }

        /// <summary>
        /// IdHoraToTime
        /// </summary>
        /// <param name="idHora">Al estilo de TimeToIdHora(hora)</param>
        /// <returns>Hora correspondiente en la fecha mínima.</returns>
        public static DateTime IdHoraToTime(int idHora)
        {
            // 1405 becomes 14 h 5 min. A code with minutes above 59 or hours above 23 makes the
            // DateTime constructor throw; a negative code does too.
            int horas = idHora / 100;
            int minutos = idHora % 100;

            return new DateTime(DateTime.MinValue.Year, 
                                DateTime.MinValue.Month, 
                                DateTime.MinValue.Day, 
                                horas, 
                                minutos, 0, 0);
        }

        /// <summary>
        /// IdHoraToTimeSqlServer
        /// </summary>
        /// <param name="idHora">Al estilo de TimeToIdHora(hora)</param>
        /// <returns>Hora correspondiente en la fecha 30/12/1899.</returns>
        public static DateTime IdHoraToTimeSqlServer(int idHora)
        {
            int horas = idHora / 100;
            int minutos = idHora % 100;

            // The time is placed on 30/12/1899 instead of DateTime.MinValue, as the summary above
            // states for SQL Server.
            return new DateTime(1899,
                                12,
                                30,
                                horas,
                                minutos, 0, 0);
        }

        /// <summary>
        /// GetIdHoraAsString, obtiene una cadena con la hora formateada hh:mm
        /// </summary>
        /// <param name="idHora">Al estilo de TimeToIdHora(hora)</param>
        /// <returns>Retorna un cadena con la hora formateada hh:mm</returns>
        public static string GetIdHoraAsString(int idHora)
        {
            // Unlike the conversions to DateTime, this does not validate: 2575 is shown as
            // "25:75".
            int horas = idHora / 100;
            int minutos = idHora % 100;
            return (horas.ToString("00") + ":" + minutos.ToString("00"));
        }

        /// <summary>
        /// GetIdHora, obtiene un entero con el valor de la hora que necesitamos
        /// </summary>
        /// <param name="hora">El número de hora correspondiente</param>
        /// <param name="minuto">El número de minuto correspondiente</param>
        /// <returns>Retorna un entero que son la hora y minuto pasados como parámetro</returns>
        public static int GetIdHora(int hora, int minuto)
        {
            // Neither argument is checked: GetIdHora(1, 75) gives 175, which reads back as 01:75.
            int retorno = (hora * 100) + minuto;

            return retorno;
        }


        /// <summary>
        /// GetHoraAsString, obtiene una cadena con la hora formateada hh:mm
        /// </summary>
        public static string GetHoraAsString(DateTime hora, bool mostrarSegundos)
        {
            int horas = hora.Hour;
            int minutos = hora.Minute;
            int segundos = hora.Second;
            string cadena = horas.ToString("00") + ":" + minutos.ToString("00");

            if (mostrarSegundos)
            {
                cadena += ":" + segundos.ToString("00");
            }

            return cadena;
        }

        /// <summary>
        /// GetMilliseconds, devuelve la diferencia entre dos fechas
        /// </summary>
        /// <param name="dt1">Fecha </param>
        /// <param name="dt2">Fecha </param>
        /// <returns>Diferencia en milisegundos.</returns>
        public static long GetMilliseconds(DateTime dt1, DateTime dt2)
        {
            // Ticks are truncated to whole milliseconds, and the result is the same whichever date
            // comes first.
            long diferencia = Math.Abs((dt1.Ticks - dt2.Ticks) / TimeSpan.TicksPerMillisecond);
            return diferencia;
        }
    }
}
