/*
 * Seller statistics model: shared entity statistics plus the seller, typed as Usuario.
 */
namespace DRADEVO.Model.Estadistica
{
    using DRADEVO.Entities;

    public interface IModelEstadisticaVendedor : IModelEstadisticaEntidad
    {
        Usuario Vendedor { get; }
    }
}
