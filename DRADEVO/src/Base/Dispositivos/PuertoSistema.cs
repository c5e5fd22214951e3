/*
 * Drives a Windows print queue as a Puerto port. Each text, byte or single-character Escribir
 * overload ends in the byte[] overload, which spools the raw bytes as one job named nombreJob, or
 * NOMBRE_TRABAJOS_IMPRESION when no name is given. The FixedDocument and Visual overloads hand WPF
 * content to an XPS writer instead. The queue and Dispatcher fields are shared by all members, and
 * queue scans, job-status refreshes and OnError are run synchronously on that Dispatcher. A null
 * queue at construction leaves both fields unset: members that check for null return quietly,
 * while the rest need a queue.
 */
using System;
using System.Text;
using System.Printing;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Base.Dispositivos
{
    public class PuertoSistema : Puerto
    {
        /// <summary>
        /// Poll interval in milliseconds for CallBack_EstadoPrintJob; with its 10 s cutoff this
        /// gives roughly ten status checks per job.
        /// </summary>
        private const int PERIODO_ESTADO_IMPRESION = 1000;
        /// <summary>
        /// IsPrintTestInQueue treats both names as matches, and NOMBRE_TRABAJOS_IMPRESION is also
        /// the job name used by the overloads that take none.
        /// </summary>
        public const string NOMBRE_PRUEBA_IMPRESION = "ScalePos printer test";
        public const string NOMBRE_TRABAJOS_IMPRESION = "ScalePos_Document";

        private PrintQueue FPrintQueue;
        private System.Windows.Threading.Dispatcher FDispatcher;
        private byte[] bytesFinalDoc;

        /// <summary>
        /// The port name comes from the queue's port, and the port is marked open here, so Abrir
        /// and Cerrar only return true.
        /// </summary>
        public PuertoSistema(System.Printing.PrintQueue printQueue, System.Windows.Threading.Dispatcher dispatcher)
        {
            // A null queue returns before anything is assigned, leaving FPrintQueue, FDispatcher
            // and NombrePuerto unset and Estado as the base class left it.
            if (printQueue == null)
            {
                return;
            }
            FPrintQueue = printQueue;
            FDispatcher = dispatcher;
            NombrePuerto = printQueue.QueuePort.Name;
            this.Estado = enumEstadoPuerto.Abierto;
        }

        public override event ErrorDispositivoEventHandler OnError;

        public PrintQueue PrintQueue
        {
            get { return FPrintQueue; }
            set { FPrintQueue = value; }
        }

        public System.Windows.Threading.Dispatcher Dispatcher
        {
            get { return FDispatcher; }
            set { FDispatcher = value; }
        }

        public int NumeroTrabajosEnCola
        {
            // Reads the queue's job count directly, so it needs a non-null queue.
            get { return FPrintQueue.NumberOfJobs; }
        }

        public override bool Abrir(string NombrePuerto)
        {
            return true;
        }

        public override bool Cerrar()
        {
            return true;
        }

        public void ClearJobs()
        {
            if (FPrintQueue == null)
            {
                return;
            }
            // Cancels every job currently listed on the queue, whoever submitted it; with no queue
            // the method does nothing.
            PrintJobInfoCollection coll = FPrintQueue.GetPrintJobInfoCollection();
            foreach (PrintSystemJobInfo job in coll)
            {
                job.Cancel();
            }
        }

        public bool IsPrintTestInQueue
        {
            get
            {
                // Buscar en la cola de impresion si se trata de una prueba de impresion
                try
                {
                    if (FPrintQueue == null)
                    {
                        return false;
                    }
                    bool existe = false;
                    // Invoke blocks until the delegate has run on the Dispatcher thread, so existe
                    // holds the scan result when it is returned. A null Dispatcher or any queue
                    // error lands in the catch and yields false.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate()
                    {
                        PrintJobInfoCollection coll = FPrintQueue.GetPrintJobInfoCollection();
                        foreach (PrintSystemJobInfo job in coll)
                        {
                            // Exact, case-sensitive match against both constants; the first hit
                            // ends the scan.
                            if (job.Name == NOMBRE_PRUEBA_IMPRESION || job.Name == NOMBRE_TRABAJOS_IMPRESION)
                            {
                                existe = true;
                                break;
                            }
                        }
                    }));
                    return existe;
                }
                catch
                {
                    return false;
                }
            }
        }
        public override void Leer()
        {

        }

        public override void Escribir(string datos, bool autoCerrarPuerto)
        {
            Escribir(NOMBRE_TRABAJOS_IMPRESION, datos, autoCerrarPuerto);
        }

        public void Escribir(string nombreJob, string datos, bool autoCerrarPuerto)
        {
            byte[] bytes = new byte[datos.Length];
            // Encoding.ASCII gives one byte per character and maps anything outside 0–127 to '?',
            // so "Peñas" is spooled as the bytes of "Pe?as".
            bytes = Encoding.ASCII.GetBytes(datos);
            Escribir(nombreJob, bytes, autoCerrarPuerto);
        }

        public void Escribir(string nombreJob, string cadena, ConfiguracionImpresion configuracion)
        {
            // Clones the user ticket, applies quality, colour, paper size, orientation and copy
            // count from configuracion, and installs the clone only for this write; the saved
            // original is put back after the job has been spooled.
            PrintTicket printTicket = FPrintQueue.UserPrintTicket;
            PrintTicket newPrintTicket = printTicket.Clone();
            newPrintTicket.OutputQuality = configuracion.Calidad;
            newPrintTicket.OutputColor = configuracion.Color;
            newPrintTicket.PageMediaSize = configuracion.DimensionesPapel;
            newPrintTicket.PageOrientation = configuracion.Orientacion;
            newPrintTicket.CopyCount = configuracion.NumCopias;
            FPrintQueue.UserPrintTicket = newPrintTicket;
            // Unicode here is UTF-16 little-endian, two bytes per character, unlike the ASCII
            // overloads; for example "AB" becomes 41 00 42 00.
            byte[] plainTextBytes = System.Text.Encoding.Unicode.GetBytes(cadena);
            Escribir(nombreJob, plainTextBytes, true);
            FPrintQueue.UserPrintTicket = printTicket;
        }

        public override void Escribir(byte[] datos, bool autoCerrarPuerto)
        {
            Escribir(NOMBRE_TRABAJOS_IMPRESION, datos, autoCerrarPuerto);
        }

        public void Escribir(string nombreJob, byte[] datos, bool autoCerrarPuerto)
        {
            // Use Windows spooler APIs to open a stream.
            if (FPrintQueue == null)
            {
                return;
            }
            // The true argument asks the stream to commit the job's data when it is closed. Write,
            // Flush and Close below must run in that order on this single-job stream.
            PrintQueueStream printStream = new PrintQueueStream(FPrintQueue, nombreJob, true);

            // Append the Bytes into the stream.
            printStream.Write(datos, 0, datos.Length);

            // Flush will force the SPL file to submit on all cases.
            printStream.Flush();

            // Close will commit the data to the queue. It will also submit all remaining unsubmitted buffers.
            printStream.Close();
        }

        public override void Escribir(int caracterAscii, bool autoCerrarPuerto)
        {
            Escribir(NOMBRE_TRABAJOS_IMPRESION, caracterAscii, autoCerrarPuerto);
        }

        public void Escribir(string nombreJob, int caracterAscii, bool autoCerrarPuerto)
        {
            // Convert.ToByte throws OverflowException for values outside 0–255, so 27 sends the
            // single byte 0x1B, while 300 fails before anything is spooled.
            byte[] bytes = new byte[1] { Convert.ToByte(caracterAscii) };
            Escribir(nombreJob, bytes, autoCerrarPuerto);
        }

        public void Escribir(string nombreJob, FixedDocument fixedDocument, PageOrientation pageOrientation, int numCopias)
        {
            // Copy count and orientation are written straight onto the queue's UserPrintTicket,
            // with no clone or restore as in the ConfiguracionImpresion overload.
            FPrintQueue.UserPrintTicket.CopyCount = numCopias;
            FPrintQueue.UserPrintTicket.PageOrientation = pageOrientation;

            System.Windows.Xps.XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(FPrintQueue);
            fixedDocument.Name = nombreJob;
            // WriteAsync returns before the document has been written, so the job may still be in
            // progress when this method returns.
            writer.WriteAsync(fixedDocument);
        }

        public void Escribir(System.Windows.Media.Visual visual)
        {
            // Same asynchronous XPS path as the FixedDocument overload, but without setting any
            // ticket values first.
            System.Windows.Xps.XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(FPrintQueue);
            writer.WriteAsync(visual);
        }

        /// <summary>
        /// Polls the job passed as param, which must be a PrintSystemJobInfo, once per
        /// PERIODO_ESTADO_IMPRESION until a final state is reached or 10 s pass. It sleeps between
        /// polls, blocking whichever thread runs it.
        /// </summary>
        private void CallBack_EstadoPrintJob(object param)
        {
            bool reintentar = true;
            bool errorImpresion = false;
            PrintJobStatus printStatus = PrintJobStatus.None;

            // Los metodos para verificar el estado del trabajo dan error "el objeto invocado se ha separado de su cliente"
            // Hay que refrescar el estado en la misma hebra en la que se creo el trabajo de impresion
            System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            // The reference time is read right after Start, so the timeout below measures the
            // total time since polling began. At one poll per second, the >10000 ms test is first
            // met around the tenth or eleventh pass.
            long milisegundos = stopWatch.ElapsedMilliseconds;

            do
            {
                System.Threading.Thread.Sleep(PERIODO_ESTADO_IMPRESION);

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(delegate()
                {
                    (param as PrintSystemJobInfo).Refresh();
                    printStatus = (param as PrintSystemJobInfo).JobStatus;
                }));

                // Flags are tested in this order and only the first match counts, so a status of
                // Paused|PaperOut reports NoPapelImpresora. Blocked, Error, Offline and PaperOut
                // stop polling and mark the job for cancellation.
                if ((printStatus & PrintJobStatus.Blocked) == PrintJobStatus.Blocked)
                {
                    this.GenerarError("", "DocumentoBloqueado");
                    reintentar = false;
                    errorImpresion = true;
                }
                else if ((printStatus & PrintJobStatus.Error) == PrintJobStatus.Error)
                {
                    this.GenerarError("", "NoImprimirDocumento");
                    reintentar = false;
                    errorImpresion = true;
                }
                else if ((printStatus & PrintJobStatus.Offline) == PrintJobStatus.Offline)
                {
                    this.GenerarError("", "NoImpresoraLinea");
                    reintentar = false;
                    errorImpresion = true;
                }
                else if ((printStatus & PrintJobStatus.PaperOut) == PrintJobStatus.PaperOut)
                {
                    this.GenerarError("", "NoPapelImpresora");
                    reintentar = false;
                    errorImpresion = true;
                }
                else if ((printStatus & PrintJobStatus.Paused) == PrintJobStatus.Paused)
                {
                    // Paused raises DocumentoDetenido but keeps polling, so the error repeats each
                    // second until the job resumes, ends or times out.
                    this.GenerarError("", "DocumentoDetenido");
                }
                else if ((printStatus & PrintJobStatus.Completed) == PrintJobStatus.Completed)
                {
                    // Completed and Deleted end the loop without an error; any other status, such
                    // as Spooling or Printing alone, keeps polling.
                    reintentar = false;
                }
                else if ((printStatus & PrintJobStatus.Deleted) == PrintJobStatus.Deleted)
                {
                    reintentar = false;
                }

                long milisegundosActual = stopWatch.ElapsedMilliseconds;
                if ((milisegundosActual - milisegundos) > (1000 * 10))
                {
                    // The timeout raises NoImprimirDocumento but leaves errorImpresion false, so a
                    // timed-out job is not cancelled below.
                    this.GenerarError("", "NoImprimirDocumento");
                    reintentar = false;
                }
            }
            while (reintentar);

            stopWatch.Stop();

            if (errorImpresion)
            {
                // Cancel also runs on the Dispatcher thread, like the Refresh calls in the loop.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(delegate()
                {
                    (param as PrintSystemJobInfo).Cancel();
                }));
            }
        }

        private void GenerarError(string nombreFuncion, string mensaje)
        {
            // Subscribers run synchronously on the Dispatcher thread, and with no subscribers the
            // error is dropped. Every call in this class passes an empty nombreFuncion.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate()
            {
                if (OnError != null)
                {
                    OnError(this, new ErrorDispositivoEventArgs(nombreFuncion, mensaje));
                }
            }));
        }
    }
}
