/*
 * Sends card sales and their voids to the Tef device and reports each outcome through
 * OnTransactionFinished. Both methods build a TransactionRequest from the payment line, call the
 * device only when Tef is not running in background, and then raise the event with the request,
 * the result and the payment line. When the device call is skipped, the event still fires, with a
 * null Result.
 */
using System;
using System.Windows;
using DRADEVO.Base;
using static DRADEVO.Base.Dispositivos.ExternalDevices;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class ModelCobroElectronico
        : IModelCobroElectronico
    {
        public event EventHandler<TransactionResultEventArgs> OnTransactionFinished;

        public void SendTransaction(MedioPagoDocumento medioPagoDocumento, CreditCardInfo cardInfo)
        {
            TransactionResult transactionResult = null;
            var transactionRequest = new TransactionRequest();
            // Card data is optional; without it the request carries no card number or expiry.
            if (cardInfo != null)
            {
                transactionRequest.CardNumber = cardInfo.CreditCardNumber;
                transactionRequest.ExpirationMonth = cardInfo.ExpirationMonth;
                transactionRequest.ExpirationYear = cardInfo.ExpirationYear;
            }
            // Documento must be set on the payment line, since its id is read here without a
            // check.
            transactionRequest.IdDocumento = medioPagoDocumento.Documento.IdDocumento.ToString();
            transactionRequest.Import = medioPagoDocumento.Importe;

            if (!Tef.IsInBackground)
                transactionResult = Tef.SendSale(transactionRequest);

            if (OnTransactionFinished != null)
                OnTransactionFinished(this, new TransactionResultEventArgs() { Request = transactionRequest, Result = transactionResult, MedioPagoDocumento = medioPagoDocumento });
        }

        public void SendVoidTransaction(MedioPagoDocumento medioPagoDocumento)
        {
            TransactionResult transactionResult = null;
            var transactionRequest = new TransactionRequest();
            transactionRequest.Import = medioPagoDocumento.Importe;
            // A void names the original sale by its stored electronic transaction id and reference
            // text.
            transactionRequest.TransactionId = medioPagoDocumento.IdTransaccionElectronica;
            transactionRequest.Reference = medioPagoDocumento.Informacion;
            transactionRequest.IdDocumento = medioPagoDocumento.Documento.IdDocumento.ToString();
            if (!Tef.IsInBackground)
                transactionResult = Tef.VoidSale(transactionRequest);

            if (OnTransactionFinished != null)
                OnTransactionFinished(this, new TransactionResultEventArgs() { Request = transactionRequest, Result = transactionResult, MedioPagoDocumento = medioPagoDocumento });
        }
    }

    /// <summary>
    /// Bundles what was sent, what came back (possibly null) and the payment line it applies to.
    /// </summary>
    public class TransactionResultEventArgs : EventArgs
    {
        public TransactionRequest Request { get; set; }
        public TransactionResult Result { get; set; }
        public MedioPagoDocumento MedioPagoDocumento { get; set; }
    }
}
