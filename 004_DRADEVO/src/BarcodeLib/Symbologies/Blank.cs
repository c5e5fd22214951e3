using BarcodeLib;

namespace BarcodeLib.Symbologies
{
    /// <summary>
    /// Declares no members; the IBarcode members come from BarcodeCommon.
    /// </summary>
    class Blank : BarcodeCommon, IBarcode
    {
    }
}
