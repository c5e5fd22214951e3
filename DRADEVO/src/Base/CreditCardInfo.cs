/*
 * Holds the parts of a card read from a stripe track: number, owner, expiry year and month, the
 * raw track texts and a validity flag. Only the number and the two expiry setters call
 * SendPropertyChanged. Owner, type, tracks and the flag are plain storage, so bindings to them are
 * not told when they change.
 */
namespace DRADEVO.Base
{
    public class CreditCardInfo : NotifyPropertyClass, ICreditCardInfo
    {
        string FCreditCardNumber;
        string FCreditCardOwner;
        /// <summary>
        /// Starts as Unknown until a caller assigns a detected type, as GetCardInfo does only for
        /// valid tracks.
        /// </summary>
        CreditCardType FCreditCardType = CreditCardType.Unknown;
        string FExpirationYear;
        string FExpirationMonth;
        string FTrack1;
        string FTrack2;
        string FTrack3;
        /// <summary>
        /// False by default; ParseTrack sets it true only when the track split into an accepted
        /// number of parts.
        /// </summary>
        bool FIsValid;

        public string CreditCardNumber
        {
            get { return FCreditCardNumber; }
            set { FCreditCardNumber = value; SendPropertyChanged("CreditCardNumber"); }
        }

        public string CreditCardOwner
        {
            get { return FCreditCardOwner; }
            set { FCreditCardOwner = value; }
        }

        public CreditCardType CreditCardType
        {
            get { return FCreditCardType; }
            set { FCreditCardType = value; }
        }

        public string ExpirationYear
        {
            get { return FExpirationYear; }
            set { FExpirationYear =  value; SendPropertyChanged("ExpirationYear"); }
        }

        public string ExpirationMonth
        {
            get { return FExpirationMonth; }
            set { FExpirationMonth = value; SendPropertyChanged("ExpirationMonth"); }
        }

        public string Track1
        {
            get { return FTrack1; }
            set { FTrack1 = value; }
        }

        public string Track2
        {
            get { return FTrack2; }
            set { FTrack2 = value; }
        }

        public string Track3
        {
            get { return FTrack3; }
            set { FTrack3 = value; }
        }

        public bool IsValid
        {
            get { return FIsValid; }
            set { FIsValid = value;}
        }
    }
}
