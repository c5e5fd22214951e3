/*
 * Signature for handlers that take a sender and EntradaDatosEventArgs.
 */
using System;

namespace DRADEVO.Base.Dispositivos
{
    public delegate void EntradaDatosEventHandler(Object sender, EntradaDatosEventArgs e);
}
