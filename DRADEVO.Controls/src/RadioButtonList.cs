using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace DRADEVO.Controls
{
    public class RadioButtonListSelectionChangedEventArgs : EventArgs
    {
        public RadioButtonListSelectionChangedEventArgs(Int16 value)
        {
            Value = value;
        }

        public Int16 Value { get; private set; }
    }

    /// <summary>
    /// Lista de opciones excluyentes (RadioItem) mostradas como RadioButton; avisa con
    /// OnRadioButtonClick del valor de la opción pulsada.
    /// </summary>
    public class RadioButtonList : ItemsControl
    {
        private readonly ObservableCollection<RadioItem> items = new ObservableCollection<RadioItem>();
        private readonly string grupo = Guid.NewGuid().ToString();

        public RadioButtonList()
        {
            ItemsSource = items;
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(RadioButton_Click));
        }

        public event EventHandler<RadioButtonListSelectionChangedEventArgs> OnRadioButtonClick;

        /// <summary>
        /// Valor de la opción marcada; -1 ninguna. La opción pulsada pasa a serlo.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(Int16), typeof(RadioButtonList),
            new PropertyMetadata((Int16)(-1), (d, e) => ((RadioButtonList)d).Marcar((Int16)e.NewValue)));

        public Int16 SelectedValue
        {
            get { return (Int16)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        private void Marcar(Int16 value)
        {
            foreach (RadioItem item in items)
                item.IsSelected = item.Value == value;
        }

        public void AddItem(Int16 value, string description)
        {
            items.Add(new RadioItem { Value = value, Description = description, IsSelected = value == SelectedValue });
        }

        public void SetEnabledItem(Int16 value, bool isEnabled)
        {
            foreach (RadioItem item in items.Where(i => i.Value == value))
                item.IsEnabled = isEnabled;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            RadioButton radio = new RadioButton { GroupName = grupo };
            radio.SetBinding(ContentControl.ContentProperty, new Binding("Description"));
            radio.SetBinding(UIElement.IsEnabledProperty, new Binding("IsEnabled"));
            radio.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsSelected"));
            return radio;
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadioButton;
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            RadioItem item = (e.OriginalSource as FrameworkElement) != null ? (e.OriginalSource as FrameworkElement).DataContext as RadioItem : null;
            if (item != null)
                SetCurrentValue(SelectedValueProperty, item.Value);
            if (item != null && OnRadioButtonClick != null)
                OnRadioButtonClick(this, new RadioButtonListSelectionChangedEventArgs(item.Value));
        }
    }
}
