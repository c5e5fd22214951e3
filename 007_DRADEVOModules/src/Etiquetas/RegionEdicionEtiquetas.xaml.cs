using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Etiquetas
{
    /// <summary>
    /// Región de edición de RegionEtiquetas: la descripción de la plantilla y su editor.
    /// </summary>
    public partial class RegionEdicionEtiquetas : UserControl
    {
        public RegionEdicionEtiquetas()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Alterna la pantalla completa del editor: en ella se ocultan la descripción y la barra de
        /// edición.
        /// </summary>
        public void SwitchPantallaCompleta()
        {
            IControllerEtiqueta controller = (IControllerEtiqueta)DataContext;
            controller.IsPantallaCompleta = !controller.IsPantallaCompleta;
            Visibility visibilidad = controller.IsPantallaCompleta ? Visibility.Collapsed : Visibility.Visible;
            tBoxDescripcion.Visibility = visibilidad;
            controller.ToolBarEdicionEtiquetas.Visibility = visibilidad;
        }
    }
}
