/*
 * Tests a printer by name and reports the outcome as a PrinterErrorType, where None means no
 * error.
 */
using System.Printing;

namespace DRADEVO.Model
{
    public interface IModelPrinters
    {
        PrinterErrorType TestPrinter(string printerName);
    }

    public enum PrinterErrorType
    {
        None,
        NotFound,
        OffLine,
        OutOfPaper
    }
}
