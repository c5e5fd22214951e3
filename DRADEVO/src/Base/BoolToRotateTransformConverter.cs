/*
 * Value converter that rotates a label element placed on a canvas and returns the transform to
 * use. On its first call it records the element's width, height and canvas position. When the
 * label item is marked as rotated, it rotates the element about its centre, swaps its width and
 * height and shifts it. When the item is no longer rotated, it puts back the recorded geometry and
 * clears the record so that a later call records it again.
 */
using DRADEVO.Entities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace DRADEVO.Base
{
    public class BoolToRotateTransformConverter : IValueConverter
    {
        /// <summary>
        /// Geometry recorded before any rotation. A width of zero means nothing is recorded yet, so
        /// an element whose width really is zero is recorded again on every call.
        /// </summary>
        private double originalWidth;
        private double originalHeight;
        private double originalLeft;
        private double originalTop;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Convert.ToDouble(value);
            // Direct cast: a parameter of any other type throws InvalidCastException.
            BoolToRotateTransformConverterParameter param = (BoolToRotateTransformConverterParameter)parameter;

            if (this.originalWidth == 0)
            {
                this.originalWidth = param.TextBlock.Width;
                this.originalHeight = param.TextBlock.Height;
                originalLeft = Canvas.GetLeft(param.TextBlock);
                originalTop = Canvas.GetTop(param.TextBlock);

                // Canvas.GetLeft and GetTop return NaN when no position is set. Zero is stored
                // instead, so that the restore and the shift work with numbers.
                if (double.IsNaN(originalLeft))
                    originalLeft = 0;

                if (double.IsNaN(originalTop))
                    originalTop = 0;
            }

            Transform result = ControlRotacion(param.Elemento, param.TextBlock);

            return result;
        }

        #region Miembros de IValueConverter


        /// <summary>
        /// The conversion is one-way, so this always returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion

        private Transform ControlRotacion(IElementoEtiqueta elementoEtiqueta, FrameworkElement txtTexto)
        {
            Transform tr = txtTexto.RenderTransform;

            if (elementoEtiqueta.IsElementoRotado)
            {
                tr = AplicarRotacionObjeto(elementoEtiqueta, txtTexto);
            }
            else if (txtTexto.RenderTransform != null)
            {
                // Returning null removes the rotation. The recorded fields are zeroed afterwards
                // so that the next Convert records fresh geometry.
                tr = null;
                txtTexto.Width = this.originalWidth;
                txtTexto.Height = this.originalHeight;
                Canvas.SetLeft(txtTexto, this.originalLeft);
                Canvas.SetTop(txtTexto, this.originalTop);
                this.originalWidth = 0;
                this.originalHeight = 0;
                this.originalLeft = 0;
                this.originalTop = 0;
            }

            return tr;
        }

        private Transform AplicarRotacionObjeto(IElementoEtiqueta elementoEtiqueta, FrameworkElement txtTexto)
        {
            Transform tr = null;
            var h = txtTexto.Height;
            var w = txtTexto.Width;

            var cX = txtTexto.Width / 2;
            var cY = txtTexto.Height / 2;

            tr = new RotateTransform(elementoEtiqueta.Rotacion, cX, cY);

            txtTexto.Width = txtTexto.Height;
            txtTexto.Height = w;

            // Example: a width of 100 and a height of 40 give a rotation centre of (50, 20) and a
            // new size of 40 by 100. The correction is 30, which is subtracted from both left and
            // top.
            var margenCorreccion = (w - h) / 2;

            var valorIzquierda = Canvas.GetLeft(txtTexto);
            var valorTop = Canvas.GetTop(txtTexto);

            Canvas.SetLeft(txtTexto, valorIzquierda - margenCorreccion);
            Canvas.SetTop(txtTexto, valorTop - margenCorreccion);

            return tr;
        }
    }
}
