/*
 * Shows network configuration progress. Its close button hides the panel and raises OnClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Lógica de interacción para PanelProgresoCambiosRed.xaml
    /// </summary>
    public partial class PanelProgresoCambiosRed : UserControl
    {
        public event EventHandler OnClosed;

        public PanelProgresoCambiosRed()
        {
            InitializeComponent();

            tbConfiguracionRed.Text = Strings.Get("sConfiguracionRed");

            btCerrar.Click += new RoutedEventHandler(btCerrar_Click);
        }

        private void btCerrar_Click(object sender, RoutedEventArgs e)
        {
            // The panel is hidden before OnClosed is raised, so listeners already see it hidden.
            Visibility = System.Windows.Visibility.Hidden;

            if (OnClosed != null) OnClosed(this, new EventArgs());
        }
    }
}
