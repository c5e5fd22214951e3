/*
 * Contract for editing Impuesto rows through a virtual source. Inicializar and Finalizar bracket
 * the session, and Nuevo, Borrar and Guardar change rows. Validar returns a bool and
 * OnEdicionFinalizada is raised with EventArgs.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelEdicionImpuesto
    {
		GenericVirtualSource<Impuesto> SourceImpuesto { get; }

		IViewManager ViewManager { get; }

		IDataServiceImpuesto Service { get; }

		void Inicializar();

		void Finalizar();

		void Nuevo();

		void Borrar();

		void Guardar(Impuesto impuesto);

		bool Validar();

		event EventHandler<EventArgs> OnEdicionFinalizada;
    }
}
