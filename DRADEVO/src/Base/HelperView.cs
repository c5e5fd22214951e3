using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DRADEVO.Base
{
    /// <summary>
    /// Shared helpers for walking the visual tree, moving focus and greying out controls. Search
    /// results travel through static fields, so calls must run on the UI thread and must not
    /// overlap or nest.
    /// </summary>
    public static class HelperView
    {
        private static IInputElement recursividad;
        private static FrameworkElement recursividadGetChild;

        /// <summary>
        /// Recupera el elemento padre del elemento desde el cual se está ejecutando la búsqueda, de acuerdo a un tipo especificado.
        /// </summary>
        /// <param name="startElement">Elemento inicial desde el que se va a buscar el elemento padre.</param>
        /// <param name="type">Tipo del elemento a recuperar.</param>
        /// <param name="verifyStartElement">Indica si debe verificar el elemento inicial antes de ejecutar la búsqueda.</param>
        /// <returns>Elemento encontrado o null si no existe.</returns>
        public static FrameworkElement GetParent(FrameworkElement startElement, Type type, bool verifyStartElement = false)
        {
            // When the start element is skipped, a parent that is not a FrameworkElement becomes
            // null here and the search returns null at once.
            DependencyObject parentObject = (verifyStartElement ? startElement : VisualTreeHelper.GetParent(startElement) as FrameworkElement);
            // The match test uses IsInstanceOfType, so derived types also match the requested
            // type.
            if (parentObject != null && !type.IsInstanceOfType(parentObject))
            {
                parentObject = VisualTreeHelper.GetParent(parentObject);
                while (parentObject != null && !type.IsInstanceOfType(parentObject))
                {
                    parentObject = VisualTreeHelper.GetParent(parentObject);
                }
            }
            // A match that is a DependencyObject but not a FrameworkElement comes back as null.
            return parentObject as FrameworkElement;
        }

        /// <summary>
        /// Recupera el elemento padre del elemento desde el cual se está ejecutando la búsqueda, de acuerdo a un nombre especificado.
        /// </summary>
        /// <param name="startElement">Elemento inicial desde el que se va a buscar el elemento padre.</param>
        /// <param name="parentName">Nombre del elemento que se quiere recuperar como padre.</param>
        /// <returns>Elemento encontrado o null si no existe.</returns>
        public static FrameworkElement GetParent(FrameworkElement startElement, string parentName)
        {
            if (startElement == null || string.IsNullOrEmpty(parentName))
            {
                return null;
            }
            // Names are compared with Equals, so the match is exact and case-sensitive. Unnamed
            // elements never match.
            if (!string.IsNullOrEmpty(startElement.Name) && startElement.Name.Equals(parentName))
            {
                return startElement;
            }
            // The walk stops at the first ancestor that is not a FrameworkElement, so a name above
            // it is never found.
            FrameworkElement parent = VisualTreeHelper.GetParent(startElement) as FrameworkElement;
            while (parent != null)
            {
                if (!string.IsNullOrEmpty(parent.Name) && parent.Name.Equals(parentName))
                {
                    break;
                }
                parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
            }
            return parent;
        }

        /// <summary>
        /// Recupera el elemento padre del elemento desde el cual se está ejecutando la búsqueda, de acuerdo a un tipo especificado con generics.
        /// </summary>
        /// <typeparam name="T">Tipo del elemento a recuperar.</typeparam>
        /// <param name="startElement">Elemento inicial desde el que se va a buscar el elemento padre.</param>
        /// <param name="verifyStartElement">Indica si debe verificar el elemento inicial antes de ejecutar la búsqueda.</param>
        /// <returns>Elemento encontrado o null si no existe.</returns>
        public static T GetParent<T>(FrameworkElement startElement, bool verifyStartElement)
            where T : FrameworkElement
        {
            Type type = typeof(T);
            // Same walk as the Type overload, with the cast done to T at the end.
            DependencyObject parentObject = (verifyStartElement ? startElement : VisualTreeHelper.GetParent(startElement) as FrameworkElement);
            if (parentObject != null && !type.IsInstanceOfType(parentObject))
            {
                parentObject = VisualTreeHelper.GetParent(parentObject);
                while (parentObject != null && !type.IsInstanceOfType(parentObject))
                {
                    parentObject = VisualTreeHelper.GetParent(parentObject);
                }
            }
            return parentObject as T;
        }
        /// <summary>
        /// Recupera el elemento hijo del elemento desde el cual se está ejecutando la búsqueda, de acuerdo a un objeto de DataContext que contiene.
        /// </summary>
        /// <param name="startObject">Elemento inicial desde el que se va a buscar el elemento hijo.</param>
        /// <param name="dataContext">Objeto de DataContext dentro del elemento a buscar.</param>
        /// <param name="verifyStartObject">Indica si debe verificar el elemento inicial antes de ejecutar la búsqueda.</param>
        /// <returns>Elemento encontrado o null si no existe.</returns>
        public static FrameworkElement GetChild(FrameworkElement startObject, object dataContext, bool verifyStartObject)
        {
            // The static field is reset first so a result from an earlier search is never
            // returned.
            recursividadGetChild = null;
            if (startObject != null && dataContext != null)
            {
                // The DataContext is compared by reference, not by Equals.
                if (verifyStartObject && startObject.DataContext == dataContext)
                {
                    recursividadGetChild = startObject;
                }
                else
                {
                    HelperView.GetChild(startObject, dataContext);
                }
            }
            return recursividadGetChild;
        }
        /// <summary>
        /// Depth-first search. Each child is tested before its own subtree is searched, and the
        /// result is written to the static field instead of being returned.
        /// </summary>
        private static void GetChild(DependencyObject startObject, object dataContext)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(startObject);
            for (int i = 0; i < childrenCount; i++)
            {
                FrameworkElement element = VisualTreeHelper.GetChild(startObject, i) as FrameworkElement;
                if (element != null && element.DataContext == dataContext)
                {
                    recursividadGetChild = element;
                    return;
                }
                // The return above only leaves the current level. Sibling subtrees visited later
                // can still overwrite the stored result.
                GetChild(VisualTreeHelper.GetChild(startObject, i), dataContext);
            }
        }
        /// <summary>
        /// Recupera el elemento hijo del elemento desde el cual se está ejecutando la búsqueda, de acuerdo a un nombre de un objeto hijo.
        /// </summary>
        /// <param name="startObject">Elemento inicial desde el que se va a buscar el elemento hijo.</param>
        /// <param name="name">Nombre del objeto a buscar.</param>
        /// <param name="verifyStartObject">Indica si debe verificar el elemento inicial antes de ejecutar la búsqueda.</param>
        /// <returns>Elemento encontrado o null si no existe.</returns>
        public static FrameworkElement GetChildByName(FrameworkElement startObject, string name, bool verifyStartObject)
        {
            // The field is reset for the same reason as in GetChild. An empty or null name returns
            // null without searching.
            recursividadGetChild = null;
            if (startObject != null && !string.IsNullOrEmpty(name))
            {
                if (verifyStartObject && startObject.Name != null && startObject.Name.Equals(name))
                {
                    recursividadGetChild = startObject;
                }
                else
                {
                    HelperView.GetChildByName(startObject, name);
                }
            }
            return recursividadGetChild;
        }
        /// <summary>
        /// Same depth-first search as GetChild, matching on Name.
        /// </summary>
        private static void GetChildByName(DependencyObject startObject, string name)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(startObject);
            for (int i = 0; i < childrenCount; i++)
            {
                FrameworkElement element = VisualTreeHelper.GetChild(startObject, i) as FrameworkElement;
                if (element != null && !string.IsNullOrEmpty(element.Name) && element.Name.Equals(name))
                {
                    recursividadGetChild = element;
                    return;
                }
                GetChildByName(VisualTreeHelper.GetChild(startObject, i), name);
            }
        }
        /// <summary>
        /// Establece el foco en un control específico.
        /// </summary>
        /// <param name="inputElement">Control al que se quiere establecer el foco.</param>
        public static void SetFocus(IInputElement inputElement)
        {
            // Focuses without selecting text.
            SetFocus(inputElement, false);
        }
        /// <summary>
        /// Establece el foco en un control espeficico con seleccion de la información si es un control textbox.
        /// </summary>
        /// <param name="inputElement">Control al que se quiere establecer el foco.</param>
        /// <param name="selectAll">Indica si debe seleccionar la información de un textbox.</param>
        /// <param name="setCaretToEnd">Indica si el cursor de un textbox se sitúa al final del texto.</param>
        public static void SetFocus(IInputElement inputElement, bool selectAll = false, bool setCaretToEnd = false)
        {
            // A null element queues nothing.
            if(inputElement == null)
            {
                return;
            }
            // Focus is queued at Background priority so it runs after pending layout and
            // rendering, when the element can accept focus. CurrentDispatcher ties this to the
            // calling thread, so the call must come from the UI thread.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new System.Threading.ThreadStart(() =>
            {
                Keyboard.Focus(inputElement);
                // Text is selected only for a TextBox. Other controls just get focus.
                if (selectAll && inputElement is TextBox)
                {
                    (inputElement as TextBox).SelectAll();
                }
                else if (setCaretToEnd && inputElement is TextBox)
                {
                    (inputElement as TextBox).CaretIndex = (inputElement as TextBox).Text.Length;
                }
            }));
        }

        /// <summary>
        /// Establece el foco en un control de acuerdo a un DataContext específico.
        /// </summary>
        /// <param name="rootElement">Elemento raiz desde el que se va a buscar el control.</param>
        /// <param name="dataContext">Objeto de DataContext dentro del control a buscar.</param>
        /// <returns>IInputElement.</returns>
        public static IInputElement SetFocus(FrameworkElement rootElement, object dataContext, string nameElement)
        {
            // The field is cleared so a miss returns null instead of the previous search's
            // element.
            recursividad = null;

            // rootElement itself is never tested, only its descendants.
            GetInputElement(rootElement, dataContext, nameElement);

            if (recursividad != null)
            {
                HelperView.SetFocus(recursividad);
            }

            return recursividad;
        }

        /// <summary>
        /// With an empty name, the first descendant bound to dataContext matches. With a name, both
        /// the DataContext and the exact Name must match. A null dataContext never matches.
        /// </summary>
        private static void GetInputElement(DependencyObject startObject, object dataContext, string name)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(startObject);
            for (int i = 0; i < childrenCount; i++)
            {
                FrameworkElement element = VisualTreeHelper.GetChild(startObject, i) as FrameworkElement;

                if (element != null && element.DataContext != null && element.DataContext == dataContext 
                    && string.IsNullOrEmpty(name))
                {
                    recursividad = element;
                    return;
                }

                if (element != null && element.DataContext != null && element.DataContext == dataContext 
                    && !string.IsNullOrEmpty(element.Name) && !string.IsNullOrEmpty(name) && element.Name.Equals(name))
                {
                    recursividad = element;
                    return;
                }

                // As in GetChild, later subtrees can replace a match stored deeper in the tree.
                GetInputElement(VisualTreeHelper.GetChild(startObject, i), dataContext, name);
            }
        }

        /// <summary>
        /// Disables the control, dims it and stops it from receiving mouse hits.
        /// </summary>
        public static void SetEnabled(UIElement element, bool enabled)
        {
            // An opacity of 0.17 gives the greyed-out look. 1 restores full opacity.
            element.Opacity = enabled ? 1 : .17;
            element.IsEnabled = enabled;
            element.IsHitTestVisible = enabled;
        }
    }
}
