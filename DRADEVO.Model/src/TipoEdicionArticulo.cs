/*
 * Lists the four editing modes for an item: item, complete, sale screen and family.
 */
namespace DRADEVO.Model
{
    public enum TipoEdicionArticulo
    {
        Articulo,
        Completa,
        PantallaVenta,
        Familia
    }
}
