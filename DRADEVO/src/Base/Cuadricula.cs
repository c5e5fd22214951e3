using System.Windows;
using System.Windows.Media;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    /// <summary>
    /// Puntos de la cuadrícula de una plantilla de etiqueta, dibujados detrás de sus elementos en
    /// el editor. Con Escala el punto conserva su tamaño en pantalla.
    /// </summary>
    public class Cuadricula : FrameworkElement
    {
        public IPlantillaEtiqueta Plantilla { get; set; }

        public double Escala { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (Plantilla == null || Plantilla.Cuadricula == null)
                return;
            double radio = Escala > 0 ? 1 / Escala : 1;
            foreach (PuntoCuadricula punto in Plantilla.Cuadricula)
            {
                drawingContext.DrawEllipse(Brushes.Gray, null, new Point(punto.X, punto.Y), radio, radio);
            }
        }
    }
}
