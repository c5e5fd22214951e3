using DRADEVO.Base;
using DRADEVO.Recursos;
using System;
using System.Runtime.Serialization;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Only the ids are serialized. FechaEntrada and NombreSeccion are not DataMembers.
    /// </summary>
    [DataContract]
    public class RegistroEntradaActivo : Entidad
    {
        /// <summary>
        /// Obtiene o establece el identificador del Usuario.
        /// </summary>
        [DataMember]
        public Int32 IdUsuario { get; set; }

        /// <summary>
        /// Obtiene o establece el identificador del RegistroEntrada.
        /// </summary>
        [DataMember]
        public Guid IdRegistroEntrada { get; set; }

        /// <summary>
        /// Obtiene o establece el identificador de la Seccion.
        /// </summary>
        [DataMember]
        public Int32 IdSeccion { get; set; }

        /// <summary>
        /// Obtiene o establece la fecha de registro del RegistroEntrada.
        /// </summary>
        private DateTime fechaEntrada;
        public DateTime FechaEntrada
        {
            get
            {
                return this.fechaEntrada;
            }
            set
            {
                if (this.fechaEntrada != value)
                {
                    this.fechaEntrada = value;

                    // Both labels are derived from FechaEntrada and must be refreshed with it.
                    SendPropertyChanged("LabelFechaEntrada");
                    SendPropertyChanged("LabelHoraEntrada");
                    SendPropertyChanged("FechaEntrada");
                }
            }
        }

        /// <summary>
        /// Obtiene la fecha de registro convertido en formato string.
        /// </summary>
        public string LabelFechaEntrada
        {
            get
            {
                string fecha = "";
                // DateTime.MinValue means no entry time and yields an empty label.
                if (FechaEntrada != DateTime.MinValue)
                {
                    fecha = this.FechaEntrada.ToString("dd MMM yyyy", Strings.Cultura.DateTimeFormat);
                }

                return fecha;
            }
        }

        /// <summary>
        /// Obtiene la hora de registro convertido en formato string.
        /// </summary>
        public string LabelHoraEntrada
        {
            get
            {
                string fecha = "";
                if (FechaEntrada != DateTime.MinValue)
                {
                    // This is a 24-hour format. Example: 2:05 PM is shown as 14:05.
                    fecha = this.FechaEntrada.ToString("HH:mm");
                }

                return fecha;
            }
        }

        private string nombreSeccion;
        public string NombreSeccion
        {
            get
            {
                return this.nombreSeccion;
            }
            set
            {
                if (this.nombreSeccion != value)
                {
                    this.nombreSeccion = value;
                    SendPropertyChanged("NombreSeccion");
                }
            }
        }
    }
}
