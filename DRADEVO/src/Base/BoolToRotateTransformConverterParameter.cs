/*
 * Carries the binding's converter parameter into the rotation converter, which reads only
 * TextBlock and Elemento.
 */
using DRADEVO.Entities;
using System.Windows;

namespace DRADEVO.Base
{
    public class BoolToRotateTransformConverterParameter
    {
        public FrameworkElement TextBlock { get; set; }
        public IPlantillaEtiqueta Plantilla { get; set; }
        public IElementoEtiqueta Elemento { get; set; }
        public Thickness MargenElementos { get; set; }
    }
}
