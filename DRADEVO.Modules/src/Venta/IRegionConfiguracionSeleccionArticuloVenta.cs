/*
 * Region that shows and edits a ConfiguracionSeleccionArticuloVenta; Show takes the sale type, a
 * zoom number and a configuration-screen flag, and edits are reported through
 * OnConfiguracionChanged.
 */
using DRADEVO.Entities;

namespace DRADEVO.Modules.Venta
{
    public interface IRegionConfiguracionSeleccionArticuloVenta
    {
        ConfiguracionSeleccionArticuloVenta Configuracion { get; set; }

        void Show(enumTipoVenta tipoVenta, int numeroZoom, bool isPantallaConfiguracion);

        void Hide();

        event ConfiguracionSeleccionArticuloVentaChangedEventHandler OnConfiguracionChanged;
    }

    public delegate void ConfiguracionSeleccionArticuloVentaChangedEventHandler(object sender, ConfiguracionSeleccionArticuloVentaChangedEvent e);
}
