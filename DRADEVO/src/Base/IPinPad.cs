/*
 * Requests a PIN for a card and an amount, and OnPinCaptured delivers the result.
 */
using System;

namespace DRADEVO.Base
{
    public interface IPinPad
    {
		bool GetPin(string card, decimal amount);

		event EventHandler<PinResultEventArgs> OnPinCaptured;
    }
}
