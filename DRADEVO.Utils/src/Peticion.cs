/*
 * Holds licence request data: serial, order code, language, program and version, plus eight device
 * hash strings. It is exchanged as a fixed 13-element string array for encryption and is marked
 * for data contract serialization. ToArrayString and FromArrayString are virtual so Licencia can
 * wrap the layout with entries of its own.
 */
using System;
using System.Net.NetworkInformation;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace DRADEVO.Utils
{
    /// <summary>
    /// Clase que implementa una petición de licencia para un programa determinado
    /// </summary>
    [DataContract]
    public class Peticion : IPeticion
    {        
        /// <summary>
        /// Must match HardwarePC's slot count; the array layout places the devices at indices 5 to
        /// 12.
        /// </summary>
        public const int NUM_DEVICES = 8;

        [DataMember]
        protected string FSerialHardware;
        [DataMember]
        protected string FOrden;
        [DataMember]
        protected int FIdIdioma;
        [DataMember]
        protected int FIdPrograma;
        [DataMember]
        protected int FVersion;
        [DataMember]
        protected string[] FDevices;
        [DataMember]
        protected string DeviceId; //no es necesario

        #region constructor, destructor e inicialización
        public Peticion()
        {
            FDevices=new string[NUM_DEVICES];
        }

        /// <summary>
        /// Leaves all eight devices null; CrearPeticion fills them afterwards.
        /// </summary>
        public Peticion(string serialHardware, string orden, int idIdioma, int idPrograma, int version)
        {
            FSerialHardware = serialHardware;
            FOrden = orden;
            FIdIdioma = idIdioma;
            FIdPrograma = idPrograma;
            FVersion = version;
            FDevices = new string[NUM_DEVICES];
        }

        /// <summary>
        /// FDevices must exist before FromArrayString writes into it by index.
        /// </summary>
        public Peticion(string[] peticion)
        {
            FDevices = new string[NUM_DEVICES];
            FromArrayString(peticion);
        }
        #endregion

        #region propiedades
        public string SerialHardware
        {
            get { return FSerialHardware; }
            set { FSerialHardware = value; }
        }

        public string Orden
        {
            get { return FOrden; }
            set { FOrden = value; }
        }

        public int IdIdioma
        {
            get { return FIdIdioma; }
            set { FIdIdioma = value; }
        }

        public int IdPrograma
        {
            get { return FIdPrograma; }
            set { FIdPrograma = value; }
        }

        public int Version
        {
            get { return FVersion; }
            set { FVersion = value; }
        }

        /// <summary>
        /// The setter takes the array as given, but ToArrayString and FromArrayString still index
        /// eight entries.
        /// </summary>
        public string[] Devices
        {
            get { return FDevices; }
            set { FDevices = value; }
        }

        /// <summary>
        /// Concatenates the eight device strings in order; null entries add nothing.
        /// </summary>
        public string IdHardware
        {
            get 
            {
                string value = "";
                for (int i = 0; i < Devices.Length; i++)
                {
                    value += Devices[i];
                }
                return value;
            }
        }
        #endregion

        #region métodos de serialización
        /// <summary>
        /// Layout: 0 serial, 1 order, 2 language, 3 program and 4 version as decimal strings, then
        /// the devices at 5 to 12, for 13 entries in all.
        /// </summary>
        public virtual string[] ToArrayString()
        {
            string[] datos = new string[13];
            datos[0] = FSerialHardware; 
            datos[1] = FOrden;
            datos[2] = FIdIdioma.ToString();
            datos[3] = FIdPrograma.ToString();
            datos[4] = FVersion.ToString();
            for (int i = 0; i < NUM_DEVICES; i++)
            {
                datos[i + 5] = FDevices[i];
            }
            return datos;
        }

        /// <summary>
        /// Reads the same layout. A short array or a numeric field that is not an integer string is
        /// rethrown as one generic Exception, and fields read before the failure keep their new
        /// values.
        /// </summary>
        protected virtual void FromArrayString(string[] peticion)
        {
            try
            {
                FSerialHardware = peticion[0];
                FOrden = peticion[1];
                FIdIdioma = Convert.ToInt32(peticion[2]);
                FIdPrograma = Convert.ToInt32(peticion[3]);
                FVersion = Convert.ToInt32(peticion[4]);
                for (int i = 0; i < NUM_DEVICES; i++)
                {
                    FDevices[i] = peticion[i + 5];
                }
            }
            catch (Exception)
            {
                throw new Exception("Received hardware plots have not correctly populated.");
            }
        }
        #endregion

        /// <summary>
        /// Shows device slots only as [1] when present and [0] when null or empty, never the hash
        /// values.
        /// </summary>
        public override string ToString()
        {
            string retorno = "[SerialHardware:" + SerialHardware + "]";
            retorno += "[Orden:" + Orden + "]";
            retorno += "[Idioma:" + IdIdioma.ToString() + "]";
            retorno += "[Programa:" + IdPrograma.ToString() + "]";
            retorno += "[Version:" + Version.ToString() + "]";
            int i;
            for (i = 0; i < NUM_DEVICES; i++)
            {
                retorno += (String.IsNullOrEmpty(Devices[i])) ? "[0] " : "[1] ";
            }
            return retorno;
        }
    }
}
