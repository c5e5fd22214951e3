/*
 * Base for devices reached through a port. It keeps a port number, builds a readable port
 * description from the device's interface kind, and routes port errors into the device's error
 * event. Subclasses supply the concrete Puerto. Assign the port before setting the number, because
 * the number setter renames a serial port that is already attached.
 */
using DRADEVO.Base.Informes;

namespace DRADEVO.Base.Dispositivos
{
    public abstract class DispositivoPuerto : Dispositivo
    {
        protected Puerto FPuerto;
        private int FNumeroPuerto;

        public abstract Puerto Puerto
        {
            get;
            set;
        }

        public DispositivoPuerto()
            : base() { }

        [Parametro(Id = 2)]
        public int NumeroPuerto
        {
            get { return FNumeroPuerto; }
            // The number is stored first and the serial port is then renamed from it, so 3 gives
            // the name COM3. Ports of other kinds keep their names, and the change notification is
            // sent in every case.
            set
            {
                FNumeroPuerto = value;
                if (this.Puerto is PuertoSerie)
                {
                    this.Puerto.NombrePuerto = "COM" + FNumeroPuerto;
                }
                SendPropertyChanged("NumeroPuerto");
            }
        }

        public string DescripcionPuerto
        {
            get
            {
                // Serial, parallel and USB devices report the not-configured text for port 0 and
                // otherwise a label plus the number; serial port 2 gives "PuertoSerie :  COM 2".
                // Spooler devices depend only on having a non-empty Name, and unlisted interface
                // values fall through to not configured.
                switch ((enumInterfazDispositivo)Interfaz)
                {
                    case enumInterfazDispositivo.Serie:
                        if (NumeroPuerto == 0)
                        {
                            return "NoConfigurado";
                        }
                        return "PuertoSerie" +  " :  COM " + NumeroPuerto.ToString();
                    case enumInterfazDispositivo.Paralelo:
                        if (NumeroPuerto == 0)
                        {
                            return "NoConfigurado";
                        }
                        return "PuertoParalelo" + " :  LPT " + NumeroPuerto.ToString();
                    case enumInterfazDispositivo.Usb:
                        if (NumeroPuerto == 0)
                        {
                            return "NoConfigurado";
                        }
                        return "PuertoUSB" + " :  USB " + NumeroPuerto.ToString();
                    case enumInterfazDispositivo.Telefonico:
                        return "";
                    case enumInterfazDispositivo.Teclado:
                        return "ConectadoATeclado";
                    case enumInterfazDispositivo.WinSpool:
                        if (Name == "")
                        {
                            return "NoConfigurado";
                        }
                        return "";
                    case enumInterfazDispositivo.Memoria:
                        return "";
                    case enumInterfazDispositivo.Software:
                        return "";
                    default:
                        return "NoConfigurado";
                }
            }
        }

        protected void ControlarErroresPuerto()
        {
            if (this.Puerto != null)
            {
                // Each call adds another handler, so calling it twice for the same port raises
                // every port error twice. Every port error is reported under the same fixed title,
                // with the port's message as detail.
                this.Puerto.OnError += (sender, e) =>
                {
                    RaiseError("Error de dispositivo", e.Message);
                };
            }
        }
    }
}
