using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Model.Estadistica;
using DRADEVO.Recursos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DRADEVO.Modules.Estadistica
{
	/// <summary>
	/// Lógica de interacción para FrameTrazabilidadArticulo.xaml
	/// </summary>
	public partial class FrameTrazabilidadArticulo : UserControl, IFrameTrazabilidadArticulo
	{
		/// <summary>
		/// Sets up the title bar, an 18-row list and localized labels; the data only arrives later
		/// through Initialize.
		/// </summary>
		public FrameTrazabilidadArticulo()
		{
			this.InitializeComponent();

			this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

			this.panelListBox.SetNumeroFilas(18);

			this.BarraTitulo.Titulo = Strings.Get("sTrazabilidad");

			this.btVerInforme.Content = Strings.Get("sPrevisualizarInforme");
		}

		private Entities.FiltroVentasPorEntidad Filtro { get; set; }
		private SourceVentasPorFichaTrazabilidad Source { get; set; }
		// Región para mostrar la previsualización del informe
		private IRegionInformeEstadistica RegionInformeEstadistica { get; set; }

		/// <summary>
		/// Builds a filter for the given record, binds a new source to the list before loading it,
		/// and shows the record's alias (blank when it is null or empty).
		/// </summary>
		public void Initialize(Entities.FichaTrazabilidad ficha)
		{
			this.Filtro = new Entities.FiltroVentasPorEntidad();
			this.Filtro.FichaTrazabilidad = ficha;

			// Actualizo el origen de datos
			this.Source = new SourceVentasPorFichaTrazabilidad();
			// The source is attached before Load so the list is already bound when the rows
			// arrive.
			this.panelListBox.SetDataSource(this.Source);

			this.Source.Load(this.Filtro);

			this.tbAliasFichaFiltro.Text = string.IsNullOrEmpty(ficha.Alias) ? "" : ficha.Alias;
		}

		#region Events

		/// <summary>
		/// Drops the source and filter before raising OnClosed, so a closed frame keeps no data
		/// alive.
		/// </summary>
		private void BarraTitulo_OnClose(object sender, EventArgs e)
		{
			this.Source = null;
			this.Filtro = null;
			this.SendOnClosed();
		}

		/// <summary>
		/// Opens the report preview only when none is open yet; extra clicks while the preview is
		/// shown do nothing.
		/// </summary>
		private void btVerInforme_Click(object sender, RoutedEventArgs e)
		{
			if (this.RegionInformeEstadistica == null)
			{
				this.RegionInformeEstadistica = new RegionInformeEstadistica();
				this.RegionInformeEstadistica.OnClosed += new EventHandler<EventArgs>(RegionInformeEstadistica_OnClosed);

				// The results canvas is hidden while the preview sits over it in the same root
				// canvas.
				this.RegionResultadosEstadistica.Visibility = Visibility.Hidden;
				if (!this.canvasRoot.Children.Contains(this.RegionInformeEstadistica as UIElement)) this.canvasRoot.Children.Add(this.RegionInformeEstadistica as UIElement);

				// Obtengo el informe y cargo su previsualización
				var informe = new InformeVentaFichaTrazabilidad(this.Source, 1000, DRADEVO.Base.Dispositivos.ExternalPrinterConfiguration.IsDefaultReportPrinter);
				// The report is built from the same source the list shows, so it reflects the
				// loaded sales; the localized title doubles as the print job name.
				this.RegionInformeEstadistica.ShowPreview(informe, Strings.Get("sTrazabilidad")); // Nombre para el trabajo de impresión
			}
		}

		/// <summary>
		/// Capturo el evento OnClosed de la previsualización del informe para ocultar dicha región y mostrar otra vez el listado de líneas de venta
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RegionInformeEstadistica_OnClosed(object sender, EventArgs e)
		{
			// Undoes exactly what the preview button set up: unsubscribes, removes the region,
			// shows the results again and clears the field so a later click can open a fresh
			// preview.
			if (this.RegionInformeEstadistica != null)
			{
				this.RegionInformeEstadistica.OnClosed -= new EventHandler<EventArgs>(RegionInformeEstadistica_OnClosed);

				if (this.canvasRoot.Children.Contains(this.RegionInformeEstadistica as UIElement)) this.canvasRoot.Children.Remove(this.RegionInformeEstadistica as UIElement);
				this.RegionResultadosEstadistica.Visibility = Visibility.Visible;
				this.RegionInformeEstadistica = null;
			}
		}

		#endregion

		#region IFrameTrazabilidadArticulo

		/// <summary>
		/// OnClosed.
		/// </summary>
		public event EventHandler<EventArgs> OnClosed;

		/// <summary>
		/// Send OnClosed.
		/// </summary>
		private void SendOnClosed()
		{
			if (this.OnClosed != null) this.OnClosed(this, new EventArgs());
		}

		#endregion
	}
}
