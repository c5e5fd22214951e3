/*
 * Movement kinds: horizontal, vertical, two diagonals, or free in any direction.
 */
namespace DRADEVO.Modules.Etiquetas
{
    public enum TipoMovimiento
    {
        SpanHorizontal,
        SpanVertical,
        SpanDiagonalIzqSup,
        SpanDiagonalDerInf,
        Omnidireccional
    }
}
