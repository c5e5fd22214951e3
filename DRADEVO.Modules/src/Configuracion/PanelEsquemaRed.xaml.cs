/*
 * Shows or hides this WPF panel from the current terminal's network connection type. Initialize
 * captures the terminal, subscribes to its changes and refreshes once, after which every property
 * change refreshes again.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using System.ComponentModel;
using System.Windows;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Lógica de interacción para PanelEsquemaRed.xaml
    /// </summary>
    public partial class PanelEsquemaRed
    {
        private Terminal currentTerminal;

        public PanelEsquemaRed()
        {
            this.InitializeComponent();
        }

        public void Initialize(IModelNetwork modelNetwork)
        {
            this.currentTerminal = modelNetwork.CurrentTerminal;
            // Any property change, whatever its name, re-evaluates both visibilities.
            this.currentTerminal.PropertyChanged += currentTerminal_PropertyChanged;
            this.Refresh();
        }

        private void currentTerminal_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Refresh();
        }

        private void Refresh()
        {
            // A NoConectado terminal collapses the whole panel, so panelCentral's own setting then
            // has no visible effect.
            this.Visibility = (this.currentTerminal.TipoConexion == (int)TipoConexionRed.NoConectado) ?
                Visibility.Collapsed : Visibility.Visible;

            // Both conditions must hold: a network server not connected to central keeps this
            // section collapsed.
            this.panelCentral.Visibility = (this.currentTerminal.TipoConexion == (int)TipoConexionRed.ServidorRed
                && this.currentTerminal.IsConectadoCentral) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
