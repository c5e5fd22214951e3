using DRADEVO.Entities;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Imaging;

namespace DRADEVO.Modules.Etiquetas
{
    public class AdornerMovimientoNoPermitido : AdornerElemento
    {
        private Point posicion;
        private Size size;

        /// <summary>
        /// Inicializar
        /// </summary>
        /// <param name="adornedElement">Control sobre el que se muestra el adorner</param>
        /// <param name="size">Ancho y altura del control sobre el que se muestra el adorner</param>
        /// <param name="posicion">Posicion del control sobre el que se muestra el adorner</param>
        public AdornerMovimientoNoPermitido(UIElement adornedElement, Size size, Point posicion)
            : base(adornedElement)
        {
            this.posicion = posicion;
            this.size = size;
        }

        /// <summary>
        /// Draws a 35 by 35 image centred on the given area. For example, with size 100 by 50 at
        /// (10, 20), the image is drawn at (42.5, 27.5).
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            FrameworkElement adornedElement = (FrameworkElement)this.AdornedElement;

            // Throws an InvalidCastException if the resource is missing or not a BitmapImage.
            BitmapImage img = (BitmapImage)(Application.Current.Resources["Img_NoPermitido"]);

            double x = size.Width / 2 - (35d / 2) + posicion.X;
            double y = size.Height / 2 - (35d / 2) + posicion.Y;

            Rect rect = new Rect(new Point(x, y), new Size(35, 35));
            drawingContext.DrawImage( img, rect);
        }
    }
}
