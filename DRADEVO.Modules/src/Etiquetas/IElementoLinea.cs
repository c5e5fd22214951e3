/*
 * A line label element with a settable line thickness.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Etiquetas
{
    public interface IElementoLinea : IElementoEtiqueta
    {
        Double GruesoLinea { get; set; }
    }
}
