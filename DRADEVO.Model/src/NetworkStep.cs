/*
 * Defines one network-operation step as a change-notifying object, with enums for its type, status
 * and message kind. The constructor fixes the title, scale number, address and type, and starts
 * the step as procesando. Outside code can then set only Status and ErrorMessage, which raise
 * PropertyChanged for bound views.
 */
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public enum NetworkStepType
    {
        accionBalanza
    }

    /// <summary>
    /// procesando is the status the constructor sets; finalizadoOk and finalizadoError are the
    /// other two values.
    /// </summary>
    public enum NetworkStepStatus { procesando, finalizadoOk, finalizadoError };

    public enum NetworkMessageType { inicioProceso, finProceso, Error }

    /// <summary>
    /// Un paso de una operacion de red sobre una balanza, tal como se muestra en la lista de pasos.
    /// </summary>
    public class NetworkStep : NotifyPropertyClass
    {
        private NetworkStepStatus status;
        private string errorMessage;

        public NetworkStep(string titulo, string numeroBalanza, string direccionIP)
        {
            this.Type = NetworkStepType.accionBalanza;
            this.Titulo = titulo;
            this.NumeroBalanza = numeroBalanza;
            this.DireccionIP = direccionIP;
            this.status = NetworkStepStatus.procesando;
        }

        /// <summary>
        /// Private setters keep these values as the constructor left them.
        /// </summary>
        public NetworkStepType Type { get; private set; }
        public string Titulo { get; private set; }
        public string NumeroBalanza { get; private set; }
        public string DireccionIP { get; private set; }

        public NetworkStepStatus Status
        {
            get { return status; }
            // Raises PropertyChanged on every set, even when the value has not changed, since the
            // setter does not compare.
            set { status = value; SendPropertyChanged("Status"); }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; SendPropertyChanged("ErrorMessage"); }
        }
    }
}
