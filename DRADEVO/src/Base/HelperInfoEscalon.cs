/*
 * Turns a capacity index into three display strings for a scale: the minimum load, the maximum
 * load and the step e. Each method is its own switch over the same index range, 0 to 9, so the
 * three answers for one index belong together. Any index outside that range, negative ones
 * included, gives an empty string from all three methods. For example, index 3 gives "40 g", then
 * "6/15 kg", then "e = 2/5 g".
 */
namespace DRADEVO.Base
{
    /// <summary>
    /// Clase auxiliar para obtener la info de cada una de las
    /// capcacidades en el escalon definido.
    /// </summary>
    public static class HelperInfoEscalon
    {
        #region Info para Cadena
        /// <summary>
        /// Obtiene la definicion de escala minima (Scale Min).
        /// </summary>
        /// <param name="capacity"></param>
        /// <returns></returns>
        public static string GetInfoScaleMin(int capacity)
        {
            // The minimum alone does not identify an index. Indices 0, 3 and 5 all give "40 g",
            // yet their maxima are "6 kg", "6/15 kg" and "12 kg".
            switch (capacity)
            {
                case 0:
                    {
                        return "40 g";
                    }
                case 1:
                    {
                        return "100 g";
                    }
                case 2:
                    {
                        return "200 g";
                    }
                case 3:
                    {
                        return "40 g";
                    }
                case 4:
                    {
                        return "100 g";
                    }
                case 5:
                    {
                        return "40 g";
                    }
                case 6:
                    {
                        return "100 g";
                    }
                case 7:
                    {
                        return "20 g";
                    }
                case 8:
                    {
                        return "20 g";
                    }
                case 9:
                    {
                        return "20 g";
                    }
            }

            // An unknown index yields an empty string rather than null, so a label bound to this
            // result shows blank and needs no null check.
            return "";
        }

        /// <summary>
        /// Obtiene la definicion de escala máxima (Scale Max).
        /// </summary>
        /// <param name="capacity"></param>
        /// <returns></returns>
        public static string GetInfoScaleMax(int capacity)
        {
            // Indices 3, 4 and 9 return two limits joined by a slash. GetInfoStep returns two
            // steps for the same indices ("e = 2/5 g", "e = 5/10 g", "e = 1/2 g"), so the two
            // halves pair up in order.
            switch(capacity)
            {
                case 0:
                    {
                        return "6 kg";
                    }
                case 1:
                    {
                        return "15 kg";
                    }
                case 2:
                    {
                        return "30 kg";
                    }
                case 3:
                    {
                        return "6/15 kg";
                    }
                case 4:
                    {
                        return "15/30 kg";
                    }
                case 5:
                    {
                        return "12 kg";
                    }
                case 6:
                    {
                        return "30 kg";
                    }
                case 7:
                    {
                        return "3 kg";
                    }
                case 8:
                    {
                        return "6 kg";
                    }
                case 9:
                    {
                        return "3/6 kg";
                    }
            }

            return "";
        }

        /// <summary>
        /// Obtiene la definición del escalón (e).
        /// </summary>
        /// <param name="capacity"></param>
        /// <returns></returns>
        public static string GetInfoStep(int capacity)
        {
            // The result already carries the "e = " prefix and the unit, so callers show it as is.
            // Indices 7 and 8 share "e = 1 g", but their maxima differ (3 kg and 6 kg).
            switch(capacity)
            {
                case 0:
                    {
                        return "e = 2 g";
                    }
                case 1:
                    {
                        return "e = 5 g";
                    }
                case 2:
                    {
                        return "e = 10 g";
                    }
                case 3:
                    {
                        return "e = 2/5 g";
                    }
                case 4:
                    {
                        return "e = 5/10 g";
                    }
                case 5:
                    {
                        return "e = 2 g";
                    }
                case 6:
                    {
                        return "e = 5 g";
                    }
                case 7:
                    {
                        return "e = 1 g";
                    }
                case 8:
                    {
                        return "e = 1 g";
                    }
                case 9:
                    {
                        return "e = 1/2 g";
                    }
            }

            // This uses the same empty fallback as the other two methods, so all three stay
            // consistent for an index they do not know.
            return "";
        }
        #endregion
    }
}
