using System.Windows;
using System.Windows.Controls;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Diagrama de los pasos de la venta de cada artículo para un tipo de venta: se selecciona el
    /// artículo y, si el tipo lo pide, se imprime su etiqueta (como PanelDiagramaTotal para el total).
    /// </summary>
    public partial class PanelDiagramaVenta : UserControl
    {
        public PanelDiagramaVenta()
        {
            InitializeComponent();
        }

        public void Initialize(Entities.TipoVenta tipo)
        {
            text1.Text = Strings.Get("sSeleccioneArticulo");
            text2.Text = Strings.Get("sImprimirEtiqueta");

            Celda2.Visibility = tipo.Venta_ImprimirEtiqueta ? Visibility.Visible : Visibility.Collapsed;
            linea1.Visibility = Celda2.Visibility;
        }
    }
}
