/*
 * Hosts a balloon panel for editing the layout settings of the article-selection screen for a sale
 * type, and publishes each edit through OnConfiguracionChanged. Show loads a stored configuration
 * from ConfiguracionesTipoVenta with the change callback muted, so opening the panel raises no
 * change event. Later assignments of Configuracion, and each numeric or checkbox edit, do raise
 * it. Closing the balloon panel from its own UI goes through Hide, which raises OnClosed.
 */
using DRADEVO.Controls;
using DRADEVO.Entities;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Venta
{
	public partial class RegionConfiguracionSeleccionArticuloVenta : UserControl, IRegionConfiguracionSeleccionArticuloVenta
	{
		/// <summary>
		/// Every new value runs configuracion_changed, which forwards it as a change event unless
		/// Show has muted the callback.
		/// </summary>
		public static readonly DependencyProperty ConfiguracionProperty = DependencyProperty.Register("Configuracion", typeof(ConfiguracionSeleccionArticuloVenta), typeof(RegionConfiguracionSeleccionArticuloVenta), new PropertyMetadata(configuracion_changed));

		private bool isModoDesigner;

		/// <summary>
		/// Cleared only by Show while it loads a configuration, so that the assignment does not
		/// notify listeners.
		/// </summary>
		private bool isOnConfiguracionChangedEnabled = true;

		public ConfiguracionSeleccionArticuloVenta Configuracion
		{
			get { return (ConfiguracionSeleccionArticuloVenta)GetValue(ConfiguracionProperty); }
			set { SetValue(ConfiguracionProperty, value); }
		}

		public RegionConfiguracionSeleccionArticuloVenta()
		{
			InitializeComponent();
			// The control starts in designer mode, which shows the designer controls and uses the
			// larger, left-shifted balloon layout.
			IsModoDesigner = true;

			// Once the control is loaded, the XAML bindings resolve against this control's own
			// properties, such as Configuracion.
			this.Loaded += (sender, e) => { this.DataContext = this; };
			// Routing the panel's own close through Hide makes sure OnClosed is still raised.
			balloonPanel.OnPanelClosed += (sender, e) => { Hide(); };
		}

		static void configuracion_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var region = (RegionConfiguracionSeleccionArticuloVenta)d;
			var configuracion = (ConfiguracionSeleccionArticuloVenta)e.NewValue;
			if (region.isOnConfiguracionChangedEnabled)
				region.SendOnConfiguracionChanged();
		}

		bool IsModoDesigner
		{
			get { return isModoDesigner; }
			set
			{
				isModoDesigner = value;
				PanelDesigner.Visibility = (value ? Visibility.Visible : Visibility.Collapsed);
				// In designer mode the panel is 750 by 245 and moved 260 to the left; otherwise it
				// is 250 by 135 at the canvas origin.
				balloonPanel.Width = (value ? 750 : 250);
				balloonPanel.Height = (value ? 245 : 135);
				Canvas.SetLeft(balloonPanel, (value ? -260 : 0));
			}
		}

		public void Show(enumTipoVenta tipoVenta, int numeroZoom, bool isPantallaConfiguracion)
		{
			try
			{
				isOnConfiguracionChangedEnabled = false;
				balloonPanel.Show();
				this.Configuracion = ConfiguracionesTipoVenta.GetConfiguracion(tipoVenta, numeroZoom, isPantallaConfiguracion);
			}
			finally
			{
				// This runs in finally so that a failing lookup does not leave change events muted
				// for later edits.
				isOnConfiguracionChangedEnabled = true;
			}
		}

		public void Hide()
		{
			balloonPanel.Hide();
			SendOnClosed();
		}

		void Configuracion_OnNumericValueChanged(object sender, NumericValueChangedEventArgs e)
		{
			if (Configuracion == null)
				return;
			// Dispatches on the name of the edited numeric control; an unlisted name changes
			// nothing but still raises the change event below.
			switch ((sender as FrameworkElement).Name)
			{
				case "numericConfiguracion":
					enumTipoVenta tipoVenta = Configuracion.TipoVenta;
					bool isPantallaConfiguracion = Configuracion.IsPantallaConfiguracion;
					// The code switches to another stored configuration number only if one exists
					// for the current sale type and screen. Otherwise it keeps the current
					// configuration.
					if (ConfiguracionesTipoVenta.ExisteConfiguracion(tipoVenta, e.NewValue, isPantallaConfiguracion))
						Configuracion = ConfiguracionesTipoVenta.GetConfiguracion(tipoVenta, e.NewValue, isPantallaConfiguracion);
					break;
				case "numericZoom":
					Configuracion.Zoom = e.NewValue;
					break;
				case "numericPorcentajeDesproporcion":
					Configuracion.PorcentajeDesproporcion = e.NewValue;
					break;
				case "numericPosicionVerticalSelectores":
					// The vertical position is shared by both selectors and keeps each X value;
					// the horizontal case below moves only the article selector.
					Configuracion.PosicionSelectorArticulos = new System.Windows.Point(Configuracion.PosicionSelectorArticulos.X, e.NewValue);
					Configuracion.PosicionSelectorFamilias = new System.Windows.Point(Configuracion.PosicionSelectorFamilias.X, e.NewValue);
					break;
				case "numericPosicionHorizontalSelectores":
					Configuracion.PosicionSelectorArticulos = new System.Windows.Point(e.NewValue, Configuracion.PosicionSelectorArticulos.Y);
					break;
				case "numericViewerArticulosHeight":
					Configuracion.ViewerSizeArticulos = new System.Windows.Size(Configuracion.ViewerSizeArticulos.Width, e.NewValue);
					break;
				case "numericViewerArticulosWidth":
					Configuracion.ViewerSizeArticulos = new System.Windows.Size(e.NewValue, Configuracion.ViewerSizeArticulos.Height);
					break;
				case "numericWidthFamilia":
					Configuracion.ItemSizeFamilia = new System.Windows.Size(e.NewValue, Configuracion.ItemSizeFamilia.Height);
					break;
				case "numericTopeLateralPaginadorArticulos":
					Configuracion.TopeLateralPaginadorArticulos = e.NewValue;
					break;
			}
			// The event is raised after each edit so listeners see the changed members, because
			// those member changes do not pass through the dependency property.
			SendOnConfiguracionChanged();
		}

		private void chkIsPaginadorArticulosVisible_Click(object sender, RoutedEventArgs e)
		{
			SendOnConfiguracionChanged();
		}

		// Eventos
		#region OnConfiguracionChanged

		public event ConfiguracionSeleccionArticuloVentaChangedEventHandler OnConfiguracionChanged;

		/// <summary>
		/// Does nothing while Configuracion is null; otherwise handlers receive the current
		/// Configuracion.
		/// </summary>
		private void SendOnConfiguracionChanged()
		{
			if (Configuracion == null)
				return;
			if (OnConfiguracionChanged != null)
				OnConfiguracionChanged(this, new ConfiguracionSeleccionArticuloVentaChangedEvent(this.Configuracion));
		}

		#endregion

		#region OnClosed

		public event System.EventHandler OnClosed;

		/// <summary>
		/// Raises OnClosed with empty event data, only if there are subscribers.
		/// </summary>
		private void SendOnClosed()
		{
			if (OnClosed != null)
				OnClosed(this, new System.EventArgs());
		}

		#endregion

	}
}
