// The front class of the BarcodeLib copy that ships inside this assembly, of which only the
// interface, the common base and the Blank symbology came with the code. Written from its callers
// (BarcodeControl, the label data service); the bar patterns come from the ZXing.Net writers.
using System;
using System.Collections.Generic;
using BarcodeLib.Symbologies;

namespace BarcodeLib
{
    /// <summary>
    /// Codifica un valor como patrón de módulos ('1' barra, '0' espacio) y calcula el dígito de
    /// control de los códigos EAN-13 e ITF-14.
    /// </summary>
    public class Barcode
    {
        private List<string> errors = new List<string>();

        /// <summary>
        /// Errores de la última codificación; vacía si fue correcta.
        /// </summary>
        public List<string> Errors
        {
            get { return errors; }
        }

        public string Encode(BarcodeType type, string rawData)
        {
            IBarcode simbologia = GetSimbologia(type, rawData);
            string encoded = simbologia.Encoded_Value;
            errors = simbologia.Errors;
            return encoded;
        }

        /// <summary>
        /// Dígito de control GS1 (módulo 10, pesos 3 y 1 desde la derecha) que completa un EAN-13
        /// de 12 cifras o un ITF-14 de 13. Los demás tipos, o un valor no numérico, no llevan
        /// dígito: devuelve "".
        /// </summary>
        public string GetChecksumDigit(BarcodeType type, string rawData)
        {
            if (type != BarcodeType.EAN13 && type != BarcodeType.ITF14)
                return "";
            if (string.IsNullOrEmpty(rawData))
                return "";
            int suma = 0;
            for (int i = 0; i < rawData.Length; i++)
            {
                char c = rawData[rawData.Length - 1 - i];
                if (c < '0' || c > '9')
                    return "";
                suma += (c - '0') * (i % 2 == 0 ? 3 : 1);
            }
            return ((10 - (suma % 10)) % 10).ToString();
        }

        private IBarcode GetSimbologia(BarcodeType type, string rawData)
        {
            switch (type)
            {
                case BarcodeType.EAN13:
                    return new EAN13(rawData);
                case BarcodeType.CODE128:
                    return new Code128(rawData);
                case BarcodeType.ITF14:
                    return new ITF14(rawData, GetChecksumDigit(BarcodeType.ITF14, rawData));
                default:
                    return new Blank();
            }
        }
    }
}
