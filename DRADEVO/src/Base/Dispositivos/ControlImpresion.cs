/*
 * Checks whether a printer can print and then watches a sent job until it ends, reporting the
 * outcome through OnPrintEnd. Start records the job name, the start time and whether the timeout
 * applies, then starts a 100 ms DispatcherTimer. Each tick calls CheckColaImpresion, which looks
 * the job up by name in the Windows print queue. When the queue is empty it asks the device
 * directly, and it maps what it finds to an EstadoJob. Final states stop the timer through
 * SendEventOnPrintEnd and report messages through SendOnError. IsInError and IsStatusOk read
 * either the queue flags or the device itself, depending on the UseMockPrinter setting.
 * ApmPrinterSettingsSerializer keeps the receipt and label printers in an XML file beside the
 * executable.
 */
using DRADEVO.Recursos;
using System;
using System.Configuration;
using System.Linq;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace DRADEVO.Base.Dispositivos
{
    /// <summary>
    /// Carries a watched job's outcome. IsOk is fixed at construction, while handlers can still
    /// change Message.
    /// </summary>
    public class PrintStatusEventArgs : EventArgs
    {
        public PrintStatusEventArgs(bool isOk, string message)
        {
            this.IsOk = isOk;
            this.Message = message;
        }

        public bool IsOk { get; private set; }
        public string Message { get; set; }
    }

    public class ControlImpresion : ApmPrinter
    {
        /// <summary>
        /// States returned by CheckColaImpresion. timer_Tick ends the job on IsOffline, IsPaperOut,
        /// IsTimeout and Finalizado, and keeps polling on the others.
        /// </summary>
        public enum EstadoJob
        {
            None,
            Imprimiendo,
            IsPaperOut,
            IsOffline,
            IsTimeout,
            IsInUse,
            Finalizado
        }

        #region Miembros

        Impresora impresora;
        /// <summary>
        /// Drives timer_Tick while a job is watched. Only SendEventOnPrintEnd stops it.
        /// </summary>
        DispatcherTimer timer;
        /// <summary>
        /// True makes IsInError and IsStatusOk rely on the print queue flags alone. False makes
        /// them query the device with SendStatusRequest.
        /// </summary>
        bool isUsingPrintQueue;
        /// <summary>
        /// Name compared with each queue entry's Name to find the watched job.
        /// </summary>
        string currentJob;
        /// <summary>
        /// Start moment kept as a TimeSpan built from DateTime.Now ticks, so CheckColaImpresion can
        /// subtract it from the current time.
        /// </summary>
        TimeSpan tiempoInicio;
        bool isControlTimeoutActivado;

        #endregion

        #region Constructor

        /// <summary>
        /// The base printer is opened by the Windows name of the given Impresora.
        /// </summary>
        public ControlImpresion(Impresora impresora) : base(impresora.NombreEnWindows)
        {
            this.impresora = impresora;
            this.timer = new DispatcherTimer();
            this.timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            this.timer.Tick += new EventHandler(timer_Tick);

            //Lee si debe simular la impresora
            try
            {
                // A missing or empty setting leaves the flag false. A value Convert.ToBoolean
                // cannot read, such as "yes", throws, and the catch then sets the flag true.
                String useMock = ConfigurationManager.AppSettings["UseMockPrinter"];
                if (!String.IsNullOrEmpty(useMock))
                    this.isUsingPrintQueue = Convert.ToBoolean(useMock);
            }
            catch (Exception)
            {
                this.isUsingPrintQueue = true;
            }
        }

        #endregion

        #region Eventos

        /// <summary>
        /// Raised by SendEventOnPrintEnd after the timer has been stopped.
        /// </summary>
        public event EventHandler<PrintStatusEventArgs> OnPrintEnd;

        #endregion

        #region Propiedades

        public bool IsUsingPrintQueue
        {
            get { return isUsingPrintQueue; }
        }

        /// <summary>
        /// Devuelve el error de impresora si hay o no hay error
        /// </summary>
        public bool IsInError
        {
            // Reading this property has side effects: each error is reported through SendOnError
            // before true is returned. On the device path it can block the calling thread for more
            // than 2 seconds, up to twice.
            get
            {
                //Control de error de qué tipo de impresora es.
                if (this.isUsingPrintQueue)
                {
                    // Offline is checked before paper out, so at most one message is sent.
                    if (this.impresora.PrintQueue.IsOffline)
                    {
                        SendOnError("", Strings.Get("sImpresoraOffLine"));
                        return true;
                    }
                    else if (this.impresora.PrintQueue.IsOutOfPaper)
                    {
                        SendOnError("", Strings.Get("sImpresoraOutOfPaper"));
                        return true;
                    }
                    else
                        return false;
                }
                else
                {
                    // Obtiene la estado de la impresora
                    bool dispositivo = SendStatusRequest();

                    // Durante 2 segundos prueba a ver si obtiene respuesta de la impresora
                    if (!dispositivo)
                    {
                        // Retries about every 50 ms until the device answers or more than 2
                        // seconds have passed.
                        long tini = DateTime.Now.Ticks;
                        bool end = false;
                        while (!end && !dispositivo)
                        {
                            dispositivo = SendStatusRequest();
                            end = (new TimeSpan(DateTime.Now.Ticks - tini).TotalSeconds > 2);
                            System.Threading.Thread.Sleep(50);
                        }
                        if (!dispositivo)
                        {
                            SendOnError("", Strings.Get("sImpresoraNoResponde"));
                            return true;
                        }
                    }
                    // Si responde controla la posibles situaciones de error
                    if (!this.Status.IsOnline)
                    {
                        SendOnError("", Strings.Get("sImpresoraOffLine"));
                        return true;
                    }
                    if (this.Status.IsEndOfPaper)
                    {
                        SendOnError("", Strings.Get("sImpresoraOutOfPaper"));
                        return true;
                    }
                    // Si hay mas de un trabajo en la cola de impresión, significa que le demoran en imprimir y por precaución avisa al usuario
                    var jobs = this.impresora.PrintQueue.GetPrintJobInfoCollection().Count();
                    if (jobs > 1)
                    {
                        SendOnError("", Strings.Get("sImpresoraEnUso"));
                        return true;
                    }
                    else if (jobs == 1)
                    { // Durante 2 segundos prueba a ver si desaparece o no el trabajo de la cola de impresión
                        // A single queued job gets about 2 seconds to leave the queue. The printer
                        // counts as in use when the time limit is what ended the loop.
                        long tini = DateTime.Now.Ticks;
                        bool end = false;
                        while (!end && jobs > 0)
                        {
                            jobs = this.impresora.PrintQueue.GetPrintJobInfoCollection().Count();
                            end = (new TimeSpan(DateTime.Now.Ticks - tini).TotalSeconds > 2);
                            System.Threading.Thread.Sleep(50);
                        }
                        if (end)
                        {
                            SendOnError("", Strings.Get("sImpresoraEnUso"));
                            return true;
                        }
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Unlike IsInError, this sends no messages and waits up to 3 seconds for an answer. On the
        /// queue path it always returns true.
        /// </summary>
        public bool IsStatusOk()
        {
            if (this.isUsingPrintQueue)
            {
                return true;
            }
            // Obtiene la estado de la impresora
            bool dispositivo = SendStatusRequest();

            // Durante 2 segundos prueba a ver si obtiene respuesta de la impresora
            if (!dispositivo)
            {
                long tini = DateTime.Now.Ticks;
                bool end = false;
                while (!end && !dispositivo)
                {
                    dispositivo = SendStatusRequest();
                    end = (new TimeSpan(DateTime.Now.Ticks - tini).TotalSeconds > 3);
                    System.Threading.Thread.Sleep(50);
                }
            }
            // Si responde controla la posibles situaciones de error
            if (!this.Status.IsOnline || this.Status.IsEndOfPaper)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Funciones

        /// <summary>
        /// El trabajo que envía a la cola de impresión debe llegar con el mismo nombre
        /// </summary>
        /// <returns></returns>
        private EstadoJob CheckColaImpresion()
        {
            var result = EstadoJob.None;
            var isJobEncontrado = false;
            var numberJobsEnCola = 0;
            // Every entry is counted, but only those named currentJob set the result. Offline or
            // error wins over paper out, which wins over printing, completed or no status. If
            // several entries share the name, the last one decides.
            foreach (PrintSystemJobInfo psji in this.impresora.PrintQueue.GetPrintJobInfoCollection())
            {
                numberJobsEnCola++;
                if (psji.Name == this.currentJob)
                {
                    isJobEncontrado = true;
                    if (psji.IsOffline || psji.IsInError)
                        result = EstadoJob.IsOffline;
                    else if (psji.IsPaperOut)
                        result = EstadoJob.IsPaperOut;
                    else if (psji.IsPrinting || psji.IsCompleted || psji.JobStatus == PrintJobStatus.None)
                        result = EstadoJob.Imprimiendo;
                }
            }
            // Only a completely empty queue lets the job count as finished, and the device then
            // decides the state. If the request fails, the result stays None and the next tick
            // tries again.
            if (!isJobEncontrado && numberJobsEnCola < 1)
            {// Si no encuentra el job entonces comprueba el estado de la impresora por si se ha finalizado la impresión y ha desaparecido de la cola de impresión como algunas impresoras fiscales
                var resultRequest = SendStatusRequest();
                if (resultRequest)
                {
                    if (Status.IsEndOfPaper)
                        result = EstadoJob.IsPaperOut;
                    else if (!Status.IsOnline)
                        result = EstadoJob.IsOffline;
                    else if (Status.IsPrinterInUse)
                        result = EstadoJob.IsInUse;
                    else
                        result = EstadoJob.Finalizado;
                }
            }
            else if (this.isControlTimeoutActivado)
            {
                TimeSpan tiempoActual = new TimeSpan(DateTime.Now.Ticks);
                // Seconds is the seconds component of the difference (0 to 59), not the total. For
                // example, 70 seconds elapsed reads as 10.
                var difencia = (tiempoActual - this.tiempoInicio).Seconds;
                // Above 15 the job times out. From 3 to 15 the device is asked about paper and
                // online state. Up to 2, nothing is checked.
                if (difencia > 15)
                {
                    result = EstadoJob.IsTimeout;
                }
                else if (difencia > 2) // se comprueba el estado de la impresora a partir de 2 segundos
                {
                    if (this.SendStatusRequest())
                    {
                        if (this.Status.IsEndOfPaper)
                            result = EstadoJob.IsPaperOut;
                        else if (!this.Status.IsOnline)
                            result = EstadoJob.IsOffline;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces the watched job name and restarts the timing. The timeout check applies only
        /// when the flag is true.
        /// </summary>
        public void Start(string jobName, bool isControlTimeoutActivado)
        {
            this.isControlTimeoutActivado = isControlTimeoutActivado;
            this.tiempoInicio = new TimeSpan(DateTime.Now.Ticks);
            this.currentJob = jobName;
            this.timer.Start();
        }

        /// <summary>
        /// Watches the job with the timeout enabled.
        /// </summary>
        public void Start(string jobName)
        {
            Start(jobName, true);
        }

        /// <summary>
        /// A failed state ends the job with isOk false and then sends the matching message.
        /// Finalizado ends it with isOk true. Imprimiendo, IsInUse and None leave the timer
        /// running. The event message is always empty.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            var check = CheckColaImpresion();
            switch (check)
            {
                case EstadoJob.IsOffline:
                    SendEventOnPrintEnd(false, "");
                    SendOnError("", Strings.Get("sImpresoraOffLine"));
                    break;
                case EstadoJob.IsPaperOut:
                    SendEventOnPrintEnd(false, "");
                    SendOnError("", Strings.Get("sImpresoraOutOfPaper"));
                    break;
                case EstadoJob.IsTimeout:
                    SendEventOnPrintEnd(false, "");
                    SendOnError("", Strings.Get("sTimeOut"));
                    break;
                case EstadoJob.Finalizado:
                    SendEventOnPrintEnd(true, "");
                    break;
                case EstadoJob.Imprimiendo:
                    break;
                case EstadoJob.IsInUse:
                    break;
                default:
                    // No informa nada
                    break;
            }
        }

        /// <summary>
        /// The timer is stopped before the event is raised, so a handler that calls Start begins a
        /// new polling cycle.
        /// </summary>
        public void SendEventOnPrintEnd(bool isOk, string message)
        {
            this.timer.Stop();
            if (OnPrintEnd != null)
                OnPrintEnd(this, new PrintStatusEventArgs(isOk, message));
        }
        #endregion
    }

    /// <summary>
    /// Responsable de guardar en xml las impresoras por datafonos
    ///  
    /// </summary>
    public class ApmPrinterSettingsSerializer
    {
        public ApmPrinter ReceiptPrinter { get; set; }
        public ApmPrinter LabelPrinter { get; set; }

        public static string GetFullPath
        {
            get
            {
                // The settings file sits in the application's base directory.
                string xmlPath = AppDomain.CurrentDomain.BaseDirectory + "PrinterSettings.xml";
                return xmlPath;
            }
        }

        public static ApmPrinterSettingsSerializer Load()
        {
            ApmPrinterSettingsSerializer result = null;
            result = (ApmPrinterSettingsSerializer)(new HelperXmlSerializer()).Deserializar(typeof(ApmPrinterSettingsSerializer), GetFullPath);
            // When deserialization yields null, the defaults hold two new ApmPrinter instances
            // instead of null printers.
            if (result == null)
            {
                result = new ApmPrinterSettingsSerializer();
                result.ReceiptPrinter = new ApmPrinter();
                result.LabelPrinter = new ApmPrinter();
            }
            return result;
        }

        /// <summary>
        /// Writes the whole settings object to the same path Load reads from.
        /// </summary>
        public static void Save(ApmPrinterSettingsSerializer settings)
        {
            (new HelperXmlSerializer()).Serializar(settings, GetFullPath);
        }
    }
}
