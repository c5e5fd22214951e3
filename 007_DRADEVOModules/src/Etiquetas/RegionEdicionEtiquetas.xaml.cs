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
    }
}
