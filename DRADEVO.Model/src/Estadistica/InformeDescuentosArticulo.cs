/*
 * Builds the discount-by-item statistics report from a SourceDescuentosArticulo in one of two
 * layouts: a narrow ticket layout that stacks each item as a block of label and value rows, or an
 * A4 layout with one tabular row per item. Which generation override runs is up to the base class,
 * given the paper flag passed to it. Both layouts open with the optional filter lines, walk items
 * from index 0 up to NumeroItemsAGenerar and end with Source.Total. BuildInformeImpresion gives
 * the base class a separate instance for printing.
 */
using System.Windows;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Estadistica
{
    public class InformeDescuentosArticulo : InformeEstadisticaBase<SourceDescuentosArticulo>
    {
        /// <summary>
        /// A4 column widths; with a 15-wide spacer after each of the five columns, a title or item
        /// row spans 80+210+95+95+95 plus 5×15, which is 650.
        /// </summary>
        const int WIDTH_COL_CODIGO = 80;
        const int WIDTH_COL_DESCRIPCION = 210;
        const int WIDTH_COL_IMPORTE = 95;
        const int WIDTH_COL_DESCUENTO = 95;
        const int WIDTH_COL_PORCENTAJE = 95;
        const int ESPACIO_COLUMNAS = 15;

        public InformeDescuentosArticulo(SourceDescuentosArticulo source, int topItemsPrevisualizacion, bool isInformePapelA4)
            : base(source, topItemsPrevisualizacion, Strings.Get("sDescuentos"), isInformePapelA4)
        {
        }

        /// <summary>
        /// Ticket layout: a blank row leads the filter lines, then every item is a blank row
        /// followed by its block, all in one band, and the total closes that band with a shorter
        /// block.
        /// </summary>
        protected override void GenerarInformeTiquet()
        {

            // With no source neither layout produces anything.
            if (Source == null) return;
            
            if (Source.Filtro != null)
            {
                AddBanda()
                .AddFilaEnBlanco();

                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddVendedorFiltrado(Source.Filtro.Vendedor);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
            }
            BandaInforme articulos = AddBanda();

            for (int i = 0; i < NumeroItemsAGenerar; i++)
            {
                articulos.AddFilaEnBlanco();
                VentasPorEntidad venta = Source.GetElementAt(i);
                AddInfoDescuentoArticulo(articulos, venta, false);
            }

            // If Source.Total is null, AddInfoDescuentoArticulo returns at once, so the ticket
            // ends with this blank row and no totals.
            articulos.AddFilaEnBlanco();
            AddInfoDescuentoArticulo(articulos, Source.Total, true);

        }

        /// <summary>
        /// Writes one block: the description in bold across the full ticket width at height 28,
        /// then 140 and 140 wide label and value pairs, labels left and values right. An item gets
        /// five rows (description, code, amount, discount, percentage); the total, flagged by
        /// isInfoTotal, gets three because code and percentage are left out. A null entry writes
        /// nothing.
        /// </summary>
        void AddInfoDescuentoArticulo(BandaInforme bandaArticulos, VentasPorEntidad venta, bool isInfoTotal)
        {
            if (venta == null) return;

            FormatoFila filaCabecera = bandaArticulos.AddFilaDetalle();
            FormatoCampo campoDescripcion = new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.Negrita, venta.Descripcion);
            filaCabecera.AddCampo(campoDescripcion);
            bandaArticulos.AddFila(filaCabecera);

            FormatoFila filaCodigoArticulo;
            if (!isInfoTotal)
            {
                filaCodigoArticulo = bandaArticulos.AddFilaDetalle();
                filaCodigoArticulo.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sCodigo")));
                filaCodigoArticulo.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Negrita, venta.Codigo));
                bandaArticulos.AddFila(filaCodigoArticulo);
            }

            FormatoFila filaImporte = bandaArticulos.AddFilaDetalle();
            filaImporte.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sImporte")));
            filaImporte.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Negrita, venta.LabelImporte));
            bandaArticulos.AddFila(filaImporte);

            FormatoFila filaDescuento = bandaArticulos.AddFilaDetalle();
            filaDescuento.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sDescuento")));
            filaDescuento.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Negrita, venta.LabelDescuento));
            bandaArticulos.AddFila(filaDescuento);

            if (!isInfoTotal)
            {
                FormatoFila filaPorcentaje = bandaArticulos.AddFilaDetalle();
                filaPorcentaje.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sPorcentaje")));
                filaPorcentaje.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Negrita, venta.LabelPorcentaje));
                bandaArticulos.AddFila(filaPorcentaje);
            }
        }

        /// <summary>
        /// A4 layout: header with filter lines and column titles, one row per item over the
        /// half-open range 0 to NumeroItemsAGenerar, then the totals row.
        /// </summary>
        protected override void GenerarInformeA4()
        {
            if (Source == null) return;

            AddLineasCabeceraA4();
            AddLineasCuerpoA4(0, NumeroItemsAGenerar);
            AddLineasPieA4();
        }

        private void AddLineasCabeceraA4()
        {
            if (Source == null) return;
            
            // Unlike the ticket layout, the A4 filter block opens with a blank row and a bold
            // 'sFiltro' heading before the filter lines.
            if (Source.Filtro != null)
            {
                BandaInforme banda = AddBanda();
                banda.AddFilaEnBlanco();
                banda.AddFila(Strings.Get("sFiltro"), TextAlignment.Left, enumEstiloCampo.Negrita);
                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddVendedorFiltrado(Source.Filtro.Vendedor);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
            }

            BandaInforme bandaCabecera = AddBanda();
            bandaCabecera.AddFilaEnBlanco();


            // Titles use the same widths, alignments and trailing spacers as the item rows, so
            // each title sits over its values; the three amount columns are right aligned.
            FormatoFila filaCabecera = bandaCabecera.AddFilaDetalle();

            filaCabecera.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sCodigo")));
            filaCabecera.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaCabecera.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sDescripcion")));
            filaCabecera.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaCabecera.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sImporte")));
            filaCabecera.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaCabecera.AddCampo(new FormatoCampo(WIDTH_COL_DESCUENTO, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sDescuento")));
            filaCabecera.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaCabecera.AddCampo(new FormatoCampo(WIDTH_COL_PORCENTAJE, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sPorcentaje")));
            filaCabecera.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });

            bandaCabecera.AddFila(filaCabecera);

        }

        /// <summary>
        /// Adds rows for items registroInicial up to but not including registroFinal into one new
        /// band; a null description prints as empty text.
        /// </summary>
        private void AddLineasCuerpoA4(int registroInicial, int registroFinal)
        {
            if (Source == null) return;
            
            BandaInforme banda = AddBanda();

            for (int i = registroInicial; i < registroFinal; i++)
            {
                VentasPorEntidad venta = Source.GetElementAt(i);

                FormatoFila filaDetalle = banda.AddFilaDetalle();
                filaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Normal, venta.Codigo));
                filaDetalle.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                filaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Left, enumEstiloCampo.Normal, venta.Descripcion ?? ""));
                filaDetalle.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                filaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.Normal, venta.LabelImporte));
                filaDetalle.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                filaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_DESCUENTO, 0, TextAlignment.Right, enumEstiloCampo.Normal, venta.LabelDescuento));
                filaDetalle.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                filaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_PORCENTAJE, 0, TextAlignment.Right, enumEstiloCampo.Normal, venta.LabelPorcentaje));
                filaDetalle.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                
                banda.AddFila(filaDetalle);
            }
        }

        /// <summary>
        /// Totals row, written only when Source.Total exists: the code cell is blank and 'sTotales'
        /// sits right aligned in the description column next to the summed amount and discount; the
        /// row stops after the discount spacer, so the percentage column stays empty.
        /// </summary>
        private void AddLineasPieA4()
        {
            if (Source == null || Source.Total == null) return;
            
            BandaInforme banda = AddBanda();
            banda.AddFilaEnBlanco();

            FormatoFila filaDetalle = banda.AddFilaDetalle();
            filaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Negrita, ""));
            filaDetalle.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sTotales")));
            filaDetalle.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Source.Total.LabelImporte));
            filaDetalle.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_DESCUENTO, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Source.Total.LabelDescuento));
            filaDetalle.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });

            banda.AddFila(filaDetalle);

        }

        /// <summary>
        /// Builds a fresh report over the same source for printing, passing 0 as the preview item
        /// count instead of this instance's value and keeping the requested paper format.
        /// </summary>
        protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
        {
            var informe = new InformeDescuentosArticulo(Source, 0, isInformePapelA4);
            return informe;
        }
    }
}
