namespace DRADEVO.Base
{
	/// <summary>
	/// Interface que especifica una ficha de datos básicos.
	/// </summary>
	public interface IFicha
	{
		/// <summary>
		/// Form for the entity in Current, with new, save and delete actions.
		/// </summary>
		Entidad Current { get; set; }
		void Nuevo();
		void Guardar();
		void Borrar();
		event EnabledChangedEventHandler OnModifiedChanged;
	}
}
