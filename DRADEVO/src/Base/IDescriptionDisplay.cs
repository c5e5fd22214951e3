using System;

namespace DRADEVO.Base
{
	/// <summary>
	/// Interface que especifica un display de descripciones
	/// </summary>
	public interface IDescriptionDisplay
	{
		/// <summary>
		/// Raised when Description changes.
		/// </summary>
		event EventHandler OnDescriptionChanged;
		string Description { get; set; }
		bool IsInTopPosition { get; set; }
	}
}
