/*
 * Holds printer and terminal configuration types. XmlConfigTefGeneral is a flat set of text
 * settings, and ComandosImpresora declares a fixed set of printer command strings that a subclass
 * supplies. ApmPrinterData is a notifying settings object whose setters each raise a change
 * notification. Its Load method reads the persisted settings through ApmPrinterSettingsSerializer
 * and, depending on the printer name passed, copies the matching saved entry onto the current
 * instance.
 */
using DRADEVO.Base.Dispositivos;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;
using DRADEVO.Base.Informes;

namespace DRADEVO.Base.Dispositivos
{
    /// <summary>
    /// Every value is kept as a string, so no parsing or range check happens here, and the public
    /// parameterless constructor lets XmlSerializer create it.
    /// </summary>
    public class XmlConfigTefGeneral
    {
        public String UsarInterficie { get; set; }
        public String TimeOut { get; set; }
        public String IdAplicacion { get; set; }
        public String NivelTraza { get; set; }
        public String Entrenamiento { get; set; }
        public String ReciboCliente { get; set; }
        public String ReciboComercio { get; set; }
        public String Telecomanda { get; set; }
        public String RevisarPropinas { get; set; }
        public String PedirFirma { get; set; }
        public String LimiteFirma { get; set; }
        public String EntradaManual { get; set; }
        public String PedirCVC { get; set; }
        public String CobroParcial { get; set; }
        public XmlConfigTefGeneral() { }
    }

    /// <summary>
    /// Funciona como clase abstracta para generar comandos epson.
    /// </summary>
    public abstract class ComandosImpresora
    {
        public abstract string CMD_INICIALIZAR { get; }
        public abstract string CMD_MAPA_CARACTERES { get; }
        public abstract string CMD_SET_LEFT_MARGIN { get; }
        public abstract string CMD_IMPRIMIR_LOGO { get; }
        public abstract string CMD_MODO_UNDERLINE { get; }
        public abstract string CMD_CORTAR_PAPEL { get; }
        public abstract string CMD_PETICION_ESTADO_IMPRESORA { get; }
        public abstract string CMD_TIPO_FUENTE { get; }
        public abstract string CMD_SIZE_FUENTE { get; }
        public abstract string CMD_ABRIR_CAJON { get; }
    }

    /// <summary>
    /// Each override returns a fixed comma-separated list of decimal numbers as text. Several
    /// contain the letter n among the numbers, and some carry leading or trailing spaces, so
    /// anything splitting on commas gets those pieces as they are.
    /// </summary>
    public class ComandosImpresoraEPSON : ComandosImpresora
    {

        public override string CMD_INICIALIZAR
        {
            get { return "27, 64 "; }
        }

        public override string CMD_MAPA_CARACTERES
        {
            get { return "27, 116, n"; }
        }

        public override string CMD_SET_LEFT_MARGIN
        {
            get { return " 29, 76, n, 0"; }
        }

        public override string CMD_IMPRIMIR_LOGO
        {
            get { return " 28, 112, n, 0"; }
        }

        public override string CMD_MODO_UNDERLINE
        {
            get { return "27, 45, 50"; }
        }

        public override string CMD_CORTAR_PAPEL
        {
            get { return "29, 86, 66, 75"; }
        }

        public override string CMD_PETICION_ESTADO_IMPRESORA
        {
            get { return "16, 4, 1"; }
        }

        public override string CMD_TIPO_FUENTE
        {
            get { return "27, 33, n"; }
        }

        public override string CMD_SIZE_FUENTE
        {
            get { return "29, 33, n"; }
        }

        public override string CMD_ABRIR_CAJON
        {
            get { return "16, 20, 1, 0, 1"; }
        }
    }

    /// <summary>
    /// Setters store the value and then pass the property name to SendPropertyChanged with no
    /// equality check, so assigning the same value still notifies. Properties marked XmlIgnore are
    /// neither written nor read by XmlSerializer; only PrinterName, DistanciaCabezal,
    /// IsContinuousPaperDefecto and IsRewinderEnabled persist.
    /// </summary>
    public class ApmPrinterData : NotifyPropertyClass
    {
        private int distanciaCabezal;
        private int contraste;
        private int velocidad;
        /// <summary>
        /// Separate from isContinuousPaperDefecto below: this one backs an XmlIgnore property,
        /// while the other persists.
        /// </summary>
        private bool isContinuosPaper;
        private bool isContinuousPaperDefecto;
        private bool isFulGraphicModeEnabled;
        private int frequenciaRefresco;
        private bool isRewinderEnabled;
        private String printerName;
        private int forwardFeed;

