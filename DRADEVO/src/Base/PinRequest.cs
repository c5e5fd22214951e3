/*
 * Read-only request for a PIN entry, holding a terminal model, card number and amount. All three
 * are set once by the constructor.
 */
namespace DRADEVO.Base
{
    public class PinRequest
    {
        private string FModeloTef;
        private string FCardNumber;
        /// <summary>
        /// Kept as decimal, so the amount is not subject to binary floating-point rounding.
        /// </summary>
        private decimal FAmount;

        public PinRequest(string modeloTef, string cardNumber, decimal amount)
        {
            FModeloTef = modeloTef;
            FCardNumber = cardNumber;
            FAmount = amount;
        }

        public string CardNumber
        {
            get { return FCardNumber; }
        }

        public decimal Amount
        {
            get { return FAmount; }
        }

        public string ModeloTef
        {
            get { return FModeloTef; }
        }
    }
}
