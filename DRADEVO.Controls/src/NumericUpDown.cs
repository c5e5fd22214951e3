using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Controls
{
    public delegate void NumericValueChangedEventHandler(object sender, NumericValueChangedEventArgs e);

    /// <summary>
    /// Valor entero con un botón para restar uno y otro para sumar uno; avisa de cada cambio con
    /// OnNumericValueChanged.
    /// </summary>
    public class NumericUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int), typeof(NumericUpDown), new PropertyMetadata(0, Value_changed));

        private readonly TextBlock tbValue = new TextBlock { MinWidth = 50, TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Center, FontSize = 20, Text = "0" };

        public NumericUpDown()
        {
            Button btMenos = new Button { Content = "-", Width = 50, Height = 50 };
            Button btMas = new Button { Content = "+", Width = 50, Height = 50 };
            btMenos.Click += (sender, e) => Value--;
            btMas.Click += (sender, e) => Value++;

            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(btMenos);
            panel.Children.Add(tbValue);
            panel.Children.Add(btMas);
            Content = panel;
        }

        public event NumericValueChangedEventHandler OnNumericValueChanged;

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void Value_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown control = (NumericUpDown)d;
            control.tbValue.Text = e.NewValue.ToString();
            if (control.OnNumericValueChanged != null)
                control.OnNumericValueChanged(control, new NumericValueChangedEventArgs((int)e.OldValue, (int)e.NewValue));
        }
    }
}
