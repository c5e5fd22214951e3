using System;
using DRADEVO.Base;


namespace DRADEVO.Model
{
    #region TipoErrorValidacionCliente
    /// <summary>
    /// Kinds of customer validation error: the customer is not valid, or a change of restricted
    /// use.
    /// </summary>
    public enum TipoErrorValidacionCliente { NoValido, CambioUsoRestringido }
    #endregion

    /// <summary>
    /// Event data for a failed customer validation, carrying only the kind of error.
    /// </summary>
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
