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

        public void AddItem(Int16 value, string description)
        {
            items.Add(new RadioItem { Value = value, Description = description });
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
            return radio;
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadioButton;
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            RadioItem item = (e.OriginalSource as FrameworkElement) != null ? (e.OriginalSource as FrameworkElement).DataContext as RadioItem : null;
            if (item != null && OnRadioButtonClick != null)
                OnRadioButtonClick(this, new RadioButtonListSelectionChangedEventArgs(item.Value));
        }
    }
}
