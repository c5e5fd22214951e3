/*
 * Carries data-service errors, keyboard notifications and progress to event handlers.
 * DataServiceException holds either a kind code or text copied from another exception,
 * DataServiceExceptionEventArgs wraps one for an event, and ProgressEventArgs derives a clamped
 * percentage from its step counts.
 */
using System;
using System.Linq;

namespace DRADEVO.Base
{
    public class DataServiceException : Exception
    {
        public DataServiceException(TipoDataServiceException tipo)
        : base()
        {
            this.Tipo = tipo;
            this.Message = null;
            this.StackTrace = null;
        }

        /// <summary>
        /// Dereferences innerException at once, so a null argument throws NullReferenceException,
        /// and Tipo keeps its enum default. Only one nested level of message is appended.
        /// </summary>
        public DataServiceException(Exception innerException)
        {
            Message = innerException.Message;
                        
            if(innerException.InnerException != null)
            {
                Message += Environment.NewLine + innerException.InnerException.Message;
            }

            StackTrace = innerException.StackTrace;
        }

        public TipoDataServiceException Tipo {get; set; }
        /// <summary>
        /// These are declared with new, so they hide the base members: reading the exception
        /// through an Exception reference returns the base values instead.
        /// </summary>
        public new String Message { get; private set; }
        public new String StackTrace{get; private set;}
    }

    public class NotificacionTecladoEventArgs : EventArgs
    {
        public NotificacionTecladoEventArgs(TipoNotificacionTeclado tipoNotificacion, string text)
        {
            this.TipoNotificacion = tipoNotificacion;
            this.Text = text;
        }

        public TipoNotificacionTeclado TipoNotificacion { get; private set; }
        public String Text { get; private set; }
    }

    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(int currentStep, int maxStep)
        {
            this.CurrentStep = currentStep;
            this.MaxStep = maxStep;
        }

        public Int32 CurrentStep { get; private set; }

        public Int32 MaxStep { get; private set; }

        public Int32 Porcentaje
        {
            get
            {
                int porcentaje = 0;

                if (CurrentStep != 0 && MaxStep != 0)
                {
                    // Example: 3 of 8 gives 37.5, truncated to 37; 12 of 10 clamps to 100; -1 of 4
                    // clamps to 0. CurrentStep * 100 is int arithmetic, so it wraps before the
                    // double cast when the step is large.
                    double currentPorcentaje = (double)(CurrentStep * 100) / (double)MaxStep;
                    porcentaje = (int)Math.Min(Math.Max(0, currentPorcentaje), 100); ;
                }

                return porcentaje;
            }
        }
    }

    public class DataServiceExceptionEventArgs : EventArgs
    {
        public DataServiceExceptionEventArgs(DataServiceException exception)
        {
            Exception = exception;
        }
        public DataServiceException Exception { get; private set; }
    }
}
