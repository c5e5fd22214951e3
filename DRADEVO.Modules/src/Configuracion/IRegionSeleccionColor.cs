/*
 * Describes a color selection region laid out in a settable number of rows. A color is selected by
 * hex code or by palette entry, or it can be deselected.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionSeleccionColor
    {
        Int32 NumeroFilas { get; set; }

        void SeleccionarColor(String hexCodigo);
        void SeleccionarColor(ColorPaleta color);
        void DeseleccionarColor();

        event EventHandler<ColorSelectedEventArgs> OnColorSelected;
    }
}
