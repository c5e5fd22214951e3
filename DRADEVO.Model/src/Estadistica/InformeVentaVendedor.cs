/*
 * Lays out a sales-per-seller statistics report in one of two paper formats over a
 * SourceVentasPorVendedor. The base class decides which format to generate, then calls
 * GenerarInformeTiquet or GenerarInformeA4. Both read the source's Filtro, its first
 * NumeroItemsAGenerar elements and its Total. The ticket layout stacks each seller as a name row
 * followed by four label/value rows. The A4 layout builds a header band, a body band with one
 * tabular row per seller, and a footer band with the totals, all in the same fixed column grid.
 */
using DRADEVO.Base.Informes;
using DRADEVO.Recursos;
using System.Windows;

namespace DRADEVO.Model.Estadistica
{
	/// <summary>
	/// Report specialised for per-seller sales, where each element and the total are
	/// VentasPorEntidad values read from Source.
	/// </summary>
	public class InformeVentaVendedor : InformeEstadisticaBase<SourceVentasPorVendedor>
	{
		private const int WIDTH_COL_CODIGO = 95;

		private const int WIDTH_COL_DESCRIPCION = 180;

		private const int WIDTH_COL_OPERACIONES = 95;

		private const int WIDTH_COL_UNIDADES = 95;

		private const int WIDTH_COL_PESO = 95;

		private const int WIDTH_COL_IMPORTE = 95;

		private const int ESPACIO_COLUMNAS = 15;

		/// <summary>
		/// The report title comes from the "sVentasPorVendedor" resource string. The preview item
		/// count and the paper choice are passed through unchanged to the base.
		/// </summary>
		public InformeVentaVendedor(SourceVentasPorVendedor sourceVentas, int topItemsPrevisualizacion, bool isInformePapelA4)
			: base(sourceVentas, topItemsPrevisualizacion, Strings.Get("sVentasPorVendedor"), isInformePapelA4)
		{
		}

		/// <summary>
		/// Ticket layout: an optional filter block, then one shared band that holds every seller
		/// block and the total block, each preceded by a blank row.
		/// </summary>
		protected override void GenerarInformeTiquet()
		{
			if (base.Source != null)
			{
				if (base.Source.Filtro != null)
				{
					// The filter block is only written when the source carries a Filtro. It shows
					// training mode, the date period and the document types in that order.
					AddBanda().AddFilaEnBlanco();
					AddModoTraining(base.Source.Filtro.ModoTraining);
					AddPeriodoFiltrado(base.Source.Filtro.FechaInicio, base.Source.Filtro.FechaFin);
					AddTipoDocumentoFiltrado(base.Source.Filtro.TiposDocumento);
				}
				BandaInforme bandaInforme = AddBanda();
				// Only the first NumeroItemsAGenerar elements are printed, by index from 0. For
				// example, a value of 3 prints elements 0, 1 and 2.
				for (int i = 0; i < NumeroItemsAGenerar; i++)
				{
					bandaInforme.AddFilaEnBlanco();
					DRADEVO.Entities.VentasPorEntidad element = base.Source.GetElementAt(i);
					AddInfoVentaVendedor(bandaInforme, element);
				}
				// The total uses the same five-row block as a seller. AddInfoVentaVendedor skips a
				// null Total, leaving just the blank row.
				bandaInforme.AddFilaEnBlanco();
				AddInfoVentaVendedor(bandaInforme, base.Source.Total);
			}
		}

