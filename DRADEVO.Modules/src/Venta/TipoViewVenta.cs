/*
 * Which sale view is active: none, the main sale view or the sale-editing view.
 */
namespace DRADEVO.Modules.Venta
{
    public enum TipoViewVenta
    {
        None,
        Venta,
        EdicionVenta
    }
}
