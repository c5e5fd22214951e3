// Stand-in for the scale's device library (EPELSA): the on-screen display of the scale. It shows
// the weight (or units), price and import of each refresh of its scale, and reports which part
// was clicked.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EPELSA
{
    public interface IDisplay
    {
        IScale Scale { get; set; }
        bool IsWeightSelected { get; set; }
        bool IsPriceSelected { get; set; }
        bool IsDescriptionSelected { get; set; }
        event EventHandler<DisplayClickEventArgs> DisplayClick;
        void Show(Canvas canvas, Point position);
        void SetCapacity(int capacity);
        void SetCurrency(string currencyInitials, int decimals);
    }

    public class Display : UserControl, IDisplay
    {
        private IScale scale;
        private TextBlock tbPeso = new TextBlock();
        private TextBlock tbPrecio = new TextBlock();
        private TextBlock tbImporte = new TextBlock();
        private bool isProductoNoPesado;
        private string moneda = "";
        private int decimales = 2;

        public Display()
        {
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            foreach (TextBlock tb in new TextBlock[] { tbPeso, tbPrecio, tbImporte })
            {
                tb.Margin = new Thickness(8);
                tb.FontSize = 28;
                panel.Children.Add(tb);
            }
            this.Content = panel;
            tbPeso.MouseLeftButtonUp += (s, e) => SendDisplayClick(DisplayPart.Weight);
            tbPrecio.MouseLeftButtonUp += (s, e) => SendDisplayClick(DisplayPart.Price);
        }

        public IScale Scale
        {
            get { return scale; }
            set
            {
                if (scale != null)
                    scale.Refresh -= scale_Refresh;
                scale = value;
                if (scale != null)
                    scale.Refresh += scale_Refresh;
            }
        }

        public bool IsWeightSelected { get; set; }
        public bool IsPriceSelected { get; set; }
        public bool IsDescriptionSelected { get; set; }

        public event EventHandler<DisplayClickEventArgs> DisplayClick;

        private void SendDisplayClick(DisplayPart part)
        {
            if (DisplayClick != null)
                DisplayClick(this, new DisplayClickEventArgs(part));
        }

        private void scale_Refresh(object sender, RefreshEventArgs e)
        {
            DisplayInfo info = e.DisplayInfo;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                isProductoNoPesado = info.Flags.IsProductoNoPesado;
                string formato = "F" + decimales;
                tbPeso.Text = isProductoNoPesado ? info.Units.ToString() : info.Weight.ToString("F3");
                tbPrecio.Text = info.Price.ToString(formato);
                tbImporte.Text = info.Import.ToString(formato) + " " + moneda;
            }));
        }

        /// <summary>
        /// Places the display on the canvas at the position.
        /// </summary>
        public void Show(Canvas canvas, Point position)
        {
            canvas.Children.Add(this);
            Canvas.SetLeft(this, position.X);
            Canvas.SetTop(this, position.Y);
            this.Visibility = Visibility.Visible;
        }

        public void SetCapacity(int capacity)
        {
        }

        public void SetCurrency(string currencyInitials, int decimals)
        {
            this.moneda = currencyInitials ?? "";
            this.decimales = decimals;
        }
    }
}
