/*
 * Draws a barcode from a string of '0' and '1' modules onto the DrawingContext given at
 * construction, over a white background of the requested size. Build picks a layout by
 * BarcodeType. ITF14 gets whole-unit bar widths inset by margins on each side, and every other
 * type spreads the modules across the full width. A blank value, or a size too small for one bar,
 * gives an outlined box with both diagonals instead. When raw text is passed and the label flag is
 * set, that text is centred under the bars.
 */
using System;
using System.Windows;
using System.Windows.Media;
using DRADEVO.Entities;

namespace BarcodeLib
{
    public class BarcodeImageBuilder
    {
        private DrawingContext drawingContext;
        /// <summary>
        /// Supplies the caption's font family, size, bold and italic; when null the caption uses
        /// Arial 16.
        /// </summary>
        private IElementoEtiqueta elementoEtiqueta;
        private bool isLabelCodigoBarrasVisible;

        public BarcodeImageBuilder(DrawingContext drawingContext, IElementoEtiqueta elementoEtiqueta, bool isLabelCodigoBarrasVisible)
        {
            this.isLabelCodigoBarrasVisible = isLabelCodigoBarrasVisible;
            this.drawingContext = drawingContext;
            this.elementoEtiqueta = elementoEtiqueta;
        }

        /// <summary>
        /// Passes an empty rawData, so this overload never draws a caption whatever the label flag.
        /// </summary>
        public void Build(double width, double height, string encodedValue, BarcodeType encodedType)
        {
            Build(width, height, encodedValue, encodedType, "", false);
        }

        public void Build(double width, double height, string encodedValue, BarcodeType encodedType, string rawData, bool isElementoRotado)
        {
            // Negative sizes draw nothing, not even the background; a zero size carries on and
            // ends in the placeholder cross.
            if (width < 0 || height < 0)
            {
                return;
            }
            drawingContext.DrawRectangle(Brushes.White, null, new Rect(new Size(width, height)));

            if (encodedValue == "")
            {
                DibujarCruz(width, height);
                return;
            }

            switch (encodedType)
            {
                case BarcodeType.ITF14:
                    {
                        #region ITF14

                        // For width 300: margenDerecho = 300/12.05 truncated to 24,
                        // margenIzquierdo = 15, so anchoDisponible = 300 - 48 - 30 = 222.
                        int margenDerecho = (int)(width / 12.05);
                        int margenIzquierdo = Convert.ToInt32(width * 0.05);

                        int anchoDisponible = (int)(width - (margenDerecho * 2) - (margenIzquierdo * 2));
                        // Half of what is left after whole-unit bars, used to centre them; with
                        // 100 modules 222 % 100 = 22, so x = 11 and the bars run from 50 to 250.
                        int x = (int)((width - margenDerecho * 2 - margenIzquierdo * 2) % encodedValue.Length) / 2;

                        int nuevoAnchoLineaBw = (int)anchoDisponible / encodedValue.Length;
                        
                        // Falls back to the cross when there are more modules than free units, or
                        // when width is 10 or less and the left margin rounds to 0.
                        if (nuevoAnchoLineaBw <= 0 || margenIzquierdo <= 0)
                        {
                            DibujarCruz(width, height);
                            return;
                        }
                        Pen black = new Pen(Brushes.Black, nuevoAnchoLineaBw);
                        for (int i = 0; i < encodedValue.Length; i++)
                        {
                            // Only '1' modules are stroked; a '0' leaves its slot empty.
                            if (encodedValue[i] == '1')
                            {
                                drawingContext.DrawLine(black, new Point((i * nuevoAnchoLineaBw) + x + margenDerecho + margenIzquierdo, 0), new Point((i * nuevoAnchoLineaBw) + x + margenDerecho + margenIzquierdo, height));
                            }
                        }

                        #endregion
                        break;
                    }
                default:
                    {
                        // Modules share the whole width with no margin; for example, width 190
                        // with 95 modules gives 2 units each.
                        double anchoLineaBw = (width / encodedValue.Length);
                        double diferencia = 0;
                        // The pen is the module width divided by div, so 2 units give about 2.22
                        // normally and about 1.82 when the element is rotated.
                        double div = isElementoRotado ? 1.1 : 0.9;

                        // Reached only when width is 0, since a non-empty value has a positive
                        // length.
                        if (anchoLineaBw <= 0)
                        {
                            DibujarCruz(width, height);
                            return;
                        }
                        Pen pen = new Pen(Brushes.Black, anchoLineaBw / div);
                        for (var i = 0; i < encodedValue.Length; i++)
                        {
                            if (encodedValue[i] == '1')
                            {
                                drawingContext.DrawLine(pen, new Point((i * anchoLineaBw) + diferencia + 1, 0), new Point((i * anchoLineaBw) + diferencia + 1, height));
                            }
                        }
                        break;
                    }
            }
            // A caption needs both non-empty raw text and the label flag set at construction.
            if (!String.IsNullOrEmpty(rawData) && isLabelCodigoBarrasVisible)
            {

                FormattedText text = null;

                if (elementoEtiqueta != null)
                {
                    text = new FormattedText(rawData, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(elementoEtiqueta.FontFamily), elementoEtiqueta.FontSize, Brushes.Black);
                    if (elementoEtiqueta.IsBold)
                    {
                        text.SetFontWeight(FontWeights.Bold);
                    }
                    else
                    {
                        text.SetFontWeight(FontWeights.Normal);
                    }
                    if (elementoEtiqueta.IsCursiva)
                    {
                        text.SetFontStyle(FontStyles.Italic);
                    }
                    else
                    {
                        text.SetFontStyle(FontStyles.Normal);
                    }
                }
                else
                {
                    text = new FormattedText(rawData, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 16, Brushes.Black);
                }
                
                // Centre alignment makes x the text's midpoint, so width/2 centres it; y = height
                // places it below the bars, outside the white area.
                text.TextAlignment = TextAlignment.Center;
                
                drawingContext.DrawText(text, new Point(width / 2, height));
            }
        }

        /// <summary>
        /// Placeholder outline: the four edges of the box plus both diagonals, in a 1-unit black
        /// pen.
        /// </summary>
        private void DibujarCruz(double width, double height)
        {
            var pen = new Pen(Brushes.Black, 1);

            drawingContext.DrawLine(pen, new Point(0, 0), new Point(width, 0));
            drawingContext.DrawLine(pen, new Point(0, height), new Point(width, height));
            drawingContext.DrawLine(pen, new Point(0, 0), new Point(0, height));
            drawingContext.DrawLine(pen, new Point(width, 0), new Point(width, height));
            drawingContext.DrawLine(pen, new Point(0, height), new Point(width, 0));
            drawingContext.DrawLine(pen, new Point(0, 0), new Point(width, height));
        }       
    }
}
