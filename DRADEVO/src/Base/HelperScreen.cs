/*
 * Wraps Windows Forms screen enumeration for WPF use: it finds the primary and secondary monitors,
 * turns their bounds and working area into WPF Size and Point values, and classifies a screen's
 * shape as the nearest known ProporcionPantalla. GetSize and GetPosition return zero values for a
 * null screen, but GetProporcionScreen reads its argument directly. The aspect-ratio table is
 * built on first use and shared by every later call.
 */
namespace DRADEVO.Base
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using DRADEVO.Entities;

    public static class HelperScreen
    {
        /// <summary>
        /// Filled by GetAspectRatios on its first call and reused afterwards.
        /// </summary>
        private static Dictionary<ProporcionPantalla, double> aspectRatio;

        /// <summary>
        /// Retorna la pantalla primaria si la encuentra
        /// </summary>
        /// <returns>null si no existe</returns>
        public static System.Windows.Forms.Screen GetPrimaryScreen()
        {
            foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
            {
                if (screen.Primary)
                {
                    return screen;
                }
            }

            return null;
        }

        /// <summary>
        /// Retorna la pantalla secundaria si la encuentra
        /// </summary>
        /// <returns>null si no existe</returns>
        public static System.Windows.Forms.Screen GetSecondaryScreen()
        {
            // With a single monitor this returns null; with more than one it returns the first
            // non-primary screen in AllScreens order.
            if (System.Windows.Forms.Screen.AllScreens.Length > 1)
            {
                foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
                {
                    if (!screen.Primary)
                    {
                        return screen;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Retorna el tamaño de la pantalla
        /// </summary>
        /// <param name="screen">Pantalla</param>
        /// <returns>Tamaño</returns>
        public static Size GetSize(System.Windows.Forms.Screen screen)
        {
            // Starts at 0x0 so a null screen returns an empty size.
            Size size = new Size(0, 0);

            if (screen != null)
            {
                size.Width = double.IsNaN(screen.Bounds.Width) ? 0 : screen.Bounds.Width;
                size.Height = double.IsNaN(screen.Bounds.Height) ? 0 : screen.Bounds.Height;
            }

            return size;
        }

        /// <summary>
        /// Retorna la posición en xml:WorkingArea de la pantalla
        /// </summary>
        /// <param name="screen">Pantalla</param>
        /// <returns>Posición</returns>
        public static Point GetPosition(System.Windows.Forms.Screen screen)
        {
            Point point = new Point();

            if (screen != null)
            {
                // Uses WorkingArea rather than Bounds, so the point is the top-left corner of the
                // usable area, which leaves out the taskbar.
                point.X = double.IsNaN(screen.WorkingArea.Left) ? 0 : screen.WorkingArea.Left;
                point.Y = double.IsNaN(screen.WorkingArea.Top) ? 0 : screen.WorkingArea.Top;
            }

            return point;
        }

        /// <summary>
        /// Retorna la proporción de la pantalla
        /// </summary>
        /// <param name="screen">Pantalla</param>
        /// <returns>Proporción</returns>
        public static ProporcionPantalla GetProporcionScreen(System.Windows.Forms.Screen screen)
        {
            // The default 4x3 is returned when either dimension is zero; a null screen throws
            // here.
            ProporcionPantalla proporcion = ProporcionPantalla.Rectangular4x3;
            if (screen.Bounds.Size.Width != 0 && screen.Bounds.Size.Height != 0)
            {
                // Example: 1920x1080 gives 1.778, and 1280x1024 gives 1.25.
                var pantallaProporcion = (double)screen.Bounds.Size.Width / (double)screen.Bounds.Size.Height;
                var aspectRatios = GetAspectRatios();
                foreach (var ar in aspectRatios.Keys)
                {
                    var diferencia = Math.Abs(aspectRatios[ar] - pantallaProporcion);
                    // Compares against the current best match, and "<=" gives ties to the later
                    // enum value. For 1.778 the 16x9 difference is 0 and the 4x3 difference is
                    // 0.444, so the result is Panoramica16x9. For 1.25 the 4x3 difference is 0.083
                    // and the 16x9 difference is 0.528, so the result is Rectangular4x3.
                    if (diferencia <= Math.Abs(aspectRatios[proporcion] - pantallaProporcion))
                    {
                        proporcion = ar;
                    }
                }
            }

            return proporcion;
        }

        private static Dictionary<ProporcionPantalla, double> GetAspectRatios()
        {
            if (aspectRatio == null)
            {
                aspectRatio = new Dictionary<ProporcionPantalla, double>();
                foreach (ProporcionPantalla val in Enum.GetValues(typeof(ProporcionPantalla)))
                {
                    // Only these two enum members get an entry, so no other member can ever be
                    // returned by GetProporcionScreen.
                    switch (val)
                    {
                        case ProporcionPantalla.Panoramica16x9:
                            aspectRatio.Add(val, 16d / 9d);
                            break;
                        case ProporcionPantalla.Rectangular4x3:
                            aspectRatio.Add(val, 4d / 3d);
                            break;
                    }
                }
            }

            return aspectRatio;
        }
    }
}
