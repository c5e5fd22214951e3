using BarcodeLib;

namespace BarcodeLib.Symbologies
{
    /// <summary>
    /// Encodes nothing: the pattern is empty, and RawData and Errors come from BarcodeCommon.
    /// </summary>
    class Blank : BarcodeCommon, IBarcode
    {
        public string Encoded_Value
        {
            get { return ""; }
        }
    }
}