        public ApmPrinterData() 
        {
            // Defaults go through the setters, so each one raises a notification during
            // construction. Because XmlSerializer builds instances with this constructor, ignored
            // properties such as Contraste and Velocidad come back with these defaults after
            // deserialization.
            this.Contraste = 30;
            this.DistanciaCabezal = 300;
            this.IsRewinderEnabled = true;
            this.Velocidad = 0;
            this.IsContinuosPaper = false;
        }

        public String PrinterName
        {
            get { return printerName; }
            set
            {
                printerName = value;

                this.SendPropertyChanged("PrinterName");
            }
        }

        public int DistanciaCabezal
        {
            set
            {
                distanciaCabezal = value;

                this.SendPropertyChanged("DistanciaCabezal");
            }
            get { return distanciaCabezal; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int Contraste
        {
            set
            {
                contraste = value;

                this.SendPropertyChanged("Contraste");
            }
            get { return contraste; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int Velocidad
        {
            set
            {
                velocidad = value;

                this.SendPropertyChanged("Velocidad");
            }
            get { return velocidad; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsContinuosPaper
        {
            set
            {
                isContinuosPaper = value;

                this.SendPropertyChanged("IsContinuosPaper");
            }
            get { return isContinuosPaper; }
        }

        public bool IsContinuousPaperDefecto
        {
            get { return isContinuousPaperDefecto; }
            set
            {
                isContinuousPaperDefecto = value;

                this.SendPropertyChanged("IsContinuousPaperDefecto");
            }
        }

        public bool IsRewinderEnabled
        {
            set
            {
                isRewinderEnabled = value;

                this.SendPropertyChanged("IsRewinderEnabled");
            }
            get { return isRewinderEnabled; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsFullGraphicModeEnabled
        {
            set
            {
                isFulGraphicModeEnabled = value;

                this.SendPropertyChanged("IsFullGraphicModeEnabled");
            }
            get { return isFulGraphicModeEnabled; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int FrequenciaRefresco
        {
            get { return frequenciaRefresco; }
            set
            {
                frequenciaRefresco = value;

                SendPropertyChanged("FrequenciaRefresco");
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int ForwardFeed
        {
            get { return forwardFeed; }
            set
            {
                forwardFeed = value;
                SendPropertyChanged("ForwardFeed");
            }
        }

        public void Load(string printerName)
        {
            // The saved settings are loaded first, whatever the name, and an entry is then picked
            // by name.
            ApmPrinterSettingsSerializer serialized = ApmPrinterSettingsSerializer.Load();

            // ToUpper makes the match case-insensitive on the argument, so a lowercase spelling of
            // either name matches. A null printerName throws before any case is tried, and an
            // unknown name leaves this instance unchanged.
            switch (printerName.ToUpper())
            {
                case "CP 290 HRS":
                    // The first name only sets PrinterName, and only when ReceiptPrinter was
                    // saved; none of that entry's stored values are copied.
                    if (serialized.ReceiptPrinter != null)
                    {
                        this.PrinterName = "CP 290 HRS";
                    }
                    break;
                case "EPELSA LPM BOARD":
                    if (serialized.LabelPrinter != null)
                    {
                        // Copies four values from the saved LabelPrinter entry, and a null
                        // PrinterData throws on the first read. Contraste, Velocidad and the other
                        // non-persisted settings keep their current values.
                        ApmPrinterData data = serialized.LabelPrinter.PrinterData;
                        this.IsRewinderEnabled = data.isRewinderEnabled;
                        this.DistanciaCabezal = data.DistanciaCabezal;
                        this.IsContinuousPaperDefecto = data.IsContinuousPaperDefecto;
                        this.PrinterName = "EPELSA LPM BOARD";
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
