/*
 * Signature for handlers that take a sender and ErrorDispositivoEventArgs; IDispositivo raises it
 * through OnError.
 */
using System;

namespace DRADEVO.Base.Dispositivos
{
    public delegate void ErrorDispositivoEventHandler(Object sender, ErrorDispositivoEventArgs e);
}
