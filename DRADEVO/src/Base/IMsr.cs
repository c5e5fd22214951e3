using System;
using System.Windows.Threading;

namespace DRADEVO.Base
{
	public interface IMsr
	{
		/// <summary>
		/// Almacena el enlace al modelo de MSR de la BD.
		/// </summary>
		string ServiceModel { get; set; }

		/// <summary>
		/// En el hilo que se cree el servicio se asignará a esta propiedad su Dispatcher.
		/// </summary>
		Dispatcher Dispatcher { get; set; }


		/// <summary>
		/// Asynchronous: the card data arrives through OnCardCaptured.
		/// </summary>
		void GetCardData();

		void CancelReading();

		event EventHandler<MsrResult> OnCardCaptured;
	}
}
