/*
 * Records one user's stay in a section: the entry and exit times, the elapsed minutes, and display
 * strings derived from them. DateTime.MinValue stands for "not set" throughout, and every label
 * and IsSalidaRegistrada test for it. Setters of the persisted fields set IsModified and raise
 * SendPropertyChanged for the field and for each label computed from it, so bindings to those
 * read-only labels also refresh. RegistrarSalida sets the exit time and TiempoTotal together, with
 * both ends truncated to whole minutes.
 */
using System;
using System.Runtime.Serialization;
using DRADEVO.Base;
using static DRADEVO.Recursos.Strings;

namespace DRADEVO.Entities {
    /// <summary>
    /// Only members marked DataMember take part in data-contract serialization, so NombreSeccion,
    /// IsRegistroActivo and the computed labels are left out.
    /// </summary>
    [DataContract]
    public class RegistroEntrada : Entidad {
        private int idUsuario;
        private int idSeccion;
        private DateTime fechaEntrada;
        private DateTime fechaSalida;
        /// <summary>
        /// Elapsed whole minutes between entry and exit, as computed by RegistrarSalida.
        /// LabelTiempoTotal splits it into hours and minutes.
        /// </summary>
        private long tiempoTotal;
        private string nombreSeccion;
        private bool isRegistroActivo;

        [DataMember]
        public Guid IdRegistroEntrada { get; set; }

        [DataMember]
        public int IdUsuario {
            get { return idUsuario; }
            set {
                if(idUsuario != value) {
                    idUsuario = value;
                    IsModified = true;
                    SendPropertyChanged("IdUsuario");
                }
            }
        }

        [DataMember]
        public int IdSeccion {
            get { return idSeccion; }
            set {
                if(idSeccion != value) {
                    idSeccion = value;
                    IsModified = true;
                    SendPropertyChanged("IdSeccion");
                }
            }
        }

        [DataMember]
        public DateTime FechaEntrada {
            get { return fechaEntrada; }
            set {
                if(fechaEntrada != value) {
                    fechaEntrada = value;
                    IsModified = true;
                    // The entry labels have no setters of their own, so they are notified from
                    // here whenever the entry time changes.
                    SendPropertyChanged("LabelFechaEntrada");
                    SendPropertyChanged("LabelHoraEntrada");
                    SendPropertyChanged("FechaEntrada");
                }
            }
        }

        [DataMember]
        public DateTime FechaSalida {
            get { return fechaSalida; }
            set {
                if(fechaSalida != value) {
                    fechaSalida = value;
                    IsModified = true;
                    // IsSalidaRegistrada is notified too, because it flips when the exit moves to
                    // or from MinValue.
                    SendPropertyChanged("LabelFechaSalida");
                    SendPropertyChanged("LabelHoraSalida");
                    SendPropertyChanged("IsSalidaRegistrada");
                    SendPropertyChanged("FechaSalida");
                }
            }
        }

        [DataMember]
        public long TiempoTotal {
            get { return tiempoTotal; }
            set {
                if(tiempoTotal != value) {
                    tiempoTotal = value;
                    IsModified = true;
                    SendPropertyChanged("LabelTiempoTotal");
                    SendPropertyChanged("TiempoTotal");
                }
            }
        }

        public string LabelFechaEntrada {
            get {
                var result = FechaEntrada != DateTime.MinValue ? FechaEntrada.ToString("dd MMM yyyy", Cultura.DateTimeFormat) : "";
                return result;
            }
        }

        public string LabelHoraEntrada {
            get {
                var result = FechaEntrada != DateTime.MinValue ? FechaEntrada.ToString("HH:mm") : "";
                return result;
            }
        }

        public string LabelFechaSalida {
            get {
                var result = FechaSalida != DateTime.MinValue ? FechaSalida.ToString("dd MMM yyyy", Cultura.DateTimeFormat) : "";
                return result;
            }
        }

        public string LabelHoraSalida {
            get {
                string result = "";
                // A missing exit shows the placeholder "--:--", while a missing entry hour shows
                // an empty string.
                if(FechaSalida == DateTime.MinValue) {
                    result = "--:--";
                }
                else {
                    result = FechaSalida.ToString("HH:mm");
                }

                return result;
            }
        }

        public string LabelTiempoTotal {
            get {
                var result = "";

                // The label stays empty until both times are set. With TiempoTotal in minutes, 515
                // gives 8 hours and 35 left over, shown as "8h 35min". 480 gives just "8h" because
                // the zero minutes part is dropped.
                if(FechaSalida != DateTime.MinValue && FechaEntrada != DateTime.MinValue) {
                    var horas = TiempoTotal/60;
                    var minutos = TiempoTotal%60;

                    result = horas + "h";
                    if(minutos > 0) {
                        result = result + " " + minutos + "min";
                    }
                }

                return result;
            }
        }

        public string NombreSeccion {
            get { return nombreSeccion; }
            set {
                if(nombreSeccion != value) {
                    nombreSeccion = value;
                    SendPropertyChanged("NombreSeccion");
                }
            }
        }

        public bool IsSalidaRegistrada {
            get { return FechaSalida != DateTime.MinValue; }
        }

        /// <summary>
        /// Like NombreSeccion, this setter only raises change notification. It neither sets
        /// IsModified nor is serialized.
        /// </summary>
        public bool IsRegistroActivo {
            get { return isRegistroActivo; }
            set {
                if(isRegistroActivo != value) {
                    isRegistroActivo = value;
                    SendPropertyChanged("IsRegistroActivo");
                }
            }
        }

        public void RegistrarSalida(DateTime fechaSalida) {
            // An exit at or after the current time is clamped to now. In either case the seconds
            // are dropped before going through the FechaSalida setter, whose notifications fire
            // before TiempoTotal is recomputed.
            FechaSalida = fechaSalida >= DateTime.Now ? NormalizarFecha(DateTime.Now) : NormalizarFecha(fechaSalida);
            // This reads the backing field directly. The entry is truncated to the minute as well,
            // so both ends are compared in whole minutes.
            var fEntrada = NormalizarFecha(fechaEntrada);
            // The tick difference is converted to milliseconds and then integer-divided to
            // minutes. For example, entry 08:15:40 and exit 16:50:10 normalize to 08:15 and 16:50,
            // which gives 515.
            var tiempoTranscurrido = (FechaSalida.Ticks - fEntrada.Ticks) / TimeSpan.TicksPerMillisecond;
            // An exit earlier than the entry produces a negative count, which Math.Max turns into
            // 0.
            TiempoTotal = Math.Max(0, tiempoTranscurrido / 60000); // 60 seg en ms
        }

        /// <summary>
        /// Establece los segundos y milisegundos a cero
        /// </summary>
        /// <param name="fecha"></param>
        /// <returns></returns>
        private DateTime NormalizarFecha(DateTime fecha) {
            // MinValue is returned unchanged, so the "not set" marker survives. Any other value is
            // rebuilt from its date, hour and minute with seconds set to zero, and the rebuilt
            // value has Kind Unspecified.
            DateTime result = DateTime.MinValue;
            if(fecha != DateTime.MinValue) {
                result = new DateTime(fecha.Year, fecha.Month, fecha.Day, fecha.Hour, fecha.Minute, 0);
            }

            return result;
        }
    }
}
