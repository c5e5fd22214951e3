using System.Collections.Generic;

namespace BarcodeLib
{
    /// <summary>
    /// Barcode Interface
    /// </summary>
    internal interface IBarcode
    {                
        /// <summary>
        /// Encoded value of the barcode
        /// </summary>
        /// <remarks>
        /// Returns a value uniquely encoded according to the type of barcode image
        /// chosen.
        /// </remarks>
        string Encoded_Value
        {
            get;
        }

        /// <summary>
        /// The raw data of the barcode
        /// </summary>
        /// <remarks>
        /// Returns the primarily numerical form of the encoded barcode.
        /// </remarks>
        string RawData
        {
            get;
        }

        /// <summary>
        /// The list the implementation fills with error messages; the contract does not say when.
        /// </summary>
        List<string> Errors
        {
            get;
        }
    }
}
