/*
 * Contract for editing the Empresa record that raises INotifyPropertyChanged. It covers
 * Inicializar, Guardar, and assigning a logo from a full path or removing it.
 */
using System.ComponentModel;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
	public interface IModelEdicionEmpresa : INotifyPropertyChanged
	{
		void Inicializar();
		void Guardar();
		void AsignarLogo(string fullPath);
		void QuitarLogo();

		IViewManager ViewManager { get; }
		IDataServiceEmpresa Service { get; }
		Empresa Current {get;}
	}
}
