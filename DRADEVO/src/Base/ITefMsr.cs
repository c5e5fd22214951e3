namespace DRADEVO.Base
{
	/// <summary>
	/// Links a payment terminal to the terminal's card reader.
	/// </summary>
	public interface ITefMsr
	{
        /// <summary>
        /// Guarda una referencia al dispositivo MSR del terminal.
        /// </summary>
        IMsr Msr { get; set; }
	}
}
