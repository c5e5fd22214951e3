/*
 * Resolves the culture once, from the Idioma app setting or es-ES when that setting is missing or
 * empty, and formats dates with that culture's short date pattern; an unknown culture name makes
 * the constructor throw.
 */
using System;
using System.Globalization;
using System.Configuration;

namespace DRADEVO.Utils
{
    public class HelperCultura
    {
        public const string NOMBRE_CULTURA_DEFECTO = "es-ES";

        public HelperCultura()
        {
            string culturaConf = ConfigurationManager.AppSettings["Idioma"];
            if (String.IsNullOrEmpty(culturaConf))
                culturaConf = NOMBRE_CULTURA_DEFECTO;

            Cultura = CultureInfo.GetCultureInfo(culturaConf);
         }

        public string FormatearFecha(DateTime fecha)
        {
            return fecha.ToString("d", Cultura.DateTimeFormat);
        }

        public CultureInfo Cultura { get; private set; }
    }
}
