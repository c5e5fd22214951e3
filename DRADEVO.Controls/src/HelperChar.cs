using System;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Lookup tables that map a base character to a combined or shifted form for text entry. The
    /// accent methods return null when no combination exists. The Japanese, Greek-tonos and Thai
    /// methods instead return the input unchanged, so callers must handle both kinds of result.
    /// </summary>
    public static class HelperChar
    {
        /// <summary>
        /// Only the five basic Latin vowels count. Accented vowels and 'y' return false even though
        /// several accent methods accept 'y'.
        /// </summary>
        public static bool IsVocal(char caracter)
        {
            // Char.ToLower uses the current culture, so under a Turkish culture 'I' lowers to
            // dotless 'ı' and is not reported as a vowel.
            switch (Char.ToLower(caracter))
            {
                case 'a':
                case 'e':
                case 'i':
                case 'o':
                case 'u':
                    return true;
                default:
                    return false;
            }
        }

        #region Diéresis
        /// <summary>
        /// Obtiene el caracter de una vocal de la actual con diéresis
        /// </summary>
        /// <param name="caracter">Caracter del cual se obtendrá la vocal con diéresis</param>
        /// <returns>Caracter de la vocal con diéresis, en caso de ser alguna vocal en específico</returns>
        public static char? GetLetraConDieresis(char caracter)
        {
            // The match is on the exact character and case-sensitive. Any character not listed,
            // including one that already carries an accent, gives null.
            switch (caracter)
            {
                // Minúsculas
                case 'a':
                    return (char)(int)'ä';
                case 'e':
                    return (char)(int)'ë';
                case 'i':
                    return (char)(int)'ï';
                case 'o':
                    return (char)(int)'ö';
                case 'u':
                    return (char)(int)'ü';
                case 'y':
                    return (char)(int)'ÿ';

                // Mayúsculas
                case 'A':
                    return (char)(int)'Ä';
                case 'E':
                    return (char)(int)'Ë';
                case 'I':
                    return (char)(int)'Ï';
                case 'O':
                    return (char)(int)'Ö';
                case 'U':
                    return (char)(int)'Ü';
                case 'Y':
                    // This returns the uppercase form of ÿ as computed by Char.ToUpper under the
                    // current culture, not a fixed literal as the other cases do.
                    return Char.ToUpper('ÿ');
                // ----

                case 'ι': 
                    return ConvertFromUtf32(970);
                case 'Υ': 
                    return ConvertFromUtf32(939);
                case 'υ': 
                    return ConvertFromUtf32(971);
                case 'Ι': 
                    return ConvertFromUtf32(938);

                default:
                    return null;
            }
        }
        /// <summary>
        /// Obtiene el caracter de una vocal de la actual con acento a la derecha
        /// </summary>
        /// <param name="caracter">Caracter del cual se obtendrá la vocal con acento a la derecha</param>
        /// <returns>Caracter de la vocal con acento a la derecha, en caso de ser alguna vocal en específico</returns>
        public static char? GetLetraConAcentoDcha(char caracter)
        {
            // Latin and Greek keys share one switch. The Greek cases are matched as Greek code
            // points, so they cannot clash with the Latin letters that look the same.
            switch (caracter)
            {
                // Minúsculas
                case 'a':
                    return (char)(int)'á';
                case 'e':
                    return (char)(int)'é';
                case 'i':
                    return (char)(int)'í';
                case 'o':
                    return (char)(int)'ó';
                case 'u':
                    return (char)(int)'ú';
                case 'y':
                    return (char)(int)'ý';

                // Mayúsculas
                case 'A':
                    return (char)(int)'Á';
                case 'E':
                    return (char)(int)'É';
                case 'I':
                    return (char)(int)'Í';
                case 'O':
                    return (char)(int)'Ó';
                case 'U':
                    return (char)(int)'Ú';
                case 'Y':
                    return (char)(int)'Ý';
                // ----

                // Griego
                case 'α':
                    return ConvertFromUtf32(940);
                case 'Α':
                    return ConvertFromUtf32(902);
                case 'ε':
                    return ConvertFromUtf32(941);
                case 'Ε':
                    return ConvertFromUtf32(904);
                case 'η':
                    return ConvertFromUtf32(942);
                case 'Η':
                    return ConvertFromUtf32(905);
                case 'ι':
                    return ConvertFromUtf32(943);
                case 'Ι':
                    return ConvertFromUtf32(906);
                case 'ο':
                    return ConvertFromUtf32(972);
                case 'Ο':
                    return ConvertFromUtf32(908);
                case 'υ':
                    return ConvertFromUtf32(973);
                case 'Υ':
                    return ConvertFromUtf32(910);
                case 'ω':
                    return ConvertFromUtf32(974);
                case 'Ω':
                    return ConvertFromUtf32(911);
                
                default:
                    return null;
            }
        }
        #endregion

        #region Tilde
        /// <summary>
        /// Obtiene si el caracter actual es una vocal con la que se puede crear la tilde
        /// </summary>
        /// <param name="caracter">Caracter con el que se combinará la tilde</param>
        /// <returns>true si puede acceder a la combinación, false en caso contrario</returns>
        public static bool CanContentTilde(char caracter)
        {
            // This depends on the current culture, in the same way as IsVocal.
            switch (Char.ToLower(caracter))
            {
                case 'a':
                case 'n':
                case 'o':
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Obtiene el caracter de una vocal de la actual con acento a la izquierda
        /// </summary>
        /// <param name="caracter">Caracter del cual se obtendrá la vocal con acento a la izquierda</param>
        /// <returns>Caracter de la vocal con acento a la izquierda, en caso de ser alguna vocal en específico</returns>
        public static char? GetVocalConAcentoIzqda(char caracter)
        {
            // Besides the vowels, this also maps Z, N and R in both cases by code point.
            switch (caracter)
            {
                // Minúsculas
                case 'a':
                    return (char)(int)'à';
                case 'e':
                    return (char)(int)'è';
                case 'i':
                    return (char)(int)'ì';
                case 'o':
                    return (char)(int)'ò';
                case 'u':
                    return (char)(int)'ù';

                // Mayúsculas
                case 'A':
                    return (char)(int)'À';
                case 'E':
                    return (char)(int)'È';
                case 'I':
                    return (char)(int)'Ì';
                case 'O':
                    return (char)(int)'Ò';
                case 'U':
                    return (char)(int)'Ù';

                // These consonant cases return different characters from the vowel cases above, so
                // any change here must be checked against what callers expect for each key.
                case 'Z':
                    return ConvertFromUtf32(377);
                case 'z':
                    return ConvertFromUtf32(378);
                case 'N':
                    return ConvertFromUtf32(323);
                case 'n':
                    return ConvertFromUtf32(324);
                case 'R':
                    return ConvertFromUtf32(340);
                case 'r':
                    return ConvertFromUtf32(341);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Obtiene el caracter de una vocal de la actual con acento circumflex
        /// </summary>
        /// <param name="caracter">Caracter del cual se obtendrá la vocal con acento circumflex</param>
        /// <returns>Caracter de la vocal con acento circumflex, en caso de ser alguna vocal en específico</returns>
        public static char? GetVocalConCircumflexAccent(char caracter)
        {
            switch (caracter)
            {
                // Minúsculas
                case 'a':
                    return (char)(int)'â';
                case 'e':
                    return (char)(int)'ê';
                case 'i':
                    return (char)(int)'î';
                case 'o':
                    return (char)(int)'ô';
                case 'u':
                    return (char)(int)'û';

                // Mayúsculas
                case 'A':
                    return (char)(int)'Â';
                case 'E':
                    return (char)(int)'Ê';
                case 'I':
                    return (char)(int)'Î';
                case 'O':
                    return (char)(int)'Ô';
                case 'U':
                    return (char)(int)'Û';

                default:
                    return null;
            }
        }
        /// <summary>
        /// Convierte el carácter actual en el equivalente con acento
        /// </summary>
        /// <param name="caracter">Carácter que se convertirá</param>
        /// <returns>Carácter convertido, si no aplica tilde retornará null</returns>
        public static char? GetCaracterConTilde(char caracter)
        {
            // Some lowercase results are made by lowercasing the uppercase code point, so each
            // lowercase result depends on Char.ToLower under the current culture.
            switch (caracter)
            {
                case 'A':
                    return ConvertFromUtf32(195);
                case 'a':
                    // Example: 195 is 0xC3, and Char.ToLower turns it into its lowercase pair at
                    // 0xE3.
                    return Char.ToLower(ConvertFromUtf32(195));
                case 'O':
                    return ConvertFromUtf32(213);
                case 'o':
                    return Char.ToLower(ConvertFromUtf32(213));
                case 'U':
                    return ConvertFromUtf32(360);
                case 'u':
                    // Unlike 'a' and 'o', this already passes the lowercase code point 361, so
                    // ToLower does not change it.
                    return Char.ToLower(ConvertFromUtf32(361));
                case 'N':
                    return (char)(int)'Ñ';
                case 'n':
                    return (char)(int)'ñ';
                default:
                    return null;
            }
        }
        #endregion

        #region Acento Agudo
        /// <summary>
        /// Convierte el carácter actual en el equivalente si acepta acento agudo doble
        /// </summary>
        /// <param name="caracter">Carácter que se convertirá</param>
        /// <returns>Carácter convertido, si no aplica tildes dobles retornará null</returns>
        public static char? GetVocalConDoubleAcuteAccent(char caracter)
        {
            // Only O and U in either case have a form here. Every other input gives null.
            switch (caracter)
            {
                case 'O':
                    return ConvertFromUtf32(336);
                case 'o':
                    return ConvertFromUtf32(337);
                case 'U':
                    return ConvertFromUtf32(368);
                case 'u':
                    return ConvertFromUtf32(369);

                default:
                    return null;
            }   
        }

        /// <summary>
        /// Convierte el carácter actual en el equivalente con acento de cedilla
        /// </summary>
        /// <param name="caracter">Carácter que se convertirá</param>
        /// <returns>Carácter convertido, si no aplica acento de cedilla retornará null</returns>
        public static char? GetCaracterConCedilla(char caracter)
        {
            // Lowercase and uppercase are listed separately, and the code points are not found
            // from one another. Adding a letter means adding both cases.
            switch (caracter)
            {
                // Minúscula
                case 't':
                    return ConvertFromUtf32(355);
                case 's':
                    return ConvertFromUtf32(351);
                case 'c':
                    return ConvertFromUtf32(231);

                //  Mayúscula
                case 'T':
                    return ConvertFromUtf32(354);
                case 'S':
                    return ConvertFromUtf32(350);
                case 'C':
                    return ConvertFromUtf32(199);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Convierte el carácter actual en el equivalente con acento cerrado
        /// </summary>
        /// <param name="caracter">Carácter que se convertirá</param>
        /// <returns>Carácter convertido, si no aplica la combinación retornará null</returns>
        public static char? GetCaracterConOgonek(char caracter)
        {
            switch (caracter)
            {
                // Mayúscula
                case 'A':
                    return ConvertFromUtf32(260);
                case 'E':
                    return ConvertFromUtf32(280);
                case 'I':
                    return ConvertFromUtf32(302);
                case 'U':
                    return ConvertFromUtf32(370);

                // Minúscula
                case 'a':
                    return ConvertFromUtf32(261);
                case 'e':
                    return ConvertFromUtf32(281);
                case 'i':
                    return ConvertFromUtf32(303);
                case 'u':
                    return ConvertFromUtf32(371);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Convierte el carácter actual en el equivalente con breve
        /// </summary>
        /// <param name="caracter">Carácter que se convertirá</param>
        /// <returns>Carácter convertido, si no aplica la combinación retornará null</returns>
        public static char? GetCaracterConBreve(char caracter)
        {
            // All five basic vowels in both cases. Anything else gives null.
            switch (caracter)
            {
                // Mayúscula
                case 'A':
                    return ConvertFromUtf32(258);
                case 'E':
                    return ConvertFromUtf32(276);
                case 'I':
                    return ConvertFromUtf32(300);
                case 'O':
                    return ConvertFromUtf32(334);
                case 'U':
                    return ConvertFromUtf32(364);

                // Minúsculas
                case 'a':
                    return ConvertFromUtf32(259);
                case 'e':
                    return ConvertFromUtf32(277);
                case 'i':
                    return ConvertFromUtf32(301);
                case 'o':
                    return ConvertFromUtf32(335);
                case 'u':
                    return ConvertFromUtf32(365);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Convierte el carácter actual en el equivalente con caron
        /// </summary>
        /// <param name="caracter">Carácter que se convertirá</param>
        /// <returns>Carácter convertido, si no aplica la combinación retornará null</returns>
        public static char? GetCaracterConCaron(char caracter)
        {
            // Uppercase 'D' is mapped, but lowercase 'd' is not and gives null.
            switch (caracter)
            {
                // Mayúsculas
                case 'S':
                    return ConvertFromUtf32(352);
                case 'T':
                    return ConvertFromUtf32(356);
                case 'R':
                    return ConvertFromUtf32(344);
                case 'E':
                    return ConvertFromUtf32(282);
                case 'C':
                    return ConvertFromUtf32(268);
                case 'Z':
                    return ConvertFromUtf32(381);
                case 'D':
                    return ConvertFromUtf32(270);
                case 'N':
                    return ConvertFromUtf32(327);

                // Minúsculas
                case 'e':
                    return ConvertFromUtf32(283);
                case 'c':
                    return ConvertFromUtf32(269);
                case 's':
                    return ConvertFromUtf32(353);
                case 'r':
                    return ConvertFromUtf32(345);
                case 'n':
                    return ConvertFromUtf32(328);
                case 'z':
                    return ConvertFromUtf32(382);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Wraps char.ConvertFromUtf32 and char.Parse so that each table can name its result by
        /// code point. This only works for code points in the Basic Multilingual Plane. A code
        /// point above 0xFFFF becomes a two-char surrogate string, and char.Parse throws
        /// FormatException on it. An invalid code point makes ConvertFromUtf32 throw
        /// ArgumentOutOfRangeException. Every code point used in this class is below 0x10000.
        /// </summary>
        public static char ConvertFromUtf32(int codigo)
        {
            // Example: 378 is 0x17A, which gives one UTF-16 unit, so char.Parse gets a
            // one-character string and succeeds.
            char caracter = char.Parse(char.ConvertFromUtf32(codigo));
            return caracter;
        }
        #endregion

        #region Signos Japoneses
        /// <summary>
        /// Any character without a voiced form, including an already voiced one, comes back
        /// unchanged rather than null. So applying the mark twice has no further effect.
        /// </summary>
        public static char GetKatakanaVoicedSoundMark(char caracter)
        {
            switch (caracter)
            {
                case 'く': return ConvertFromUtf32(12368);//ぐ
                case 'か': return ConvertFromUtf32(12364);//が
                case 'き': return ConvertFromUtf32(12366);//ぎ
                case 'こ': return ConvertFromUtf32(12372);//ご
                case 'さ': return ConvertFromUtf32(12374);//ざ
                case 'し': return ConvertFromUtf32(12376);//じ
                case 'す': return ConvertFromUtf32(12378);//ず
                case 'せ': return ConvertFromUtf32(12380);//ぜ
                case 'そ': return ConvertFromUtf32(12382);//ぞ
                case 'た': return ConvertFromUtf32(12384);//だ
                case 'ち': return ConvertFromUtf32(12386);//ぢ
                case 'つ': return ConvertFromUtf32(12389);//づ
                case 'て': return ConvertFromUtf32(12391);//で
                case 'と': return ConvertFromUtf32(12393);//ど
                case 'は': return ConvertFromUtf32(12400);//ば
                case 'ひ': return ConvertFromUtf32(12403);//び
                case 'ふ': return ConvertFromUtf32(12406);//ぶ
                case 'へ': return ConvertFromUtf32(12409);//べ
                case 'ほ': return ConvertFromUtf32(12412);//ぼ

                default: return caracter;
            }
        }
        /// <summary>
        /// Only the five h-row characters and the iteration mark are mapped. Everything else is
        /// returned as given.
        /// </summary>
        public static char GetKatakanaSemiVoicedSoundMark(char caracter)
        {
            switch (caracter)
            {
                case 'は': return ConvertFromUtf32(12401);//ぱ
                case 'ひ': return ConvertFromUtf32(12404);//ぴ
                case 'ふ': return ConvertFromUtf32(12407);//ぷ
                case 'へ': return ConvertFromUtf32(12410);//ぺ
                case 'ほ': return ConvertFromUtf32(12413);//ぽ
                case 'ゝ': return ConvertFromUtf32(12446);//ゞ

                default: return caracter;
            }
        }

        /// <summary>
        /// Obtiene el caracter de esta vocal con Dialytika y tóno
        /// </summary>
        /// <param name="caracter">La vocal a concatenar la dialytiko y tóno</param>
        /// <returns>Vocal con Dialytika y tóno</returns>
        public static object GetDialyticaTonos(char caracter)
        {
            // Only lowercase iota and upsilon are mapped. Other input is returned unchanged.
            switch (caracter)
            {
                case 'ι':
                    return ConvertFromUtf32(912);
                case 'υ':
                    return ConvertFromUtf32(944);
                default:
                    return caracter;
            }
        }
        #endregion

        /// <summary>
        /// Comprueba si es un caracter o un tag
        /// </summary>
        /// <param name="caracter">Caracter a comprobar</param>
        /// <returns>False si es un tag, True si es un caracter</returns>
        public static bool IsLetter(string caracter)
        {
            bool esLetra = false;

            // A null or empty string gives false without calling Char.IsLetter, which would
            // otherwise throw on index 0.
            if (!String.IsNullOrEmpty(caracter))
            {
                esLetra = Char.IsLetter(caracter, 0);
            }

            return esLetra;
        }
        #region Caracteres coreanos

        /// <summary>
        /// The listed characters are mapped to other code points in each direction. Everything else
        /// falls through to char.ToUpper, which uses the current culture.
        /// </summary>
        public static char ToUpper(char c)
        {
            switch (c)
            {
                #region Alfabeto
                // Each case is the reverse of the matching case in ToLower. Change both together,
                // or a round trip through ToUpper and ToLower will no longer return the original
                // character.
                case 'ᄀ': return ConvertFromUtf32(4353);

                case 'ᄃ': return ConvertFromUtf32(4356);

                case 'ᄇ': return ConvertFromUtf32(4360);

                case 'ᄉ': return ConvertFromUtf32(4362);

                case 'ᄌ': return ConvertFromUtf32(4365);
                #endregion
                #region otras
                //Estas letras son la misma renderian lo mismo pero son diferentes caracteres
                case 'ς': return c;//ς
                #endregion
                #region Vocales
                case 'ᅢ': return ConvertFromUtf32(4452);
                case 'ᅦ': return ConvertFromUtf32(4456);
                #endregion
                default: return char.ToUpper(c);
            }
        }

        

        /// <summary>
        /// This mirrors ToUpper. Any character not listed goes to Char.ToLower under the current
        /// culture.
        /// </summary>
        public static char ToLower(char c)
        {
            switch (c)
            {
                #region Alfabeto
                case 'ᄁ': return ConvertFromUtf32(4352);//ᄀ

                case 'ᄄ': return ConvertFromUtf32(4355);//ᄃ

                case 'ᄈ': return ConvertFromUtf32(4359);//ᄇ

                case 'ᄊ': return ConvertFromUtf32(4361);//ᄉ

                case 'ᄍ': return ConvertFromUtf32(4364);//ᄌ
                #endregion
                #region otras
                //Estas letras son la misma renderian lo mismo pero son diferentes caracteres
                case 'ς': return c;//ς
                #endregion
                #region Vocales
                case 'ᅤ': return ConvertFromUtf32(4450);
                case 'ᅨ': return ConvertFromUtf32(4454);
                #endregion
                default: return Char.ToLower(c);
            }
        }
        #endregion
        #region TAILANDES
        /// <summary>
        /// Maps a shifted key to its unshifted key, pairing each character with the one on the same
        /// key. The pairs include ASCII punctuation and Thai digits, so this is not a Unicode case
        /// mapping. Characters not listed are returned unchanged.
        /// </summary>
        public static char ToLowerTailandia(char c)
        {
            switch (c)
            {
                #region Consonantes
                // The region headings in this switch do not always match the characters below
                // them. Go by the code point, not the heading.
                case '%': return ConvertFromUtf32(95);//'_';
                case '+': return ConvertFromUtf32(3653); //ๅ
                case '๑': return ConvertFromUtf32(47);//'/'	 
                case '๒': return ConvertFromUtf32(45);//'-'
                case '๓': return ConvertFromUtf32(3616);//ภ
                case '๔': return ConvertFromUtf32(3606);//ถ
                #endregion
                #region Vocales
                case 'ู': return ConvertFromUtf32(3640);//ุ
                case '฿': return ConvertFromUtf32(3638);//ึ
                #endregion
                #region Consonantes
                case '๕': return ConvertFromUtf32(3588);//ค
                case '๖': return ConvertFromUtf32(3605);//ต
                case '๗': return ConvertFromUtf32(3592);//จ
                case '๘': return ConvertFromUtf32(3586);//ข
                case '๙': return ConvertFromUtf32(3594);//ช
	            #endregion
                #region Vocales
                case '๐': return ConvertFromUtf32(3654);//ๆ
                #endregion
                #region Consonantes
                case '"': return ConvertFromUtf32(3652);//ไ
                case 'ฎ': return ConvertFromUtf32(3635);//ำ
                case 'ฑ': return ConvertFromUtf32(3614);//พ
                case 'ธ': return ConvertFromUtf32(3632);//ะ
                case 'ํ': return ConvertFromUtf32(3633);//ั
                case '๊': return ConvertFromUtf32(3637);//ี
                case 'ณ': return ConvertFromUtf32(3619);//ร
                case 'ฯ': return ConvertFromUtf32(3609);//น
                case 'ญ': return ConvertFromUtf32(3618);//ย
                case 'ฐ': return ConvertFromUtf32(3610);//บ
                case ',': return ConvertFromUtf32(3621);//ล
                case 'ฅ': return ConvertFromUtf32(3587);//ฃ
                case 'ฤ': return ConvertFromUtf32(3615);//ฟ
                case 'ฆ': return ConvertFromUtf32(3627);//ห
                case 'ฏ': return ConvertFromUtf32(3585);//ก
                #endregion
                #region Vocales
	            case 'โ': return ConvertFromUtf32(3604);//ด
                #endregion
                #region Tono
                case 'ฌ': return ConvertFromUtf32(3648);//เ
                case '็': return ConvertFromUtf32(3657);//้
                case '๋': return ConvertFromUtf32(3656);//่
                #endregion
                #region Consonantes
                case 'ษ': return ConvertFromUtf32(3634);//า
                case 'ศ': return ConvertFromUtf32(3626);//ส
                case 'ซ': return ConvertFromUtf32(3623);//ว
                #endregion
                #region Vocales
                case '.': return ConvertFromUtf32(3591);//ง
                case '(': return ConvertFromUtf32(3612);//ผ
                case ')': return ConvertFromUtf32(3611);//ป
                #endregion
                #region Consonantes
                case 'ฉ': return ConvertFromUtf32(3649);//แ
                case 'ฮ': return ConvertFromUtf32(3629);//อ
	            #endregion
                #region Vocales
                case 'ฺ': return ConvertFromUtf32(3636);//ิ
	            #endregion
                #region Consonantes
                case '์': return ConvertFromUtf32(3639);//ื
                #endregion
                #region Tonos
                case '?': return ConvertFromUtf32(3607);//ท
                #endregion
                #region Consonantes
                case 'ฒ': return ConvertFromUtf32(3617);//ม
                case 'ฬ': return ConvertFromUtf32(3651);//ใ
                case 'ฦ': return ConvertFromUtf32(3613);//ฝ
                #endregion
                
                // Unmapped characters, including the other ASCII characters, come back unchanged,
                // so this method never lowercases Latin text.
                default: return c;
            }
        }

        /// <summary>
        /// This is the inverse of ToLowerTailandia. Each case here should return the key of a
        /// matching case there, so the two stay symmetric.
        /// </summary>
        public static char ToUpperTailandia(char c)
        {
            switch (c)
            {
                #region Consonantes
                // Example: '_' (95) maps to '%' (37), and ToLowerTailandia maps '%' back to 95.
                case '_': return ConvertFromUtf32(37);//'%';
                case 'ๅ': return ConvertFromUtf32(43);//'+'	 
                // '/' and '-' map to Thai digits, so shifting them gives digits rather than
                // punctuation.
                case '/': return ConvertFromUtf32(3665); 
                case '-': return ConvertFromUtf32(3666); 
                case 'ภ': return ConvertFromUtf32(3667); 
                case 'ถ': return ConvertFromUtf32(3668); 
                #endregion
                #region Vocales
                case 'ุ': return ConvertFromUtf32(3641);//ู
                case 'ึ': return ConvertFromUtf32(3647);//฿
                #endregion
                #region Consonantes
                case 'ค': return ConvertFromUtf32(3669);//๕
                case 'ต': return ConvertFromUtf32(3670);//๖
                case 'จ': return ConvertFromUtf32(3671);//๗
                case 'ข': return ConvertFromUtf32(3672);//๘
                case 'ช': return ConvertFromUtf32(3673);//๙
	            #endregion

                #region Vocales
                case 'ๆ': return ConvertFromUtf32(3664);//๐
                case 'ไ': return ConvertFromUtf32(34);//"
                case 'ำ': return ConvertFromUtf32(3598);//ฎ
                case 'ะ': return ConvertFromUtf32(3608);//ธ
                case 'ั': return ConvertFromUtf32(3661);//ํ
                case 'ี': return ConvertFromUtf32(3658);//๊
	            #endregion
                #region Consonantes
                case 'พ': return ConvertFromUtf32(3601);//ฑ
	            #endregion

                #region Vocales
                case 'ิ': return ConvertFromUtf32(3642);//ฺ
                case 'ื': return ConvertFromUtf32(3660);//์
                #endregion
                #region Consonantes
                case 'ร': return ConvertFromUtf32(3603);//ณ
                case 'น': return ConvertFromUtf32(3631);//ฯ
                case 'ย': return ConvertFromUtf32(3597);//ญ
                case 'บ': return ConvertFromUtf32(3600);//ฐ
                case 'ล': return ConvertFromUtf32(44);//,
                case 'ฃ': return ConvertFromUtf32(3589);//ฅ
                case 'ฟ': return ConvertFromUtf32(3620);//ฤ
                case 'ห': return ConvertFromUtf32(3590);//ฆ
                case 'ก': return ConvertFromUtf32(3599);//ฏ
                case 'ด': return ConvertFromUtf32(3650);//โ
	            #endregion

                #region Vocales
                case 'เ': return ConvertFromUtf32(3596);//ฌ
	            #endregion

                #region Tonos
	            case '้': return ConvertFromUtf32(3655);//็
                case '่': return ConvertFromUtf32(3659);//๋
                #endregion

                #region Consonantes
                case 'า': return ConvertFromUtf32(3625);//ษ
                case 'ส': return ConvertFromUtf32(3624);//ศ
                case 'ว': return ConvertFromUtf32(3595);//ซ
                #endregion
                #region Vocales
                case 'ง': return ConvertFromUtf32(46);//.
                #endregion
                #region Consonantes
                case 'ผ': return ConvertFromUtf32(40);//(
                case 'ป': return ConvertFromUtf32(41);//)
	            #endregion
                #region Vocales
                case 'แ': return ConvertFromUtf32(3593);//ฉ
                #endregion
                #region Consonantes
                case 'อ': return ConvertFromUtf32(3630);//ฮ
	            #endregion
                #region Tonos
                case 'ท': return ConvertFromUtf32(63);//?
                #endregion
                #region Consonantes
                case 'ม': return ConvertFromUtf32(3602);//ฒ
                case 'ใ': return ConvertFromUtf32(3628);//ฬ
                case 'ฝ': return ConvertFromUtf32(3622);//ฦ
                #endregion
                // Any character without a pair, including Latin letters, is returned as is.
                default: return c;
            }
        }
        #endregion
    }
}
