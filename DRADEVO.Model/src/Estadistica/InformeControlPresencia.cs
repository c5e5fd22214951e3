/*
 * Builds the control-presence statistics report, which shows hours, amount and sales per hour for
 * each entity plus a totals entry, in one of two layouts. The base class decides which layout runs
 * and calls GenerarInformeTiquet or GenerarInformeA4. The ticket layout stacks a four-row block
 * per entity in one detail band. The A4 layout emits a header band of column titles, one table row
 * per entity and a totals footer. Both layouts read entities by index from Source, up to
 * NumeroItemsAGenerar, and read the totals entry from Source.Total. BuildInformeImpresion produces
 * a second instance over the same source for printing.
 */
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System.Windows;

namespace DRADEVO.Model.Estadistica
{
    public class InformeControlPresencia : InformeEstadisticaBase<SourceControlPresencia>
    {
        /// <summary>
        /// A4 column widths: 80 + 210 + 95 + 95 + 125 = 605, plus five 15-wide spacers, gives 680
        /// per row; header, body and footer add cells in the same order and with the same widths,
        /// so their columns line up.
        /// </summary>
        private const int WIDTH_COL_CODIGO = 80;
        private const int WIDTH_COL_VENDEDOR = 210;
        private const int WIDTH_COL_HORAS = 95;
        private const int WIDTH_COL_IMPORTE = 95;
        private const int WIDTH_COL_VENTAS_HORA = 125;
        private const int ESPACIO_COLUMNAS = 15;



        public InformeControlPresencia(SourceControlPresencia source, int topItemsPrevisualizacion, bool isInformePapelA4)
            : base(source, topItemsPrevisualizacion, Strings.Get("sControlPresencia"), isInformePapelA4)
        {
        }

        /// <summary>
        /// The filter summary appears only when Source.Filtro is set. The detail band then holds
        /// every entity, each preceded by a blank row, followed by one more blank row and the
        /// totals block.
        /// </summary>
        protected override void GenerarInformeTiquet()
        {
            if (Source == null)
                return;

            if (Source.Filtro != null)
            {
                AddBanda()
                    .AddFilaEnBlanco();

                // The filter description helpers come from the base class and are called in this
                // fixed order: training mode, counter, period, document types.
                AddModoTraining(Source.Filtro.ModoTraining);
                AddMostradorFiltrado(Source.Filtro.Seccion);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
            }

            BandaInforme bandaDetalle = AddBanda();

            // The base class supplies NumeroItemsAGenerar, so the number of items fetched by index
            // depends on how the report was constructed.
            for (int i = 0; i < NumeroItemsAGenerar; i++)
            {
                bandaDetalle.AddFilaEnBlanco();
                VentasPorEntidad venta = Source.GetElementAt(i);
                AddInfoVentaControlPresencia(bandaDetalle, venta);
            }
            bandaDetalle.AddFilaEnBlanco();

            // The totals entry goes through the same helper as the entities; a null Total adds
            // nothing because the helper returns early on null.
            AddInfoVentaControlPresencia(bandaDetalle, Source.Total);
        }

        /// <summary>
        /// Adds four rows for one entity: the description across the full ticket width, then three
        /// label/value rows (hours, amount, sales per hour) of two 140-wide cells. Each row is
        /// created with AddFilaDetalle, filled with cells, and then added with AddFila.
        /// </summary>
        private void AddInfoVentaControlPresencia(BandaInforme banda, VentasPorEntidad venta)
        {
            if (venta == null)
                return;

            FormatoFila formatoFilaNombre = banda.AddFilaDetalle();
            formatoFilaNombre.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.Titulo, venta.Descripcion));
            banda.AddFila(formatoFilaNombre);

