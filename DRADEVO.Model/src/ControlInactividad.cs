using System;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using DRADEVO.Base;
using EPELSA;

namespace DRADEVO.Model
{
    /// <summary>
    /// Implementación de IControlInactividad
    /// </summary>
    public class ControlInactividad : IControlInactividad
    {
        /// <summary>
        /// The inactivity check runs every 250 ms, which is how precise the timeout is.
        /// </summary>
        private const int TIEMPO_COMPROBACION_INACTIVIDAD = 250; //millisegundos

        #region PInvoke

        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        static extern bool GetLastInputInfo(ref LASTINPUTINFO lastInputInfo);

        /// <summary>
        /// Estructura usada para obtener el tamaño de LASTINPUTINFO.
        /// </summary>
        private struct Win32LastInputInfo
        {
            internal uint cbSize;
            internal uint dwTime;

            /// <summary>
            /// Marshal.SizeOf gives the size of the struct's unmanaged layout, which is the value
            /// cbSize must hold.
            /// </summary>
            internal static readonly int SizeOf =
                Marshal.SizeOf(typeof(Win32LastInputInfo));
        }
        #endregion

        #region Campos

        #region Activado y estado

        /// <summary>
        /// Indicamos si la clase ha sido inicializada
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// Campo que indica si esta en estado de inactividad
        /// </summary>
        private bool isEstadoInactividad;

        /// <summary>
        /// Indica si esta activado
        /// </summary>
        private bool isEnabled;

        #endregion

        #region Control del tiempo

        /// <summary>
        /// Momento en que se detectó la última actividad
        /// </summary>
        private DateTime timeLastActivity;


        /// <summary>
        /// Estructura que almacena el evento de última actividad
        /// de windows.
        /// </summary>
        private LASTINPUTINFO lastInputBuffer;

        /// <summary>
        /// Tics
        /// </summary>
        private uint lastInputTick;

        #endregion

        #region Temporizador

        /// <summary>
        /// Temporizador que recorrerá todo el tiempo que llevamos
        /// sin actividad e indicara que hay inactividad si es el caso.
        /// </summary>
        DispatcherTimer timer;
        #endregion

        #region Info de la balanza

        /// <summary>
        /// Última info recibida de la balanza.
        /// Si recibimos una info que difiere de la última, consideramos
        /// que hay actividad.
        /// </summary>
        private DisplayInfo lastDisplayInfo;

        #endregion

        #endregion

        #region Construcción

        /// <summary>
        /// Constructor
        /// </summary>
        public ControlInactividad()
        {
            // GetLastInputInfo needs cbSize set to the size of the struct.
            lastInputBuffer.cbSize = (uint)Win32LastInputInfo.SizeOf;
            isInitialized = false;
            isEstadoInactividad = false;
            isEnabled = true;
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(timer_Tick);
        }

        #endregion

        #region Propiedades

        /// <summary>
        /// Obtiene o establece el estado actual de inactividad.
        /// Si se pone el mismo estado no cambia.
        /// Si se pasa a estado inactivo salta el evento OnInactividadDetectada
        /// y en caso contrario OnActividadDetectada
        /// </summary>
        public bool IsEstadoInactividad
        {
            get { return isEstadoInactividad; }
            // Events are raised only when the state changes, not on every tick.
            set
            {
                if (isEstadoInactividad != value)
                {
                    isEstadoInactividad = value;
                    if (isEstadoInactividad)
                        SenOnInactividadDetectada();
                    else
                        SendOnActividadDetectada();
                }
            }
        }

        /// <summary>
        /// Indica si el funcionamiento del control esta activo.
        /// Es útil para desactivar la inactividad cuando estamos en una edición del Tpv,
        /// al invocar la pantalla del escaner de empleados por ejemplo
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                // Turning the control off removes the Tick handler but leaves the timer running;
                // turning it on restarts the inactivity count from now.
                if (isEnabled != value)
                {
                    isEnabled = value;
                    if (isEnabled)
                    {
                        timeLastActivity = DateTime.Now;
                        // Tick handlers are added and removed here only when the value changes, so
                        // the handler is never attached twice.
                        timer.Tick += new EventHandler(timer_Tick);
                    }
                    else
                        timer.Tick -= new EventHandler(timer_Tick);
                }
            }
        }

        /// <summary>
        /// Minutos de inactividad.
        /// Si lo establecemos a 0 se desactiva la gestión de inactividad
        /// </summary>
        public int MinutosInactividad { get; set; }

        #endregion

        #region Métodos

        /// <summary>
        /// Inicializamos la clase de control de inactividad
        /// </summary>
        /// <param name="minutosInactividad"></param>
        public void Initialize(int minutosInactividad)
        {
            try
            {
                MinutosInactividad = minutosInactividad;

                timeLastActivity = DateTime.Now;
                // Only the first call subscribes to the scale and starts the timer; later calls
                // just update the minutes and reset the clock.
                if (!isInitialized)
                {
                    IScale scale = DRADEVO.Base.Container.Instance.Get<IScale>();
                    scale.Refresh += new EventHandler<RefreshEventArgs>(scale_Refresh);

                    timer.Interval = new TimeSpan(0, 0, 0, 0, TIEMPO_COMPROBACION_INACTIVIDAD);
                    timer.Start();
                }
            }
            finally
            {
                // Set even if getting the scale fails, so later calls never retry the
                // subscription.
                isInitialized = true;
            }
        }

        #endregion

        #region Eventos

        private void timer_Tick(object sender, EventArgs e)
        {
            //Comprobamos si ha habido alguna acción que nos indique actividad desde que hemos entrado por última vez aquí

            if (GetLastInputInfo(ref lastInputBuffer))
            {
                //Hay actividad de windows
                if (lastInputBuffer.dwTime != lastInputTick)
                {
                    lastInputTick = lastInputBuffer.dwTime;
                    timeLastActivity = DateTime.Now;
                }
                else
                {
                    //Comprobamos si no hay actividad durante los tiempos indicados

                    if (this.MinutosInactividad > 0)
                    {
                        //Obtenemos el tiempo transcurrido sin actividad
                        long msInactividad = (DateTime.Now.Ticks - timeLastActivity.Ticks) / 10000; //10.000 ticks equivalen a 1 milisegundo
                        // Example: 5 minutes means inactive after 300000 ms with no input.
                        IsEstadoInactividad = msInactividad >= (MinutosInactividad * 60000);
                    }
                    else
                        IsEstadoInactividad = false;
                }
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        private void scale_Refresh(object sender, RefreshEventArgs e)
        {
            // Only a change of weight counts as activity; refreshes with the same weight do not
            // reset the clock.
            if (lastDisplayInfo == null || lastDisplayInfo.Weight != e.DisplayInfo.Weight)
            {
                timeLastActivity = DateTime.Now;
                lastDisplayInfo = e.DisplayInfo;
            }
        }

        #endregion

        #region IControlInactividad Members

        public event EventHandler OnInactividadDetectada;

        private void SenOnInactividadDetectada()
        {
            if (OnInactividadDetectada != null)
                OnInactividadDetectada(this, new EventArgs());
        }

        public event EventHandler OnActividadDetectada;

        private void SendOnActividadDetectada()
        {
            if (OnActividadDetectada != null)
                OnActividadDetectada(this, new EventArgs());
        }

        #endregion
    }
}
