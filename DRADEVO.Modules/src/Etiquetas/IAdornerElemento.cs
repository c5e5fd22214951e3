/*
 * Holds settable left and top offsets for an adorned element.
 */
using System;

namespace DRADEVO.Modules.Etiquetas
{
    public interface IAdornerElemento
    {
        Double LeftOffset { get; set; }
        Double TopOffset { get; set; }
    }
}
