/*
 * A screen region whose only member is a settable DataContext object.
 */
namespace DRADEVO.Base
{
	public interface IRegion
	{
		object DataContext { get; set; }
	}
}
