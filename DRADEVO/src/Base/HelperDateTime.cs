/*
 * Static helpers for time spans and dates. They turn a tick difference into milliseconds, seconds
 * or days, render a millisecond count as readable text, strip the time or the date part of a
 * DateTime, and format a date range with the culture and texts held by Strings.
 */
using System;
using DRADEVO.Recursos;


namespace DRADEVO.Base
{
    public static class HelperDateTime
    {
        /// <summary>
        /// Peels off hours, minutes, seconds and milliseconds by successive division and remainder,
        /// and writes only the parts that are not zero. 3,723,004 gives "1h 2min 3s 4ms", 61,000
        /// gives " 1min 1s" with a leading space, and zero or negative input gives an empty string.
        /// </summary>
        public static string GetDuration(long milisegundos)
        {
            string duration = "";
            
            int horas = (int)(milisegundos / (1000 * 60 * 60));
            milisegundos %= (1000 * 60 * 60);
            int min = (int)(milisegundos / (1000 * 60));
            milisegundos %= (1000 * 60);
            int segundos = (int)(milisegundos / (1000));
            milisegundos = (int)(milisegundos % (1000));
            if (horas >= 1)
            {
                duration = duration + horas.ToString() + "h";
            }
            if (min >= 1)
            {
                duration = duration + " " + min.ToString() + "min";
            }
            if (segundos >= 1)
            {
                duration = duration + " " + segundos.ToString() + "s";
            }
            if (milisegundos >= 1)
            {
                duration = duration + " " + milisegundos.ToString() + "ms";
            }
            return duration;
        }

        public static string GetDuration(DateTime start, DateTime end)
        {
            long milisegundos = GetMilliseconds(start, end);
            string duration = GetDuration(milisegundos);
            // An empty result, from a span under 1 ms or a negative span, is replaced by "0 ms".
            if (string.IsNullOrEmpty(duration))
            {
                duration = "0 ms";
            }
            return duration;
        }

        public static long GetMilliseconds(DateTime start, DateTime end)
        {
            
            // A tick is 100 ns, so 10,000 ticks make one millisecond; integer division truncates
            // toward zero.
            long duracion = (end.Ticks - start.Ticks) / 10000;
            return duracion;
        }

        public static int GetSeconds(DateTime start, DateTime end)
        {
            int duracion = 0;
            long milisegundos = GetMilliseconds(start, end);
            // Truncates, so 1,999 ms counts as 1 second.
            duracion = (int)(milisegundos / 1000);
            return duracion;
        }

        public static DateTime GetFecha(DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
        }
        public static DateTime GetHora(DateTime dateTime)
        {
            // Keeps hour, minute and second on the date of DateTime.MinValue; milliseconds are
            // dropped.
            return new DateTime(DateTime.MinValue.Year, DateTime.MinValue.Month,DateTime.MinValue.Day,dateTime.Hour,dateTime.Minute,dateTime.Second);
        }

        public static DateTime GetHora(int hora, int minuto, int segundo)
        {
            return new DateTime(DateTime.MinValue.Year, DateTime.MinValue.Month, DateTime.MinValue.Day, hora, minuto, segundo);
        }

        public static int GetDays(DateTime dateTime1, DateTime dateTime2)
        {
            // 864,000,000,000 ticks is 24 × 3,600 × 10,000,000, one day. The result is dateTime1
            // minus dateTime2 in whole days, truncated, so 36 hours gives 1 and -36 hours gives
            // -1.
            long tickEnUnDia = 864000000000;
           
            long numDias = (dateTime1.Ticks - dateTime2.Ticks) / tickEnUnDia;
            return (int)numDias;
        }
        public static string GetPeriodoAsString(DateTime fechaInicio, DateTime fechaFin)
        {
            string periodoAsString = GetPeriodoAsString(fechaInicio, fechaFin, "dd MMM yyyy");
            return periodoAsString;
        }

        /// <summary>
        /// An unset start (DateTime.MinValue) yields an empty string, and an unset end yields the
        /// "sAPartirDe" text followed by the start. Equal dates yield a single date; otherwise the
        /// result is "start - end", each formatted with mascara and Strings.Cultura.
        /// </summary>
        public static string GetPeriodoAsString(DateTime fechaInicio, DateTime fechaFin, string mascara)
        {
            string periodoAsString = "";
            if (fechaInicio != DateTime.MinValue)
            {
                if (fechaFin == DateTime.MinValue)
                {
                    periodoAsString = Strings.Get("sAPartirDe") + " " + fechaInicio.ToString(mascara, Strings.Cultura.DateTimeFormat);
                }
                else if (fechaFin == fechaInicio)
                {
                    periodoAsString = fechaInicio.ToString(mascara,Strings.Cultura.DateTimeFormat);
                }
                else
                {
                    periodoAsString = fechaInicio.ToString(mascara, Strings.Cultura.DateTimeFormat) + " - " + fechaFin.ToString(mascara, Strings.Cultura.DateTimeFormat);
                }
            }
            return periodoAsString;
        }
    }
}
