using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Evento que indica que la configuración de SeleccionArticuloVenta ha cambiado
    /// </summary>
    public class ConfiguracionSeleccionArticuloVentaChangedEvent : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConfiguracionSeleccionArticuloVentaChangedEvent(ConfiguracionSeleccionArticuloVenta configuracion)
        {
            // The configuration is stored as given; null is not rejected.
            this.Configuracion = configuracion;
        }

        /// <summary>
        /// Datos de la configuración
        /// </summary>
        public ConfiguracionSeleccionArticuloVenta Configuracion { get; private set; }
    }
}
