/*
 * Inventory listing report showing family, code, article description and units for each stock row.
 * On a receipt each article is a block of rows; on A4 each article is one row in four columns.
 * Both layouts first print the active filter: a family and/or "only positive stock". The number of
 * rows comes from NumeroItemsAGenerar, so the preview is capped by its top-items argument while
 * BuildInformeImpresion builds an uncapped copy.
 */
using DRADEVO.Base.Informes;
using System.Windows;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Estadistica
{
    public class InformeListadoInventario : InformeEstadisticaBase<SourceListadoInventario>
    {
        /// <summary>
        /// A4 column widths; together they take 710 of the 793-unit page, with units right-aligned
        /// in the last column.
        /// </summary>
        public const int WIDTH_COL_FAMILIA = 220;
        public const int WIDTH_COL_CODIGO = 120;
        public const int WIDTH_COL_ARTICULO = 250;
        public const int WIDTH_COL_UNIDADES = 120;

        /// <summary>
        /// The localized "sInventario" text becomes the description line of the A4 header.
        /// </summary>
        public InformeListadoInventario(SourceListadoInventario source, int topItemsPrevisualizacion, bool isInformePapelA4)
            : base(source, topItemsPrevisualizacion, Strings.Get("sInventario"), isInformePapelA4)
        {
        }
        
        protected override void GenerarInformeTiquet()
        {
            // The filter block appears only when the source has a filter, preceded by its own
            // blank band to set it apart from the header.
            if (Source.Filtro != null)
            {
                this.AddBanda().AddFilaEnBlanco();

                if (Source.Filtro.MostrarArticulosConStockPositivo)
                {
                    BandaInforme bandaFiltro = AddBanda();
                    bandaFiltro.AddFila(Strings.Get("sArticulosUnidadesPositivas"), TextAlignment.Left);
                }

                if (Source.Filtro.Familia != null)
                {
                    BandaInforme bandaFiltro = AddBanda();
                    FormatoFila formatoFila = bandaFiltro.AddFilaDetalle();
                    // The two 140-wide fields fill the 280-wide receipt: label on the left, value
                    // on the right.
                    formatoFila.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sFamilia")));
                    formatoFila.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.BoldItalic, Source.Filtro.Familia.Descripcion ?? ""));
                    bandaFiltro.AddFila(formatoFila);
                    // Dashed line closes the family filter block.
                    bandaFiltro.AddFilaSeparacionGuiones();
                }
            }

            BandaInforme banda = AddBanda();                        
            // Each article takes five rows: a blank row, the description at full width, then code,
            // family and units as label/value pairs. Three articles give fifteen rows in one band.
            for (int i = 0; i < NumeroItemsAGenerar; i++)
            {
                banda.AddFilaEnBlanco();
                // i stays below NumeroItemsAGenerar, which the base constructor limits to the
                // source's NumeroTotalRegistros.
                var stock = Source.GetStock(i);

                FormatoFila formatoFila = banda.AddFilaDetalle();
                formatoFila.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.BoldItalic, stock.DescripcionArticulo ?? ""));
                banda.AddFila(formatoFila);

                FormatoFila formatoFila2 = banda.AddFilaDetalle();
                formatoFila2.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sCodigo")));
                formatoFila2.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.BoldItalic, stock.CodigoArticulo ?? ""));
                banda.AddFila(formatoFila2);

                FormatoFila formatoFila3 = banda.AddFilaDetalle();
                formatoFila3.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sFamilia")));
                formatoFila3.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.BoldItalic, stock.DescripcionFamilia ?? ""));
                banda.AddFila(formatoFila3);

                FormatoFila formatoFila4 = banda.AddFilaDetalle();
                formatoFila4.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sUnidades")));
                formatoFila4.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.BoldItalic, stock.LabelUnidades));
                banda.AddFila(formatoFila4);
            }
        }

        protected override void GenerarInformeA4()
        {
            // With no source nothing is added after the base header.
            if (Source == null) { return; }

            // The column headings must come before the rows so each row lines up under them.
            AddLineasCabeceraA4();
            AddLineasCuerpoA4(0, this.NumeroItemsAGenerar);
        }

        private void AddLineasCabeceraA4()
        {
            if (Source == null) { return; }

            BandaInforme banda;

            // A "sFiltro" title followed by one full-width row per active filter, each in its own
            // band.
            if (Source.Filtro != null)
            {
                banda = AddBanda();

                banda.AddFilaEnBlanco();
                banda.AddFila(Strings.Get("sFiltro"), TextAlignment.Left, enumEstiloCampo.BoldItalic);

                if (Source.Filtro.Familia != null) 
                {
                    banda = AddBanda();

                    FormatoFila formatoFila = banda.AddFilaDetalle();
                    string familiaFiltrada = string.Format("{0}: {1}", Strings.Get("sFamilia"), (Source.Filtro.Familia.Descripcion ?? ""));
                    formatoFila.AddCampo(new FormatoCampo(WIDTH_PAPEL_A4, 0, TextAlignment.Left, enumEstiloCampo.Normal, familiaFiltrada));

                    banda.AddFila(formatoFila);
                }
                
                if (Source.Filtro.MostrarArticulosConStockPositivo) 
                {
                    banda = AddBanda();

                    FormatoFila formatoFilaSoloPositivos = banda.AddFilaDetalle();
                    formatoFilaSoloPositivos.AddCampo(new FormatoCampo(WIDTH_PAPEL_A4, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sArticulosUnidadesPositivas")));

                    banda.AddFila(formatoFilaSoloPositivos);
                }                
            }

            banda = AddBanda();
            
            banda.AddFilaEnBlanco();

            // Uses the same WIDTH_COL_* widths and alignments as the body rows so headings and
            // values line up.
            FormatoFila formatoFila1 = banda.AddFilaDetalle();
            formatoFila1.AddCampo(new FormatoCampo(WIDTH_COL_FAMILIA, 0, TextAlignment.Left, enumEstiloCampo.BoldItalic, Strings.Get("sFamilia")));
            formatoFila1.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.BoldItalic, Strings.Get("sCodigo")));
            formatoFila1.AddCampo(new FormatoCampo(WIDTH_COL_ARTICULO, 0, TextAlignment.Left, enumEstiloCampo.BoldItalic, Strings.Get("sArticulo")));
            formatoFila1.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.BoldItalic, Strings.Get("sUnidades")));
            
            banda.AddFila(formatoFila1);
        }

        private void AddLineasCuerpoA4(int registroInicial, int registroFinal)
        {
            BandaInforme banda = AddBanda();
            // All rows go into one band; each field uses the width of its heading column.
            for (int i = 0; i < this.NumeroItemsAGenerar; i++)
            {
                var stock = Source.GetStock(i);

                FormatoFila formatoFila1 = banda.AddFilaDetalle();
                formatoFila1.AddCampo(new FormatoCampo(WIDTH_COL_FAMILIA, 0, TextAlignment.Left, enumEstiloCampo.Normal, stock.DescripcionFamilia ?? ""));
                formatoFila1.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Normal, stock.CodigoArticulo));
                formatoFila1.AddCampo(new FormatoCampo(WIDTH_COL_ARTICULO, 0, TextAlignment.Left, enumEstiloCampo.Normal, stock.DescripcionArticulo ?? ""));
                formatoFila1.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.Normal, stock.LabelUnidades));

                banda.AddFila(formatoFila1);
            }
        }

        protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
        {
            // topItems 0 makes the base use every record. A preview of 5000 records shows 1000
            // rows, while this copy shows 5000 on the same paper type.
            var informe = new InformeListadoInventario(Source, 0, isInformePapelA4);

            return informe;
        }
    }
}
