/*
 * Event data that passes a single user validation error type to the handlers of a failed
 * validation.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class ErrorValidacionUsuarioEventArgs : EventArgs
    {
        public ErrorValidacionUsuarioEventArgs(TipoErrorValidacionUsuario errorValidacion)
        {
            this.ErrorValidacion = errorValidacion;
        }

        public TipoErrorValidacionUsuario ErrorValidacion { get; private set; }
    }
}
