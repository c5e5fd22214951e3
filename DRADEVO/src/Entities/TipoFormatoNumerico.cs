/*
 * Numeric formats for label elements, with None (0) as the default.
 */
namespace DRADEVO.Entities
{
    public enum TipoFormatoNumerico
    {
        None,
        Importe,
        Porcentaje,
        Unidades
    }
}
