/*
 * Contract for editing exchange rates, and it raises INotifyPropertyChanged. It holds a list of
 * CotizacionesMoneda with a read-only index, bool-returning moves forward and back, a change of
 * reference currency, Guardar, and an end-of-editing event.
 */
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using System;

namespace DRADEVO.Model
{
    public interface IModelEdicionCotizacion : System.ComponentModel.INotifyPropertyChanged
    {
		bool Inicializar();

		void Finalizar();

		/// <summary>
		/// Takes the number of visible currencies, which MovePreviousMoneda does not need.
		/// </summary>
		bool MoveNextMoneda(int numeroMonedasVisibles);

		bool MovePreviousMoneda();

		void CambiarMonedaReferencia();

		void Guardar();

	    IViewManager ViewManager { get; }

		List<CotizacionesMoneda> CotizacionesMoneda { get; }

	    int IndexCotizacionMoneda { get; }

	    Moneda MonedaPrincipal { get; }

		event EventHandler<EventArgs> OnEdicionFinalizada;
    }
}
