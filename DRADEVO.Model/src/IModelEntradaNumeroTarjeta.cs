/*
 * Declares card-number entry: ControlLecturaTarjetaCredito takes each character with the text box
 * content, CardInfo holds the result and OnCardCaptured reports capture.
 */
using DRADEVO.Base;
using System;

namespace DRADEVO.Model
{
    public interface IModelEntradaNumeroTarjeta
    {
        event EventHandler<EventArgs> OnCardCaptured;
        void ControlLecturaTarjetaCredito(object sender, string caracter, string textoTextBox);

        CreditCardInfo CardInfo { get; set; }
    }
}
