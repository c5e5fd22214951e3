using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Indicador de espera: un círculo de puntos que gira mientras IsActive es true.
    /// </summary>
    public class SpinProgress : FrameworkElement
    {
        private const int NUMERO_PUNTOS = 8;
        private const double TAMANO_DEFECTO = 24;

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(SpinProgress), new PropertyMetadata(true, IsActive_changed));

        private readonly RotateTransform rotacion = new RotateTransform();

        public SpinProgress()
        {
            RenderTransform = rotacion;
            RenderTransformOrigin = new Point(0.5, 0.5);
            Loaded += (sender, e) => RefreshAnimacion();
            Unloaded += (sender, e) => rotacion.BeginAnimation(RotateTransform.AngleProperty, null);
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private static void IsActive_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SpinProgress)d).RefreshAnimacion();
        }

        private void RefreshAnimacion()
        {
            if (IsActive)
            {
                DoubleAnimation giro = new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1));
                giro.RepeatBehavior = RepeatBehavior.Forever;
                rotacion.BeginAnimation(RotateTransform.AngleProperty, giro);
            }
            else
            {
                rotacion.BeginAnimation(RotateTransform.AngleProperty, null);
            }
            InvalidateVisual();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(double.IsInfinity(availableSize.Width) ? TAMANO_DEFECTO : Math.Min(availableSize.Width, TAMANO_DEFECTO),
                            double.IsInfinity(availableSize.Height) ? TAMANO_DEFECTO : Math.Min(availableSize.Height, TAMANO_DEFECTO));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!IsActive)
                return;

            double radio = Math.Min(ActualWidth, ActualHeight) / 2;
            double radioPunto = radio / 5;
            Point centro = new Point(ActualWidth / 2, ActualHeight / 2);
            for (int i = 0; i < NUMERO_PUNTOS; i++)
            {
                double angulo = 2 * Math.PI * i / NUMERO_PUNTOS;
                Point punto = new Point(centro.X + (radio - radioPunto) * Math.Cos(angulo), centro.Y + (radio - radioPunto) * Math.Sin(angulo));
                Brush brush = new SolidColorBrush(Color.FromArgb((byte)(255 * (i + 1) / NUMERO_PUNTOS), 0x80, 0x80, 0x80));
                drawingContext.DrawEllipse(brush, null, punto, radioPunto, radioPunto);
            }
        }
    }
}
