/*
 * Message box contract with two enums full of alias names. MessageType has three distinct values
 * and MessageBoxColorButton has six. Show returns a Guid, and OnClosed reports when the box
 * closes.
 */
using System;
using System.Collections.Generic;

namespace DRADEVO.Base
{
    public delegate void IndexSelectedEventHandler(object sender, IndexSelectedEventArgs e);
	public delegate void ItemsPositionChangedEventHandler(object sender, ItemsPositionChangedEventArgs e);

	/// <summary>
	/// Aliases share values, so Error equals Alerta and Question equals Aviso. A switch cannot list
	/// two aliases of one value, and ToString may print any of the aliases.
	/// </summary>
	public enum MessageType { Info, Aviso, Alerta, Error = Alerta, ERROR = Alerta, error = Alerta, MessageError = Alerta, Information = Info, INFO = Info, Warning = Aviso, WARNING = Aviso, Question = Aviso, QUESTION = Aviso, INPUT = Aviso, Confirmation = Aviso };
	public enum MessageBoxColorButton { Green, Red, Transparent, Blue, Yellow, Grey, Verde = Green, Rojo = Red, RED = Red, Azul = Blue, YELLOW = Yellow,
		// Names of an accept button that stands beside a cancel button: the first colour is the accept button's.
		Aceptar = Green, OkCancel = Green, YesNo = Green, Green_Red = Green, RedGreen = Red };
    
	public interface IMessageBox
    {
		event EventHandler<MessageBoxClosedEventArgs> OnClosed;

		/// <summary>
		/// Each button gets its own caption and colour, and isBotonCancelarVisible controls whether
		/// the cancel button is shown.
		/// </summary>
		Guid Show(MessageType messageType, string titulo, List<String> mensajes, string captionAceptar, MessageBoxColorButton colorAceptar, string captionCancelar, MessageBoxColorButton colorCancelar, bool isBotonCancelarVisible);
	}
}
