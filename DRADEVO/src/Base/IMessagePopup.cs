namespace DRADEVO.Base
{
	/// <summary>
	/// Kind of message of a popup; the popup shows only text, so it does not change how it looks.
	/// </summary>
	public enum MessagePopupType { Info, Warning, Error }

	/// <summary>
	/// Seconds a popup stays on screen.
	/// </summary>
	public enum TimeSpanMessagePopup { Sg4 = 4 }

	public interface IMessagePopup
	{
		/// <summary>
		/// The popup is shown for segundosEspera seconds.
		/// </summary>
		void Show(string text, int segundosEspera);
		void Hide();
	}
}
