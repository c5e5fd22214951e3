/*
 * Plays presentations: Start one, Stop it, and follow slide changes through an event.
 * LoadPresentacionDefecto takes the same cargarDiapositivas flag as the data service's default
 * lookup.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
	public interface IReproductorPresentacion
	{
		Presentacion CurrentPresentacion { get; }
		Diapositiva CurrentDiapositiva { get; }

		void Start(Presentacion presentacion);

		Presentacion LoadPresentacionDefecto(bool cargarDiapositivas);

		Presentacion LoadPresentacion(Guid idPresentacion);

		void Stop();

		void Dispose();

		event EventHandler<CurrentDiapositivaChangedEventArgs> OnCurrentDiapositivaChanged;
	}
}
