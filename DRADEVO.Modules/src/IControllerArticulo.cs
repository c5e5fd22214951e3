/*
 * Minimal controller contract whose only member is the read-only article model.
 */
namespace DRADEVO.Modules
{
    public interface IControllerArticulo
    {
        Model.IModelArticulo ModelArticulo { get; }
    }
}
