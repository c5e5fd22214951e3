/*
 * Builds the sales-by-hour report from a SourceVentasPorHora whose items are read by index. The
 * ticket path writes an optional filter band, then one block per hour (a bold label followed by
 * operations, units, weight and amount rows), then a closing total block. The A4 path splits the
 * same data into a header with the filter and column titles, a body table with one row per hour,
 * and a footer with totals. Both paths read only the first NumeroItemsAGenerar items, and both
 * return without output when Source is null.
 */
using System.Windows;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Estadistica
{
    public class InformeVentaHora : InformeEstadisticaBase<SourceVentasPorHora>
    {
        /// <summary>
        /// A4 column widths and the gap between columns. The four numeric columns below are all
        /// drawn at WIDTH_COL_OPERACIONES, 95 wide.
        /// </summary>
        private const int WIDTH_COL_HORA = 70;
        private const int WIDTH_COL_OPERACIONES = 95;
        private const int WIDTH_COL_UNIDADES = 95;
        private const int WIDTH_COL_PESO = 95;
        private const int WIDTH_COL_IMPORTE = 95;
        private const int ESPACIO_COLUMNAS = 15;

        #region Constructors

        /// <summary>
        /// Passes the source and preview item count to the base, together with the translated title
        /// for sales by hour.
        /// </summary>
        public InformeVentaHora(SourceVentasPorHora source, int topItemsPrevisualizacion, bool isInformePapelA4)
            : base(source, topItemsPrevisualizacion, Strings.Get("sVentasPorHora"), isInformePapelA4)
        {
        }

        #endregion

        #region Private Methods

        protected override void GenerarInformeTiquet()
        {
            // With no source, no filter or data band is added.
            if (Source == null)
                return;

            // Filter rows go into their own band before the data band. Unlike the A4 header, there
            // is no bold filter heading.
            if (Source.Filtro != null)
            {
                BandaInforme bandaFiltro = AddBanda();
                bandaFiltro.AddFilaEnBlanco();
                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddNumeroBalanza(Source.Filtro.Balanza);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
            }

            BandaInforme banda = AddBanda();
            // Items run from 0 up to NumeroItemsAGenerar minus one, each rendered as a block in
            // the same band.
            for (int indiceItem = 0; indiceItem < NumeroItemsAGenerar; indiceItem++)
            {
                VentasPorEntidad venta = Source.GetElementAt(indiceItem);
                AddVentaPorHora(banda, venta, false);
            }

            // The total block uses the same layout, with the translated total label in place of
            // the hour.
            if (Source.Total != null)
            {
                AddVentaPorHora(banda, Source.Total, true);
            }
        }

        /// <summary>
        /// Each block starts with a blank row and a full-ticket-width header. It then has four rows
        /// of two 140-wide fields, a left label and a bold right-aligned value, filling 280 in
        /// total.
        /// </summary>
        private void AddVentaPorHora(BandaInforme banda, VentasPorEntidad venta, bool isTotal)
        {
            banda.AddFilaEnBlanco();
            FormatoFila linea;
            if (isTotal)
            {
                linea = banda.AddFilaDetalle();
                linea.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.Bold, Strings.Get("sTotal")));
                banda.AddFila(linea);
            }
            else
            {
                linea = banda.AddFilaDetalle();
                linea.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.Bold, venta.LabelHora));
                banda.AddFila(linea);
            }

            linea = banda.AddFilaDetalle();
            linea.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.None, Strings.Get("sOperaciones")));
            linea.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Bold, venta.LabelOperaciones));
            banda.AddFila(linea);

            linea = banda.AddFilaDetalle();
            linea.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.None, Strings.Get("sUnidades")));
            linea.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Bold, venta.LabelUnidades));
            banda.AddFila(linea);

            linea = banda.AddFilaDetalle();
            linea.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.None, Strings.Get("sPeso")));
            linea.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Bold, venta.LabelPeso));
            banda.AddFila(linea);

            linea = banda.AddFilaDetalle();
            linea.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.None, Strings.Get("sImporte")));
            linea.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Bold, venta.LabelImporte));
            banda.AddFila(linea);
        }

        /// <summary>
        /// Header, body and footer are built in that order, each in its own band. The body covers
        /// items 0 to NumeroItemsAGenerar minus one.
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
                BandaInforme bandaFiltro = AddBanda();
                bandaFiltro.AddFilaEnBlanco();
                bandaFiltro.AddFila(Strings.Get("sFiltro"), TextAlignment.Left, enumEstiloCampo.Bold);
                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddNumeroBalanza(Source.Filtro.Balanza);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
            }

            // The title row is the hour, then four right-aligned numeric headings, each followed
            // by an ESPACIO_COLUMNAS spacer: 70 + 4*95 + 5*15 = 525 wide.
            BandaInforme bandaTitulos = AddBanda();
            bandaTitulos.AddFilaEnBlanco();
            FormatoFila lineaTitulos = bandaTitulos.AddFilaDetalle();
            lineaTitulos.AddCampo(new FormatoCampo(WIDTH_COL_HORA, 0, TextAlignment.Left, enumEstiloCampo.Bold, Strings.Get("sHora")));
            lineaTitulos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            lineaTitulos.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.Bold, Strings.Get("sOperaciones")));
            lineaTitulos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            lineaTitulos.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.Bold, Strings.Get("sUnidades")));
            lineaTitulos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            lineaTitulos.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.Bold, Strings.Get("sPeso")));
            lineaTitulos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            lineaTitulos.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.Bold, Strings.Get("sImporte")));
            lineaTitulos.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            bandaTitulos.AddFila(lineaTitulos);
        }

        /// <summary>
        /// Writes one row per item from registroInicial up to, but not including, registroFinal. It
        /// uses the same widths and spacers as the title row, minus the last spacer, so values sit
        /// under their headings.
        /// </summary>
        private void AddLineasCuerpoA4(int registroInicial, int registroFinal)
        {
            if (Source == null)
                return;

            BandaInforme banda = AddBanda();
            for (int indiceItem = registroInicial; indiceItem < registroFinal; indiceItem++)
            {
                VentasPorEntidad venta = Source.GetElementAt(indiceItem);

                FormatoFila lineaItems = banda.AddFilaDetalle();
                lineaItems.AddCampo(new FormatoCampo(WIDTH_COL_HORA, 0, TextAlignment.Left, enumEstiloCampo.None, venta.LabelHora));
                lineaItems.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                lineaItems.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.None, venta.LabelOperaciones));
                lineaItems.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                lineaItems.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.None, venta.LabelUnidades));
                lineaItems.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                lineaItems.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.None, venta.LabelPeso));
                lineaItems.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                lineaItems.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.None, venta.LabelImporte));
                banda.AddFila(lineaItems);
            }
        }

        /// <summary>
        /// The totals row comes from Source.Total and is written only when a filter is present. The
        /// totals label is right-aligned in the hour column.
        /// </summary>
        private void AddLineasPieA4()
        {
            if (Source == null || Source.Filtro == null)
                return;

            BandaInforme banda = AddBanda();
            banda.AddFilaEnBlanco();
            FormatoFila lineaTotales = banda.AddFilaDetalle();
            lineaTotales.AddCampo(new FormatoCampo(WIDTH_COL_HORA, 0, TextAlignment.Right, enumEstiloCampo.Bold, Strings.Get("sTotales")));
            lineaTotales.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            lineaTotales.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.Bold, Source.Total.LabelOperaciones));
            lineaTotales.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            lineaTotales.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.Bold, Source.Total.LabelUnidades));
            lineaTotales.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            lineaTotales.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.Bold, Source.Total.LabelPeso));
            lineaTotales.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            lineaTotales.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.Bold, Source.Total.LabelImporte));
            banda.AddFila(lineaTotales);
        }


        #endregion

        #region public methods

        /// <summary>
        /// Builds a new report on the same source with the requested paper format and 0 as the
        /// preview item count, instead of reusing this instance.
        /// </summary>
        protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
        {
            InformeVentaHora informe = new InformeVentaHora(Source, 0, isInformePapelA4);
            return informe;
        }
        #endregion
    }
}
