/*
 * Defines the toolbar commands of an info panel in the sale view, and the panel control that shows
 * them. The toolbar and a cancel button appear only while the panel is unlocked. Choosing a
 * command runs it through the controller taken from DataContext and then locks the panel again.
 * While the panel is locked, releasing the mouse on the background rectangle raises
 * OnPanelInfoClick.
 */
using DRADEVO.Controls;
using DRADEVO.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRADEVO.Modules.Venta
{
	public class ComandosPanelInfo : DRADEVO.Base.ListaComandos
	{
		public const short CMD_CEROINICIAL = 1;
		public const short CMD_IMPRESORAS = 8;

		public ComandosPanelInfo()
		{
			AddComando(CMD_CEROINICIAL);
			AddComando(CMD_IMPRESORAS);
		}

		/// <summary>
		/// Builds the command for a known id and adds it to the list; any other id is ignored. The
		/// zero command is in selection group 0 with no margin, the print command has a margin of
		/// 10, and neither can stay selected.
		/// </summary>
		void AddComando(int id)
		{
			DRADEVO.Base.Comando comando;
			switch (id)
			{
				case CMD_CEROINICIAL:
					comando = new DRADEVO.Base.Comando(id, "", "Img_BotScale_CeroInicial");
					comando.SelectionGroup = 0;
					comando.CanSelectItem = false;
					comando.Margin = 0;
					Add(comando);
					break;
				case CMD_IMPRESORAS:
					comando = new DRADEVO.Base.Comando(id, "", "Img_BotScale_Imprimir");
					comando.CanSelectItem = false;
					comando.Margin = 10;
					Add(comando);
					break;
			}
		}

		public enum EstadoBotonPrecio
		{
			None = 0, Precio = 1,
			PLU = 2, Codigo = 3
		}

	}

	public partial class RegionPanelInfo : System.Windows.Controls.UserControl, IRegionPanelInfo
	{
		ComandosPanelInfo comandos;
		bool isRegionVisible;
		bool isUnlocked;

		public RegionPanelInfo()
		{
			InitializeComponent();

			RectanguloFondo.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(RectanguloFondo_PreviewMouseUp);

			comandos = new ComandosPanelInfo();
			toolBar.ItemsSource = comandos;
			toolBar.ComandoSelected += new DRADEVO.Base.ComandoSelectedEventHandler(toolBar_ComandoSelected);
			btCancelar.Click += new RoutedEventHandler(btCancelar_Click);
		}

		/// <summary>
		/// Reads DataContext on each access, so an IControllerVenta must be set there before a
		/// command is chosen.
		/// </summary>
		public IControllerVenta Controller { get { return (IControllerVenta)DataContext; } }

		private void toolBar_ComandoSelected(object sender, DRADEVO.Base.ComandoSelectedEventArgs e)
		{
			switch (e.Comando.Id)
			{
				case ComandosPanelInfo.CMD_CEROINICIAL:
					Controller.ModelVenta.ModelScale.ZeroAsync();
					break;
				case ComandosPanelInfo.CMD_IMPRESORAS:
					Controller.ViewVenta.LayoutVenta.ShowRegion(TipoRegionVenta.RegionPopupImpresoras);
					break;
			}
			// Any command, even an unhandled id, locks the panel again and hides the toolbar and
			// the cancel button.
			IsUnLocked = false;
		}

		private void RectanguloFondo_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (!isUnlocked && OnPanelInfoClick != null)
				OnPanelInfoClick(this, new System.EventArgs());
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
						this.Visibility = System.Windows.Visibility.Visible;
					else
						this.Visibility = System.Windows.Visibility.Collapsed;
				}
			}
		}

		void btCancelar_Click(object sender, RoutedEventArgs e)
		{
			IsUnLocked = false;
		}

		public bool IsUnLocked
		{
			get { return isUnlocked; }
			set
			{
				if (isUnlocked != value)
				{
					isUnlocked = value;
					toolBar.Visibility = (isUnlocked ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
					
					// The cancel button copies the toolbar's visibility so the two are always
					// shown or hidden together.
					btCancelar.Visibility = toolBar.Visibility;
				}
			}
		}

		#region events

		public event System.EventHandler OnPanelInfoClick;

		#endregion

	}

}
