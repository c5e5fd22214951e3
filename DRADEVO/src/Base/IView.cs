/*
 * A region that also hosts child UI elements through Children.
 */
using System.Windows.Controls;

namespace DRADEVO.Base
{
	public interface IView : IRegion
    {
		UIElementCollection Children { get; }
	}
}
