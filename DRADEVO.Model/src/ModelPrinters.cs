/*
 * Checks whether a printer can print by mapping its print queue's status flags to a
 * PrinterErrorType.
 */
using DRADEVO.Base.Dispositivos;
using System.Printing;

namespace DRADEVO.Model
{
    public class ModelPrinters
    {
        public PrinterErrorType TestPrinter(string printerName)
        {
            Impresora impresora = null;
            if (!string.IsNullOrEmpty(printerName))
            {
                impresora = ServidorImpresion.GetImpresoraLocal(printerName);
            }

            // An empty or null name skips the lookup and reports NotFound, the same as a name with
            // no local printer.
            if (impresora == null)
                return PrinterErrorType.NotFound;

            // Queue state is checked before paper state, so a paused printer that is also out of
            // paper reports OffLine.
            if (impresora.PrintQueue.IsOffline || impresora.PrintQueue.IsNotAvailable || impresora.PrintQueue.IsInError || impresora.PrintQueue.IsPaused)
                return PrinterErrorType.OffLine;

            if (impresora.PrintQueue.IsOutOfPaper || impresora.PrintQueue.IsPaperJammed || impresora.PrintQueue.HasPaperProblem)
                return PrinterErrorType.OutOfPaper;

            return PrinterErrorType.None;
        }

        public PrinterErrorType TestDefaultPrinter()
        {
            return TestPrinter(ServidorImpresion.GetImpresoraPorDefecto().NombreEnWindows);
        }
    }
}
