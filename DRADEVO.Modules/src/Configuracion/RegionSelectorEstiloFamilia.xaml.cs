using System;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Controls;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Globo con los estilos de familia (EstiloFamilia.Estilos); al pulsar uno se avisa con
    /// OnEstiloFamiliaSelected; quien lo usa lo oculta con IsRegionVisible.
    /// </summary>
    public partial class RegionSelectorEstiloFamilia : UserControl, IRegionSelectorEstiloFamilia
    {
        private bool isRegionVisible;

        public event EventHandler<EstiloFamiliaSelectedEventArgs> OnEstiloFamiliaSelected;

        public RegionSelectorEstiloFamilia()
        {
            this.InitializeComponent();

            Panel.OnPanelClosed += delegate { IsRegionVisible = false; };
            ListBoxEstilos.SelectionChanged += new SelectionChangedEventHandler(ListBoxEstilos_SelectionChanged);
        }

        public bool IsRegionVisible
        {
            get { return isRegionVisible; }
            set
            {
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;
                    if (isRegionVisible)
                    {
                        // La lista se carga al mostrarse: los estilos leen sus imágenes de los recursos de la aplicación.
                        ListBoxEstilos.ItemsSource = EstiloFamilia.Estilos;
                        ListBoxEstilos.SelectedItem = null;
                        Panel.Show();
                    }
                    else
                    {
                        Panel.Hide();
                    }
                }
            }
        }

        public PosicionFlecha PosicionFlecha
        {
            get { return Panel.PosicionFlecha; }
            set { Panel.PosicionFlecha = value; }
        }

        private void ListBoxEstilos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EstiloFamilia estilo = ListBoxEstilos.SelectedItem as EstiloFamilia;

            if (estilo != null && OnEstiloFamiliaSelected != null)
            {
                OnEstiloFamiliaSelected(this, new EstiloFamiliaSelectedEventArgs(estilo));
            }
        }

        object IRegion.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }

    public class EstiloFamiliaSelectedEventArgs : EventArgs
    {
        public EstiloFamiliaSelectedEventArgs(EstiloFamilia estiloFamilia)
        {
            this.EstiloFamilia = estiloFamilia;
        }

        public EstiloFamilia EstiloFamilia { get; private set; }
    }
}
