using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using DRADEVO.Base;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Muestra el alcance máximo, el mínimo y el escalón de la capacidad de la balanza, con el fondo
    /// de arriba o el de abajo según dónde esté colocado, como DescriptionDisplay.
    /// </summary>
    public class StepInfoDisplay : UserControl, IStepInfoDisplay
    {
        private readonly Rectangle rectFondoArriba = new Rectangle { Fill = new SolidColorBrush(Color.FromRgb(0x40, 0x40, 0x40)), RadiusX = 4, RadiusY = 4 };
        private readonly Rectangle rectFondoAbajo = new Rectangle { Fill = new SolidColorBrush(Color.FromRgb(0x60, 0x60, 0x60)), RadiusX = 4, RadiusY = 4 };
        private readonly TextBlock tbStep = new TextBlock { Margin = new Thickness(6, 2, 6, 2), Foreground = Brushes.White, VerticalAlignment = VerticalAlignment.Center };
        private bool isInTopPosition = true;

        public StepInfoDisplay()
        {
            Grid grid = new Grid();
            grid.Children.Add(rectFondoArriba);
            grid.Children.Add(rectFondoAbajo);
            grid.Children.Add(tbStep);
            Content = grid;
            RefreshVisibilityRectangulosFondo();
        }

        public bool IsInTopPosition
        {
            get { return isInTopPosition; }
            set
            {
                if (isInTopPosition != value)
                {
                    isInTopPosition = value;
                    RefreshVisibilityRectangulosFondo();
                }
            }
        }

        public void SetStep(int indexStep)
        {
            tbStep.Text = "Max " + HelperInfoEscalon.GetInfoScaleMax(indexStep) + "   Min " + HelperInfoEscalon.GetInfoScaleMin(indexStep) + "   " + HelperInfoEscalon.GetInfoStep(indexStep);
        }

        private void RefreshVisibilityRectangulosFondo()
        {
            rectFondoArriba.Visibility = isInTopPosition ? Visibility.Visible : Visibility.Collapsed;
            rectFondoAbajo.Visibility = isInTopPosition ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
