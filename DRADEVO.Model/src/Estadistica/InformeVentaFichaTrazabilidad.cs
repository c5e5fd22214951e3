/*
 * Builds the traceability sales report in two layouts. GenerarInformeTiquet stacks each item as
 * label/value rows for narrow ticket paper. GenerarInformeA4 writes one row per item in
 * fixed-width columns under a header. Both read items by index from the Source up to
 * NumeroItemsAGenerar and end with the Source's Total entry. When the Source carries a filter, the
 * filtered traceability sheet is added before the items.
 */
using System.Windows;

using DRADEVO.Base;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Estadistica
{
    public class InformeVentaFichaTrazabilidad : InformeEstadisticaBase<SourceVentasPorFichaTrazabilidad>
    {
        #region Constantes

        /// <summary>
        /// Column widths for the A4 layout. Every A4 row uses them in the same order with an
        /// ESPACIO_COLUMNAS gap between columns, so a data row spans 80 + 210 + 4 × 95 + 5 × 15 =
        /// 745 and stays aligned under the column titles.
        /// </summary>
        private const int WIDTH_COL_CODIGO = 80;
        private const int WIDTH_COL_DESCRIPCION = 210;
        private const int WIDTH_COL_OPERACIONES = 95;
        private const int WIDTH_COL_UNIDADES = 95;
        private const int WIDTH_COL_PESO = 95;
        private const int WIDTH_COL_IMPORTE = 95;
        private const int ESPACIO_COLUMNAS = 15;

        #endregion Constantes

        #region Constructor

        /// <summary>
        /// Passes the localized title for key sTrazabilidad to the base, with source,
        /// topItemsPrevisualizacion and isInformePapelA4 unchanged.
        /// </summary>
        public InformeVentaFichaTrazabilidad(SourceVentasPorFichaTrazabilidad source, int topItemsPrevisualizacion, bool isInformePapelA4)
            : base(source, topItemsPrevisualizacion, Strings.Get("sTrazabilidad"), isInformePapelA4)
        {
        }

        #endregion Constructor

        #region GenerarInformeTiquet

        /// <summary>
        /// Ticket layout: an optional filter block, then one band holding every item preceded by a
        /// blank line, then a blank line and the totals block. With a null Source nothing is added.
        /// </summary>
        protected override void GenerarInformeTiquet()
        {
            if (this.Source == null)
            {
                return;
            }

            if (this.Source.Filtro != null)
            {
                this.AddBanda().AddFilaEnBlanco();
                this.AddFichaTrazabilidadFiltrada(this.Source.Filtro.FichaTrazabilidad);
            }

            BandaInforme bandaArticulos = this.AddBanda();

            // Each item gets a leading blank line so consecutive blocks are separated. With three
            // items the band holds blank, item 0, blank, item 1, blank, item 2, then the blank
            // line and total added below.
            for (int i = 0; i < this.NumeroItemsAGenerar; i++)
            {
                bandaArticulos.AddFilaEnBlanco();
                VentasPorEntidad venta = this.Source.GetElementAt(i);
                this.AddInfoVentaArticulo(bandaArticulos, venta, false);
            }

            bandaArticulos.AddFilaEnBlanco();

            // The total uses the same helper but is flagged as total, which drops the code row. A
            // null Total adds nothing, because the helper returns on null.
            this.AddInfoVentaArticulo(bandaArticulos, this.Source.Total, true);
        }

        /// <summary>
        /// Appends one item's block: a description row, then code (items only), operations, amount,
        /// weight and units rows. Each of these rows has a left-aligned label and a right-aligned
        /// Label value in two 140-wide fields.
        /// </summary>
        private void AddInfoVentaArticulo(BandaInforme bandaArticulos, VentasPorEntidad venta, bool isInfoTotalVentas)
        {
            if (venta == null)
            {
                return;
            }

            FormatoFila filaDescripcion = bandaArticulos.AddFilaDetalle();
            // The description takes the whole WIDTH_PAPEL_TIQUET width instead of the 140 + 140
            // split used by the other rows.
            filaDescripcion.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.VALOR, venta.Descripcion));
            bandaArticulos.AddFila(filaDescripcion);

            if (!isInfoTotalVentas)
            {
                FormatoFila filaCodigo = bandaArticulos.AddFilaDetalle();
                filaCodigo.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.ETIQUETA, Strings.Get("sCodigo")));
                filaCodigo.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.VALOR, venta.Codigo));
                bandaArticulos.AddFila(filaCodigo);
            }

            // The ticket order here (operations, amount, weight, units) differs from the A4 column
            // order (operations, units, weight, amount).
            FormatoFila filaOperaciones = bandaArticulos.AddFilaDetalle();
            filaOperaciones.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.ETIQUETA, Strings.Get("sOperaciones")));
            filaOperaciones.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.VALOR, venta.LabelOperaciones));
            bandaArticulos.AddFila(filaOperaciones);

            FormatoFila filaImporte = bandaArticulos.AddFilaDetalle();
            filaImporte.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.ETIQUETA, Strings.Get("sImporte")));
            filaImporte.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.VALOR, venta.LabelImporte));
            bandaArticulos.AddFila(filaImporte);

            FormatoFila filaPeso = bandaArticulos.AddFilaDetalle();
            filaPeso.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.ETIQUETA, Strings.Get("sPeso")));
            filaPeso.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.VALOR, venta.LabelPeso));
            bandaArticulos.AddFila(filaPeso);

            FormatoFila filaUnidades = bandaArticulos.AddFilaDetalle();
            filaUnidades.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.ETIQUETA, Strings.Get("sUnidades")));
            filaUnidades.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.VALOR, venta.LabelUnidades));
            bandaArticulos.AddFila(filaUnidades);
        }

        #endregion GenerarInformeTiquet

        #region GenerarInformeA4

        /// <summary>
        /// A4 layout: header with optional filter and column titles, then one row per item for
        /// indices 0 to NumeroItemsAGenerar - 1, then a totals row. The helpers run in this order
        /// so the header comes before the rows and totals.
        /// </summary>
        protected override void GenerarInformeA4()
        {
            if (this.Source == null)
            {
                return;
            }

            this.AddLineasCabeceraA4();
            this.AddLineasCuerpoA4(0, this.NumeroItemsAGenerar);
            this.AddLineasPieA4();
        }

        private void AddLineasCabeceraA4()
        {
            if (this.Source == null)
            {
                return;
            }

            // When a filter is present, a blank line and the localized sFiltro caption come before
            // the filtered traceability sheet.
            if (this.Source.Filtro != null)
            {
                BandaInforme bandaFiltro = this.AddBanda();
                bandaFiltro.AddFilaEnBlanco();
                bandaFiltro.AddFila(Strings.Get("sFiltro"), TextAlignment.Left, enumEstiloCampo.VALOR);
                this.AddFichaTrazabilidadFiltrada(this.Source.Filtro.FichaTrazabilidad);
            }

            BandaInforme bandaCabecera = this.AddBanda();
            bandaCabecera.AddFilaEnBlanco();
            // Column titles use VALOR style and the same widths and gaps as the data rows, plus
            // one trailing gap.
            FormatoFila filaEtiquetasCampos = bandaCabecera.AddFilaDetalle();
            filaEtiquetasCampos.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.VALOR, Strings.Get("sCodigo")));
            filaEtiquetasCampos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaEtiquetasCampos.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Left, enumEstiloCampo.VALOR, Strings.Get("sDescripcion")));
            filaEtiquetasCampos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaEtiquetasCampos.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.VALOR, Strings.Get("sOperaciones")));
            filaEtiquetasCampos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaEtiquetasCampos.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.VALOR, Strings.Get("sUnidades")));
            filaEtiquetasCampos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaEtiquetasCampos.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, TextAlignment.Right, enumEstiloCampo.VALOR, Strings.Get("sPeso")));
            filaEtiquetasCampos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaEtiquetasCampos.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.VALOR, Strings.Get("sImporte")));
            filaEtiquetasCampos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            bandaCabecera.AddFila(filaEtiquetasCampos);
        }

        /// <summary>
        /// Adds rows for the half-open range from registroInicial up to, but not including,
        /// registroFinal; 0 and 3 give rows for items 0, 1 and 2. Values use ETIQUETA style, unlike
        /// the VALOR header and totals.
        /// </summary>
        private void AddLineasCuerpoA4(int registroInicial, int registroFinal)
        {
            if (this.Source == null)
            {
                return;
            }

            BandaInforme bandaArticulos = this.AddBanda();
            for (int i = registroInicial; i < registroFinal; i++)
            {
                VentasPorEntidad venta = this.Source.GetElementAt(i);

                FormatoFila filaCampos = bandaArticulos.AddFilaDetalle();
                filaCampos.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.ETIQUETA, venta.Codigo));
                filaCampos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                // A null description becomes an empty string; the other fields are passed as they
                // are.
                filaCampos.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Left, enumEstiloCampo.ETIQUETA, venta.Descripcion ?? ""));
                filaCampos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                filaCampos.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.ETIQUETA, venta.LabelOperaciones));
                filaCampos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                filaCampos.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.ETIQUETA, venta.LabelUnidades));
                filaCampos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                filaCampos.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, TextAlignment.Right, enumEstiloCampo.ETIQUETA, venta.LabelPeso));
                filaCampos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                filaCampos.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.ETIQUETA, venta.LabelImporte));
                bandaArticulos.AddFila(filaCampos);
            }
        }

        private void AddLineasPieA4()
        {
            // Without a Total entry no totals band is added at all.
            if (this.Source == null || this.Source.Total == null)
            {
                return;
            }

            BandaInforme bandaTotales = this.AddBanda();
            bandaTotales.AddFilaEnBlanco();

            FormatoFila filaTotales = bandaTotales.AddFilaDetalle();
            // The empty code cell keeps the totals aligned with the columns. The sTotales caption
            // is right-aligned in the description column so it sits beside the figures.
            filaTotales.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.VALOR, ""));
            filaTotales.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaTotales.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Right, enumEstiloCampo.VALOR, Strings.Get("sTotales")));
            filaTotales.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaTotales.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.VALOR, this.Source.Total.LabelOperaciones));
            filaTotales.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaTotales.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.VALOR, this.Source.Total.LabelUnidades));
            filaTotales.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaTotales.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, TextAlignment.Right, enumEstiloCampo.VALOR, this.Source.Total.LabelPeso));
            filaTotales.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            filaTotales.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.VALOR, this.Source.Total.LabelImporte));
            bandaTotales.AddFila(filaTotales);
        }

        #endregion GenerarInformeA4

        /// <summary>
        /// Builds a new report over the same Source for printing, with 0 as
        /// topItemsPrevisualizacion and the requested paper format.
        /// </summary>
        protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
        {
            InformeVentaFichaTrazabilidad informe = new InformeVentaFichaTrazabilidad(this.Source, 0, isInformePapelA4);
            return informe;
        }
    }
}
