/*
 * Configuration tab with one checkbox for including packaged-goods sales in the cash count.
 * Initialize must run before any click, as it stores the model the click handler writes to.
 */
using System.Windows.Controls;
using DRADEVO.Model;
using DRADEVO.Recursos;
using System.Windows;

namespace DRADEVO.Modules
{
	/// <summary>
	/// Interaction logic for TabArqueo.xaml
	/// </summary>
	public partial class TabArqueo : UserControl
	{
		private IModelConfiguracionVenta model;

		public TabArqueo()
		{
			this.InitializeComponent();
			chkIncluirVentasEnvasadoEnArqueo.Content = Strings.Get("sIncluirVentasEnvasadoEnArqueo");
        }

        public void Initialize(IModelConfiguracionVenta modelConfiguracionVenta)
		{
			this.model = modelConfiguracionVenta;

			// Se recupera el valor de los modos de funcionamiento de la terminal
			IModelFichaTerminal fichaTerminal = this.model.ModelSistema.FichaTerminal;

			// Without a terminal record the box shows unchecked.
			if (fichaTerminal != null && fichaTerminal.Terminal != null)
            {
				chkIncluirVentasEnvasadoEnArqueo.IsChecked = fichaTerminal.Terminal.IncluirVentasEnvasadoEnArqueo;
			}
			else
			{
				chkIncluirVentasEnvasadoEnArqueo.IsChecked = false;
			}
		}

		#region EventHandlers
		private void chkIncluirVentasEnvasadoEnArqueo_Click(object sender, RoutedEventArgs e)
		{
            bool isChecked = (sender as CheckBox).IsChecked.Value;
			// Each click is written to the model immediately; there is no separate save step here.
			this.model.SetIncluirVentasEnvasadoEnArqueo(isChecked);
		}
        #endregion
	}
}
