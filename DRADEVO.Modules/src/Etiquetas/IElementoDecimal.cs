/*
 * A numeric label element with a settable number of decimal places.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Etiquetas
{
    public interface IElementoDecimal : IElementoNumerico
    {
        Int32 NumDecimales { get; set; }
    }
}
