using System;
using System.Text.RegularExpressions;

namespace DRADEVO.Base
{
    /// <summary>
    /// Con los datos de la cuenta y el tarjetero, informa del tipo de tarjeta y valida el número de la tarjeta con el algoritmo de Luhn
    /// </summary>
    public static class CreditCard
    {
        public static readonly Char StartSentinelTrak1 = '%';
        public static readonly Char StartSentinelTrak2 = ';';
        public static readonly Char EndSentinel = '?';
        public static readonly Char FormatCode = 'B';
        /// <summary>
        /// Disecciona la información del track en los elementos básicos de la tarjeta de crédito
        /// </summary>
        /// <param name="track"></param>
        /// <returns></returns>
        public static CreditCardInfo GetCardInfo(string track)
        {
            // The type is worked out only when parsing succeeded; invalid reads keep Unknown.
            var info = ParseTrack(track);
            if (info.IsValid)
                info.CreditCardType = GetCardTypeFromNumber(info.CreditCardNumber);
            return info;
        }

        /// <summary>
        /// Disecciona la información del track en los elementos básicos de la tarjeta de crédito
        /// </summary>
        /// <param name="track"></param>
        /// <returns></returns>
        static CreditCardInfo ParseTrack(string track)
        {
            // Keeps the raw input, because the Track fields store the unformatted text, not the
            // rewritten one.
            var inicio = track;
            CreditCardInfo info = new CreditCardInfo();
            try
            {
                // Runs first so accented characters are rewritten into "^" before the separators
                // are detected.
                track = FormatTrack(track);
                // "^" marks track 1 data and "=" marks track 2; a swipe carrying both matches
                // both.
                var isTrack1 = track.Contains("^");
                var isTrack2 = track.Contains("=");

                if (isTrack1)
                {
                    // Descarto el modo de operación
                    var charInicio = track[0];
                    if (charInicio.Equals(StartSentinelTrak1)) track = track.Remove(0, 1);

                    // Extraigo la información de la tarjeta de crédito
                    var datos = track.Split(new Char[] { '^' });
                    if (datos.Length == 3)
                    {
                        // Drops the first character of the first field, the format code.
                        info.CreditCardNumber = datos[0].Substring(1, datos[0].Length - 1);
                        info.CreditCardOwner = datos[1].Trim();
                        // Expiry is YYMM: "2512..." gives year "25" and month "12"; shorter data
                        // leaves expiry null and the read is still valid.
                        if (datos[2].Length >= 4)
                        {
                            info.ExpirationYear = datos[2].Substring(0, 2);
                            info.ExpirationMonth = datos[2].Substring(2, 2);
                        }
                        info.IsValid = true;
                    }
                    else if (datos.Length == 2 || datos.Length == 1)
                    {
                        info.CreditCardNumber = datos[0].Substring(1, datos[0].Length - 1);
                        info.IsValid = true;
                    }
                    else
                    {
                        info.IsValid = false;
                    }
                }
                else if (isTrack2)
                {
                    // Descarto el modo de operación
                    if (track[0].Equals(StartSentinelTrak2)) track = track.Remove(0, 1);

                    // Extraigo la información de la tarjeta de crédito
                    var datos = track.Split(new Char[] { '=' });
                    if (datos.Length == 2)
                    {
                        // On track 2 there is no format code, so the whole first field is the
                        // number.
                        info.CreditCardNumber = datos[0];
                        if (datos[1].Length >= 4)
                        {
                            info.ExpirationYear = datos[1].Substring(0, 2);
                            info.ExpirationMonth = datos[1].Substring(2, 2);
                        }
                        info.IsValid = true;
                    }
                    else
                    {
                        info.IsValid = false;
                    }
                }
                else info.IsValid = false;
                if (info.IsValid)
                {
                    // Only track 2 seen: the whole raw input is stored as Track2; only track 1
                    // seen: stored as Track1.
                    if (!isTrack1)
                        info.Track2 = inicio;
                    else if (!isTrack2)
                        info.Track1 = inicio;
                    else if (isTrack1)
                    {
                        if (isTrack2)
                        {
                            // Both tracks seen: the raw input is split on "?" end sentinels, in
                            // the order Track1, Track2, Track3.
                            var datos = inicio.Split(new Char[] { '?' });

                            if (datos.Length > 0)
                                info.Track1 = datos[0];
                            if (datos.Length > 1)
                                info.Track2 = datos[1];
                            if (datos.Length > 2)
                                info.Track3 = datos[2];
                        }
                    }
                }
                return info;
            }
            catch
            {
                info.IsValid = false;
                return info;
            }
        }

