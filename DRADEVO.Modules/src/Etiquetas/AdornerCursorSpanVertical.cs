/*
 * Draws the ImgStock_Up image just above the mouse pointer and the ImgStock_Down image below it,
 * both 15 by 15, on top of the adorned element each time the adorner renders.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using DRADEVO.Entities;
using System.Windows.Input;

namespace DRADEVO.Modules.Etiquetas
{
    /// <summary>
    /// Permite adornar cualquier clase de elemento
    /// </summary>
    public class AdornerCursorSpanVertical : AdornerElemento
    {
        /// <summary>
        /// Inicializar
        /// </summary>
        /// <param name="adornedElement">Control sobre el que se muestra el adorner</param>
        public AdornerCursorSpanVertical(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The pointer is read at render time relative to the adorner, so the images move only
            // when it renders again; with the pointer at (100, 40) the up image covers Y 25 to 40
            // and the down image Y 55 to 70, leaving a 15-unit gap below the pointer.
            Point position = Mouse.GetPosition(this);

            BitmapImage img = (BitmapImage)(Application.Current.Resources["ImgStock_Up"]);
            Rect rect = new Rect(new Point(position.X, position.Y - 15), new Size(15, 15));
            drawingContext.DrawImage(img, rect);

            img = (BitmapImage)(Application.Current.Resources["ImgStock_Down"]);
            rect = new Rect(new Point(position.X, position.Y + 15), new Size(15, 15));
            drawingContext.DrawImage(img, rect);
        }
    }
}
