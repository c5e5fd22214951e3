/*
 * Abstract base for a device port that keeps the port name, a process value, a state value and two
 * thread slots for reading and writing. Opening, closing, reading, the three write forms (text,
 * bytes, one character code) and the OnError event are all left to subclasses. Subclasses reach
 * the threads through the protected HiloLeer and HiloEscribir properties. NumeroPuerto is worked
 * out from the name on every read.
 */
using System;
using System.Threading;

namespace DRADEVO.Base.Dispositivos
{
    public abstract class Puerto
    {
        #region Miembros de la entidad

        private string FNombrePuerto;
        private enumProcesoPuerto FProceso;
        private enumEstadoPuerto FEstado;

        /// <summary>
        /// These are never created or started in this class; subclasses assign them through the
        /// protected properties.
        /// </summary>
        private Thread FHiloLeer;
        private Thread FHiloEscribir;

        #endregion

        #region Propiedades de la entidad

        public string NombrePuerto
        {
            get { return FNombrePuerto; }
            set { FNombrePuerto = value; }
        }

        public int NumeroPuerto
        {
            get { return this.GetNumeroPuerto(); }
        }

        public enumProcesoPuerto Proceso
        {
            get { return FProceso; }
            set { FProceso = value; }
        }

        public enumEstadoPuerto Estado
        {
            get { return FEstado; }
            set { FEstado = value; }
        }

        protected Thread HiloLeer
        {
            get { return FHiloLeer; }
            set { FHiloLeer = value; }
        }

        protected Thread HiloEscribir
        {
            get { return FHiloEscribir; }
            set { FHiloEscribir = value; }
        }

        #endregion

        #region Eventos

        public abstract event ErrorDispositivoEventHandler OnError;                

        #endregion

        #region Métodos abstractos

        public abstract bool Abrir(String NombrePuerto);

        public abstract bool Cerrar();

        public abstract void Leer();

        public abstract void Escribir(String Datos, bool autoCerrarPuerto);

        public abstract void Escribir(byte[] Datos, bool autoCerrarPuerto);

        public abstract void Escribir(int CaracterAscii, bool autoCerrarPuerto);

        #endregion

        #region Métodos privados

        /// <summary>
        /// Only the last character of NombrePuerto is parsed: "COM3" gives 3. An empty name gives
        /// -1, and so does a last character that is not a digit, through the caught conversion
        /// exception. A null name throws at the Length check.
        /// </summary>
        private int GetNumeroPuerto()
        {
            int aux = 0;
            if (this.NombrePuerto.Length > 0)
            {
                try
                {
                    aux = Convert.ToInt32(this.NombrePuerto.Substring(this.NombrePuerto.Length - 1));
                }
                catch (Exception)
                {
                    aux = -1;
                }
            }
            else
            {
                aux = -1;
            }
            return aux;
        }        

        #endregion
    }
}
