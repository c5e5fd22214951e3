using DRADEVO.Base;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Model.Estadistica;
using DRADEVO.Recursos;
using System.Windows;

namespace DRADEVO.Model.Estadistica
{
    /// <summary>
    /// Refunds-by-article report, laid out either as a narrow receipt (tiquet) or as A4 columns.
    /// </summary>
    public class InformeAbonosArticulo : InformeEstadisticaBase<SourceAbonosArticulo>
    {
        /// <summary>
        /// A4 column widths. The detail, header and totals rows must use the same sequence so the
        /// columns line up. One row is 80+240+95+95+95 plus gaps of 15.
        /// </summary>
        private const int WIDTH_COL_CODIGO = 80;
        private const int WIDTH_COL_DESCRIPCION = 240;
        private const int WIDTH_COL_UNIDADES = 95;
        private const int WIDTH_COL_PESO = 95;
        private const int WIDTH_COL_IMPORTE = 95;

        private const int ESPACIO_COLUMNAS = 15;

        public InformeAbonosArticulo(SourceAbonosArticulo source, int topItemsPrevisualizacion, bool isInformePapelA4) :
            base(source, topItemsPrevisualizacion, Strings.Get("sAbonos"), isInformePapelA4)
        { }

        #region Generacion de informe tiquet

        /// <summary>
        /// Receipt layout: filter summary, then one block per article, then the totals block. Only
        /// the first NumeroItemsAGenerar items are emitted.
        /// </summary>
        protected override void GenerarInformeTiquet()
        {
            if (Source == null)
                return;

            if (Source.Filtro != null)
            {
                // The filter band is only added when a filter exists. The Add*Filtrado helpers
                // write into the most recently added band.
                this.AddBanda().
                    AddFilaEnBlanco();
                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddVendedorFiltrado(Source.Filtro.Vendedor);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
            }

            BandaInforme bandaArticulos = this.AddBanda();
            for (int i = 0; i < NumeroItemsAGenerar; i++)
            {
                bandaArticulos.AddFilaEnBlanco();
                VentasPorEntidad venta = Source.GetElementAt(i);
                // Each article is preceded by a blank row so the blocks are visually separated on
                // the receipt.
                AddInfoAbonoArticulo(bandaArticulos, venta, false);
            }

            //Mostramos las lineas del pie
            bandaArticulos.AddFilaEnBlanco();
            // Passing true here omits the code row, because the total has no article code. A null
            // Total prints nothing.
            AddInfoAbonoArticulo(bandaArticulos, Source.Total, true);
        }


