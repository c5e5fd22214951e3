using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System.Windows;

namespace DRADEVO.Model.Estadistica
{
	/// <summary>
	/// Item listing report: on ticket paper each item gets a block of label/value rows, on A4 one
	/// row per item with code, description, family, sale type and barcode.
	/// </summary>
	public class InformeListadoArticulo : InformeEstadisticaBase<SourceListadoArticulos>
	{
		private static readonly double[] WIDTH_COLUMNAS_A4 = { 95, 220, 160, 120, 140 };

		public InformeListadoArticulo(SourceListadoArticulos source, int topItemsPrevisualizacion, bool isInformePapelA4)
			: base(source, topItemsPrevisualizacion, Strings.Get("sListadoArticulo"), isInformePapelA4)
		{
		}

		protected override void GenerarInformeTiquet()
		{
			if (Source == null) return;
			AddFiltro();
			BandaInforme banda = AddBanda();
			for (int i = 0; i < NumeroItemsAGenerar; i++)
			{
				Articulo articulo = Source.GetArticulo(i);
				if (articulo == null) continue;
				banda.AddFilaEnBlanco();
				FormatoFila fila = banda.AddFilaDetalle();
				fila.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.BoldItalic, articulo.Descripcion ?? ""));
				banda.AddFila(fila);
				string[] etiquetas = { "sCodigo", "sFamilia", "sTipoVenta", "sCodigoBarras" };
				string[] valores = GetValores(articulo);
				for (int j = 0; j < etiquetas.Length; j++)
				{
					fila = banda.AddFilaDetalle();
					fila.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get(etiquetas[j])));
					fila.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.BoldItalic, valores[j == 0 ? 0 : j + 1]));
					banda.AddFila(fila);
				}
			}
		}

		protected override void GenerarInformeA4()
		{
			if (Source == null) return;
			AddFiltro();
			BandaInforme cabecera = AddBanda();
			cabecera.AddFilaEnBlanco();
			AddFilaA4(cabecera, enumEstiloCampo.BoldItalic, Strings.Get("sCodigo"), Strings.Get("sDescripcion"),
				Strings.Get("sFamilia"), Strings.Get("sTipoVenta"), Strings.Get("sCodigoBarras"));
			BandaInforme cuerpo = AddBanda();
			for (int i = 0; i < NumeroItemsAGenerar; i++)
			{
				Articulo articulo = Source.GetArticulo(i);
				if (articulo != null)
					AddFilaA4(cuerpo, enumEstiloCampo.Normal, GetValores(articulo));
			}
		}

		/// <summary>
		/// Code, description, family, sale type and barcode, in the A4 column order.
		/// </summary>
		private static string[] GetValores(Articulo articulo)
		{
			return new string[] { articulo.Codigo ?? "", articulo.Descripcion ?? "", articulo.DescripcionFamilia ?? "",
				articulo.DescripcionTipoVenta ?? "", articulo.CodigoBarra == null ? "" : (articulo.CodigoBarra.Codigo ?? "") };
		}

		private void AddFiltro()
		{
			if (Source.Filtro == null) return;
			AddBanda().AddFilaEnBlanco();
			if (Source.Filtro.Seccion != null)
				AddMostradorFiltrado(Source.Filtro.Seccion);
			if (Source.Filtro.Familia != null)
				AddFamiliaFiltrado(Source.Filtro.Familia);
		}

		private static void AddFilaA4(BandaInforme banda, enumEstiloCampo estilo, params string[] valores)
		{
			FormatoFila fila = banda.AddFilaDetalle();
			for (int i = 0; i < valores.Length; i++)
			{
				if (i > 0)
					fila.AddCampo(new FormatoCampo { Width = 10.0 });
				fila.AddCampo(new FormatoCampo(WIDTH_COLUMNAS_A4[i], 0, TextAlignment.Left, estilo, valores[i]));
			}
			banda.AddFila(fila);
		}

		protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
		{
			return new InformeListadoArticulo(Source, 0, isInformePapelA4);
		}
	}
}
