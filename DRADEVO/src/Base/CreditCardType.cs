/*
 * Card brands with fixed numeric values, with Unknown for any other card.
 */
namespace DRADEVO.Base
{
    public enum CreditCardType
    {
        Visa = 0,
        MasterCard = 1,
        Discover = 2,
        Amex = 3,
        DinersClub = 4,
        JCB = 5,
        Unknown = 6
    }
}
