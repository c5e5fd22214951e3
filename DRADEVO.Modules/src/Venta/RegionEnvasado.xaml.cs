using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Región del envasado en la pantalla de venta; la vista de venta decide cuándo se ve.
    /// </summary>
    public partial class RegionEnvasado : UserControl, IRegionEnvasado
    {
        private bool isRegionVisible = false;

        public RegionEnvasado()
        {
            InitializeComponent();
        }

        public bool IsRegionVisible
        {
            get { return isRegionVisible; }
            set
            {
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;
                    Visibility = isRegionVisible ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
    }
}
