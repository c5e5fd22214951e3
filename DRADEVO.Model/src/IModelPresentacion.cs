/*
 * Returns the default Presentacion record.
 */
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelPresentacion
    {
        Presentacion GetDefaultPresentacion();
    }
}
