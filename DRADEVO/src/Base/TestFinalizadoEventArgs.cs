/*
 * Event data telling whether a test finished correctly, with a message. Both are given at
 * construction, and handlers can still change them.
 */
using System;

namespace DRADEVO.Base
{
    public class TestFinalizadoEventArgs : EventArgs
    {
        private bool FIsCorrecto;
        private string FMessage;

        public TestFinalizadoEventArgs(bool isCorrecto, string message)
        {
            FIsCorrecto = isCorrecto;
            FMessage = message;
        }

        public bool IsCorrecto
        {
            get { return FIsCorrecto; }
            set { FIsCorrecto = value; }
        }

        public string Message
        {
            get { return FMessage; }
            set { FMessage = value; }
        }
    }
}
