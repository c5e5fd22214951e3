/*
 * Signature for handlers that take a sender and TextInputEventArgs.
 */
using System;

namespace DRADEVO.Base
{
    public delegate void TextInputEventHandler(Object sender, TextInputEventArgs e);
}
