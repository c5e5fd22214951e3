/*
 * A WPF adorner that can be shifted away from its adorned element. Setting LeftOffset or TopOffset
 * stores the value and asks the containing AdornerLayer to update. This leads WPF to call
 * GetDesiredTransform, which appends the offsets as a translation after the base transform.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace DRADEVO.Entities
{
    public class AdornerElemento : Adorner
    {
         private double leftOffset;
         private double topOffset;

         public AdornerElemento(UIElement adornedElement)
            : base(adornedElement)
         {
         }
  
         public double LeftOffset
         {
             get { return leftOffset; }
             set
             {
                 leftOffset = value;
                 UpdatePosition();
             }
         }
  
         public double TopOffset
         {
             get { return topOffset; }
             set
             {
                 topOffset = value;
                 UpdatePosition();
             }
         }

         public double Escala
         {
             get;
             set;
         }
        
         private void UpdatePosition()
         {
             var adornerLayer = this.Parent as AdornerLayer;
             // Before the adorner sits in a layer, Parent is not an AdornerLayer, so the offset is
             // only stored and is applied at the next layout.
             if (adornerLayer != null)
             {
                 adornerLayer.Update(AdornedElement);
             }
         }
  
         public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
         {
             GeneralTransformGroup result = new GeneralTransformGroup();
             result.Children.Add(base.GetDesiredTransform(transform));
             result.Children.Add(new TranslateTransform(leftOffset, topOffset));
             return result;
         }

         protected double GetFactorZoomEscalado(double escala)
         {
             // Example: escala 1 gives basee 1 and a result of 1; escala 0.1 gives basee 1.9 and
             // 1.9 + (1 - 1.9) / 1.8 = 1.4.
             double basee = 2 - escala;
             return basee + ((1-basee)/1.8);
         }
        
     }
}
