/*
 * Holds a static, lazily built table of article-selection layouts for each sale type and answers
 * lookups by sale type, zoom number and configuration-screen flag. The first read of
 * Configuraciones builds the defaults. Each AddConfiguracion asks GetNextNumeroZoom for the next
 * free number within its type and flag, so entries of one type are numbered 1, 2, 3 in the order
 * they are added. GetConfiguracion and ExisteConfiguracion then scan the list for an exact match.
 */
namespace DRADEVO.Modules.Venta
{
    using DRADEVO.Entities;
    using System.Collections.Generic;
    using System.Windows;

    public static class ConfiguracionesTipoVenta
    {
        /// <summary>
        /// Stays null until the Configuraciones getter first runs the default builder.
        /// </summary>
        private static List<ConfiguracionSeleccionArticuloVenta> configuraciones = null;
        private static List<ConfiguracionSeleccionArticuloVenta> Configuraciones
        {
            get { if (ConfiguracionesTipoVenta.configuraciones == null) { GenerarConfiguracionesDefecto(); } return ConfiguracionesTipoVenta.configuraciones; }
        }

        private static void GenerarConfiguracionesDefecto()
	    {
            // The empty list must be assigned before any AddConfiguracion call. AddConfiguracion
            // reaches the Configuraciones getter through GetNextNumeroZoom, and while the field is
            // still null that getter would call this method again and recurse without end.
            ConfiguracionesTipoVenta.configuraciones = new List<ConfiguracionSeleccionArticuloVenta>();

            //VENTA RAPIDA
            AddConfiguracion(enumTipoVenta.Rapida, false, 95, 5.0, new Size(763, 421), 166, new Point(183, 141), new Point(10, 141), true, 1014);
            // Each group adds three entries with IsPantallaConfiguracion false, so the Rapida
            // entries get NumeroZoom 1, 2 and 3 with zoom 95, 75 and 63. The Simplificada,
            // Preparada and Promo groups repeat these same values under their own type.
            AddConfiguracion(enumTipoVenta.Rapida, false, 75, 0.0, new Size(776, 421), 166, new Point(182, 141), new Point(10, 141), true, 1014);
            AddConfiguracion(enumTipoVenta.Rapida, false, 63, 6.0, new Size(764, 421), 166, new Point(183, 141), new Point(10, 141), true, 1014);

            //VENTA EN GRAN FORMATO
            AddConfiguracion(enumTipoVenta.Grandes, false, 94, 5.0, new Size(1002, 526), 0, new Point(10, 35), new Point(0, 0), false, 1014);
            AddConfiguracion(enumTipoVenta.Grandes, false, 76, 4.0, new Size(1002, 510), 0, new Point(10, 40), new Point(0, 0), false, 1014);
            AddConfiguracion(enumTipoVenta.Grandes, false, 60, 0.0, new Size(1002, 539), 0, new Point(10, 27), new Point(0, 0), false, 1014);

            //VENTA SIMPLIFICADA
            AddConfiguracion(enumTipoVenta.Simplificada, false, 95, 5.0, new Size(763, 421), 166, new Point(183, 141), new Point(10, 141), true, 1014);
            AddConfiguracion(enumTipoVenta.Simplificada, false, 75, 0.0, new Size(776, 421), 166, new Point(182, 141), new Point(10, 141), true, 1014);
            AddConfiguracion(enumTipoVenta.Simplificada, false, 63, 6.0, new Size(764, 421), 166, new Point(183, 141), new Point(10, 141), true, 1014);


            //VENTA PREP
            AddConfiguracion(enumTipoVenta.Preparada, false, 95, 5.0, new Size(763, 421), 166, new Point(183, 141), new Point(10, 141), true, 1014);
            AddConfiguracion(enumTipoVenta.Preparada, false, 75, 0.0, new Size(776, 421), 166, new Point(182, 141), new Point(10, 141), true, 1014);
            AddConfiguracion(enumTipoVenta.Preparada, false, 63, 6.0, new Size(764, 421), 166, new Point(183, 141), new Point(10, 141), true, 1014);

            //VENTA PROMO
            AddConfiguracion(enumTipoVenta.Promo, false, 95, 5.0, new Size(763, 421), 166, new Point(183, 141), new Point(10, 141), true, 1014);
            AddConfiguracion(enumTipoVenta.Promo, false, 75, 0.0, new Size(776, 421), 166, new Point(182, 141), new Point(10, 141), true, 1014);
            AddConfiguracion(enumTipoVenta.Promo, false, 63, 6.0, new Size(764, 421), 166, new Point(183, 141), new Point(10, 141), true, 1014);

            //VENTA JAMON
            AddConfiguracion(enumTipoVenta.Jamon, false, 95, 0.0, new Size(540, 665), 155, new Point(170, 111), new Point(10, 111), true, 708);
            // Jamon uses the same viewer size, family width, positions and paginator limit for all
            // three zoom levels; only zoom and porcentajeDesproporcion differ.
            AddConfiguracion(enumTipoVenta.Jamon, false, 75, 0.0, new Size(540, 665), 155, new Point(170, 111), new Point(10, 111), true, 708);
            AddConfiguracion(enumTipoVenta.Jamon, false, 64, 6.0, new Size(540, 665), 155, new Point(170, 111), new Point(10, 111), true, 708);
        }

