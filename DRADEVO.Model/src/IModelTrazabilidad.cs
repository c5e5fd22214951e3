/*
 * Exposes the model for editing traceability record types.
 */
namespace DRADEVO.Model
{
    public interface IModelTrazabilidad
    {
        IModelEdicionTipoFichaTrazabilidad EdicionTipoFicha { get; }

    }
}
