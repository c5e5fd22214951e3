namespace DRADEVO.Base
{
    /// <summary>
    /// Datos de una operación de cobro electrónico (TEF): importe, documento, tarjeta y, para las
    /// anulaciones, la transacción original.
    /// </summary>
    public class TransactionRequest
    {
        public TransactionRequest() { }

        public string IdDocumento { get; set; }

        public decimal Import { get; set; }

        /// <summary>
        /// Propina, que se suma al importe en el comprobante.
        /// </summary>
        public decimal GratuityImport { get; set; }

        public string CardNumber { get; set; }

        public string ExpirationMonth { get; set; }

        public string ExpirationYear { get; set; }

        public string TransactionId { get; set; }

        public string Reference { get; set; }
    }
}
