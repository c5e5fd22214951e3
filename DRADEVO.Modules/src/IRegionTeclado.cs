using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Interfaz para las regiones que implementen un teclado numérico
    /// </summary>
    public interface IRegionTeclado
    {
        /// <summary>
        /// Mostrar u ocultar la región del teclado. Usada en la ventana de cobro con lector magnético.
        /// </summary>
        bool IsRegionVisible { get; set; }

        /// <summary>
        /// Texto en el teclado asociado al control.
        /// </summary>
        String Text { get; set; }

        /// <summary>
        /// Mostrar u ocultar el teclado alfabético (sólo en versiones que lo soporten, como RegionTecladoTtf)
        /// </summary>
        /// <param name="value">true para mostrar</param>
        void ShowTecladoAlfabetico(bool value);

        /// <summary>
        /// Enables or disables the alphabetic keyboard of the on-screen keypad; it does not show or
        /// hide it, which is the job of ShowTecladoAlfabetico.
        /// </summary>
        void SetTecladoAlfabeticoEnabled(bool enabled);

        /// <summary>
        /// Evento asociado con la pulsación de teclas en el teclado.
        /// </summary>
        event NotificacionTecladoEventHandler OnNotificacionTeclado;
    }
}
