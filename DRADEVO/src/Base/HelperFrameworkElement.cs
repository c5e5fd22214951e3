using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Base
{
    /// <summary>
    /// Clase auxiliar para un obtener informaciones extras de un FrameworkElement.
    /// </summary>
    public static class HelperFrameworkElement
    {
        /// <summary>
        /// Obtiene el ancho y alto asociados a un FrameworkElement.
        /// Estos valores podrian ser el valor de Width or Height en caso
        /// de estar definido, o en caso contrario los valores del ActualWidth o ActualHeight.
        /// </summary>
        /// <param name="fe">FrameworkElement.</param>
        /// <returns>Size.</returns>
        public static Size GetSize(FrameworkElement fe)
        {
            // The size includes margins. Example: Height 40 with top and bottom margins of 5 gives
            // a height of 50.
            Size size = new Size();

            if (fe != null)
            {
                // An explicit Height or Width takes priority over the rendered ActualHeight or
                // ActualWidth.
                if (!Double.IsNaN(fe.Height))
                {
                    size.Height = fe.Height + fe.Margin.Top + fe.Margin.Bottom;
                }
                else if (!Double.IsNaN(fe.ActualHeight))
                {
                    size.Height = fe.ActualHeight + fe.Margin.Top + fe.Margin.Bottom;
                }
                else
                {
                    size.Height = fe.Margin.Top + fe.Margin.Bottom;
                }

                if (!Double.IsNaN(fe.Width))
                {
                    size.Width = fe.Width + fe.Margin.Left + fe.Margin.Right;
                }
                else if (!Double.IsNaN(fe.ActualWidth))
                {
                    size.Width = fe.ActualWidth + fe.Margin.Left + fe.Margin.Right;
                }
                else
                {
                    size.Width = fe.Margin.Left + fe.Margin.Right;
                }
            }

            return size;
        }

        /// <summary>
        /// Obtiene el ancho y alto asociados a un Control
        /// Estos valores podrian ser el valor de Width or Height en caso
        /// de estar definido, o en caso contrario los valores del ActualWidth 
        /// o ActualHeight; o podrian ser los valores del contenido definido
        /// en el template del control.
        /// </summary>
        /// <param name="control">Control.</param>
        /// <returns>Size.</returns>
        public static Size GetSize(Control control)
        {
            Size size = new Size();

            if (control != null)
            {
                size = GetSize(control as FrameworkElement);
                // The template is used only when both dimensions came out as 0. LoadContent builds
                // a fresh, unrendered copy, so only explicit sizes in the template count there.
                if (size.Height == 0 && size.Width == 0)
                {
                    ControlTemplate template = control.Template;
                    if (template != null)
                    {
                        FrameworkElement templateControl = template.LoadContent() as FrameworkElement;
                        if (templateControl != null)
                        {
                            size = GetSize(templateControl);
                        }
                    }
                }
            }

            return size;
        }
    }
}
