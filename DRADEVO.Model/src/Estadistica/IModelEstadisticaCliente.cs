/*
 * Customer statistics model: shared entity statistics plus the customer being analysed.
 */
namespace DRADEVO.Model.Estadistica
{
    using DRADEVO.Entities;

    public interface IModelEstadisticaCliente : IModelEstadisticaEntidad
    {
        Cliente Cliente { get; }
    }
}
