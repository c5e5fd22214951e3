// Stand-in for the scale's device library (EPELSA): the store of the sales the scale registers.
// The stand-in keeps them in memory for as long as the program runs.
using System.Collections.Generic;

namespace EPELSA
{
    public class TransactionService
    {
        private static readonly object bloqueo = new object();
        private static readonly List<Transaction> transacciones = new List<Transaction>();

        /// <summary>
        /// The store in memory is always there.
        /// </summary>
        public bool TestConnection()
        {
            return true;
        }

        /// <summary>
        /// Gives the transaction the next IdTransaction and keeps it.
        /// </summary>
        public bool InsertTransaction(Transaction transaction)
        {
            lock (bloqueo)
            {
                transaction.IdTransaction = transacciones.Count + 1;
                transacciones.Add(transaction);
            }
            return true;
        }
    }
}
