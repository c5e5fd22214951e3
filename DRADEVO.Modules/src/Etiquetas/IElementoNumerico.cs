/*
 * The base numeric label element, with a mask and an option to skip printing when the value is
 * zero.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Etiquetas
{
    public interface IElementoNumerico : IElementoEtiqueta
    {
        Boolean NoImprimirSiEsCero { get; set; }
        String Mascara { get; set; }
    }
}