        /// <summary>
        /// Writes one stacked block: bold description across the full receipt width, then
        /// label/value pairs split at half width.
        /// </summary>
        private void AddInfoAbonoArticulo(BandaInforme bandaArticulos, VentasPorEntidad venta, bool isInfoTotal)
        {
            if (venta == null)
                return;
            //Mostramos descripcion
            FormatoFila lineaCaptionCodDes = bandaArticulos.AddFilaDetalle();
            // Full paper width with font size 28, so the description gets its own line above the
            // label/value pairs.
            lineaCaptionCodDes.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.Negrita, venta.Descripcion));
            bandaArticulos.AddFila(lineaCaptionCodDes);
            //Mostramos codigo
            if (!isInfoTotal)
            {
                FormatoFila lineaCodigo = bandaArticulos.AddFilaDetalle();
                lineaCodigo.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET / 2, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sCodigo")));
                lineaCodigo.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET / 2, 14, TextAlignment.Right, enumEstiloCampo.Negrita, venta.Codigo));
                bandaArticulos.AddFila(lineaCodigo);
            }
            //Mostramos Importe
            FormatoFila lineaImporte = bandaArticulos.AddFilaDetalle();
            lineaImporte.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET / 2, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sImporte")));
            lineaImporte.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET / 2, 14, TextAlignment.Right, enumEstiloCampo.Negrita, venta.LabelImporte));
            bandaArticulos.AddFila(lineaImporte);
            //Mostramos Peso
            FormatoFila lineaPeso = bandaArticulos.AddFilaDetalle();
            lineaPeso.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET / 2, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sPeso")));
            lineaPeso.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET / 2, 14, TextAlignment.Right, enumEstiloCampo.Negrita, venta.LabelPeso));
            bandaArticulos.AddFila(lineaPeso);
            //Mostramos Unidades
            FormatoFila lineaUnis = bandaArticulos.AddFilaDetalle();
            lineaUnis.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET / 2, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sUnidades")));
            lineaUnis.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET / 2, 14, TextAlignment.Right, enumEstiloCampo.Negrita, venta.LabelUnidades));
            bandaArticulos.AddFila(lineaUnis);
        }
        #endregion

        #region Generacion de informe A4

        /// <summary>
        /// Header, body and footer must be added in this order, because the bands print in the
        /// order they are created.
        /// </summary>
        protected override void GenerarInformeA4()
        {
            if (Source == null)
                return;

            //Añadimos la cabecera
            AddLineasCabeceraA4();
            //Añadimos el detalle
            AddLineasCuerpoA4(0, NumeroItemsAGenerar);
            //Añadimos el pie
            AddLineasPieA4();
        }

        private void AddLineasCabeceraA4()
        {
            if (Source == null)
                return;

            if (Source.Filtro != null)
            {
                // The filter rows are added after this band, so they follow the bold filter
                // caption.
                BandaInforme bandaFiltro = AddBanda();
                bandaFiltro.AddFilaEnBlanco();
                bandaFiltro.AddFila(Strings.Get("sFiltro"), TextAlignment.Left, enumEstiloCampo.Negrita);
                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddVendedorFiltrado(Source.Filtro.Vendedor);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
            }

            //Cabecera de detalle
            BandaInforme bandaHeaders = this.AddBanda();
            bandaHeaders.AddFilaEnBlanco();
            FormatoFila cabecera = bandaHeaders.AddFilaDetalle();
            cabecera.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sCodigo")));
            // Spacer columns keep a 15-unit gap between data columns. The header also ends with
            // one trailing spacer, which the body and totals rows do not have.
            cabecera.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS }); //Espacio
            cabecera.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sDescripcion")));
            cabecera.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS }); //Espacio
            cabecera.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sUnidades")));
            cabecera.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS }); //Espacio
            cabecera.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sPeso")));
            cabecera.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS }); //Espacio
            cabecera.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sImporte")));
            cabecera.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS }); //Espacio
            bandaHeaders.AddFila(cabecera);
        }

        /// <summary>
        /// Emits rows in [registroInicial, registroFinal). The A4 report currently calls it with 0
        /// and NumeroItemsAGenerar.
        /// </summary>
        private void AddLineasCuerpoA4(int registroInicial, int registroFinal)
        {
            if (Source == null)
                return;

            BandaInforme bandaLineasArticulos = this.AddBanda();

            for (int i = registroInicial; i < registroFinal; i++)
            {
                VentasPorEntidad item = Source.GetElementAt(i);
                FormatoFila linea = bandaLineasArticulos.AddFilaDetalle();
                linea.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Normal, item.Codigo));
                linea.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS }); //Espacio
                // A null description becomes blank text. The other columns are passed as they
                // come.
                linea.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Left, enumEstiloCampo.Normal, item.Descripcion ?? ""));
                linea.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS }); //Espacio
                linea.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.Normal, item.LabelUnidades));
                linea.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS }); //Espacio
                linea.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, TextAlignment.Right, enumEstiloCampo.Normal, item.LabelPeso));
                linea.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS }); //Espacio
                linea.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.Normal, item.LabelImporte));
                bandaLineasArticulos.AddFila(linea);
            }
        }

        private void AddLineasPieA4()
        {
            // Without a total the footer is skipped entirely.
            if (Source == null || Source.Total == null)
                return;

            BandaInforme bandaHeaders = this.AddBanda();
            bandaHeaders.AddFilaEnBlanco();
            FormatoFila lineaTotales = bandaHeaders.AddFilaDetalle();
            // Empty code cell so that the Totales caption lands right-aligned under the
            // description column.
            lineaTotales.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Negrita, ""));
            lineaTotales.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS }); //Espacio
            lineaTotales.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sTotales")));
            lineaTotales.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS }); //Espacio
            lineaTotales.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Source.Total.LabelUnidades));
            lineaTotales.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS }); //Espacio
            lineaTotales.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Source.Total.LabelPeso));
            lineaTotales.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS }); //Espacio
            lineaTotales.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Source.Total.LabelImporte));
            bandaHeaders.AddFila(lineaTotales);
        }

        #endregion

        /// <summary>
        /// The print copy is built with 0 as topItemsPrevisualizacion, unlike the preview instance.
        /// </summary>
        protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
        {
            InformeAbonosArticulo informeEstadArticulos = new InformeAbonosArticulo(this.Source, 0, isInformePapelA4);
            return informeEstadArticulos;
        }
    }
}
