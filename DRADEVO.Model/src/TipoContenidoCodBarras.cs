/*
 * Tells whether a barcode holds only an item or several fields.
 */
namespace DRADEVO.Model
{
    public enum TipoContenidoCodBarras
    {
        SoloArticulo,
        MultiplesCampos
    }
}
