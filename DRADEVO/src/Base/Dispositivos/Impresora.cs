/*
 * Drives a printer behind an operating-system print queue, printing raw strings, byte arrays,
 * panels, fixed documents and report objects. After a queue constructor or Configurar, Inicializar
 * loads the command set and the print-control helper and selects graphic mode; report printing
 * needs that step. In graphic mode a report becomes a fixed document through DocumentoXps. In
 * command mode it becomes a byte stream of font commands and 42-column text. A printing flag is
 * raised at job start and cleared by the helper's end notification or when the queue is emptied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;

namespace DRADEVO.Base.Dispositivos
{
    public class Impresora : DispositivoPuerto
    {
        /// <summary>
        /// Line width used by command mode to pad, center and truncate single-field rows, and as
        /// the default width of separator rows.
        /// </summary>
        const int NUM_CARACTERES_POR_LINEA = 42;
        const int TIEMPO_ESPERA_IMAGEN_IMPRESORA = 15000;
        const int TIEMPO_ESPERA_ESTADO_IMPRESORA = 1500;
        /// <summary>
        /// Milliseconds the test-print watchdog thread sleeps before it checks whether the test job
        /// is still queued.
        /// </summary>
        const int TIEMPO_ESPERA_PRUEBA_IMPRESION = 15000;
        /// <summary>
        /// Command-mode reports with fewer rows than this are padded with blank rows in their last
        /// band.
        /// </summary>
        const int MIN_NUM_LINEAS = 10;

        /// <summary>
        /// Captured by Inicializar; the test watchdog thread uses it to run its timeout handling on
        /// that dispatcher's thread.
        /// </summary>
        private Dispatcher FDispatcher;
        private enumProcesoImpresora FProceso;
        private bool FIsModoGrafico;
        private string FNombreEnWindows;
        private bool FIsPruebaCancelada;
        private string FNombreHost;
        private DRADEVO.Base.Informes.HelperReflexion FHelperReflexion = new DRADEVO.Base.Informes.HelperReflexion();
        private double widthPapel;
        private double heightPapel;
        private ControlImpresion controlImpresion;
        /// <summary>
        /// Command strings copied from a ComandosImpresora set by CargarComandosImpresora, turned
        /// into bytes through ParseComando while a command-mode report is rendered.
        /// </summary>
        private string CMD_INICIALIZAR;
        private string CMD_MAPA_CARACTERES;
        private string CMD_SET_MARGEN_LEFT;
        private string CMD_IMPRIMIR_LOGO;
        private string CMD_MODO_UNDERLINE;
        private string CMD_CORTAR_PAPEL;
        private string CMD_PETICION_ESTADO_IMPRESORA;
        private string CMD_TIPO_FUENTE;
        private string CMD_SIZE_FUENTE;

        /// <summary>
        /// These two constructors record only identity and type. They attach no port and do not run
        /// Inicializar, so Puerto stays null until Configurar runs.
        /// </summary>
        public Impresora(long id, string nombre)
        {
            Id = id;
            Name = nombre;
            Tipo = ID_IMPRESORATIQUETS;
        }

        public Impresora(long id, string nombre, int tipo)
        {
            Id = id;
            Name = nombre;
            Tipo = tipo;
        }

        /// <summary>
        /// Looks up the named queue on the local print server. If the lookup yields no queue,
        /// Inicializar returns early and the printer stays uninitialized.
        /// </summary>
        public Impresora(string nombre, Dispatcher dispatcher)
        {
            this.Puerto = new PuertoSistema(ServidorImpresion.GetLocalPrintQueue(nombre), dispatcher);
            Inicializar(dispatcher);
        }

        public Impresora(PrintQueue printQueue, Dispatcher dispatcher)
        {
            this.Puerto = new PuertoSistema(printQueue, dispatcher);
            Inicializar(dispatcher);
        }

        /// <summary>
        /// Returns early, leaving dispatcher, helper and flags unset, when there is no port or no
        /// queue. Otherwise Name and NombreEnWindows both take the queue name, and NombreHost is
        /// filled only for published queues.
        /// </summary>
        private void Inicializar(Dispatcher dispatcher)
        {
            if (this.Puerto == null || (this.Puerto as PuertoSistema).PrintQueue == null)
            {
                return;
            }
            Name = (this.Puerto as PuertoSistema).PrintQueue.Name;
            NombreEnWindows = (this.Puerto as PuertoSistema).PrintQueue.Name;
            if ((this.Puerto as PuertoSistema).PrintQueue.IsPublished)
            {
                NombreHost = (this.Puerto as PuertoSistema).PrintQueue.HostingPrintServer.Name;
            }
            FDispatcher = dispatcher;
            Interfaz = (int)enumInterfazDispositivo.WinSpool;

            CargarComandosImpresora(new ComandosImpresoraEPSON());

            // NombreEnWindows has to be set before this point, because the helper loads its
            // printer data under that name.
            controlImpresion = ServidorImpresion.GetControlImpresion(this);
            controlImpresion.PrinterData.Load(NombreEnWindows);

            // Settings are pushed to the device only when no settings file exists at the
            // serializer's path.
            if (!System.IO.File.Exists(ApmPrinterSettingsSerializer.GetFullPath))
                controlImpresion.SendSettingsToPrinter(NombreEnWindows);

            controlImpresion.OnError += new EventHandler<ErrorDispositivoEventArgs>(controlImpresion_OnError);
            IsInitialized = true;
            // Every initialized printer starts in graphic mode; command mode requires
            // IsModoGrafico to be set to false afterwards.
            IsModoGrafico = true;
        }

        private void controlImpresion_OnError(object sender, ErrorDispositivoEventArgs e)
        {
            RaiseError(e.NombreFuncion, e.Message);
        }

        public event EnabledChangedEventHandler OnIsImpriendoChanged;

        /// <summary>
        /// IsPrinting is updated before subscribers are notified, so handlers read the new value.
        /// </summary>
        private void SendImprimiendoChanged(bool value)
        {
            IsPrinting = value;
            if (OnIsImpriendoChanged != null)
            {
                OnIsImpriendoChanged(this, new EnabledChangedEventArgs(value));
            }
        }

        /// <summary>
        /// Empties the queue. For the board name also matched in IsImpresoraEpelsa, it then asks
        /// the device to reset. Any exception is swallowed, and the finally block clears the
        /// printing flag in every case, even when there is no queue port.
        /// </summary>
        public void EliminarTrabajosColaImpresion()
        {
            try
            {
                (this.Puerto as PuertoSistema)?.ClearJobs();
                if (this.ControlImpresion != null &&
                    this.ControlImpresion.PrinterData != null)
                {
                    string printerName = this.ControlImpresion.PrinterData.PrinterName;
                    // A null printer name becomes empty so the comparison cannot throw, and
                    // lower-casing makes the match case-insensitive.
                    printerName = printerName == null ? "" : printerName.ToLower();

                    if (printerName.Equals("epelsa lpm board"))
                        this.ControlImpresion.SendResetRequest();
                }
            }
            catch
            {

            }
            finally
            {
                SendImprimiendoChanged(false);
            }
        }

        public PrintCapabilities Caracteristicas
        {
            // Read from the queue on each access; one graphic report can read it up to four times.
            get { return (this.Puerto as PuertoSistema).PrintQueue.GetPrintCapabilities(); }
        }

        [Parametro(Id = 100)]
        public bool IsModoGrafico
        {
            get { return FIsModoGrafico; }
            set
            {
                FIsModoGrafico = value;
                SendPropertyChanged("IsModoGrafico");
            }
        }

        [Parametro(Id = 101)]
        public string NombreEnWindows
        {
            get { return FNombreEnWindows; }
            set
            {
                FNombreEnWindows = value;
                SendPropertyChanged("NombreEnWindows");
            }
        }

        /// <summary>
        /// A stored host makes Configurar open the queue on that server instead of a local one.
        /// </summary>
        [Parametro(Id = 102)]
        public string NombreHost
        {
            get { return FNombreHost; }
            set { FNombreHost = value; }
        }

        /// <summary>
        /// A nonzero width or height replaces the queue's page size for the next graphic report
        /// only, because ImprimirInformeModoGrafico resets both to zero afterwards.
        /// </summary>
        public double WidthPapel
        {
            get { return widthPapel; }
            set { widthPapel = value; }
        }

        public double HeightPapel
        {
            get { return heightPapel; }
            set { heightPapel = value; }
        }

        public enumProcesoImpresora Proceso
        {
            get { return FProceso; }
        }

        public PrintQueue PrintQueue
        {
            get
            {
                if (this.Puerto is PuertoSistema)
                {
                    return (this.Puerto as PuertoSistema).PrintQueue;
                }
                return null;
            }
        }

        /// <summary>
        /// Assigning a non-null port also hooks its error event through ControlarErroresPuerto.
        /// </summary>
        public override Puerto Puerto
        {
            get
            {
                return (PuertoSistema)FPuerto;
            }
            set
            {
                FPuerto = value;
                if (FPuerto != null)
                {
                    ControlarErroresPuerto();
                }
            }
        }

        public override BitmapImage Imagen
        {
            get { return null; }
        }

        public ControlImpresion ControlImpresion
        {
            get { return controlImpresion; }
        }

        /// <summary>
        /// Set while a job runs and cleared by the helper's end notification or by
        /// EliminarTrabajosColaImpresion.
        /// </summary>
        public bool IsPrinting { get; private set; }

        public bool IsImpresoraEpelsa
        { 
            // One model name must match exactly, while the other is compared case-insensitively.
            get
            {
                if (Name == "CP 290 HRS" || Name.ToLower() == "epelsa lpm board")
                    return true;
                else
                    return false;
            }
        }

        public void Imprimir(string cadena, string nombreDocumento)
        {
            this.Puerto.Escribir(cadena, true);
        }

        public void Imprimir(string nombreJob, string cadena, ConfiguracionImpresion configuracion)
        {
            (this.Puerto as PuertoSistema).Escribir(nombreJob, cadena, configuracion);
        }

        public void Imprimir(string cadena, ConfiguracionImpresion configuracion)
        {
            (this.Puerto as PuertoSistema).Escribir("ScalePos_Document", cadena, configuracion);
        }

        public void Imprimir(byte[] byteArray)
        {
            this.Puerto.Escribir(byteArray, true);
        }

        /// <summary>
        /// Returns false without printing when the printer is not initialized. For the
        /// IsImpresoraEpelsa models an end mark is added unless the report already has one: 8 for
        /// the board queue name, 6 otherwise. Graphic mode returns the fixed-document result, while
        /// command mode always reports true.
        /// </summary>
        public bool Imprimir(Informe informe, bool isControlImpresionEnabled)
        {
            var result = false;
            if (IsInitialized)
            {
                if (!informe.IsPuntoFinalInformeAnadido && IsImpresoraEpelsa)
                {
                    if(NombreEnWindows.ToUpper() == "EPELSA LPM BOARD")
                        informe.AddPuntoFinalInforme(8);
                    else
                        informe.AddPuntoFinalInforme(6);
                }
                if (IsModoGrafico)
                {
                    result = ImprimirInformeModoGrafico(informe, isControlImpresionEnabled);
                }
                else
                {
                    ImprimirInformeModoComando(informe);
                    result = true;
                }
            }
            return result;
        }

        public void Imprimir(DRADEVO.Base.Informes.Informe informe)
        {
            Imprimir(informe, true);
        }

        public bool Imprimir(System.Windows.Documents.FixedDocument fixedDocument, PageOrientation pageOrientation, int numCopias)
        {
            return Imprimir(fixedDocument, pageOrientation, numCopias, true);
        }

        /// <summary>
        /// For the IsImpresoraEpelsa models, a bad status from the helper returns false before
        /// anything is queued, and only those models raise the printing flag here. An unnamed
        /// document is named from its hash code. That same name becomes the job name and is passed
        /// to the helper's Start.
        /// </summary>
        public bool Imprimir(System.Windows.Documents.FixedDocument fixedDocument, PageOrientation pageOrientation, int numCopias, bool isControlImpresionEnabled)
        {
            if (IsImpresoraEpelsa)
            {
                if (!controlImpresion.IsStatusOk())
                    return false;

                SendImprimiendoChanged(true);
            }
            if(string.IsNullOrEmpty(fixedDocument.Name))
                fixedDocument.Name = "ScalePos_Document_" + fixedDocument.GetHashCode();
            var uniqueName = fixedDocument.Name;
            (this.Puerto as PuertoSistema).Escribir(uniqueName, fixedDocument, pageOrientation, numCopias);

            // The handler removes itself on the first end notification, so each call leaves one
            // subscription that lasts for one job.
            controlImpresion.OnPrintEnd += controlImpresion_OnPrintEnd;
            controlImpresion.Start(fixedDocument.Name, isControlImpresionEnabled);

            return true;
        }

        void controlImpresion_OnPrintEnd(object sender, PrintStatusEventArgs e)
        {
            controlImpresion.OnPrintEnd -= controlImpresion_OnPrintEnd;
            SendImprimiendoChanged(false);
        }

        private bool ImprimirInformeModoGrafico(DRADEVO.Base.Informes.Informe informe, bool isControlImpresionEnabled)
        {
            // A zero width or height is filled from the queue's oriented page size, or from 302
            // and 10000 when the queue reports none. Both are reset after printing, so a
            // WidthPapel of 280 set beforehand is used once and the next report queries the queue
            // again.
            if (widthPapel == 0)
            {
                if (Caracteristicas.OrientedPageMediaWidth.HasValue)
                    widthPapel = (double)Caracteristicas.OrientedPageMediaWidth.Value;
                else
                    widthPapel = 302;
            }

            if (heightPapel == 0)
            {
                if (Caracteristicas.OrientedPageMediaHeight.HasValue)
                    heightPapel = (double)Caracteristicas.OrientedPageMediaHeight.Value;
                else
                    heightPapel = 10000;
            }
                var doc = new DocumentoXps(widthPapel, heightPapel, informe, IsImpresoraEpelsa, true);
                var result = Imprimir(doc.FixedDocument, System.Printing.PageOrientation.Portrait, 1, isControlImpresionEnabled);
            widthPapel = 0;
            heightPapel = 0;
            return result;
        }

        public void Imprimir(Panel panel)
        {
            // The panel gets a hash-code name, and nothing is written when the helper reports an
            // error state.
            panel.Name = "ScalePos_Document_" + panel.GetHashCode();

            if (controlImpresion.IsInError)
                return;

            (this.Puerto as PuertoSistema).Escribir(panel);
            SendImprimiendoChanged(true);
            controlImpresion.OnPrintEnd += (object sender, PrintStatusEventArgs e) =>
            {
                SendImprimiendoChanged(false);
            };
            controlImpresion.Start(panel.Name);
        }

        public void CambiarTipoPapel(TipoVenta tipoVenta)
        {
            // Acts on the label printer held by ServidorImpresion, not on this instance. Sale
            // types 5 and 7 send paper 1, and every other type sends paper 0.
            if (tipoVenta.IdTipoVenta == 5 || tipoVenta.IdTipoVenta == 7)
                ServidorImpresion.ImpresoraEtiquetas.ControlImpresion.SendPaper(1);
            else
                ServidorImpresion.ImpresoraEtiquetas.ControlImpresion.SendPaper(0);
        }

        private void CargarComandosImpresora(ComandosImpresora comandos)
        {
            CMD_INICIALIZAR = comandos.CMD_INICIALIZAR;
            CMD_MAPA_CARACTERES = comandos.CMD_MAPA_CARACTERES;
            CMD_SET_MARGEN_LEFT = comandos.CMD_SET_LEFT_MARGIN;
            CMD_IMPRIMIR_LOGO = comandos.CMD_IMPRIMIR_LOGO;
            CMD_MODO_UNDERLINE = comandos.CMD_MODO_UNDERLINE;
            CMD_CORTAR_PAPEL = comandos.CMD_CORTAR_PAPEL;
            CMD_PETICION_ESTADO_IMPRESORA = comandos.CMD_PETICION_ESTADO_IMPRESORA;
            CMD_SIZE_FUENTE = comandos.CMD_SIZE_FUENTE;
            CMD_TIPO_FUENTE = comandos.CMD_TIPO_FUENTE;
        }

        /// <summary>
        /// Builds one byte stream for the whole report. Each row contributes each field's style
        /// commands and padded text, then a newline, and the paper-cut command follows the last
        /// band. Image rows contribute only the newline. The padding step reads the last band, so a
        /// short report needs at least one band.
        /// </summary>
        private void ImprimirInformeModoComando(DRADEVO.Base.Informes.Informe informe)
        {
            byte[] cadena = new byte[0];

            byte[] estadoImpresora = new byte[0];

            int numFilas = informe.GetNumFilas();
            // Example: a report of 7 rows gets 3 blank rows appended to its last band, giving 10.
            if (numFilas < MIN_NUM_LINEAS)
            {
                var lastBanda = informe.Bandas.Last();
                for (int i = numFilas; i < MIN_NUM_LINEAS; i++)
                {
                    lastBanda.AddFilaEnBlanco();
                }
            }

            foreach (var banda in informe.Bandas)
            {
                int fila = 0;
                foreach (var formatoFila in banda.Filas)
                {
                    switch (formatoFila.Tipo)
                    {
                        case enumTipoFormatoFila.Separacion:
                            {
                                DRADEVO.Base.Informes.FormatoCampo campo = formatoFila.Campos.First();
                                SetEstilo(ref cadena, campo);
                                // The separator is a field-wide run of spaces, 42 when the field
                                // sets no width, written after the underline command.
                                int numCaracteres = campo.NumCaracteres > 0 ? campo.NumCaracteres : NUM_CARACTERES_POR_LINEA; ;
                                string valor = CreateSpaces(numCaracteres);

                                var alineacion = campo.TextAlignment;
                                switch (alineacion)
                                {
                                    case TextAlignment.Center:
                                        // Centering uses the line width minus the field width: a
                                        // 20-wide field gets 11 spaces on each side, 42 characters
                                        // in total.
                                        numCaracteres = NUM_CARACTERES_POR_LINEA - numCaracteres;
                                        if (numCaracteres < 0)
                                            numCaracteres = 0;
                                        valor = CreateSpaces(numCaracteres / 2) + valor + CreateSpaces(numCaracteres / 2);
                                        break;
                                    case TextAlignment.Left:
                                        valor = valor.PadRight(NUM_CARACTERES_POR_LINEA);
                                        break;
                                    case TextAlignment.Right:
                                        valor = valor.PadLeft(NUM_CARACTERES_POR_LINEA);
                                        break;
                                }

                                DRADEVO.Base.Informes.HelperNumerico.AddBytesToArray(ref cadena, ParseComando(CMD_MODO_UNDERLINE));
                                DRADEVO.Base.Informes.HelperNumerico.AddBytesToArray(ref cadena, valor);
                            }
                            break;
                        case enumTipoFormatoFila.Normal:
                            {
                                // A single field is laid out across the full 42-column line and
                                // then cut to 42 characters.
                                if (formatoFila.Campos.Count() == 1)
                                {
                                    DRADEVO.Base.Informes.FormatoCampo campo = formatoFila.Campos.First();
                                    string valor = GetValor(campo, formatoFila.DataContext);
                                    if (valor != null)
                                    {
                                        int numCaracteres;
                                        var alineacion = campo.TextAlignment;
                                        switch (alineacion)
                                        {
                                            case TextAlignment.Center:
                                                // Example: a 10-character value leaves 32 columns,
                                                // so 16 spaces go on each side. An 11-character
                                                // value leaves 31, giving 15 per side and a
                                                // 41-character line, because the odd column is
                                                // dropped.
                                                numCaracteres = NUM_CARACTERES_POR_LINEA - valor.Length;
                                                if (numCaracteres < 0)
                                                    numCaracteres = 0;
                                                valor = CreateSpaces(numCaracteres / 2) + valor + CreateSpaces(numCaracteres / 2);
                                                break;
                                            case TextAlignment.Left:
                                                valor = valor.PadRight(NUM_CARACTERES_POR_LINEA);
                                                break;
                                            case TextAlignment.Right:
                                                valor = valor.PadLeft(NUM_CARACTERES_POR_LINEA);
                                                break;
                                        }
                                        if (valor.Length > NUM_CARACTERES_POR_LINEA)
                                        {
                                            valor = valor.Substring(0, NUM_CARACTERES_POR_LINEA);
                                        }
                                        SetEstilo(ref cadena, campo);
                                        DRADEVO.Base.Informes.HelperNumerico.AddBytesToArray(ref cadena, valor);
                                    }
                                }
                                else
                                {
                                    // Each field is padded or centered within its own
                                    // NumCaracteres and cut to it, and fields follow one another
                                    // on the same line. A field with NumCaracteres 0 is written
                                    // unchanged, because PadRight(0) adds nothing and the cut
                                    // needs a positive width.
                                    string valor = "";
                                    foreach (DRADEVO.Base.Informes.FormatoCampo campo in formatoFila.Campos)
                                    {
                                        valor = GetValor(campo, formatoFila.DataContext);
                                        if (valor != null)
                                        {
                                            int numCaracteres;
                                            switch (campo.TextAlignment)
                                            {
                                                case TextAlignment.Center:
                                                    numCaracteres = campo.NumCaracteres - valor.Length;
                                                    if (numCaracteres < 0)
                                                        numCaracteres = 0;
                                                    valor = CreateSpaces(numCaracteres / 2) + valor + CreateSpaces(numCaracteres / 2);
                                                    break;
                                                case TextAlignment.Left:
                                                    valor = valor.PadRight(campo.NumCaracteres);
                                                    break;
                                                case TextAlignment.Right:
                                                    valor = valor.PadLeft(campo.NumCaracteres);
                                                    break;
                                            }
                                            if (valor.Length > campo.NumCaracteres && campo.NumCaracteres > 0)
                                            {
                                                valor = valor.Substring(0, campo.NumCaracteres);
                                            }
                            
                                            SetEstilo(ref cadena, campo);
                                            DRADEVO.Base.Informes.HelperNumerico.AddBytesToArray(ref cadena, valor);
                                        }
                                    }
                                }
                            }
                            break;
                        case enumTipoFormatoFila.Imagen:
                            break;
                    }
                    fila++;
                    DRADEVO.Base.Informes.HelperNumerico.AddBytesToArray(ref cadena, Environment.NewLine);
                }
            }
            DRADEVO.Base.Informes.HelperNumerico.AddBytesToArray(ref cadena, ParseComando(CMD_CORTAR_PAPEL));
            
                byte[] cadenaCompleta = new byte[0];
                //Cadena de la impresora, lo dejamos vacío
                DRADEVO.Base.Informes.HelperNumerico.AddBytesToArray(ref cadenaCompleta, estadoImpresora);
                //Añadimos la cadena del informe
                DRADEVO.Base.Informes.HelperNumerico.AddBytesToArray(ref cadenaCompleta, cadena);

                // Queue ports also receive a job name, the report's Nombre or a default. Other
                // port kinds receive the bytes alone.
                if (this.Puerto is PuertoSistema)
                {
                    var docName = informe.Nombre == null ? "ScalePos_Document" : informe.Nombre;
                    (this.Puerto as PuertoSistema).Escribir(docName, cadenaCompleta, true);
                }
                else
                {
                    this.Puerto.Escribir(cadenaCompleta, true);
                }
        }

        /// <summary>
        /// Emits two commands per field: the font-type command with n set to N, then the font-size
        /// command with n set to the lower-case n. Bold or black weight sets N to 8. The style then
        /// decides: Titulo gives 8 and 1, Subtitulo keeps the weight's N with size 1, Subrayado
        /// gives 176 and 1, and Normal keeps the weight's N with size 0.
        /// </summary>
        private void SetEstilo(ref byte[] array, DRADEVO.Base.Informes.FormatoCampo formato)
        {
            byte N = 0;
            byte n = 0;
            EstiloCampo estiloCampo = new EstiloCampo(formato.Body.Estilo, false);
            System.Collections.Generic.Dictionary<string, byte> parametros = new Dictionary<string, byte>();

            if (estiloCampo.FontWeight == System.Windows.FontWeights.Bold)
                N = 8;
            else if (estiloCampo.FontWeight == System.Windows.FontWeights.Black)
                N = 8;

            if (formato.Body.Estilo == DRADEVO.Base.Informes.enumEstiloCampo.Titulo)
            {
                N = 8;
                n = 1;
            }
            else if (formato.Body.Estilo == DRADEVO.Base.Informes.enumEstiloCampo.Subtitulo)
            {
                n = 1;
            }
            else if (formato.Body.Estilo == DRADEVO.Base.Informes.enumEstiloCampo.Subrayado)
            {
                N = 176;
                n = 1;
            }
            else if (formato.Body.Estilo == DRADEVO.Base.Informes.enumEstiloCampo.Normal)
            {
            }

            parametros.Add("n", N);
            DRADEVO.Base.Informes.HelperNumerico.AddBytesToArray(ref array, ParseComando(CMD_TIPO_FUENTE, parametros));
            // The same dictionary is reused, so only the value under "n" changes between the two
            // commands.
            parametros["n"] = n;
            DRADEVO.Base.Informes.HelperNumerico.AddBytesToArray(ref array, ParseComando(CMD_SIZE_FUENTE, parametros));
        }

        /// <summary>
        /// Binds the field's value onto a temporary ContentControl and converts its content with
        /// Convert.ToString, which yields an empty string for null content.
        /// </summary>
        private string GetValor(DRADEVO.Base.Informes.FormatoCampo campo, object dataContext)
        {
            var contentControl = new ContentControl();
            campo.SetBinding(contentControl, ContentControl.ContentProperty, campo.Valor, null);
            return Convert.ToString(contentControl.Content);
        }

        private string CreateSpaces(int numSpaces)
        {
            string valor = "";
            for (int i = 0; i < numSpaces; i++)
            {
                valor += " ";
            }
            return valor;
        }

        public void Feed()
        {
            var feed = GetSequenciaFeed();
            this.Puerto.Escribir(feed, true);
        }

        public byte[] GetSequenciaFeed()
        {
            // The queue name is compared in upper case. Only the board name consults the helper's
            // printer data to choose between two sequences, and every other name, including the
            // listed model, gets the same three-byte sequence.
            switch (NombreEnWindows.ToUpper())
            {
                case "EPELSA LPM BOARD":
                    if(this.ControlImpresion.PrinterData.IsContinuosPaper)
                        return new byte[] { 27, 0x4A, 0xff };
                    else
                        return new byte[] { 0x1D, 0x54 };
                case "CP 290 HRS":
                    return new byte[] { 27, 0x4A, 0xff };
                default:
                    return new byte[] { 27, 0x4A, 0xff };
            }
        }

        /// <summary>
        /// Starts a test only when none is already queued. Graphic mode prints one fixed document
        /// sized from the queue, and command mode prints the two generated InformeTest pages. A
        /// background thread then waits 15 seconds; if CancelarPruebaImpresion has not run and the
        /// test job is still queued, it reports a timeout and clears the queue on the stored
        /// dispatcher.
        /// </summary>
        public void ImprimirPruebaImpresion()
        {
            if (this.Puerto == null)
            {
                RaiseError("Imprimir", "ImpresoraNoEncontrada");
                return;
            }

            if (!(this.Puerto as PuertoSistema).IsPrintTestInQueue)
            {
                if (IsModoGrafico)
                {
                    DRADEVO.Base.Informes.InformeTest informeTest = new DRADEVO.Base.Informes.InformeTest();
                    // Graphic test pages use the queue's page width and height, falling back to
                    // 302 wide and 10000 high.
                    DRADEVO.Base.Informes.DocumentoXps docXps = informeTest.GenerarXPS(Caracteristicas.OrientedPageMediaWidth ?? 302,Caracteristicas.OrientedPageMediaHeight ?? 10000);
                    Imprimir(docXps.FixedDocument, PageOrientation.Portrait, 1);
                }
                else
                {
                    DRADEVO.Base.Informes.InformeTest informeTest = new DRADEVO.Base.Informes.InformeTest();
                    // Pages 1 and 2 are generated on the same InformeTest, and each is printed
                    // before the next is built.
                    for (int i = 1; i <= 2; i++)
                    {
                        informeTest.Generar(i);
                        Imprimir(informeTest);
                    }
                }

                var threadStart = new ThreadStart(() =>
                {
                    Thread.Sleep(TIEMPO_ESPERA_PRUEBA_IMPRESION);
                    if (!FIsPruebaCancelada)
                    {
                        if ((this.Puerto as PuertoSistema).IsPrintTestInQueue)
                        {
                            FDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                            {
                                RaiseError("PruebaImpresion", "TiempoEspera");
                                (this.Puerto as PuertoSistema).ClearJobs();
                            }));
                        }
                    }
                });
                var thread = new Thread(threadStart);
                thread.Start();
            }
        }

        /// <summary>
        /// Setting the flag makes the watchdog thread skip its timeout report; the queue is then
        /// emptied.
        /// </summary>
        public void CancelarPruebaImpresion()
        {
            FIsPruebaCancelada = true;
            (this.Puerto as PuertoSistema).ClearJobs();
        }

        /// <summary>
        /// The queue is reopened from the current name and host before every test.
        /// </summary>
        public override void IniciarTest()
        {
            Configurar();
            ImprimirPruebaImpresion();
        }

        public override void DetenerTest()
        {
            CancelarPruebaImpresion();
        }

        public override void Configurar()
        {
            // Opens a local queue when no host is stored and otherwise the queue on that host.
            // Both use the calling thread's dispatcher, which Inicializar keeps for later test
            // timeouts.
            if (string.IsNullOrEmpty(FNombreHost))
            {
                this.Puerto = new PuertoSistema(ServidorImpresion.GetLocalPrintQueue(Name),Dispatcher.CurrentDispatcher);
            }
            else
            {
                this.Puerto = new PuertoSistema(ServidorImpresion.GetRemotePrintQueue(Name, FNombreHost), Dispatcher.CurrentDispatcher);
            }
            Inicializar(Dispatcher.CurrentDispatcher);
        }
    }
}
