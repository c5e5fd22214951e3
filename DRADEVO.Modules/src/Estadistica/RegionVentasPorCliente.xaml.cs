/*
 * Statistics view of sales grouped by client, showing rows from a SourceVentasPorCliente in a list
 * panel. Initialize builds a fresh source and a filter with default values and starts the first
 * load. The date selector, document-type selector and training checkbox each update the shared
 * filter and reload the source. The selectors are disabled while a date or type reload runs and
 * re-enabled when the source reports a change, and closing the title bar cancels a running query.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
using DRADEVO.Entities;
using DRADEVO.Model.Estadistica;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Estadistica
{
	public partial class RegionVentasPorCliente : RegionVentasBase
	{
		#region Variables
		/// <summary>
		/// Shared by every handler, so it is null until Initialize has run.
		/// </summary>
		private FiltroVentasPorEntidad filtro;
        private SourceVentasPorCliente sourceVentas;
		#endregion

		#region Constructores
		public RegionVentasPorCliente()
		{
			InitializeComponent();
            SelectorFecha.OnPeriodoChanged += new EventHandler<PeriodoSelectedEventArgs>(ToolBarSelectorFecha_OnPeriodoChanged);
			SelectorTipoDocumento.OnTiposDocumentoSeleccionados += new EventHandler<TiposDocumentoSeleccionadosEventArgs>(SelectorTipoDocumento_OnTiposDocumentoSeleccionados);
			BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            CheckVerVentasModoTraining.Click += new RoutedEventHandler(CheckVerVentasModoTraining_Click);
			BarraTitulo.Titulo = Strings.Get("sVentasPorCliente");
		}
		#endregion

		#region Propiedades
		public override Canvas Root
		{
			get { return root; }
		}
		#endregion

		#region Métodos Públicos
		public override void Initialize()
		{
			if (sourceVentas != null)
			{
				// Removing a newly built delegate works because delegates compare equal by target
				// and method; this detaches the old source so its late results cannot re-enable
				// the selectors.
				sourceVentas.SourceChanged -= new EventHandler<SourceChangedEventArgs>(sourceVentas_SourceChanged);
			}

			sourceVentas = new SourceVentasPorCliente();
			sourceVentas.SourceChanged += new EventHandler<SourceChangedEventArgs>(sourceVentas_SourceChanged);
			PanelListBox.SetDataSource(sourceVentas);

            // The default range starts and ends today, and all four document types 0 to 3 are
            // included.
            filtro = new FiltroVentasPorEntidad(DateTime.Today, DateTime.Today);

            //Valores por defecto:
            filtro.ModoTraining = false; //Por defecto mostramos las ventas reales
            filtro.TiposDocumento.Add(0);
            filtro.TiposDocumento.Add(1);
            filtro.TiposDocumento.Add(2);
            filtro.TiposDocumento.Add(3);

            SelectorFecha.Initialize();
            // Selects every type in the selector so its display matches the four types already put
            // in the filter.
            SelectorTipoDocumento.SeleccionarTipoDocumento(true); //Annadimos a la lista todos los tipos de documento por defecto
            CheckVerVentasModoTraining.IsChecked = filtro.ModoTraining;
            sourceVentas.Load(filtro);
		}
		
		void BarraTitulo_OnClose(object sender, EventArgs e)
		{
			if (sourceVentas != null && sourceVentas.IsExecutingConsulta)
			{
				// Only flags the query as cancelled; stopping it is left to the source.
				this.sourceVentas.IsCancelled = true;
			}
		}

		private void ToolBarSelectorFecha_OnPeriodoChanged(object sender, PeriodoSelectedEventArgs e)
		{
			filtro.FechaInicio = e.FechaInicio;
			filtro.FechaFin = e.FechaFin;
			// Rows are cleared and both selectors locked until SourceChanged reports that the new
			// load has produced data.
			sourceVentas.Clear();
            SelectorFecha.SetEnabled(false);
            SelectorTipoDocumento.SetEnabled(false);

			sourceVentas.Load(filtro);
        }

		private void SelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e)
		{
			//El delegado nos devuelve la lista de los tpos de documento seleccionados:
			filtro.TiposDocumento.Clear();
			foreach (int tipoDocumento in e.TiposDocumento)
			{
				filtro.TiposDocumento.Add(tipoDocumento);
			}
		    
			sourceVentas.Clear();
            SelectorFecha.SetEnabled(false);
            SelectorTipoDocumento.SetEnabled(false);

			sourceVentas.Load(filtro);
		}

        private void CheckVerVentasModoTraining_Click(object sender, RoutedEventArgs e)
        {
            // Reloads with the same dates and types, switching between real and training sales.
            filtro.ModoTraining = CheckVerVentasModoTraining.IsChecked.Value;
            sourceVentas.Load(filtro);
        }

		private void sourceVentas_SourceChanged(object sender, SourceChangedEventArgs e)
		{
			SelectorFecha.SetEnabled(true);
			SelectorTipoDocumento.SetEnabled(true);
        }

        public override IInformeEstadistica GenerarInforme(out string tituloInforme)
        {       
            tituloInforme = DRADEVO.Recursos.Strings.Get("sVentasPorCliente");

            // The report is built from the source already loaded, so it reflects the current
            // filter.
            InformeVentaCliente result = new InformeVentaCliente(this.sourceVentas, 1000, DRADEVO.Base.Dispositivos.ExternalPrinterConfiguration.IsDefaultReportPrinter);

            return result;
        }
		#endregion
	}
}
