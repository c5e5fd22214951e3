/*
 * Article statistics model: shared entity statistics plus the article being analysed.
 */
namespace DRADEVO.Model.Estadistica
{
    using DRADEVO.Entities;

    public interface IModelEstadisticaArticulo : IModelEstadisticaEntidad
    {
        Articulo Articulo { get; }
    }
}
