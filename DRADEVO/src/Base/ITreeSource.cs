using System.Collections.Generic;
using System.ComponentModel;

namespace DRADEVO.Base
{
	/// <summary>
	/// Interface para comunicarse con la fuente de datos de forma virtual.
	/// </summary>
	public interface ITreeSource : INotifyPropertyChanged
	{
		/// <summary>
		/// Tree data is loaded one level at a time.
		/// </summary>
		List<object> GetRootLevel();

		List<object> GetNextLevel(object currentNode);
	}
}
