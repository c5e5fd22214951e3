/*
 * Holds two fixed RSA key strings for use only inside this assembly; each property read returns
 * the same literal.
 */
namespace DRADEVO.Utils
{
    class KeyLicencia
    {
        #region Propiedades

        public string PrivateKey
        {
            get
            {
                var result = "PRIVATE_KEY_PLACEHOLDER";
                return result;
            }
        }

        public string PublicKey
        {
            get
            {
                // XML RSAKeyValue form with Base64 modulus and exponent, as read by
                // RSA.FromXmlString.
                var result ="<RSAKeyValue><Modulus>4U4P83gjVyczRldoPxo+VNLM1922QxDzy5vsTH6UwjpSsj/zNblEAzn3Xj7wRlH0yjjvNCd1e9rPAsGNJqkF1Xwk2E7BH7ZXxQjMdiyL15FJoEoWQ8Tye/J2QDMTq57/+hIBgO9jm60al2nNiN2Zx71y+xjoLbIUnXfIDIBqBcc=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
                return result;
            }
        }

        #endregion

        #region Constructores

        public KeyLicencia()
        {
        }

        #endregion
    }
} 