            FormatoFila formatoFilaHoras = banda.AddFilaDetalle();
            // The label is left-aligned and the value is right-aligned, so in each of these rows
            // the value sits flush with the right edge of the 280-wide pair.
            formatoFilaHoras.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sHoras")));
            formatoFilaHoras.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Titulo, venta.LabelTiempoVenta));
            banda.AddFila(formatoFilaHoras);

            FormatoFila formatoFilaImporte = banda.AddFilaDetalle();
            formatoFilaImporte.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sImporte")));
            formatoFilaImporte.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Titulo, venta.LabelImporte));
            banda.AddFila(formatoFilaImporte);

            FormatoFila formatoFilaImportePorHora = banda.AddFilaDetalle();
            formatoFilaImportePorHora.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sVentasPorHora")));
            formatoFilaImportePorHora.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Titulo, venta.LabelImportePorHora));
            banda.AddFila(formatoFilaImportePorHora);
        }


        /// <summary>
        /// The A4 body covers indices 0 up to, but not including, NumeroItemsAGenerar. It sits
        /// between the column titles and the totals footer.
        /// </summary>
        protected override void GenerarInformeA4()
        {
            if (Source == null)
                return;

            AddLineasCabeceraA4();
            AddLineasCuerpoA4(0, NumeroItemsAGenerar);
            AddLineasPieA4();
        }

        private void AddLineasCabeceraA4()
        {
            if (Source == null)
                return;

            if (Source.Filtro != null)
            {
                // The filter summary gets its own band, opened by a blank row and a titled
                // "sFiltro" line, before the base helpers describe each filter value.
                BandaInforme bandaFiltro = AddBanda();
                bandaFiltro.AddFilaEnBlanco();
                bandaFiltro.AddFila(Strings.Get("sFiltro"), TextAlignment.Left, enumEstiloCampo.Titulo);

                AddModoTraining(Source.Filtro.ModoTraining);
                AddMostradorFiltrado(Source.Filtro.Seccion);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
            }

            BandaInforme bandaTitulos = AddBanda();
            bandaTitulos.AddFilaEnBlanco();

            // Every titled cell is followed by an empty spacer cell of ESPACIO_COLUMNAS, including
            // the last one, matching the body and footer rows cell for cell.
            FormatoFila formatoFilaTitulos = bandaTitulos.AddFilaDetalle();
            formatoFilaTitulos.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Titulo, Strings.Get("sCodigo")));
            formatoFilaTitulos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            formatoFilaTitulos.AddCampo(new FormatoCampo(WIDTH_COL_VENDEDOR, 0, TextAlignment.Left, enumEstiloCampo.Titulo, Strings.Get("sVendedor")));
            formatoFilaTitulos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            formatoFilaTitulos.AddCampo(new FormatoCampo(WIDTH_COL_HORAS, 0, TextAlignment.Right, enumEstiloCampo.Titulo, Strings.Get("sHoras")));
            formatoFilaTitulos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            formatoFilaTitulos.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.Titulo, Strings.Get("sImporte")));
            formatoFilaTitulos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            formatoFilaTitulos.AddCampo(new FormatoCampo(WIDTH_COL_VENTAS_HORA, 0, TextAlignment.Right, enumEstiloCampo.Titulo, Strings.Get("sVentasPorHora")));
            formatoFilaTitulos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            bandaTitulos.AddFila(formatoFilaTitulos);
        }

        /// <summary>
        /// registroFinal is exclusive: a call with (0, 3) produces rows for indices 0, 1 and 2, all
        /// in one detail band.
        /// </summary>
        private void AddLineasCuerpoA4(int registroInicial, int registroFinal)
        {
            if (Source == null)
                return;

            BandaInforme bandaDetalle = AddBanda();

            for (int i = registroInicial; i < registroFinal; i++)
            {
                VentasPorEntidad venta = Source.GetElementAt(i);
                FormatoFila formatoFilaDetalle = bandaDetalle.AddFilaDetalle();
                formatoFilaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Normal, venta.Codigo));
                formatoFilaDetalle.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                formatoFilaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_VENDEDOR, 0, TextAlignment.Left, enumEstiloCampo.Normal, venta.Descripcion));
                formatoFilaDetalle.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                formatoFilaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_HORAS, 0, TextAlignment.Right, enumEstiloCampo.Normal, venta.LabelTiempoVenta));
                formatoFilaDetalle.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                formatoFilaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.Normal, venta.LabelImporte));
                formatoFilaDetalle.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                formatoFilaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_VENTAS_HORA, 0, TextAlignment.Right, enumEstiloCampo.Normal, venta.LabelImportePorHora));
                formatoFilaDetalle.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                bandaDetalle.AddFila(formatoFilaDetalle);
            }
        }

        private void AddLineasPieA4()
        {
            // When there is no totals entry, the footer band is not created at all.
            if (Source == null || Source.Total == null)
                return;

            BandaInforme bandaPie = AddBanda();
            bandaPie.AddFilaEnBlanco();
            FormatoFila formatoFilaPie = bandaPie.AddFilaDetalle();
            // The empty cell keeps the code column occupied, so the right-aligned "sTotales" label
            // ends just before the hours column it describes.
            formatoFilaPie.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Titulo, ""));
            formatoFilaPie.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            formatoFilaPie.AddCampo(new FormatoCampo(WIDTH_COL_VENDEDOR, 0, TextAlignment.Right, enumEstiloCampo.Titulo, Strings.Get("sTotales")));
            formatoFilaPie.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            formatoFilaPie.AddCampo(new FormatoCampo(WIDTH_COL_HORAS, 0, TextAlignment.Right, enumEstiloCampo.Titulo, Source.Total.LabelTiempoVenta));
            formatoFilaPie.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            formatoFilaPie.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.Titulo, Source.Total.LabelImporte));
            formatoFilaPie.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            formatoFilaPie.AddCampo(new FormatoCampo(WIDTH_COL_VENTAS_HORA, 0, TextAlignment.Right, enumEstiloCampo.Titulo, Source.Total.LabelImportePorHora));
            formatoFilaPie.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            bandaPie.AddFila(formatoFilaPie);
        }

        /// <summary>
        /// The print copy passes 0 as the preview item count to the new instance and reuses the
        /// same source; how many items that yields is decided by the base class.
        /// </summary>
        protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
        {
            InformeControlPresencia informeImpresion = new InformeControlPresencia(Source, 0, isInformePapelA4);
            return informeImpresion;
        }
    }
}
