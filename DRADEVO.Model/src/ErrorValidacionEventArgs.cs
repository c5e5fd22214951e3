/*
 * Carries one TipoErrorValidacionCliente value to event handlers; the constructor fixes it and
 * subscribers can only read it.
 */
using System;
using DRADEVO.Base;


namespace DRADEVO.Model
{

    public class ErrorValidacionClienteEventArgs : EventArgs
    {
        #region Constructor

        public ErrorValidacionClienteEventArgs(TipoErrorValidacionCliente errorValidacion)
        {
            this.ErrorValidacion = errorValidacion;
        }

        #endregion

        #region Propiedades

        public TipoErrorValidacionCliente ErrorValidacion { get; private set; }

        #endregion

    }
}
