/*
 * Wraps the native APS.dll printer API for one printer, whose PrinterData.PrinterName is passed to
 * each native call as a new StringBuilder. Most Send methods call one native function, turn any
 * exception into an OnError event, raise OnError for a native result of 1 when
 * IsNotificacionInstruccionFallidaEnabled is set, and return true only for a result of 0.
 * SendStatusRequest and SendSettingsRequest read text buffers filled by the DLL into
 * ApmPrinterStatus and ApmPrinterData objects, treating "1" as true. EnableRefresh repeats
 * SendStatusRequest on a thread-pool timer until DisableRefresh is called. SendSettingsToPrinter
 * pushes the stored PrinterData to the printer as a fixed sequence of commands chosen by printer
 * model.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Drawing.Printing;


namespace DRADEVO.Base.Dispositivos
{
    /// <summary>
    /// Impresora APM. Envía comandos a la dll APS.
    /// </summary>
    public class ApmPrinter
    {
        #region Métodos importados de dll APS.dll

        /// <summary>
        /// Entry points of APS.dll; each takes the printer name as a StringBuilder, and the command
        /// entry points return an int status that the wrappers below read as success only when it
        /// is 0.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "Forward_Feed")]
        public static extern int Forward_Feed(
                System.Text.StringBuilder printerName,
                int nFFeed);

        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "Backward_Feed")]
        public static extern int Backward_Feed(
                System.Text.StringBuilder printerName,
                int nEnable);

        /// <summary>
        /// The five StringBuilder arguments after the name are output buffers; SendStatusRequest
        /// seeds each with "0" and reads "1" as true afterwards.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "Status_Request")]
        public static extern int Status_Request(
                System.Text.StringBuilder printerName,
                System.Text.StringBuilder headSt,
                System.Text.StringBuilder endOfPaper,
                System.Text.StringBuilder powerSupp,
                System.Text.StringBuilder printerInUse,
                System.Text.StringBuilder onLine);

        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "Calibrate_Request")]
        public static extern int Calibrate_Request(
            System.Text.StringBuilder printerName);

        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "Reset_Request")]
        public static extern int Reset_Request(
                System.Text.StringBuilder printerName);

        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "Force_Rewinder_Motor")]
        public static extern int Force_Rewinder_Motor(
                System.Text.StringBuilder printerName,
                int nForce);

        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "Head_Distance_Dotlines")]
        public static extern int Head_Distance_Dotlines(
                System.Text.StringBuilder printerName,
                int nDistance);

        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "Default_Speed")]
        public static extern int Default_Speed(
                System.Text.StringBuilder printerName,
                int nSpeed);

        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "Default_Contrast")]
        public static extern int Default_Contrast(
                System.Text.StringBuilder printerName,
                int nContrast);

        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "Default_Paper")]
        public static extern int Default_Paper(
                System.Text.StringBuilder printerName,
                int nPaper);

        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "Mode_Enable")]
        public static extern int Mode_Enable(
                System.Text.StringBuilder printerName,
                int nMode);

        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "Status_Refresh_Rate")]
        public static extern int Status_Refresh_Rate(
                System.Text.StringBuilder printerName,
                int nRefresh);

        /// <summary>
        /// Unlike the command entry points, this and Label_Gap_DotLines return a measurement, which
        /// SendStatusRequest stores as is in Status.LabelLen and Status.GapLen.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "Label_Len_mm")]
        public static extern int Label_Len_mm(
                System.Text.StringBuilder printerName);

        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "Label_Gap_DotLines")]
        public static extern int Label_Gap_DotLines(
                System.Text.StringBuilder printerName);

        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "Enable_PageMode")]
        public static extern int Enable_PageMode(
                System.Text.StringBuilder printerName,
                int nPageMode);

        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "APS_Printing_Mode")]
        public static extern int APS_Printing_Mode(
                System.Text.StringBuilder printerName,
                int nMode);

        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "APS_Printing_Mode_Request")]
        public static extern int APS_Printing_Mode_Request(
                System.Text.StringBuilder printerName);

        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "Printing_End")]
        public static extern int Printing_End(
                System.Text.StringBuilder printerName);


        /// <summary>
        /// Arguments are positional: SendSettingsRequest passes its sixteen output buffers in this
        /// same order, so reordering either side puts values into the wrong fields.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "General_Request")]
        public static extern int General_Request(
                System.Text.StringBuilder printerName,
                System.Text.StringBuilder headT,
                System.Text.StringBuilder endP,
                System.Text.StringBuilder powerS,
                System.Text.StringBuilder printU,
                System.Text.StringBuilder onLine,
                System.Text.StringBuilder statusProgress,
                System.Text.StringBuilder statusError,
                System.Text.StringBuilder printingMode,
                System.Text.StringBuilder rewinder,
                System.Text.StringBuilder headDistance,
                System.Text.StringBuilder lpmEnable,
                System.Text.StringBuilder fordFeed,
                System.Text.StringBuilder refreshTime,
                System.Text.StringBuilder defaultSpeed,
                System.Text.StringBuilder defaultContrast,
                System.Text.StringBuilder paperType);


        /// <summary>
        /// Called only from Dispose, with the argument 150.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("APS.dll", EntryPoint = "FIN")]
        public static extern int FIN(
                int n);

        #endregion


        /// <summary>
        /// Creates the Status and PrinterData objects so both are non-null right after
        /// construction; PrinterData.PrinterName stays unset.
        /// </summary>
        public ApmPrinter()
        {
            Status = new ApmPrinterStatus();
            PrinterData = new ApmPrinterData();
        }


        /// <summary>
        /// Runs the parameterless constructor first so PrinterData exists before its name is set,
        /// then sends a 1000 status refresh rate. No handler can be attached to OnError yet and the
        /// notification flag is still false, so a failure of that first command raises no event.
        /// </summary>
        public ApmPrinter(string nombreEnWindows) : this()
        {
            PrinterData.PrinterName = nombreEnWindows;
            SendStatusRefreshRate(1000);
        }

        /// <summary>
        /// Se lanza cuando se produce un error en una instrucción.
        /// </summary>
        public event EventHandler<ErrorDispositivoEventArgs> OnError;
        /// <summary>
        /// Raises OnError only when a handler is attached; otherwise the error is dropped. Most
        /// callers pass a localized resource string as the function name, but some pass a fixed
        /// name such as "ModeEnable".
        /// </summary>
        internal void SendOnError(string nombreFuncion, string descripcion)
        {
            if (OnError != null)
                OnError(this, new ErrorDispositivoEventArgs(nombreFuncion, descripcion));
        }


        /// <summary>
        /// Status de la impresora.
        /// </summary>
        [XmlIgnore]
        public ApmPrinterStatus Status { get; set; }
        
        /// <summary>
        /// Datos de la configuración de la impresora.
        /// </summary>
        public ApmPrinterData PrinterData{ get; set; }

        /// <summary>
        /// Indica si se mandarán eventos en caso de que se produzca
        /// un error al ejecutar alguna instrucción en las que
        /// se devuelve el resultado en negativo. En estos casos lo 
        /// normal es ignorar el fallo.
        /// </summary>
        [XmlIgnore]
        public bool IsNotificacionInstruccionFallidaEnabled { get; set; }

        /// <summary>
        /// Si la impresora es TG2 no hace nada.
        /// </summary>
        public void Reset()
        {
            // Any exception, including one from a null PrinterName, is swallowed here without
            // raising OnError.
            try
            {
                // The name is compared case-insensitively through ToLower; any other printer name
                // returns without sending a reset.
                if (PrinterData.PrinterName.ToLower() != "epelsa lpm board")
                    return;

                SendResetRequest();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Sends n to APS_Printing_Mode and returns true for a native 0. A result of 1 also raises
        /// OnError when notifications are enabled, and any other value simply returns false; most
        /// wrappers below follow this same pattern.
        /// </summary>
        public bool SendPrintingMode(int n)
        {
            int result = 0;
            try
            {
                result = APS_Printing_Mode(new StringBuilder(PrinterData.PrinterName), n);
            }
            catch (Exception ex)
            {
                SendOnError(Recursos.Strings.Get("sModoImpresion"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            }
            if (result == 1 && IsNotificacionInstruccionFallidaEnabled)
                SendOnError(Recursos.Strings.Get("sModoImpresion"), Recursos.Strings.Get("sErrorInstruccionImpresora"));

            return result == 0;
        }

        /// <summary>
        /// Unlike the other commands, a native result of 1 never raises OnError here; only an
        /// exception does. Reset calls this for the LPM board.
        /// </summary>
        public bool SendResetRequest()
        {
            int result = 0;
            try
            {
                result = Reset_Request(new StringBuilder(PrinterData.PrinterName));
            }
            catch(Exception ex)
            {
                SendOnError(Recursos.Strings.Get("sResetear"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            }
            return result == 0;
        }

        /// <summary>
        /// Follows the SendPrintingMode pattern; n reaches Head_Distance_Dotlines unchanged, and
        /// SendSettingsToPrinter feeds it PrinterData.DistanciaCabezal.
        /// </summary>
        public bool SendHeadDistance(int n)
        {
            int result = 0;
            try
            {
                result = Head_Distance_Dotlines(new StringBuilder(PrinterData.PrinterName), n);
            }
            catch (Exception ex)
            {
                SendOnError(Recursos.Strings.Get("sDistanciaCabezal"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            }
            if (result == 1 && IsNotificacionInstruccionFallidaEnabled)
                SendOnError(Recursos.Strings.Get("sDistanciaCabezal"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            return result == 0;
        }

        /// <summary>
        /// Always passes 1 to Mode_Enable, and its error events use the literal name "ModeEnable"
        /// instead of a resource string.
        /// </summary>
        public bool SendModeEnable()
        {
            int result = 0;
            try
            {
                result = Mode_Enable(new StringBuilder(PrinterData.PrinterName), 1);
            }
            catch (Exception ex)
            {
                SendOnError("ModeEnable", Recursos.Strings.Get("sErrorInstruccionImpresora"));
            }
            if (result == 1 && IsNotificacionInstruccionFallidaEnabled)
                SendOnError("ModeEnable", Recursos.Strings.Get("sErrorInstruccionImpresora"));
            return result == 0;
        }

        /// <summary>
        /// The constructor sends 1000 and the LPM board branch of SendSettingsToPrinter sends 500;
        /// the value is passed on without conversion.
        /// </summary>
        public bool SendStatusRefreshRate(int n)
        {
            int result = 0;
            try
            {
                result = Status_Refresh_Rate(new StringBuilder(PrinterData.PrinterName), n);
            }
            catch (Exception ex)
            {
                SendOnError("StatusRefreshRate", Recursos.Strings.Get("sErrorInstruccionImpresora"));
            }
            if (result == 1 && IsNotificacionInstruccionFallidaEnabled)
                SendOnError("StatusRefreshRate", Recursos.Strings.Get("sErrorInstruccionImpresora"));
            return result == 0;
        }

        public bool SendCalibrateRequest()
        {
            int result = 0;
            try
            {
                // Sets InfoImpresion.ForwardFeed and InfoImpresion.IdUltimaPlantillaImpresa to -1
                // before calibrating.
                InfoImpresion.ForwardFeed = -1;
                InfoImpresion.IdUltimaPlantillaImpresa = -1;
                // SendForwardFeed reports its own errors and throws nothing, so a failed feed
                // still lets Calibrate_Request run.
                SendForwardFeed(0);

                result = Calibrate_Request(new StringBuilder(PrinterData.PrinterName));
            }
            catch (Exception ex)
            {
                SendOnError(Recursos.Strings.Get("sCalibrar"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            }
            if (result == 1 && IsNotificacionInstruccionFallidaEnabled)
                SendOnError(Recursos.Strings.Get("sCalibrar"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            return result == 0;
        }

        /// <summary>
        /// Devuelve el estado de la impresora.
        /// </summary>
        public bool SendStatusRequest()
        {
            int result = 0;

            // Each output buffer starts as "0", so a field the DLL leaves unchanged reads as
            // false.
            StringBuilder sbTemperature = new StringBuilder("0");
            StringBuilder sbEndOfPaper = new StringBuilder("0");
            StringBuilder sbPower = new StringBuilder("0");
            StringBuilder sbPrinterInUse = new StringBuilder("0");
            StringBuilder sbOnLine = new StringBuilder("0");
            
            try
            {
                result = Status_Request(new StringBuilder(PrinterData.PrinterName), sbTemperature, sbEndOfPaper, sbPower, sbPrinterInUse, sbOnLine);

                // On success all five flags are replaced and the label and gap lengths are re-read
                // with two more native calls. On a nonzero result only IsOnline is cleared and the
                // other Status fields keep their earlier values; for example, a result of 2 sets
                // IsOnline false and the method returns false.
                if (result == 0)
                {
                    // A flag is true only for the exact text "1"; "0", " 1" or any other text
                    // reads as false.
                    this.Status.HeadTemperature = sbTemperature.ToString() == "1";
                    this.Status.PowerSupply = sbPower.ToString() == "1";
                    this.Status.IsEndOfPaper = sbEndOfPaper.ToString() == "1";
                    this.Status.IsPrinterInUse = sbPrinterInUse.ToString() == "1";
                    this.Status.IsOnline = sbOnLine.ToString() == "1";

                    this.Status.LabelLen = Label_Len_mm(new StringBuilder(PrinterData.PrinterName));
                    this.Status.GapLen = Label_Gap_DotLines(new StringBuilder(PrinterData.PrinterName));
                }
                else
                    this.Status.IsOnline = false;
            }
            catch (Exception ex)
            {
                SendOnError(Recursos.Strings.Get("sEstado"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            }

            return result == 0;
        }

        /// <summary>
        /// Devuelve un objeto de tipo SettingsApmPrinter.
        /// Este objeto contiene datos de conexión y datos de status de la impresora.
        /// </summary>
        public SettingsApmPrinter SendSettingsRequest()
        {
            int result = 0;

            // This object is returned only when General_Request yields 0; every other path returns
            // null, so callers must check for null.
            SettingsApmPrinter setApmPrinter = new SettingsApmPrinter();

            StringBuilder sbprinterName = new StringBuilder(PrinterData.PrinterName);
            StringBuilder headT = new StringBuilder("0");
            StringBuilder endP = new StringBuilder("0");
            StringBuilder powerS= new StringBuilder("0");
            StringBuilder printU= new StringBuilder("0");
            StringBuilder onLine= new StringBuilder("0");
            StringBuilder statusProgress = new StringBuilder("0");
            StringBuilder statusError= new StringBuilder("0");
            StringBuilder printingMode= new StringBuilder("0");
            StringBuilder rewinder= new StringBuilder("0");
            StringBuilder headDistance = new StringBuilder("0");
            StringBuilder lpmEnable = new StringBuilder("0");
            StringBuilder fordFeed = new StringBuilder("0");
            StringBuilder refreshTime = new StringBuilder("0");
            StringBuilder defaultSpeed = new StringBuilder("0");
            StringBuilder defaultContrast = new StringBuilder("0");
            StringBuilder paperType= new StringBuilder("0");

            try
            {
                result = General_Request(sbprinterName, headT, endP, powerS, printU, onLine, statusProgress
                    , statusError, printingMode, rewinder, headDistance, lpmEnable, fordFeed, refreshTime
                    , defaultSpeed, defaultContrast, paperType);

                if (result == 0)
                {
                    setApmPrinter.PrinterData = new ApmPrinterData();
                    // Convert.ToInt32 throws FormatException on non-numeric text, which the catch
                    // turns into OnError and a null result. Example: a defaultContrast of " 7"
                    // trims to "7" and stores 7.
                    setApmPrinter.PrinterData.Contraste = Convert.ToInt32(defaultContrast.ToString().Trim());
                    setApmPrinter.PrinterData.FrequenciaRefresco = Convert.ToInt32(refreshTime.ToString());
                    // Paper type "0" means continuous paper, the same code SendSettingsToPrinter
                    // sends when IsContinuosPaper is true.
                    setApmPrinter.PrinterData.IsContinuosPaper = paperType.ToString() == "0";
                    // The name is copied from this instance, not read back from the printer.
                    setApmPrinter.PrinterData.PrinterName = PrinterData.PrinterName;
                    setApmPrinter.PrinterData.Velocidad = Convert.ToInt32(defaultSpeed.ToString().Trim());
                    setApmPrinter.PrinterData.IsFullGraphicModeEnabled = printingMode.ToString() == "1";
                    setApmPrinter.PrinterData.ForwardFeed = Convert.ToInt32(fordFeed.ToString());


                    // LabelLen and GapLen are not filled here; only SendStatusRequest sets them.
                    setApmPrinter.Status = new ApmPrinterStatus();
                    setApmPrinter.Status.HeadTemperature = headT.ToString()  == "1";
                    setApmPrinter.Status.IsEndOfPaper = endP.ToString() == "1";
                    setApmPrinter.Status.IsOnline = onLine.ToString() == "1";
                    setApmPrinter.Status.IsPrinterInUse = printU.ToString() == "1";
                    setApmPrinter.Status.PowerSupply = powerS.ToString() == "1";

                    return setApmPrinter;
                }

            }
            catch (Exception ex)
            {
                SendOnError(Recursos.Strings.Get("sEstado"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            }

            return null;
        }


        /// <summary>
        /// Maps enable to 2 and disable to 1 for Force_Rewinder_Motor; results and errors are
        /// handled as in SendPrintingMode.
        /// </summary>
        public bool SendRewinder(bool enable)
        {
            int result = 0;
            try
            {
                if(enable)
                    result = Force_Rewinder_Motor(new StringBuilder(PrinterData.PrinterName), 2);
                else
                    result = Force_Rewinder_Motor(new StringBuilder(PrinterData.PrinterName), 1);
            }
            catch (Exception ex)
            {
                SendOnError(Recursos.Strings.Get("sRebobinador"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            }
            if (result == 1 && IsNotificacionInstruccionFallidaEnabled)
                SendOnError(Recursos.Strings.Get("sRebobinador"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            return result == 0;
        }


        /// <summary>
        /// n goes straight to Forward_Feed; SendCalibrateRequest calls this with 0 before
        /// calibrating.
        /// </summary>
        public bool SendForwardFeed(int n)
        {
            int result = 0;
            try
            {
                result = Forward_Feed(new StringBuilder(PrinterData.PrinterName),n);
            }
            catch (Exception ex)
            {
                SendOnError(Recursos.Strings.Get("sForwardFeed"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            }
            if (result == 1 && IsNotificacionInstruccionFallidaEnabled)
                SendOnError(Recursos.Strings.Get("sForwardFeed"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            return result == 0;
        }


        /// <summary>
        /// The mapping is the reverse of SendRewinder's: enable sends 0 and disable sends 1.
        /// </summary>
        public bool SendBackwardFeed(bool enable)
        {
            int result = 0;
            try
            {
                if (enable)
                    result = Backward_Feed(new StringBuilder(PrinterData.PrinterName), 0);
                else
                    result = Backward_Feed(new StringBuilder(PrinterData.PrinterName), 1);
            }
            catch (Exception ex)
            {
                SendOnError(Recursos.Strings.Get("sBackwardFeed"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            }
            if (result == 1 && IsNotificacionInstruccionFallidaEnabled)
                SendOnError(Recursos.Strings.Get("sBackwardFeed"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            return result == 0;
        }


        /// <summary>
        /// Sends the value unchanged; SendSettingsToPrinter passes PrinterData.Velocidad here for
        /// both printer models it supports.
        /// </summary>
        public bool SendSpeed(int velocidad)
        {
            int result = 0;
            try
            {
                result = Default_Speed(new StringBuilder(PrinterData.PrinterName), velocidad);
            }
            catch (Exception ex)
            {
                SendOnError(Recursos.Strings.Get("sVelocidad"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            }
            if (result == 1 && IsNotificacionInstruccionFallidaEnabled)
                SendOnError(Recursos.Strings.Get("sVelocidad"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            return result == 0;
        }

        /// <summary>
        /// Sends the value unchanged; SendSettingsToPrinter passes PrinterData.Contraste here for
        /// both printer models it supports.
        /// </summary>
        public bool SendContrast(int contraste)
        {
            int result = 0;
            try
            {
                result = Default_Contrast(new StringBuilder(PrinterData.PrinterName), contraste);
            }
            catch (Exception ex)
            {
                SendOnError(Recursos.Strings.Get("sContraste"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            }
            if (result == 1 && IsNotificacionInstruccionFallidaEnabled)
                SendOnError(Recursos.Strings.Get("sContraste"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            return result == 0;
        }

        /// <summary>
        /// SendSettingsToPrinter passes 0 for continuous paper and 1 otherwise.
        /// </summary>
        public bool SendPaper(int paper)
        {
            int result = 0;
            try
            {
                result = Default_Paper(new StringBuilder(PrinterData.PrinterName), paper);
            }
            catch (Exception ex)
            {
                SendOnError(Recursos.Strings.Get("sPapel"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            }
            if (result == 1 && IsNotificacionInstruccionFallidaEnabled)
                SendOnError(Recursos.Strings.Get("sPapel"), Recursos.Strings.Get("sErrorInstruccionImpresora"));
            return result == 0;
        }

        /// <summary>
        /// Returns the raw native result instead of a bool, so callers can tell apart values other
        /// than 0 and 1; a result of 1 also raises OnError when notifications are enabled.
        /// </summary>
        public int SendPrintingEnd()
        {
            int result = 0;
            try
            {
                result = Printing_End(new StringBuilder(PrinterData.PrinterName));
            }
            catch (Exception ex)
            {
                SendOnError("PrintingEnd", Recursos.Strings.Get("sErrorInstruccionImpresora"));
            }
            if (result == 1 && IsNotificacionInstruccionFallidaEnabled)
                SendOnError("PrintingEnd", Recursos.Strings.Get("sErrorInstruccionImpresora"));
            return result;
        }

        /// <summary>
        /// Returns the raw value from APS_Printing_Mode_Request, with the same error handling as
        /// SendPrintingEnd.
        /// </summary>
        public int SendPrintingModeRequest()
        {
            int result = 0;
            try
            {
                result = APS_Printing_Mode_Request(new StringBuilder(PrinterData.PrinterName));
            }
            catch (Exception ex)
            {
                SendOnError("PrintingModeRequest", Recursos.Strings.Get("sErrorInstruccionImpresora"));
            }
            if (result == 1 && IsNotificacionInstruccionFallidaEnabled)
                SendOnError("PrintingModeRequest", Recursos.Strings.Get("sErrorInstruccionImpresora"));
            return result;
        }



        /// <summary>
        /// Created by EnableRefresh, then stopped and disposed by DisableRefresh.
        /// </summary>
        private System.Threading.Timer timer;
        /// <summary>
        /// Guards DisableRefresh, so calling it without a prior EnableRefresh does nothing.
        /// </summary>
        private bool isRefreshStateEnabled;

        /// <summary>
        /// Comienza a consultar el estado de la impresora periódicamente.
        /// </summary>
        /// <param name="period">Milisegundos</param>
        public void EnableRefresh(int period)
        {
            isRefreshStateEnabled = true;
            // The first status query fires after 1000 ms and then every period ms on a thread-pool
            // thread, so Status is written, and OnError handlers run, off the caller's thread. A
            // period of 0 or -1 gives a single query.
            timer = new System.Threading.Timer(
                delegate(object o)
                {
                    // Exceptions from the query are swallowed so none escapes the timer callback;
                    // SendStatusRequest already reports its own through OnError.
                    try
                    {
                        this.SendStatusRequest();
                    }
                    catch (Exception ex)
                    {
                    }
                },
                null,
                1000,
                period);
        }

        /// <summary>
        /// Deja de consultar el estado.
        /// </summary>
        public void DisableRefresh()
        {
            if (!isRefreshStateEnabled)
                return;

            isRefreshStateEnabled = false;
            if (timer != null)
            {
                // Change(-1, -1) stops further callbacks before Dispose; a callback that is
                // already running may still finish afterwards.
                timer.Change(-1, -1);
                this.timer.Dispose();
            }
        }


        /// <summary>
        /// Calls FIN(150) and swallows any exception. It does not stop the refresh timer;
        /// DisableRefresh does that.
        /// </summary>
        public void Dispose()
        {
            try
            {
                FIN(150);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Chooses the commands by the upper-cased printerName argument, but every command still
        /// goes to PrinterData.PrinterName. Unknown names send nothing, and a null name throws
        /// NullReferenceException, which is not caught here.
        /// </summary>
        public void SendSettingsToPrinter(string printerName)
        {
            switch (printerName.ToUpper())
            {
                case "CP 290 HRS":
                    SendSpeed(PrinterData.Velocidad);
                    SendContrast(PrinterData.Contraste);
                    break;
                

                // Sends seven commands in this order. Each one reports its own failure and the
                // return values are ignored, so a failed step does not stop the later ones.
                case "EPELSA LPM BOARD":
                    SendStatusRefreshRate(500);
                    SendContrast(PrinterData.Contraste);
                    SendHeadDistance(PrinterData.DistanciaCabezal);
                    SendRewinder(PrinterData.IsRewinderEnabled);
                    SendSpeed(PrinterData.Velocidad);
                    // Continuous paper maps to 0 and any other paper to 1, matching the "0" that
                    // SendSettingsRequest reads back as continuous.
                    SendPaper(PrinterData.IsContinuosPaper ? 0 : 1);
                    SendPrintingMode(1);
                    break;
            }
        }
    
    }


    
    /// <summary>
    /// Pairs a settings snapshot with a status snapshot, as returned by SendSettingsRequest; both
    /// properties stay null until assigned.
    /// </summary>
    public class SettingsApmPrinter
    {
        public ApmPrinterData PrinterData { get; set; }
        public ApmPrinterStatus Status { get; set; }

        public SettingsApmPrinter()
        {
        }
    }

}
