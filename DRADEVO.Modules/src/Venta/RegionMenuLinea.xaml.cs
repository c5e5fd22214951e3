using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Menú de acciones sobre las líneas seleccionadas del subtotal (ComandosMenuLinea), según los
    /// permisos del subtotal.
    /// </summary>
    public partial class RegionMenuLinea : UserControl
    {
        private ComandosMenuLinea comandos;
        private bool isRegionVisible;

        public RegionMenuLinea()
        {
            InitializeComponent();
            comandos = new ComandosMenuLinea();
            toolBar.ItemsSource = comandos;
            toolBar.ComandoSelected += toolBar_ComandoSelected;
            Visibility = Visibility.Collapsed;
        }

        public event ComandoSelectedEventHandler OnComandoSelected;

        public void InitializeComandos(ModelPermisosSubTotal permisos)
        {
            comandos.Initialize(permisos);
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
                    if (isRegionVisible)
                        Panel.Show();
                    else
                        Panel.Hide();
                }
            }
        }

        private void toolBar_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            if (OnComandoSelected != null)
                OnComandoSelected(this, e);
        }
    }
}