        private static void AddConfiguracion(enumTipoVenta tipoVenta, bool isPantallaConfiguracion, int zoom, double porcentajeDesproporcion, Size viewerSizeArticulos, double widthFamilia, Point posicionSelectorArticulos, Point posicionSelectorFamilias, bool isPaginadorArticulosVisible, double topeLateralPaginadorArticulos)
        {
            // The number is taken before cfg is added, so the new entry is not counted when
            // computing its own number.
            int numeroZoom = GetNextNumeroZoom(tipoVenta, isPantallaConfiguracion);
            ConfiguracionSeleccionArticuloVenta cfg = new ConfiguracionSeleccionArticuloVenta(numeroZoom, zoom, porcentajeDesproporcion, viewerSizeArticulos, widthFamilia, posicionSelectorArticulos, posicionSelectorFamilias);

            cfg.TipoVenta = tipoVenta;
            cfg.IsPantallaConfiguracion = isPantallaConfiguracion;
            cfg.IsPaginadorArticulosVisible = isPaginadorArticulosVisible;
            cfg.TopeLateralPaginadorArticulos = topeLateralPaginadorArticulos;
            // This adds to the field directly; the method runs only from the default builder,
            // after the field has been set.
            configuraciones.Add(cfg);
        }

        private static int GetNextNumeroZoom(enumTipoVenta tipoVenta, bool isPantallaConfiguracion)
        {
            int num = 1;
            foreach (var config in Configuraciones)
            {
                if(config.TipoVenta == tipoVenta)
                {
                    // num ends one above the highest NumeroZoom among entries of the same type and
                    // flag, whatever their order. For example, numbers 2 then 1 give 3, because 2
                    // raises num to 3 and 1 is below 3. With no match, num stays 1.
                    if (config.NumeroZoom >= num && isPantallaConfiguracion == config.IsPantallaConfiguracion)
                    {
                        num = config.NumeroZoom + 1;
                    }
                }
            }
            return num;
        }

        public static ConfiguracionSeleccionArticuloVenta GetConfiguracion(enumTipoVenta tipoVenta, int numeroZoom, bool isModoConfiguracion)
        {
            foreach (var cfg in Configuraciones)
            {
                if (cfg.TipoVenta == tipoVenta)
                {
                    // The first matching entry in list order wins. Every default has
                    // IsPantallaConfiguracion false, so a lookup with isModoConfiguracion true
                    // returns null, as does a zoom number above 3 for the defaults.
                    if (cfg.NumeroZoom == numeroZoom && cfg.IsPantallaConfiguracion == isModoConfiguracion)
                    {
                        return cfg;
                    }
                }
            }
            return null;
        }

        public static bool ExisteConfiguracion(enumTipoVenta tipoVenta, int numeroZoom, bool isModoConfiguracion)
        {
            ConfiguracionSeleccionArticuloVenta cfg = GetConfiguracion(tipoVenta, numeroZoom, isModoConfiguracion);
            return (cfg != null);
        }
    }
}
