using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Text;

namespace BarcodeLib
{
    /// <summary>
    /// This base class provides properties and methods common to all barcode standards.
    /// </summary>
    internal abstract class BarcodeCommon
    {
        #region Variables
        /// <summary>
        /// This is the data that is actually endcoded in the barcode image.
        /// </summary>
        protected string Raw_Data = string.Empty;
        /// <summary>
        /// A list of errors that were generated during the last encoding process.
        /// </summary>
        protected List<string> _Errors = new List<string>();
        #endregion

        #region Properties
        /// <summary>
        /// This is the data that is actually endcoded in the barcode image.
        /// </summary>
        public string RawData { get { return this.Raw_Data; } }
        /// <summary>
        /// A list of errors that were generated during the last encoding process.
        /// </summary>
        public List<string> Errors { get { return this._Errors; } }
        #endregion

        #region Methods
        #region Error Handling
        /// <summary>
        /// Adds an error message to the Errors collection.
        /// </summary>
        /// <param name="ErrorMessage"></param>
        public void Error(string ErrorMessage)
        {
            // Errors accumulate, and nothing in this class clears them.
            _Errors.Add(ErrorMessage);
        }
        #endregion

        #region Encoding Methods
        /// <summary>
        /// Checks if the input is numeric.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public bool IsNumeric(string input)
        {
            //try using a fast method first in case we are dealing with a number that will fit into an int.
            int check;
            // int.TryParse accepts a sign and surrounding whitespace, so "-5" and " 12" count as
            // numeric. Longer inputs fall to the per-character check, which accepts only digits.
            // char.IsDigit also accepts non-ASCII decimal digits. An empty string passes the loop
            // and gives true. Null throws inside the loop and is caught, giving false.
            try
            {
                check = 0;
                if (int.TryParse(input, out check))
                    return true;

                //try the slower method now.
                foreach (char c in input)
                {
                    if (char.IsDigit(c) == false)
                        return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion
        #endregion
    }
}