		/// <summary>
		/// Appends one seller block to the given band and does nothing for a null venta. Each row
		/// is created with AddFilaDetalle, filled with fields, then passed to AddFila.
		/// </summary>
		private void AddInfoVentaVendedor(BandaInforme bandaVendedor, DRADEVO.Entities.VentasPorEntidad venta)
		{
			if (venta != null)
			{
				FormatoFila formatoFila = bandaVendedor.AddFilaDetalle();
				// The description row spans the full ticket paper width. Each following row splits
				// into a left-aligned caption and a right-aligned value, each 140 wide.
				formatoFila.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.cEsInformeCampoDesc, venta.Descripcion));
				bandaVendedor.AddFila(formatoFila);
				FormatoFila formatoFila2 = bandaVendedor.AddFilaDetalle();
				// The pairs appear in the order operations, amount, weight, units, which differs
				// from the A4 column order.
				formatoFila2.AddCampo(new FormatoCampo(140.0, 14, TextAlignment.Left, enumEstiloCampo.cEsInformeNormal, Strings.Get("sOperaciones")));
				formatoFila2.AddCampo(new FormatoCampo(140.0, 14, TextAlignment.Right, enumEstiloCampo.cEsInformeCampoDesc, venta.LabelOperaciones));
				bandaVendedor.AddFila(formatoFila2);
				FormatoFila formatoFila3 = bandaVendedor.AddFilaDetalle();
				formatoFila3.AddCampo(new FormatoCampo(140.0, 14, TextAlignment.Left, enumEstiloCampo.cEsInformeNormal, Strings.Get("sImporte")));
				formatoFila3.AddCampo(new FormatoCampo(140.0, 14, TextAlignment.Right, enumEstiloCampo.cEsInformeCampoDesc, venta.LabelImporte));
				bandaVendedor.AddFila(formatoFila3);
				FormatoFila formatoFila4 = bandaVendedor.AddFilaDetalle();
				formatoFila4.AddCampo(new FormatoCampo(140.0, 14, TextAlignment.Left, enumEstiloCampo.cEsInformeNormal, Strings.Get("sPeso")));
				formatoFila4.AddCampo(new FormatoCampo(140.0, 14, TextAlignment.Right, enumEstiloCampo.cEsInformeCampoDesc, venta.LabelPeso));
				bandaVendedor.AddFila(formatoFila4);
				FormatoFila formatoFila5 = bandaVendedor.AddFilaDetalle();
				formatoFila5.AddCampo(new FormatoCampo(140.0, 14, TextAlignment.Left, enumEstiloCampo.cEsInformeNormal, Strings.Get("sUnidades")));
				formatoFila5.AddCampo(new FormatoCampo(140.0, 14, TextAlignment.Right, enumEstiloCampo.cEsInformeCampoDesc, venta.LabelUnidades));
				bandaVendedor.AddFila(formatoFila5);
			}
		}

		/// <summary>
		/// A4 layout: header, body over the range [0, NumeroItemsAGenerar), then footer, and only
		/// when Source is set.
		/// </summary>
		protected override void GenerarInformeA4()
		{
			if (base.Source != null)
			{
				AddLineasCabeceraA4();
				AddLineasCuerpoA4(0, NumeroItemsAGenerar);
				AddLineasPieA4();
			}
		}

		/// <summary>
		/// Writes the optional filter block under a "sFiltro" caption, then a blank row and the
		/// column title row.
		/// </summary>
		private void AddLineasCabeceraA4()
		{
			if (base.Source != null)
			{
				if (base.Source.Filtro != null)
				{
					BandaInforme bandaInforme = AddBanda();
					bandaInforme.AddFilaEnBlanco();
					bandaInforme.AddFila(Strings.Get("sFiltro"), TextAlignment.Left, enumEstiloCampo.cEsInformeCampoDesc);
					AddModoTraining(base.Source.Filtro.ModoTraining);
					AddPeriodoFiltrado(base.Source.Filtro.FechaInicio, base.Source.Filtro.FechaFin);
					AddTipoDocumentoFiltrado(base.Source.Filtro.TiposDocumento);
				}
				BandaInforme bandaInforme2 = AddBanda();
				bandaInforme2.AddFilaEnBlanco();
				// Column grid shared by header, body and footer: code 95, description 180, then
				// operations, units, weight and amount at 95 each. Every pair of columns is
				// separated by an empty 15-wide spacer field. The header row also ends with one
				// spacer after the amount column.
				FormatoFila formatoFila = bandaInforme2.AddFilaDetalle();
				formatoFila.AddCampo(new FormatoCampo(95.0, 0, TextAlignment.Left, enumEstiloCampo.cEsInformeCampoDesc, Strings.Get("sCodigo")));
				formatoFila.AddCampo(new FormatoCampo
				{
					Width = 15.0
				});
				formatoFila.AddCampo(new FormatoCampo(180.0, 0, TextAlignment.Left, enumEstiloCampo.cEsInformeCampoDesc, Strings.Get("sDescripcion")));
				formatoFila.AddCampo(new FormatoCampo
				{
					Width = 15.0
				});
				formatoFila.AddCampo(new FormatoCampo(95.0, 0, TextAlignment.Right, enumEstiloCampo.cEsInformeCampoDesc, Strings.Get("sOperaciones")));
				formatoFila.AddCampo(new FormatoCampo
				{
					Width = 15.0
				});
				formatoFila.AddCampo(new FormatoCampo(95.0, 0, TextAlignment.Right, enumEstiloCampo.cEsInformeCampoDesc, Strings.Get("sUnidades")));
				formatoFila.AddCampo(new FormatoCampo
				{
					Width = 15.0
				});
				formatoFila.AddCampo(new FormatoCampo(95.0, 0, TextAlignment.Right, enumEstiloCampo.cEsInformeCampoDesc, Strings.Get("sPeso")));
				formatoFila.AddCampo(new FormatoCampo
				{
					Width = 15.0
				});
				formatoFila.AddCampo(new FormatoCampo(95.0, 0, TextAlignment.Right, enumEstiloCampo.cEsInformeCampoDesc, Strings.Get("sImporte")));
				formatoFila.AddCampo(new FormatoCampo
				{
					Width = 15.0
				});
				bandaInforme2.AddFila(formatoFila);
			}
		}

		/// <summary>
		/// Adds one row per element for indexes registroInicial up to, but not including,
		/// registroFinal, all in one new band.
		/// </summary>
		private void AddLineasCuerpoA4(int registroInicial, int registroFinal)
		{
			if (base.Source != null)
			{
				BandaInforme bandaInforme = AddBanda();
				for (int i = registroInicial; i < registroFinal; i++)
				{
					DRADEVO.Entities.VentasPorEntidad element = base.Source.GetElementAt(i);
					FormatoFila formatoFila = bandaInforme.AddFilaDetalle();
					// Code and description are left-aligned, numeric labels right-aligned. The
					// 15-wide spacers keep each value under its header title.
					formatoFila.AddCampo(new FormatoCampo(95.0, 0, TextAlignment.Left, enumEstiloCampo.cEsInformeNormal, element.Codigo));
					formatoFila.AddCampo(new FormatoCampo
					{
						Width = 15.0
					});
					formatoFila.AddCampo(new FormatoCampo(180.0, 0, TextAlignment.Left, enumEstiloCampo.cEsInformeNormal, element.Descripcion));
					formatoFila.AddCampo(new FormatoCampo
					{
						Width = 15.0
					});
					formatoFila.AddCampo(new FormatoCampo(95.0, 0, TextAlignment.Right, enumEstiloCampo.cEsInformeNormal, element.LabelOperaciones));
					formatoFila.AddCampo(new FormatoCampo
					{
						Width = 15.0
					});
					formatoFila.AddCampo(new FormatoCampo(95.0, 0, TextAlignment.Right, enumEstiloCampo.cEsInformeNormal, element.LabelUnidades));
					formatoFila.AddCampo(new FormatoCampo
					{
						Width = 15.0
					});
					formatoFila.AddCampo(new FormatoCampo(95.0, 0, TextAlignment.Right, enumEstiloCampo.cEsInformeNormal, element.LabelPeso));
					formatoFila.AddCampo(new FormatoCampo
					{
						Width = 15.0
					});
					formatoFila.AddCampo(new FormatoCampo(95.0, 0, TextAlignment.Right, enumEstiloCampo.cEsInformeNormal, element.LabelImporte));
					bandaInforme.AddFila(formatoFila);
				}
			}
		}

		/// <summary>
		/// Writes the totals row only when both Source and Total exist, after a blank row.
		/// </summary>
		private void AddLineasPieA4()
		{
			if (base.Source != null && base.Source.Total != null)
			{
				BandaInforme bandaInforme = AddBanda();
				bandaInforme.AddFilaEnBlanco();
				FormatoFila formatoFila = bandaInforme.AddFilaDetalle();
				// An empty code cell keeps the grid aligned, so the "sTotales" caption sits
				// right-aligned in the description column.
				formatoFila.AddCampo(new FormatoCampo(95.0, 0, TextAlignment.Left, enumEstiloCampo.cEsInformeNormal, ""));
				formatoFila.AddCampo(new FormatoCampo
				{
					Width = 15.0
				});
				formatoFila.AddCampo(new FormatoCampo(180.0, 0, TextAlignment.Right, enumEstiloCampo.cEsInformeCampoDesc, Strings.Get("sTotales")));
				formatoFila.AddCampo(new FormatoCampo
				{
					Width = 15.0
				});
				formatoFila.AddCampo(new FormatoCampo(95.0, 0, TextAlignment.Right, enumEstiloCampo.cEsInformeCampoDesc, base.Source.Total.LabelOperaciones));
				formatoFila.AddCampo(new FormatoCampo
				{
					Width = 15.0
				});
				formatoFila.AddCampo(new FormatoCampo(95.0, 0, TextAlignment.Right, enumEstiloCampo.cEsInformeCampoDesc, base.Source.Total.LabelUnidades));
				formatoFila.AddCampo(new FormatoCampo
				{
					Width = 15.0
				});
				formatoFila.AddCampo(new FormatoCampo(95.0, 0, TextAlignment.Right, enumEstiloCampo.cEsInformeCampoDesc, base.Source.Total.LabelPeso));
				formatoFila.AddCampo(new FormatoCampo
				{
					Width = 15.0
				});
				formatoFila.AddCampo(new FormatoCampo(95.0, 0, TextAlignment.Right, enumEstiloCampo.cEsInformeCampoDesc, base.Source.Total.LabelImporte));
				bandaInforme.AddFila(formatoFila);
			}
		}

		/// <summary>
		/// Builds a new report over the same Source for printing, in the requested paper format,
		/// with 0 as the preview item count.
		/// </summary>
		protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
		{
			InformeVentaVendedor informeVentaVendedor = new InformeVentaVendedor(base.Source, 0, isInformePapelA4);
			return informeVentaVendedor;
		}
	}
}
