/*
 * Barcode symbologies: EAN13 is 0, the default, and CODE39 is 1.
 */
namespace DRADEVO.Base.Informes
{
    public enum TipoCodigoBarras
    {
        EAN13,
        CODE39
    }
}
