using System.ComponentModel;

namespace DRADEVO.Base
{
	/// <summary>
	/// Interface que especifica una entidad con estado.
	/// </summary>
	public interface IEntidad : INotifyPropertyChanged
	{
		/// <summary>
		/// Change-tracking flags; ClearState resets them, typically once the entity has been saved.
		/// </summary>
		bool IsNew { get; set; }
		bool IsModified { get; set; }
		bool IsDeleted { get; set; }
		void ClearState();
	}
}
