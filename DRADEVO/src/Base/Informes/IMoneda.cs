/*
 * Currency settings (initials, whether they go first, decimal count), plus methods that build a
 * format mask or format a Decimal amount, with optional thousands separator and initials.
 */
using System;

namespace DRADEVO.Base.Informes
{
    public interface IMoneda
    {
        Boolean InicialesDelante { get; set; }
        Int16 Decimales { get; set; }
        String Iniciales { get; set; }

        String GetMascara();
        String GetMascara(Boolean mostrarSeparadorMiles);
        String FormatearImporte(Decimal importe, Boolean mostrarSeparadorMiles, Boolean mostrarInicialesMoneda);
    }
}
