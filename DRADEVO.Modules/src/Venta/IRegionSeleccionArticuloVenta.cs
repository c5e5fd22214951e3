/*
 * Item-selection region for a sale that exposes its item controller, the enabled, visible and
 * configuration-mode flags, and its layout configuration. It can clear the current selection and
 * raises OnArticuloSeleccionado when an item is picked.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Controls;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Venta
{
    public interface IRegionSeleccionArticuloVenta
    {
        IControllerArticulo Controller { get; }
        bool IsRegionEnabled { get; set; }
        bool IsRegionVisible { get; set; }
        bool IsModoConfiguracionActivo { get; set; }
        ConfiguracionSeleccionArticuloVenta Configuracion { get; set; }

        void DeseleccionarArticulo();

        event ItemSelectedEventHandler OnArticuloSeleccionado;
    }
}
