/*
 * Looks up an item by id, its price for a tariff and its label type; the label lookup takes a long
 * id, not an int.
 */
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelInfoArticulo
    {
        Articulo GetArticulo(int idArticulo);

        PrecioArticulo GetPrecioArticulo(int idArticulo, int idTarifa);

        short GetTipoEtiquetaArticulo(long idArticulo);
    }
}
