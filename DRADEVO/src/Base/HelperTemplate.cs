/*
 * Measures a control template by building its content and sizing the root element; a null template
 * yields a 0 by 0 size.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Base
{
   public class HelperTemplate
    {
       public Size GetTemplateSize(ControlTemplate template)
       {
           Size templateSize = new Size(0,0);
           if(template != null)
           {
               // A root that is not a FrameworkElement reaches GetSize as null.
               FrameworkElement element = template.LoadContent() as FrameworkElement;
               templateSize = HelperFrameworkElement.GetSize(element);
           }

           return templateSize;
       }
    }
}
