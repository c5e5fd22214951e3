/*
 * Helpers for report text that may contain a binding expression: they detect it, extract its path
 * and resolve that path on an object through WPF data binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Shapes;

namespace DRADEVO.Base.Informes
{
    public static class HelperBinding
    {
        /// <summary>
        /// Returns true only when "{", "Binding" and "}" all occur somewhere in the text, in any
        /// order. Null or empty text gives false.
        /// </summary>
        public static bool IsBinding(string texto)
        {
            if (!String.IsNullOrEmpty(texto))
            {
                if (texto.IndexOf("{") > -1 && texto.IndexOf("Binding") > -1 && texto.IndexOf("}") > -1)
                    return true;
                else return false;
            }
            else return false;
        }

        public static string GetBindingPath(string trama)
        {
            // Returns what follows "Path=" with every "}" removed: "{Binding Path=Cliente.Nombre}"
            // gives "Cliente.Nombre". Text without both braces or without "Path=" comes back
            // unchanged, and a null argument throws.
            if (trama.IndexOf("{") > -1 && trama.IndexOf("}") > -1)
            {
                String pathType = "Path=";
                String aux = trama.Replace("}", "").Trim();
                int p = aux.IndexOf(pathType);
                if (p > -1)
                {
                    int pos = p + pathType.Length;
                    return aux.Substring(pos, aux.Length - pos);
                }
                else
                    return trama;
            }
            else
                return trama;
        }

        public static Object GetBindingValue(String path, Object source)
        {
            // A throwaway ContentControl is bound to source with the given path, so WPF's own path
            // resolution produces the value that is read back below.
            ContentControl valueHost = new ContentControl();
            Binding binding = new Binding(path);
            binding.Source = source;
            BindingOperations.SetBinding(valueHost, ContentControl.ContentProperty, binding);
            // The property will hold the value
            var valor = valueHost.GetValue(ContentControl.ContentProperty);
            return valor;
        }
    }
}
