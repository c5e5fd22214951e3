/*
 * Binds two checkboxes to a sales configuration model: one for whether training-mode sales affect
 * stock, and one for packaging sales. Initialize stores the model and copies its values into the
 * checkboxes, and each click writes the new checkbox state back through the model's setter. Until
 * Initialize is called, refreshing and clicking do nothing.
 */
using DRADEVO.Model;

namespace DRADEVO.Modules
{
    using System.Windows;
    using System.Windows.Controls;
    using Base;
    using DRADEVO.Recursos;

    public partial class TabStock : UserControl
    {
        IModelConfiguracionVenta model;

        public TabStock()
        {
            InitializeComponent();

            this.chkRepercutirVentasEntrenamientoStock.Content = Strings.Get("sVentasModoTrainingRepercutenStock");
            this.chkRepercutirVentasEnvasadoStock.Content = Strings.Get("sVentasEnvasadoRepercutenStock");
        }

        public void Initialize(IModelConfiguracionVenta modelConfiguracionVenta)
        {
            this.model = modelConfiguracionVenta;
            this.RefreshValoresControles();
        }

        /// <summary>
        /// The training checkbox can only be changed when the model uses training mode. The
        /// packaging checkbox is checked only when the terminal record, its terminal and the flag
        /// are all present and the flag is true, so any null in that chain leaves it unchecked.
        /// </summary>
        public void RefreshValoresControles()
        {
            if (this.model == null)
            {
                return;
            }
            this.chkRepercutirVentasEntrenamientoStock.IsChecked = this.model.HasModeTrainingStock;
            this.chkRepercutirVentasEntrenamientoStock.IsEnabled = this.model.UsarModoTraining;
            this.chkRepercutirVentasEnvasadoStock.IsChecked = this.model.ModelSistema.FichaTerminal?.Terminal?.RepercutirStockVentasEnvasado == true;
        }

        private void chkRepercutirVentasEntrenamientoStock_Click(object sender, RoutedEventArgs e)
        {
            if (this.model != null)
            {
                // WPF toggles IsChecked before raising Click, so the value passed here is the new
                // setting.
                bool repercutirStockModoTrainingVentas = (sender as CheckBox).IsChecked.Value;
                model.SetRepercutirVentasModoTrainingEnStock(repercutirStockModoTrainingVentas);
            }
        }

        private void chkRepercutirVentasEnvasadoStock_Click(object sender, RoutedEventArgs e)
        {
            if (this.model != null)
            {
                bool repercutirStockVentasEnvasado = (sender as CheckBox).IsChecked.Value;
                model.SetRepercutirVentasModoEnvasadoEnStock(repercutirStockVentasEnvasado);
            }
        }
    }
}
