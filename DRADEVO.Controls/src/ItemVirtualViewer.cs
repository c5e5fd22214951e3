using DRADEVO.Base;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DRADEVO.Controls
{
    /// <summary>
    /// List item that finds its record's edit fields by name in its visual tree. It reports key
    /// presses, clicks and finished TextBox edits to its owner.
    /// </summary>
    public class ItemVirtualViewer : ListBoxItem
    {

        /// <summary>
        /// Sentinel for a record number not yet assigned. int.MaxValue is reserved so it can never
        /// collide with a real record.
        /// </summary>
        public const int ID_REGISTRO_NO_ASIGNADO = int.MaxValue; // Este número no se asigna NUNCA

        #region Constructor y Destructor
        public ItemVirtualViewer(IFieldNavigator fieldNavigator)
        {
            // The item itself never takes focus, so keyboard focus goes to its TextBox fields.
            this.Focusable = false;

            this.controlesFieldNavigator = new Dictionary<string, FrameworkElement>();
            NumeroRegistro = ID_REGISTRO_NO_ASIGNADO;

            this.fieldNavigator = fieldNavigator;

            if (this.fieldNavigator != null)
            {
                // Subscribes to the navigator's field list. Dispose must be called to remove this
                // handler, or the navigator keeps the item alive.
                this.fieldNavigator.FieldsName.CollectionChanged += FieldsName_CollectionChanged;
            }
        }

        /// <summary>
        /// Detaches in reverse order: navigator events, then field events, then the control map.
        /// After this, GetControlesNavegacion and InscribirEventosNavegacion return early.
        /// </summary>
        public void Dispose()
        {
            if (this.fieldNavigator != null)
            {
                this.fieldNavigator.FieldsName.CollectionChanged -= FieldsName_CollectionChanged;
                this.fieldNavigator = null;
            }

            if (controlesFieldNavigator != null)
            {
                InscribirEventosNavegacion(false);

                controlesFieldNavigator.Clear();
                controlesFieldNavigator = null;
            }

            this.DataContext = null;
        }

        public int NumeroRegistro { get; set; }

        void FieldsName_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Cambió la lista de controles, buscar de nuevo
            GetControlesNavegacion();
        }
        #endregion

        #region Navegacion

        // Evento para teclas con el foco en campos de edición
        public event EventHandler<KeyEventArgs> OnEdicionKeyDown;
        // Evento para proceso de buscar otro registro activado desde un Button OnClick
        public event EventHandler<RoutedEventArgs> OnButtonClick;
        // Evento para proceso cuando entra el foco en un Text.Box
        public event EventHandler<RoutedEventArgs> OnGotTextBoxFocus;


        // Ciclo de vida
        IFieldNavigator fieldNavigator = null;

        // El resultado se obtiene con TraverseVisualTree - no puedo devolver el valor directo de la función recursiva!!
        FrameworkElement resultFuncionRecursiva = null;

        // Lista de controles de entrada de datos que tiene la navegación automática de DRADEVOAppLib, tomadas de FieldsName
        Dictionary<string, FrameworkElement> controlesFieldNavigator = null;


        // Obtiene los controles de entrada de datos que tiene la navegación automática de DRADEVOAppLib, tomadas de FieldsName
        void GetControlesNavegacion()
        {
            // Runs both after Dispose and before a navigator exists, so either null means there is
            // nothing to rebuild.
            if (fieldNavigator == null || controlesFieldNavigator == null)
            {
                return;
            }

            // Ante una recarga de datos, desinscribirme del evento de cada control y limpiar la lista
            InscribirEventosNavegacion(false);
            // Handlers are removed before the map is cleared. Otherwise the old controls would
            // keep firing into this item.
            controlesFieldNavigator.Clear();

            // Tomar la lista de controles
            foreach (string fieldName in fieldNavigator.FieldsName)
            {
                // Must be reset before each search. Otherwise a field that is not found would
                // reuse the previous field's control.
                resultFuncionRecursiva = null;
                GetChildElement(this, fieldName);
                // A field that is not found is stored as null, so lookups must check for null.
                // Duplicate names in FieldsName would throw here.
                controlesFieldNavigator.Add(fieldName, resultFuncionRecursiva);

                // Todos los controles que puedan recibir el foco, excepto los TextBox que en sus eventos gestionan la edición, no pueden tenerlo nunca
                switch (fieldNavigator.GetTypeControl(fieldName))
                {
                    case TypeControl.Button:
                        Button butonn = resultFuncionRecursiva as Button;
                        if (butonn != null)
                        {
                            butonn.Focusable = false;
                        }
                        break;

                    case TypeControl.CheckBox:
                        CheckBox checkBox = resultFuncionRecursiva as CheckBox;
                        if (checkBox != null)
                        {
                            checkBox.Focusable = false;
                        }
                        break;

                    case TypeControl.ComboBox:

                        var itemsSourceCombo = fieldNavigator.GetItemsSourceField(fieldName);
                        if (itemsSourceCombo != null)
                        {
                            var comboBox = resultFuncionRecursiva as ComboBox;
                            if (comboBox != null)
                            {
                                // El orden es importante. Fijarse en el método TwInvisibleParent.SetControlesAView(true);
                                if (comboBox.ItemsSource != itemsSourceCombo)
                                {
                                    comboBox.ItemsSource = itemsSourceCombo;
                                }
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
            // Handlers are attached only after the whole map is built, so each control is
            // subscribed exactly once per rebuild.
            InscribirEventosNavegacion(true);
        }

        // Inscribir eventos para navegacion
        void InscribirEventosNavegacion(bool inscribir)
        {
            // Walks FieldsName rather than the map, so fields added after the last rebuild are
            // simply skipped.
            if (fieldNavigator == null || controlesFieldNavigator == null)
            {
                return;
            }

            foreach (string fieldName in fieldNavigator.FieldsName)
            {
                FrameworkElement control = null;

                if (controlesFieldNavigator.ContainsKey(fieldName))
                {
                    control = controlesFieldNavigator[fieldName];
                }

                if (control != null)
                {
                    // Al igual que en el evento OnGetChildElement, todos los controles que puedan recibir el foco, excepto los TextBox que en sus eventos gestionan la edición, no pueden tenerlo nunca
                    switch (fieldNavigator.GetTypeControl(fieldName))
                    {
                        case TypeControl.TextBox:

// estaba dando problemas en los textbox que tenian iguales los eventos preview keydown, que sin el focus en ellos, ya los pisaban y no me devolvian los valores.
//  cambiado los eventos On... por Preview... y tengo funcionando el texto,chec y combobox                          
                            if (inscribir)
                            {
                                // Preview events are used so key presses are seen even when
                                // another handler on the TextBox marks the event handled.
                                control.PreviewKeyDown += Control_KeyDown;
                            // para que seleccione los textbox al entrar en ellos, sin entrar en modo de edición
                                control.GotFocus += TextBox_GotFocus;
                            }
                            else
                            {
                                control.PreviewKeyDown -= Control_KeyDown;
                                control.GotFocus -= TextBox_GotFocus;
                            }
                            break;

                        case TypeControl.Button:
                            if (inscribir)
                            {
                                (control as Button).Click += Button_Click;
                            }
                            else
                            {
                                (control as Button).Click -= Button_Click;
                            }
                            break;

                        case TypeControl.CheckBox:
                            if (inscribir)
                            {
                                (control as CheckBox).Click += Button_Click;
                            }
                            else
                            {
                                (control as CheckBox).Click -= Button_Click;
                            }
                            break;

                        case TypeControl.ComboBox:
                            if (inscribir)
                            {
                                control.PreviewKeyDown += Control_KeyDown;

                            }
                            else
                            {
                                control.PreviewKeyDown -= Control_KeyDown;
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        // Eventos para botones
        void Button_Click(object sender, RoutedEventArgs e)
        {
            // Propagar al control padre
            if (OnButtonClick != null)
            {
                OnButtonClick(this, e);
            }
        }

        // Inscribir evento LostFocus para Control y gestionar la edición finalizada
        void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            // Selection is queued on the dispatcher. Selecting inside GotFocus would be undone by
            // the mouse click that gave the focus.
            Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
            {
                textBox.SelectAll();
            }));

            // Only named navigator fields track the finished edit. LostFocus is attached per focus
            // and removed in its own handler, so it never piles up.
            if (fieldNavigator != null && fieldNavigator.FieldsName.Contains(textBox.Name))
            {
                textBoxNameGotFocus = textBox.Name;

                // Adicional a los eventos ya inscriptos , este se inscribe para ser desinscripto siempre en el método llamado. El resto inscriben y desinscriben de acuerdo a la lista FieldsName
                textBox.LostFocus += TextBox_LostFocus;
            }

            // Para notificar al contenedor del ViewBox que se inició la edición en este item
            if(OnGotTextBoxFocus != null)
            {          

                OnGotTextBoxFocus(sender, e);
            }
        }

        string textBoxNameGotFocus = "";
        void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox != null)
            {
                // Detaches first, so each focus yields at most one finished-edit notification.
                textBox.LostFocus -= TextBox_LostFocus;

                // The name is cleared after notifying, so a later LostFocus without a matching
                // GotFocus reports nothing.
                if (fieldNavigator != null && !String.IsNullOrEmpty(textBoxNameGotFocus))
                {
                    fieldNavigator.NotificarEdicionFinalizada(this.DataContext, textBoxNameGotFocus);
                    textBoxNameGotFocus = "";
                }
            }
        }

        /// <summary>
        /// Key presses are forwarded only while a navigator is attached, so after Dispose the owner
        /// stops receiving them.
        /// </summary>
        void Control_KeyDown(object sender, KeyEventArgs e)
        {
            if (fieldNavigator != null && OnEdicionKeyDown != null)
            {
                OnEdicionKeyDown(sender, e);
            }
        }


        // Buscar elemento con nombre
        void GetChildElement(DependencyObject startObject, string name)
        {
            // Depth-first search. The first match wins, and the result is returned through
            // resultFuncionRecursiva. Recursion continues in sibling branches after a match, so a
            // later branch can overwrite it.
            int count = VisualTreeHelper.GetChildrenCount(startObject);

            for (int i = 0; i < count; i++)
            {
                var element = VisualTreeHelper.GetChild(startObject, i) as FrameworkElement;
                if (element != null && !String.IsNullOrEmpty(element.Name) && !String.IsNullOrEmpty(name))
                {
                    if (element.Name.Equals(name))
                    {
                        // Resultado de la función recursiva
                        resultFuncionRecursiva = element;  // Como la función es recursiva no puedo retornar el valor, lo guardo aquí en lugar de retornarlo
                        return;
                    }
                }
                GetChildElement(VisualTreeHelper.GetChild(startObject, i), name);
            }
        }


        // Al recargar el template de un ControlTemplate, ver si me mandaron las instrucciones para poner el foco en uno de los TextBox
        string controlToFocusWhenTemplateApplied = "";
        /// <summary>
        /// The template's controls exist only after it is applied, so the field map is rebuilt here
        /// and a pending focus request is served.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Actualizar la lista de los controles con la navegación automática
            GetControlesNavegacion();

            if (!String.IsNullOrEmpty(controlToFocusWhenTemplateApplied))
            {
                SetFocus(controlToFocusWhenTemplateApplied);
                controlToFocusWhenTemplateApplied = null;
            }
        }


        
        /// <summary>
        /// Always returns false, because setFocus is never set. Focus is queued on the dispatcher
        /// so it runs after layout.
        /// </summary>
        bool SetFocus(string controlName)
        {
            if (controlesFieldNavigator == null || String.IsNullOrEmpty(controlName))
            {
                return false;
            }

            var setFocus = false;

            FrameworkElement control = null;

            if (controlesFieldNavigator != null && controlesFieldNavigator.ContainsKey(controlName))
            {
                control = controlesFieldNavigator[controlName];
            }

            if (control != null)
            {
                // Poner este control en foco
                Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                    , new ThreadStart(delegate
                {
                    Keyboard.Focus(control);                                                                                                          

                    var textBox = control as TextBox;
                    if (textBox != null)
                    {
                        textBox.SelectAll();
                    }
                    }
                ));
            }

            // Any pending request is cleared whether or not the control was found.
            controlToFocusWhenTemplateApplied = null;

            return setFocus;
        }

        /// <summary>
        /// Because SetFocus returns false, the name is also kept for the next OnApplyTemplate, even
        /// when focus was already queued.
        /// </summary>
        public void SetFocusWhenTemplateChanged(string controlName)
        {
            if (!String.IsNullOrEmpty(controlName))
            {
                if (!SetFocus(controlName))
                {
                    controlToFocusWhenTemplateApplied = controlName;
                }
                else
                {
                    controlToFocusWhenTemplateApplied = null;
                }
            }
        }

        /// <summary>
        /// Returns the first field whose root panel is an ancestor of the element, or an empty
        /// string when none matches or there is no navigator.
        /// </summary>
        public string GetControlToFocus(FrameworkElement element)
        {
            if (fieldNavigator != null)
            {
                foreach (string fieldName in fieldNavigator.FieldsName)
                {
                    string parentName = fieldNavigator.GetRootPanelName(fieldName);
                    if (!string.IsNullOrEmpty(parentName))
                    {
                        FrameworkElement parent = HelperView.GetParent(element, parentName);
                        if (parent != null)
                        {
                            return fieldName;
                        }
                    }
                }
            }

            return "";
        }

        #endregion
    }
}
