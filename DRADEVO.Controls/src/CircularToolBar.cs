using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Reparte los botones visibles en círculo, empezando arriba y en el sentido de las agujas del
    /// reloj, en el orden de su Position.
    /// </summary>
    public class CircularToolBar : ToolBar
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            Size requiredSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            double maxButton = 0;
            int visibles = 0;
            foreach (Button button in items)
            {
                button.Measure(requiredSize);
                if ((button.DataContext as IComando).IsVisible)
                {
                    maxButton = Math.Max(maxButton, Math.Max(button.DesiredSize.Width, button.DesiredSize.Height));
                    visibles++;
                }
            }
            fondo.Measure(requiredSize);

            double diametro = GetRadio(maxButton, visibles) * 2 + maxButton;
            return new Size(diametro, diametro);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double maxButton = 0;
            int visibles = 0;
            foreach (Button button in items)
            {
                button.Visibility = (button.DataContext as IComando).IsVisible ? Visibility.Visible : Visibility.Collapsed;
                if ((button.DataContext as IComando).IsVisible)
                {
                    maxButton = Math.Max(maxButton, Math.Max(button.DesiredSize.Width, button.DesiredSize.Height));
                    visibles++;
                }
            }

            double radio = GetRadio(maxButton, visibles);
            Point centro = new Point(finalSize.Width / 2, finalSize.Height / 2);
            int indice = 0;
            foreach (Button button in items.OrderBy(b => (b.DataContext as IComando).Position))
            {
                if (button.Visibility != Visibility.Visible)
                    continue;
                double angulo = 2 * Math.PI * indice / visibles - Math.PI / 2;
                double x = centro.X + radio * Math.Cos(angulo) - button.DesiredSize.Width / 2;
                double y = centro.Y + radio * Math.Sin(angulo) - button.DesiredSize.Height / 2;
                button.Arrange(new Rect(x, y, button.DesiredSize.Width, button.DesiredSize.Height));
                indice++;
            }
            this.ArrangeFondo(finalSize);
            return finalSize;
        }

        /// <summary>
        /// Radio con el que los botones, de lado maxButton, caben en la circunferencia sin solaparse.
        /// </summary>
        private static double GetRadio(double maxButton, int visibles)
        {
            if (visibles < 2)
                return 0;
            return maxButton / (2 * Math.Sin(Math.PI / visibles));
        }
    }
}