        /// <summary>
        /// Replaces each accented vowel with "^" plus the plain vowel, so "â" becomes "^a"; a null
        /// track throws.
        /// </summary>
        public static string FormatTrack(string track)
        {
            if (track.Contains("â")) track = track.Replace("â", "^a");
            if (track.Contains("Â")) track = track.Replace("Â", "^A");
            if (track.Contains("ê")) track = track.Replace("ê", "^e");
            if (track.Contains("Ê")) track = track.Replace("Ê", "^E");
            if (track.Contains("î")) track = track.Replace("î", "^i");
            if (track.Contains("Î")) track = track.Replace("Î", "^I");
            if (track.Contains("ô")) track = track.Replace("ô", "^o");
            if (track.Contains("Ô")) track = track.Replace("Ô", "^O");
            if (track.Contains("û")) track = track.Replace("û", "^u");
            if (track.Contains("Û")) track = track.Replace("Û", "^U");
            return track;
        }

        /// <summary>
        /// Dado el número de tarjeta retorna el tipo de tarjeta
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <returns></returns>
        public static CreditCardType GetCardTypeFromNumber(string cardNumber)
        {
            // Brand from the leading digits; the separator matched after the first group (space,
            // hyphen or none) must be the same all the way. Visa, MasterCard and Discover need 16
            // digits in 4-4-4-4, Amex 15 in 4-6-5, Diners 14 in 4-6-4.
            string pattern = @"^(?:(?<Visa>4\d{3})|(?<MasterCard>5[1-5]\d{2})|(?<Discover>6011)|(?<DinersClub>(?:3[68]\d{2})|(?:30[0-5]\d))|(?<Amex>3[47]\d{2}))([ -]?)(?(DinersClub)(?:\d{6}\1\d{4})|(?(Amex)(?:\d{6}\1\d{5})|(?:\d{4}\1\d{4}\1\d{4})))$";
            try
            {
                Regex ccRegex = new Regex(pattern);
                GroupCollection groups = ccRegex.Match(cardNumber).Groups;
                // Checks each named group in turn; with no match every group fails and Unknown is
                // returned.
                if (groups[CreditCardType.Amex.ToString()].Success)
                    return CreditCardType.Amex;
                if (groups[CreditCardType.MasterCard.ToString()].Success)
                    return CreditCardType.MasterCard;
                if (groups[CreditCardType.Visa.ToString()].Success)
                    return CreditCardType.Visa;
                if (groups[CreditCardType.Discover.ToString()].Success)
                    return CreditCardType.Discover;
                if (groups[CreditCardType.DinersClub.ToString()].Success)
                    return CreditCardType.DinersClub;
                return CreditCardType.Unknown;
            }
            catch
            {
                return CreditCardType.Unknown;
            }
        }

        /// <summary>
        /// Valida el número de tarjeta con la tipología de la tarjeta
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <param name="cardType"></param>
        /// <returns></returns>
        public static bool IsValidNumber(string cardNumber, CreditCardType cardType)
        {
            if (cardType == CreditCardType.Unknown)
                return false;

            // Same pattern as GetCardTypeFromNumber; the number is valid only if the group for the
            // given type matched.
            string pattern = @"^(?:(?<Visa>4\d{3})|(?<MasterCard>5[1-5]\d{2})|(?<Discover>6011)|(?<DinersClub>(?:3[68]\d{2})|(?:30[0-5]\d))|(?<Amex>3[47]\d{2}))([ -]?)(?(DinersClub)(?:\d{6}\1\d{4})|(?(Amex)(?:\d{6}\1\d{5})|(?:\d{4}\1\d{4}\1\d{4})))$";
            Regex ccRegex = new Regex(pattern);
            if (ccRegex.Match(cardNumber).Groups[cardType.ToString()].Success)
                return true;
            return false;
        }

        /// <summary>
        /// Algoritmo básico para validar un número de tarjeta de crédito
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <returns></returns>
        public static bool PassesLuhnTest(String cardNumber)
        {
            // Aplica el algoritmo de Luhn
            cardNumber = cardNumber.Replace(" ", "");
            int[] digits = new int[cardNumber.Length];
            for (int len = 0; len < cardNumber.Length; len++)
            {
                digits[len] = int.Parse(cardNumber.Substring(len, 1));
            }
            int sum = 0;
            bool alt = false;
            // From the rightmost digit, every second digit is doubled and 9 is taken off when the
            // result is over 9: 8 gives 16, then 7.
            for (int i = digits.Length - 1; i >= 0; i--)
            {
                int curDigit = digits[i];
                if (alt)
                {
                    curDigit *= 2;
                    if (curDigit > 9)
                    {
                        curDigit -= 9;
                    }
                }
                sum += curDigit;
                alt = !alt;
            }
            // Si la suma es múltiplo de 10 el resultado es true, sino false
            return sum % 10 == 0;
        }

        /// <summary>
        /// Dada una cadena extrae la tipología de la tarjeta.
        /// Si no encuentra el tipo retorna Unknown
        /// </summary>
        /// <param name="tipoTarjeta"></param>
        /// <returns></returns>
        public static CreditCardType GetCardTypeFromString(string tipoTarjeta)
        {
            // Exact, case-sensitive match on the enum name; "visa" gives Unknown.
            foreach (CreditCardType tipo in Enum.GetValues(typeof(CreditCardType)))
            {
                if (tipo.ToString() == tipoTarjeta)
                    return tipo;
            }
            return CreditCardType.Unknown;
        }
    }
}
