using System;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    /// <summary>
    /// Sends a card payment for one payment line; the result arrives through OnTransactionFinished.
    /// </summary>
    public interface IModelCobroElectronico
    {
        event EventHandler<TransactionResultEventArgs> OnTransactionFinished;
        void SendTransaction(MedioPagoDocumento medioPagoDocumento, CreditCardInfo cardInfo);
    }
}
