// Stand-in: the terminal of the card payment network (TEF) that the es-ES installation uses. The
// terminal and its driver cannot be had here; this class keeps the settings that the screens and
// TefXmlSerializer read and write, and refuses every operation, since no terminal answers.
namespace DRADEVO.Base
{
    /// <summary>
    /// Terminal de cobro electrónico de la red de pagos. Se guarda con TefXmlSerializer.
    /// </summary>
    public class TefServired : ITef, ITefComprobanteCobro
    {
        public TefServired()
        {
            Name = "Servired";
        }

        public string Name { get; set; }

        public EnumReadingCardMode ReadingCardMode { get; set; }

        public bool IsInBackground { get; set; }

        public bool IsClosingBatchByZ { get; set; }

        public string NumeroComercio { get; set; }

        public string NumeroTerminal { get; set; }

        public string ClaveFirma { get; set; }

        public TransactionResult SendSale(TransactionRequest request)
        {
            return SinTerminal();
        }

        public TransactionResult VoidSale(TransactionRequest request)
        {
            return SinTerminal();
        }

        public IInformeComprobanteCobro GetComprobanteCobro(TransactionRequest request, TransactionResult result, Entities.Empresa empresa, Entities.Moneda moneda)
        {
            return new InformeComprobanteCobroLaCaixa(this, empresa, moneda) { Request = request, Result = result };
        }

        public IInformeComprobanteCobro GetComprobanteDevolucion(TransactionRequest request, TransactionResult result, Entities.Empresa empresa, Entities.Moneda moneda)
        {
            return new InformeComprobanteDevolucion(this, empresa, moneda) { Request = request, Result = result };
        }

        private TransactionResult SinTerminal()
        {
            return new TransactionResult() { IsCaptured = false, Message = DRADEVO.Recursos.Strings.Get("sNoHayTefConfigurado") };
        }
    }
}
