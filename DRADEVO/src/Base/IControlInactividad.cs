using System;

namespace DRADEVO.Base
{
    /// <summary>
    /// Métodos relacionados con la comprobación de la inactividad del usuario 
    /// (s/ la posición del puntero en pantalla y el paso del tiempo).
    /// </summary>
    public interface IControlInactividad
    {
        /// <summary>
        /// IsEstadoInactividad reports the current state. IsEnabled switches the detection on or
        /// off.
        /// </summary>
        bool IsEstadoInactividad { get; }
        bool IsEnabled { get; set; }

        int MinutosInactividad { get; set; }        

        /// <summary>
        /// The threshold is given in whole minutes. MinutosInactividad can also change it later.
        /// </summary>
        void Initialize(int minutosInactividad);

        /// <summary>
        /// Producido cuando la aplicación detecta inactividad del usuario.
        /// </summary>
        event EventHandler OnInactividadDetectada;

        /// <summary>
        /// Producido cuando la aplicación ha detectado actividad del usuario.
        /// </summary>
        event EventHandler OnActividadDetectada;
    }
}
