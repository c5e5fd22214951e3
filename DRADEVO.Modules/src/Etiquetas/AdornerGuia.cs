/*
 * Draws a copy of an adorned Guia on the adorner layer and shifts it by a drag offset. The
 * constructor builds a new Guia with the same template and paints it through a VisualBrush onto a
 * rectangle sized to the element's current RenderSize. That rectangle is the adorner's only visual
 * child. Setting LeftOffset or TopOffset asks the parent AdornerLayer to update. WPF then calls
 * GetDesiredTransform, which appends the offsets as a translation after the base transform.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DRADEVO.Modules.Etiquetas
{
    public class AdornerGuia : Adorner
    {
        public Guia Guia { get; set; }

        public AdornerGuia(UIElement adornedElement)
            : base(adornedElement)
        {
            Guia g = new Guia();
            this.Guia = g;
            // adornedElement must be a Guia. For any other element the as-cast yields null and
            // reading Template throws NullReferenceException.
            g.Template = (adornedElement as Guia).Template;
            VisualBrush vb = new VisualBrush(g);
            _child = new Rectangle();
            // Size is taken once, here; later size changes of the adorned element do not resize
            // the copy.
            _child.Width = adornedElement.RenderSize.Width;
            _child.Height = adornedElement.RenderSize.Height;
            _child.Fill = vb;
        }

        double? delta;
        /// <summary>
        /// The left component of the drag offset.
        /// </summary>
        public double LeftOffset
        {
            get { return _leftOffset; }
            set
            {
                _leftOffset = value;
                UpdatePosition();
            }
        }

        public double TopOffset
        {
            get { return _topOffset; }
            set
            {
                _topOffset = value;
                UpdatePosition();
            }
        }

        /// <summary>
        /// Nothing is drawn directly; all output comes from the rectangle child.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext) { }

        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        /// <summary>
        /// index is not checked because there is exactly one child, matching VisualChildrenCount.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _child;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        private Rectangle _child;
        private double _leftOffset;
        private double _topOffset;

        private void UpdatePosition()
        {
            // Before the adorner is placed in a layer, Parent is not an AdornerLayer and the new
            // offset is only stored. It is applied the next time the layer asks for the transform.
            AdornerLayer adornerLayer = this.Parent as AdornerLayer;
            if (adornerLayer != null)
                adornerLayer.Update(this.AdornedElement);
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            // Computed only on the first call and kept in delta afterwards.
            // PresentationSource.FromVisual returns null unless the adorner is connected to a
            // presentation source.
            if (!delta.HasValue)
            {
                Matrix matrix = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                double dpiscalex = matrix.M11, dpiscaley = matrix.M22;
                double width = SystemParameters.PrimaryScreenWidth * dpiscalex;
                double height = SystemParameters.PrimaryScreenHeight * dpiscaley;
                // The screen aspect ratio is stored here. For example, 1920 x 1080 device
                // pixels gives 1.777…; the offsets themselves are applied unscaled.
                delta = width / height;
            }
            // The translation is added after the base transform, so the offsets shift the copy
            // from where the base transform places it.
            result.Children.Add(new TranslateTransform(_leftOffset, _topOffset));
            return result;
        }
    }
}
