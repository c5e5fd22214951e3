/*
 * A decimal label element that also holds a currency object and an option to show the currency's
 * initials.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Etiquetas
{
    public interface IElementoCurrency : IElementoDecimal
    {
        Object Moneda { get; set; }
        Boolean MostrarInicialesMoneda { get; set; }
    }
}
