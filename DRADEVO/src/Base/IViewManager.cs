/*
 * Central UI contract: showing views and named regions, popups, message boxes with a Guid and a
 * close event, a wait cursor, and remote control screens.
 */
using System;

namespace DRADEVO.Base
{
	public interface IViewManager
	{
		void ShowView(IView view);
		void HideView(IView view);
		void ShowRegion(IRegion region, IView hostView, string regionName);
		void HideRegion(IRegion region, IView hostView, string regionName);

		/// <summary>
		/// The default of 3 seconds is compiled into each call site, so changing it needs the
		/// callers rebuilt.
		/// </summary>
		void ShowMessagePopup(string text, int segundos = 3);
		void ShowMessagePopup(string text, MessageType messageType);
		void ShowMessagePopup(string text, MessagePopupType tipo);
		void HideMessagePopup();

		/// <summary>
		/// Because of params, ShowMessageBox(type, "x") binds here and treats "x" as a message. A
		/// string is taken as a caption only when a colour follows it.
		/// </summary>
		Guid ShowMessageBox(MessageType messageType, params string[] messages);
		Guid ShowMessageBox(MessageType messageType, string captionAceptar, MessageBoxColorButton colorAceptar, params string[] messages);
		Guid ShowMessageBox(MessageType messageType, string captionAceptar, MessageBoxColorButton colorAceptar, string captionCancelar,
							MessageBoxColorButton colorCancelar, params string[] messages);

		event EventHandler<MessageBoxClosedEventArgs> OnMessageBoxClosed;
		void CloseMessageBox();

		void ActivarCursorEspera(string caption, string textoCursor);
		void DesactivarCursorEspera();

        void ShowControlRemoto();
        void HideControlRemoto();
        void ShowErrorControlRemoto(string message);
        event EventHandler OnControlRemotoFinished;
	}
}
