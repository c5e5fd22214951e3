using System;

namespace DRADEVO.Base
{
	/// <summary>
	/// Interface que especifica un componente seleccionable
	/// </summary>
	public interface ISeleccionable
	{
		/// <summary>
		/// Selection flag; SelectedChanged reports each change.
		/// </summary>
		bool IsSelected { get; set; }
		event EventHandler<SelectedChangedEventArgs> SelectedChanged;
	}
}
