/*
 * Carries the name of the failed printer function and a message for the ApmPrinter.OnError event;
 * the constructor sets both, and both can be changed later.
 */
using System;

namespace DRADEVO.Base.Dispositivos
{
    public class ErrorDispositivoEventArgs : EventArgs
    {
        string FMessage, FNombreFuncion;

        public ErrorDispositivoEventArgs(string nombreFuncion, string message)
        {
            this.FNombreFuncion = nombreFuncion;
            this.FMessage = message;
        }

        public string Message
        {
            get { return FMessage; }
            set { this.FMessage = value; }
        }

        public string NombreFuncion
        {
            get { return FNombreFuncion; }
            set { this.FNombreFuncion = value; }
        }
    }
}
