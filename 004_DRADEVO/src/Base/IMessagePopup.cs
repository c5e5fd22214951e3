namespace DRADEVO.Base
{
	public interface IMessagePopup
	{
		/// <summary>
		/// The popup is shown for segundosEspera seconds.
		/// </summary>
		void Show(string text, int segundosEspera);
		void Hide();
	}
}
