namespace DRADEVO.Base {
  using System.Collections.Generic;

    /// <summary>
    /// Carries the outcome of a finished task and any exception it raised. Exception may be null
    /// when the task did not fail.
    /// </summary>
    public class CompletedTaskEventArgs : System.EventArgs 
    {
        public CompletedTaskEventArgs(TaskResult taskResult, System.Exception ex)
        {
            this.Result = taskResult;
            this.Exception = ex;
        }

        public TaskResult Result { get; private set; }
        public System.Exception Exception { get; private set; }
    }

    /// <summary>
    /// Clase que almacena los resultados de una operación en TPV Virtual (EMV)
    /// </summary>
    public class TransactionResult
    {
        /// <summary>
        /// Backing fields for the explicit properties below. They hold no logic beyond storage.
        /// </summary>
        private bool FIsPreAuthorization;
        private string FAuthorizationCode;
        private string FTransactionId;
        private bool FIsCaptured;
        private string FMessage;
        private string FProcessorStreet;
        private string FProcessorPoblation;
        private string FProcessorCode;
        private string FReference;

        public TransactionResult() { }

        /// <summary>
        /// Indica si la transacción es una preautorización
        /// </summary>
        public bool IsPreAuthorization 
        { 
            get { return FIsPreAuthorization; }
            set { FIsPreAuthorization = value; }
        }

        /// <summary>
        /// Código de 6 caracteres para identificar la transacción
        /// </summary>
        public string AuthorizationCode 
        { 
            get { return FAuthorizationCode; } 
            set { FAuthorizationCode = value; } 
        }

        /// <summary>
        /// Código de 12 caracteres asignado al realizar la transacción por el TPV Virtual
        /// </summary>
        public string TransactionId 
        { 
            get { return FTransactionId;} 
            set { FTransactionId = value; } 
        }

        /// <summary>
        /// Indica si la Preautorización ha sido capturada
        /// </summary>
        public bool IsCaptured 
        {
            get { return FIsCaptured; }
            set { FIsCaptured = value; }
        }

        /// <summary>
        /// Set to true when the merchant's copy of the card receipt must also be printed.
        /// </summary>
        public bool DebeImprimirseComprobanteComercio { get; set; }

         /// <summary>
        /// Indica si la venta es aplazada
        /// </summary>
        public bool IsDefered { get; set; }

        /// <summary>
        /// Mensaje que queda registrado en el TPV virtual
        /// </summary>
        public string Message 
        { 
            get { return FMessage; } 
            set { FMessage = value; } 
        }

        /// <summary>
        /// Cógido alfanumérico de 9 caracteres que identifica al procesador)
        /// </summary>
        public string ProcessorCode 
        { 
            get { return FProcessorCode; } 
            set { FProcessorCode = value; } 
        }

        /// <summary>
        /// Calle de la dirección del procesador de pagos
        /// </summary>
        public string ProcessorStreet
        {
            get { return FProcessorStreet; }
            set { FProcessorStreet = value; }
        }

        /// <summary>
        /// Población del procesador de pagos
        /// </summary>
        public string ProcessorPoblation
        {
            get { return FProcessorPoblation; }
            set { FProcessorPoblation = value; }
        }

        /// <summary>
        /// Referencia de la transacción
        /// </summary>
        public string Reference
        {
            get { return FReference; }
            set { FReference = value; }
        }

        /// <summary>
        /// Nombre del titular de la tarjeta
        /// </summary>
        public string CardHolder { get; set; }

        /// <summary>
        /// Fecha de caducidad de la tarjeta en formato MM/YY
        /// </summary>
        public string ExpirationDate { get; set; }

        /// <summary>
        /// Flag informativo, que nos indica si imprimimos el saldo en la parte inferior del ticket (No influye en la contabilidad)
        /// </summary>
        public bool IncluirComprobanteSaldo { get; set; }

        /// <summary>
        /// Mensaje del TPV Virtual para mostrarle al usuario
        /// </summary>
        public string MensajeFirmaNecesaria { get; set; }

        /// <summary>
        /// Comentario del comprobante asociado a la tarjeta
        /// </summary>
        public string ComentarioComprobante { get; set; }

        /// <summary>
        /// Lista de las formas de pago aplazado que elegira el cliente
        /// </summary>
        public List<OpcionPagoAplazado> OpcionesPagoAplazadoCliente { get; set; }

        /// <summary>
        /// Lista de las formas de pago aplazado que elegira el COMERCIO
        /// </summary>
        public List<OpcionPagoAplazado> OpcionesPagoAplazadoComercio { get; set; }

        /// <summary>
        /// Información de la fidelización asociada a la tarjeta de TPV
        /// </summary>
        public Fidelizacion Fidelizacion { get; set; }

        /// <summary>
        /// Indica si tiene un ticket que sea un costo asociado a la forma de pago.
        /// Si NO tiene, es porque el incremento se toma sobre el ticket y tenemos que tenerlo en cuenta a la hora de hacer la devolución.
        /// </summary>
        public bool HasComisionTipo1 { get; set; }

        /// <summary>
        /// Indica si tiene un ticket que sea un incremento en base al pago normal (suponiendo que se le aplique el incremento, 
        /// NO podriamos restar el 3% aplazado del total del vale para la devolución
        /// </summary>
        public bool HasComisionTipo2 { get; set; }

        /// <summary>
        /// Se nos indica si la firma se realizo correctamente
        /// </summary>
        public bool IsFirmaDigitalIncorrecta { get; set; }

        /// <summary>
        /// En verdadero si es necesaria la firma del cliente
        /// </summary>
        public bool IsFirmaNecesaria { get; set; }

        /// <summary>
        /// Int auxiliar que sirve para obtener el valor desde la DLL sin pasar por marsehall
        /// </summary>
        public int ResultadoDll {get;set;}
    }

    /// <summary>
    /// Caracteriza las opciones de pago aplazado de un cliente
    /// </summary>
    public class OpcionPagoAplazado
    {
        /// <summary>
        /// Marks the option the customer or merchant picked from the deferred-payment list.
        /// </summary>
        public bool IsSelected { get; set; }
        public string Id { get; set; }
        public string Descripcion { get; set; }
    }
}
