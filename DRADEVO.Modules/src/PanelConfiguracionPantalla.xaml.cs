using System.Windows.Controls;
using DRADEVO.Recursos;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Pestaña de la pantalla del tipo de venta: posición del display y zoom de los artículos (lo que
    /// compara TipoVenta.IsSameVisualization). Se edita sobre la ficha en curso del controlador.
    /// </summary>
    public partial class PanelConfiguracionPantalla : UserControl
    {
        public PanelConfiguracionPantalla()
        {
            InitializeComponent();
            tbPosicionDisplay.Text = Strings.Get("sPosicionDisplay");
        }
    }
}
