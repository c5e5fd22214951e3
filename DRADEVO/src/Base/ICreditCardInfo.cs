/*
 * Read-only view of a card that was read: number, owner, brand, expiry year and month as strings,
 * and raw tracks.
 */
namespace DRADEVO.Base
{
    public interface ICreditCardInfo
    {
        string CreditCardNumber { get; }
        string CreditCardOwner { get; }
        CreditCardType CreditCardType { get; }
        string ExpirationYear { get; }
        string ExpirationMonth { get; }
        string Track1 { get; }
        string Track2 { get; }
    }
}
