/*
 * Carries an exception to event handlers, with an optional title that the single-argument
 * constructor leaves null; both values are fixed at construction.
 */
using System;

namespace DRADEVO.Base
{
    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception, string titulo)
        {
            this.Exception = exception;
            this.Titulo = titulo;
        }

        public ExceptionEventArgs(Exception exception) : this(exception, null) { }


        public Exception Exception { get; private set; }
        public string Titulo { get; private set; }
    }
}
