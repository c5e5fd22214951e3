/*
 * Draws a pair of horizontal arrow images next to the mouse pointer over the adorned element,
 * placed from the pointer location read each time the adorner renders.
 */
using System;
using System.Windows.Documents;
using DRADEVO.Entities;
using System.Windows.Media;
using System.Windows;

namespace DRADEVO.Modules.Etiquetas
{
    /// <summary>
    /// Representa Span del mini panel de etiquetas.
    /// </summary>
    public class AdornerCursorSpanHorizontal : AdornerElemento
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="adornedElement"></param>
        public AdornerCursorSpanHorizontal(System.Windows.UIElement adornedElement)
            : base(adornedElement)
        {

        }

        /// <summary>
        /// Métodos que se invocará cuando sea necesario dibujar.
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // The position is relative to this adorner, so both rectangles below are in the
            // adorner's own coordinates and follow wherever the pointer is when OnRender runs.
            Point cursorPosition = System.Windows.Input.Mouse.GetPosition(this);

            // Flecha izquierdaSpan[^] | Span[>]
            System.Windows.Media.Imaging.BitmapImage bmiSpan = (System.Windows.Media.Imaging.BitmapImage)System.Windows.Application.Current.Resources["ImgStock_Left"];
            // The left image box is 15x15 and starts at X-15, so its right edge sits on the
            // pointer X and its top on the pointer Y; with the pointer at (100, 40) it spans
            // 85–100 by 40–55.
            Rect rectSpan = new Rect(
                    new Point(
                        cursorPosition.X - 15,
                        cursorPosition.Y),
                        new System.Windows.Size(15, 15));
            drawingContext.DrawImage(bmiSpan, rectSpan);

            // Flecha izquierdaSpan[<] | Span[^]
            bmiSpan = (System.Windows.Media.Imaging.BitmapImage)System.Windows.Application.Current.Resources["ImgStock_Right"];
            // The right image box starts at X+15, not X, leaving a 15-pixel gap after the pointer;
            // at (100, 40) it spans 115–130 by 40–55, so the two arrows are not symmetric about
            // the cursor.
            rectSpan = new Rect(
                    new Point(
                        cursorPosition.X + 15,
                        cursorPosition.Y),
                        new System.Windows.Size(15, 15));
            drawingContext.DrawImage(bmiSpan, rectSpan);
        }

    }
}
