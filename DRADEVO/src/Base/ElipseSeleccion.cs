/*
 * Pairs a label element with a TipoElipse value; it holds data only.
 */
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    public class ElipseSeleccion
    {
        public IElementoEtiqueta ElementoEtiqueta { get; set; }

        public TipoElipse TipoElipse { get; set; }
    }
}
