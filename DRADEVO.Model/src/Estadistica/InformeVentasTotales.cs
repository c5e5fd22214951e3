using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System.Windows;

namespace DRADEVO.Model.Estadistica
{
	/// <summary>
	/// Sales totals per scale, in the layout of InformeVentaBalanza: stacked label/value rows on
	/// ticket paper, a table on A4, each followed by the total row. The filter has no dates.
	/// </summary>
	public class InformeVentasTotales : InformeEstadisticaBase<SourceVentasTotales>
	{
		public InformeVentasTotales(SourceVentasTotales sourceVentas, int topItemsPrevisualizacion, bool isInformePapelA4)
			: base(sourceVentas, topItemsPrevisualizacion, Strings.Get("sVentasTotales"), isInformePapelA4)
		{
		}

		protected override void GenerarInformeTiquet()
		{
			if (base.Source != null)
			{
				AddFiltro();
				BandaInforme banda = AddBanda();
				for (int i = 0; i < NumeroItemsAGenerar; i++)
				{
					banda.AddFilaEnBlanco();
					AcumuladoVenta venta = base.Source.GetElementAt(i);
					if (venta != null)
						AddInfoVentaTiquet(banda, Strings.Get("sBalanza") + " " + venta.NumeroBalanza, venta);
				}
				banda.AddFilaEnBlanco();
				AddInfoVentaTiquet(banda, Strings.Get("sTotales"), base.Source.Total);
			}
		}

		private void AddInfoVentaTiquet(BandaInforme banda, string descripcion, AcumuladoVenta venta)
		{
			if (venta == null)
				return;
			FormatoFila fila = banda.AddFilaDetalle();
			fila.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.cEsInformeCampoDesc, descripcion));
			banda.AddFila(fila);
			string[] etiquetas = { "sOperaciones", "sImporte", "sPeso", "sUnidades" };
			string[] valores = { venta.LabelOperaciones, venta.LabelImporte, venta.LabelPeso, venta.LabelUnidades };
			for (int i = 0; i < etiquetas.Length; i++)
			{
				fila = banda.AddFilaDetalle();
				fila.AddCampo(new FormatoCampo(140.0, 14, TextAlignment.Left, enumEstiloCampo.cEsInformeNormal, Strings.Get(etiquetas[i])));
				fila.AddCampo(new FormatoCampo(140.0, 14, TextAlignment.Right, enumEstiloCampo.cEsInformeCampoDesc, valores[i]));
				banda.AddFila(fila);
			}
		}

		protected override void GenerarInformeA4()
		{
			if (base.Source != null)
			{
				AddFiltro();
				BandaInforme cabecera = AddBanda();
				cabecera.AddFilaEnBlanco();
				AddFilaA4(cabecera, enumEstiloCampo.cEsInformeCampoDesc, Strings.Get("sNumeroBalanza"),
					Strings.Get("sOperaciones"), Strings.Get("sUnidades"), Strings.Get("sPeso"), Strings.Get("sImporte"));
				BandaInforme cuerpo = AddBanda();
				for (int i = 0; i < NumeroItemsAGenerar; i++)
				{
					AcumuladoVenta venta = base.Source.GetElementAt(i);
					AddFilaA4(cuerpo, enumEstiloCampo.cEsInformeNormal, venta.NumeroBalanza.ToString(),
						venta.LabelOperaciones, venta.LabelUnidades, venta.LabelPeso, venta.LabelImporte);
				}
				AcumuladoVenta total = base.Source.Total;
				if (total != null)
				{
					BandaInforme pie = AddBanda();
					pie.AddFilaEnBlanco();
					AddFilaA4(pie, enumEstiloCampo.cEsInformeCampoDesc, Strings.Get("sTotales"),
						total.LabelOperaciones, total.LabelUnidades, total.LabelPeso, total.LabelImporte);
				}
			}
		}

		private void AddFiltro()
		{
			if (base.Source.Filtro != null)
			{
				BandaInforme banda = AddBanda();
				banda.AddFilaEnBlanco();
				AddModoTraining(base.Source.Filtro.ModoTraining);
				AddTipoDocumentoFiltrado(base.Source.Filtro.TiposDocumento);
			}
		}

		/// <summary>
		/// Scale number 180, then four figures of 95, with 15 between columns.
		/// </summary>
		private static void AddFilaA4(BandaInforme banda, enumEstiloCampo estilo, string balanza, params string[] cifras)
		{
			FormatoFila fila = banda.AddFilaDetalle();
			fila.AddCampo(new FormatoCampo(180.0, 0, TextAlignment.Left, estilo, balanza));
			foreach (string cifra in cifras)
			{
				fila.AddCampo(new FormatoCampo { Width = 15.0 });
				fila.AddCampo(new FormatoCampo(95.0, 0, TextAlignment.Right, estilo, cifra));
			}
			banda.AddFila(fila);
		}

		protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
		{
			return new InformeVentasTotales(base.Source, 0, isInformePapelA4);
		}
	}
}
