/*
 * Draws a barcode straight into the control's render output, using BarcodeLib to turn
 * ValueToEncode into a string of bars and BarcodeImageBuilder to paint it. Each OnRender works out
 * the drawing size from Width and Height, swapping them and shifting the margin when the element
 * is rotated, and keeps room for the text label when it is shown. The value is encoded with Type,
 * and drawing happens only when that encoding reports no errors.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BarcodeLib;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    /// <summary>
    /// Interaction logic for BarcodeControl.xaml
    /// </summary>
    public partial class BarcodeControl : UserControl
    {
        /// <summary>
        /// Size handed to the builder, recomputed on every render; when rotated these hold Height
        /// and Width swapped.
        /// </summary>
        private double originalWidth;
        private double originalHeight;
        
        /// <summary>
        /// Set only by the constructor that takes it, and passed to BarcodeImageBuilder on each
        /// render.
        /// </summary>
        private IElementoEtiqueta elementoEtiqueta;

        /// <summary>
        /// AffectsRender makes any change to the value redraw the barcode.
        /// </summary>
        public static readonly DependencyProperty ValueToEncodeProperty =
            DependencyProperty.Register
            (
                "ValueToEncode",
                typeof(string),
                typeof(BarcodeControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender)
            );

        public static readonly DependencyProperty BarcodeTypeProperty =
            DependencyProperty.Register
            (
                "BarcodeType",
                typeof(BarcodeType),
                typeof(BarcodeControl),
                new FrameworkPropertyMetadata(default(BarcodeType), FrameworkPropertyMetadataOptions.AffectsRender)
            );

        /// <summary>
        /// Unlike the other three properties, its metadata has no AffectsRender, so changing it
        /// alone does not ask for a new render.
        /// </summary>
        public static readonly DependencyProperty IsElementoRotadoProperty =
            DependencyProperty.Register
            (
                "IsElementoRotado",
                typeof(bool),
                typeof(BarcodeControl),
                new PropertyMetadata
                (
                    delegate { }
                )
            );

        /// <summary>
        /// When true, the builder is told to show the label and 15 units of height are kept back
        /// for it.
        /// </summary>
        public static readonly DependencyProperty IsLabelCodigoBarrasVisibleProperty =
            DependencyProperty.Register
            (
                "IsLabelCodigoBarrasVisible",
                typeof(bool),
                typeof(BarcodeControl),
                new FrameworkPropertyMetadata
                (
                    false,
                    FrameworkPropertyMetadataOptions.AffectsRender
                )
            );

        public BarcodeControl()
        {
            InitializeComponent();
        }

        public BarcodeControl(IElementoEtiqueta elementoEtiqueta)
        {
            this.elementoEtiqueta = elementoEtiqueta;
        }

        public string ValueToEncode
        {
            get
            {
                return (string)GetValue(ValueToEncodeProperty);
            }
            set
            {
                SetValue(ValueToEncodeProperty, value);
            }
        }

        public BarcodeType Type
        {
            get
            {
                return (BarcodeType)GetValue(BarcodeTypeProperty);
            }
            set
            {
                SetValue(BarcodeTypeProperty, value);
            }
        }

        public bool IsElementoRotado
        {
            get
            {
                return (bool)GetValue(IsElementoRotadoProperty);
            }
            set
            {
                SetValue(IsElementoRotadoProperty, value);
            }
        }

        public bool IsLabelCodigoBarrasVisible
        {
            get { return (bool)GetValue(IsLabelCodigoBarrasVisibleProperty); }
            set { SetValue(IsLabelCodigoBarrasVisibleProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Unrotated, the drawing size is the control size and any earlier rotation offset is
            // cleared.
            if (!IsElementoRotado)
            {
                originalWidth = Width;
                originalHeight = Height;

                this.Margin = new Thickness(0);
            }
            else
            {
                // Rotated, the drawing is laid out before the turn, so width and height swap; for
                // example Width 50 and Height 200 give a drawing 200 wide and 50 high.
                originalWidth = this.Height;
                originalHeight = Width;

                // The taller side's excess goes into a negative left margin; in the 50 by 200
                // example the margin becomes -150.
                if (Height > Width)
                {
                    double temp = Height - Width;
                    this.Margin = new Thickness(-temp, 0, 0, 0);
                }
                else
                {
                    double temp = 0;
                    this.Margin = new Thickness(temp, 0, 0, 0);
                }
            }

            if (IsLabelCodigoBarrasVisible)
            {
                // Leaves room for the label under the bars; in the example the height of 50 drops
                // to 35.
                originalHeight = originalHeight + -15;
            }

            // Values that are empty or contain a hyphen are not encoded, so nothing is drawn
            // beyond the base render.
            if
            (
                !string.IsNullOrEmpty(ValueToEncode) &&
                ValueToEncode.IndexOf("-") == -1
            )
            {
                try
                {
                    Barcode b = new Barcode();

                    // Returns the bar pattern as a string of binary digits, which the builder
                    // turns into drawn bars.
                    string binaryString = b.Encode(Type, ValueToEncode);

                    // Encoding problems are collected in Errors, so the check is needed to avoid
                    // drawing a partial or invalid code.
                    if (b.Errors.Count == 0)
                    {
                        BarcodeImageBuilder biBuilder = new BarcodeImageBuilder
                        (
                            drawingContext,
                            elementoEtiqueta,
                            IsLabelCodigoBarrasVisible
                        );

                        biBuilder.Build
                        (
                            originalWidth,
                            originalHeight,
                            binaryString,
                            Type,
                            ValueToEncode,
                            IsElementoRotado
                        );
                    }
                }
                catch (Exception)
                { 
                }
            }
        }
    }
}
