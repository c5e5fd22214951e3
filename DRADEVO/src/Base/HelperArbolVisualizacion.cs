using System;
using System.Windows;
using System.Windows.Media;

namespace DRADEVO.Base
{
    /// <summary>
    /// Clase auxiliar para poder recorrer el arbol de visulación.
    /// </summary>
    public static class HelperArbolVisualizacion
    {
        /// <summary>
        /// Shared static result used by the recursive search. It is reset at the start of each
        /// public GetChild call, so calls must not overlap.
        /// </summary>
        private static FrameworkElement resultRecursividad;

        /// <summary>
        /// Obtiene el control que tenga como Padre el pasado como parámetro y
        /// que tenga como DataContext el pasado como parámetro. Si verifyStartObject
        /// hace referencia a si se desea comprobar el startObject.
        /// </summary>
        /// <param name="startObject">Objeto padre.</param>
        /// <param name="dataContext">DataContext hijo.</param>
        /// <param name="verifyStartObject">Si se debe comprobar el startObject.</param>
        /// <returns>Devuelve el Control o Null si no se ha encontrado.</returns>
        public static FrameworkElement GetChild(FrameworkElement startObject, object dataContext, bool verifyStartObject)
        {
            resultRecursividad = null;

            if (startObject != null && dataContext != null)
            {
                if (verifyStartObject && startObject.DataContext == dataContext)
                {
                    resultRecursividad = startObject;
                }
                else
                {
                    // With verifyStartObject false, the start element itself is never matched,
                    // only its descendants.
                    GetChild(startObject, dataContext);
                }
            }

            return resultRecursividad;
        }

        /// <summary>
        /// Depth-first search over the visual tree. DataContext is compared with ==, which on
        /// object is reference equality.
        /// </summary>
        private static void GetChild(DependencyObject startObject, object dataContext)
        {
            int counter = VisualTreeHelper.GetChildrenCount(startObject);

            for (int i = 0; i < counter; i++)
            {
                FrameworkElement child = VisualTreeHelper.GetChild(startObject, i) as FrameworkElement;
                if (child != null && child.DataContext == dataContext)
                {
                    resultRecursividad = child;
                    break;
                }
                else
                {
                    GetChild(VisualTreeHelper.GetChild(startObject, i), dataContext);
                }
            }
        }

        /// <summary>
        /// Obtiene el primer elemento superior del arbol
        /// que sea del tipo pasado como parámetro.
        /// </summary>
        /// <param name="startElement">Puntero inicial.</param>
        /// <param name="type">Tipo del elemento superior.</param>
        /// <param name="verifyStartElement">Si se debe comprobar el startElement.</param>
        /// <returns>Padre del tipo Type buscado o Null.</returns>
        public static FrameworkElement GetParent(FrameworkElement startElement, Type type, bool verifyStartElement)
        {
            // With verifyStartElement false, the search starts at the visual parent. It stops with
            // null at the root or at any parent that is not a FrameworkElement.
            FrameworkElement parent = verifyStartElement ? startElement : VisualTreeHelper.GetParent(startElement) as FrameworkElement;
            if (parent != null && !type.IsInstanceOfType(parent))
            {
                parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                while (parent != null && !type.IsInstanceOfType(parent))
                {
                    parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                }
            }
            return parent;
        }
    }
}
