/*
 * Password-entry region whose purpose (entry registration, exit registration or access) is set via
 * TipoEntradaPassword; it holds the entered text and raises OnClosed.
 */
using System;

namespace DRADEVO.Modules.Venta
{
    public interface IRegionEntradaPassword
    {
        TipoEntradaPassword TipoEntradaPassword { get; set; }

        bool IsRegionVisible { get; set; }

        event EventHandler OnClosed;
        
        string Text { get; set; }
    }

    public enum TipoEntradaPassword
    {
        RegistroEntrada,
        RegistroSalida,
        Acceso
    }
}
