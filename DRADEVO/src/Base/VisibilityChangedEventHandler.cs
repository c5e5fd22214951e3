/*
 * Signature for handlers that take a sender and VisibilityChangedEventArgs.
 */
using System;

namespace DRADEVO.Base
{
    public delegate void VisibilityChangedEventHandler(Object sender, VisibilityChangedEventArgs e);
}
