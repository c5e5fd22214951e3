namespace DRADEVO.Base
{
	/// <summary>
	/// Links a payment terminal to the terminal's PIN pad.
	/// </summary>
	public interface ITefPinPad
	{
        /// <summary>
        /// Guarda una referencia al dispositivo PinPad del terminal.
        /// </summary>
        IPinPad PinPad { get; set; }
	}
}
