/*
 * Exposes the article-editing model; RegionTreeSecciones casts its DataContext to this contract
 * and checks for null before each use.
 */
namespace DRADEVO.Modules
{
    public interface IControllerEdicionArticulo
    {
        Model.IModelEdicionArticulo ModelEdicionArticulo { get; }
    }
}
