using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using DRADEVO.Base;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Lista táctil: avisa con ItemSelected del elemento pulsado y del panel con nombre donde se
    /// pulsó, se desplaza por páginas con ScrollArriba y ScrollAbajo, y con un FieldNavigator
    /// mueve la edición entre los campos de sus líneas con el teclado físico o el de pantalla.
    /// </summary>
    public class ListBoxViewer : ListBox
    {
        public static readonly DependencyProperty VirtualKeyboardProperty =
            DependencyProperty.Register("VirtualKeyboard", typeof(IVirtualKeyboard), typeof(ListBoxViewer),
            new PropertyMetadata(VirtualKeyboard_changed));

        private IFieldNavigator fieldNavigator;

        public ListBoxViewer()
        {
            IsAutoScrollEnabled = true;
            // Como VirtualViewer, trae un navegador vacío al que las pantallas añaden sus campos
            FieldNavigator = new FieldNavigator();
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(Field_Click));
            AddHandler(UIElement.LostFocusEvent, new RoutedEventHandler(Field_LostFocus));
        }

        public event ItemSelectedEventHandler ItemSelected;

        /// <summary>
        /// Con true, cada elemento que se añade a la lista se desplaza a la vista.
        /// </summary>
        public bool IsAutoScrollEnabled { get; set; }

        public IFieldNavigator FieldNavigator
        {
            get { return fieldNavigator; }
            set { fieldNavigator = value; }
        }

        public IVirtualKeyboard VirtualKeyboard
        {
            get { return (IVirtualKeyboard)GetValue(VirtualKeyboardProperty); }
            set { SetValue(VirtualKeyboardProperty, value); }
        }

        private static void VirtualKeyboard_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListBoxViewer viewer = (ListBoxViewer)d;
            if (e.OldValue != null)
                ((IVirtualKeyboard)e.OldValue).OnTeclaPulsada -= viewer.VirtualKeyboard_OnTeclaPulsada;
            if (e.NewValue != null)
                ((IVirtualKeyboard)e.NewValue).OnTeclaPulsada += viewer.VirtualKeyboard_OnTeclaPulsada;
        }

        #region Métodos públicos

        /// <summary>
        /// Selecciona el elemento y pone el foco en su control de nombre field.
        /// </summary>
        public void SetFocusToField(string field, object item)
        {
            if (item == null)
                return;
            SelectedItem = item;
            ScrollIntoView(item);
            UpdateLayout();
            FrameworkElement container = ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
            if (container != null)
                HelperView.SetFocus(container, item, field);
        }

        /// <summary>
        /// El ListBox no anima el desplazamiento: isAnimado no cambia cómo se llega al elemento.
        /// </summary>
        public void ScrollIntoView(object item, bool isAnimado)
        {
            ScrollIntoView(item);
        }

        public void ScrollArriba()
        {
            ScrollViewer scroll = GetScrollViewer();
            if (scroll != null)
                scroll.PageUp();
        }

        public void ScrollAbajo()
        {
            ScrollViewer scroll = GetScrollViewer();
            if (scroll != null)
                scroll.PageDown();
        }

        public void ResetScroll()
        {
            ScrollViewer scroll = GetScrollViewer();
            if (scroll != null)
                scroll.ScrollToTop();
        }

        /// <summary>
        /// Posición vertical del elemento respecto a la lista o, con isRespectoRaiz, respecto a la
        /// raíz de la pantalla; 0 si el elemento no se está mostrando.
        /// </summary>
        public double GetItemPosition(object item, bool isRespectoRaiz)
        {
            FrameworkElement container = item != null ? ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement : null;
            if (container == null)
                return 0;
            Visual referencia = isRespectoRaiz ? GetRaiz() : this;
            return container.TransformToAncestor(referencia).Transform(new Point()).Y;
        }

        #endregion

        #region Eventos

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            FrameworkElement source = e.OriginalSource as FrameworkElement;
            ListBoxItem container = source != null ? HelperView.GetParent(source, typeof(ListBoxItem), true) as ListBoxItem : null;
            if (container != null && ItemSelected != null)
            {
                // El panel con nombre más cercano al punto pulsado identifica la zona del elemento
                FrameworkElement panel = HelperView.GetParent(source, typeof(Panel), true);
                while (panel != null && string.IsNullOrEmpty(panel.Name))
                    panel = HelperView.GetParent(panel, typeof(Panel), false);
                ItemSelected(this, new ItemSelectedEventArgs(container.DataContext, e.GetPosition(this), panel != null ? panel.Name : ""));
            }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (IsAutoScrollEnabled && e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null && e.NewItems.Count > 0)
                ScrollIntoView(e.NewItems[e.NewItems.Count - 1]);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (TratarKey(e.Key, Keyboard.FocusedElement as FrameworkElement))
                e.Handled = true;
        }

        private void VirtualKeyboard_OnTeclaPulsada(object sender, TeclaPulsadaEventArgs e)
        {
            FrameworkElement focused = Keyboard.FocusedElement as FrameworkElement;
            if (IsVisible && focused != null && IsAncestorOf(focused))
                TratarKey(e.Key, focused);
        }

        private void Field_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement source = e.OriginalSource as FrameworkElement;
            if (fieldNavigator != null && source != null && fieldNavigator.FieldsName.Contains(source.Name))
                fieldNavigator.NotificarButtonClicked(source.Name, source.DataContext);
        }

        private void Field_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox source = e.OriginalSource as TextBox;
            if (fieldNavigator != null && source != null && fieldNavigator.FieldsName.Contains(source.Name))
                fieldNavigator.NotificarEdicionFinalizada(source.DataContext, source.Name);
        }

        #endregion

        /// <summary>
        /// Convierte la tecla pulsada en un campo del FieldNavigator en el movimiento que este indica.
        /// Devuelve si la tecla se ha tratado.
        /// </summary>
        private bool TratarKey(Key key, FrameworkElement control)
        {
            if (fieldNavigator == null || control == null || string.IsNullOrEmpty(control.Name) ||
                !fieldNavigator.IsNavigationKey(key) || !fieldNavigator.FieldsName.Contains(control.Name))
                return false;

            object item = control.DataContext;
            int indice = Items.IndexOf(item);
            if (indice < 0)
                return false;

            FieldNavigationAction action = fieldNavigator.GetActionFromKey(item, control.Name, key, indice == Items.Count - 1);
            switch (action.Action)
            {
                case FieldNavigationAction.TypeAction.EditField:
                    SetFocusToField(action.Field, item);
                    break;
                case FieldNavigationAction.TypeAction.EditNextRegister:
                    if (indice + 1 < Items.Count)
                        SetFocusToField(action.Field, Items[indice + 1]);
                    break;
                case FieldNavigationAction.TypeAction.EditPreviousRegister:
                    if (indice > 0)
                        SetFocusToField(action.Field, Items[indice - 1]);
                    break;
                case FieldNavigationAction.TypeAction.EditLastRegister:
                    if (Items.Count > 0)
                        SetFocusToField(action.Field, Items[Items.Count - 1]);
                    break;
                case FieldNavigationAction.TypeAction.ConfirmEdition:
                    if (control is IInputTeclado)
                        ((IInputTeclado)control).FormatText();
                    break;
                default:
                    return false;
            }
            return true;
        }

        private ScrollViewer GetScrollViewer()
        {
            DependencyObject elemento = this;
            while (elemento != null && !(elemento is ScrollViewer))
                elemento = VisualTreeHelper.GetChildrenCount(elemento) > 0 ? VisualTreeHelper.GetChild(elemento, 0) : null;
            return elemento as ScrollViewer;
        }

        private Visual GetRaiz()
        {
            DependencyObject elemento = this;
            while (VisualTreeHelper.GetParent(elemento) != null)
                elemento = VisualTreeHelper.GetParent(elemento);
            return (Visual)elemento;
        }
    }
}
