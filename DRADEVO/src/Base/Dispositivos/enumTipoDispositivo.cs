/*
 * Device types: NoDefinido is 0 and the others carry explicit codes 451 to 458, so any other
 * integer casts to an unnamed value.
 */
namespace DRADEVO.Base.Dispositivos
{
    public enum enumTipoDispositivo
    {
        NoDefinido = 0,
        ImpresoraTiquets = 451,
        Display = 452,
        Scanner = 453,
        Cajon = 454,
        Tef = 455,
        PinPad = 456,
        FiscalPrinter = 457,
        ImpresoraFacturas = 458
    }
}
