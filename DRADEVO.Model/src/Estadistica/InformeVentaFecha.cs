/*
 * Builds the sales-by-date report. Each Source entry is a VentasPorEntidad whose date, operations,
 * units, weight and amount arrive as ready-made label strings, and Source.Total, when present,
 * adds a totals entry. Whenever a filter exists, both layouts first print the training mode, the
 * date period, the scale and the document types. The ticket layout stacks each date as a bold
 * heading plus four caption/value rows. The A4 layout prints a header, one five-column row per
 * date, and a bold totals footer.
 */
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System.Windows;
namespace DRADEVO.Model.Estadistica
{
    public class InformeVentaFecha : InformeEstadisticaBase<SourceVentaPorFecha>
    {
        /// <summary>
        /// Five equal columns of 95 with gaps of 15. They start at offsets 0, 110, 220, 330 and
        /// 440, in both the header and the body.
        /// </summary>
        private const int WIDTH_COL_FECHA = 95;
        private const int WIDTH_COL_OPERACIONES = 95;
        private const int WIDTH_COL_UNIDADES = 95;
        private const int WIDTH_COL_PESO = 95;
        private const int WIDTH_COL_IMPORTE = 95;
        private const int ESPACIO_COLUMNAS = 15;

        public InformeVentaFecha(SourceVentaPorFecha source, int topItemsPrevisualizacion, bool isInformePapelA4) : base(source, topItemsPrevisualizacion, Strings.Get("sVentasPorFecha"), isInformePapelA4)
        {
        }

        protected override void GenerarInformeTiquet()
        {
            if (Source == null) return;
            // A non-null Filtro is enough to print the block. The customer report, by contrast,
            // also requires a non-empty caption.
            if (Source.Filtro != null)
            {
                AddBanda().AddFilaEnBlanco();
                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddNumeroBalanza(Source.Filtro.Balanza);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
            }
            // Dates and the total share one band. The total is added after the loop, so it comes
            // last.
            BandaInforme banda = AddBanda();
            for (int i = 0; i < NumeroItemsAGenerar; i++)
            {
                VentasPorEntidad venta = Source.GetElementAt(i);
                AddVentaPorFecha(banda, venta, false);
            }
            if (Source.Total != null)
            {
                AddVentaPorFecha(banda, Source.Total, true);
            }
        }

        /// <summary>
        /// Shared by the date entries and the total. isTotal changes only the heading; the four
        /// metric rows are built the same way from the given entry's labels.
        /// </summary>
        private void AddVentaPorFecha(BandaInforme banda, VentasPorEntidad venta, bool isTotal)
        {
            banda.AddFilaEnBlanco();
            FormatoFila fila;
            // The total's heading is the localized sTotal. A date entry's heading is its own
            // LabelFecha. Both are bold and span the ticket width.
            if (isTotal)
            {
                fila = banda.AddFilaDetalle();
                fila.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sTotal")));
                banda.AddFila(fila);
            }
            else
            {
                fila = banda.AddFilaDetalle();
                fila.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.Negrita, venta.LabelFecha));
                banda.AddFila(fila);
            }

            // The same fila variable is reused for each new row, only after the previous row has
            // been handed to banda.AddFila.
            fila = banda.AddFilaDetalle();
            fila.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sOperaciones")));
            fila.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Right, enumEstiloCampo.Negrita, venta.LabelOperaciones));
            banda.AddFila(fila);

            fila = banda.AddFilaDetalle();
            fila.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sUnidades")));
            fila.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Right, enumEstiloCampo.Negrita, venta.LabelUnidades));
            banda.AddFila(fila);

            fila = banda.AddFilaDetalle();
            fila.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sPeso")));
            fila.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Right, enumEstiloCampo.Negrita, venta.LabelPeso));
            banda.AddFila(fila);

            fila = banda.AddFilaDetalle();
            fila.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sImporte")));
            fila.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Right, enumEstiloCampo.Negrita, venta.LabelImporte));
            banda.AddFila(fila);
        }
        
        /// <summary>
        /// The order is header, then body over indices 0 to NumeroItemsAGenerar - 1, then footer.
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
            // The filter block gets a bold sFiltro heading in its own band. The four filter calls
            // follow, in the same order as in the ticket layout.
            if (Source.Filtro != null)
            {
                BandaInforme banda = AddBanda();
                banda.AddFilaEnBlanco();
                banda.AddFila(Strings.Get("sFiltro"), TextAlignment.Left, enumEstiloCampo.Negrita);
                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddNumeroBalanza(Source.Filtro.Balanza);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
            }
            
            BandaInforme banda2 = AddBanda();
            banda2.AddFilaEnBlanco();
            FormatoFila fila = banda2.AddFilaDetalle();
            fila.AddCampo(new FormatoCampo(WIDTH_COL_FECHA, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sFecha")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            // Numeric titles are right-aligned so they line up with the right-aligned values in
            // the body and footer.
            fila.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right , enumEstiloCampo.Negrita, Strings.Get("sOperaciones")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sUnidades")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sPeso")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sImporte")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            banda2.AddFila(fila);
        }

        /// <summary>
        /// One row per date for indices in [registroInicial, registroFinal). Only the date is
        /// left-aligned, and the row ends at the amount column with no trailing spacer.
        /// </summary>
        private void AddLineasCuerpoA4(int registroInicial, int registroFinal)
        {
            if (Source == null) return;
            BandaInforme banda = AddBanda();
            for (int i = registroInicial; i < registroFinal; i++)
            {
                VentasPorEntidad venta = Source.GetElementAt(i);
                FormatoFila fila = banda.AddFilaDetalle();
                fila.AddCampo(new FormatoCampo(WIDTH_COL_FECHA, 0, TextAlignment.Left, enumEstiloCampo.Normal, venta.LabelFecha));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                fila.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.Normal, venta.LabelOperaciones));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                fila.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.Normal, venta.LabelUnidades));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                fila.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, TextAlignment.Right, enumEstiloCampo.Normal, venta.LabelPeso));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                fila.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.Normal, venta.LabelImporte));
                banda.AddFila(fila);
            }
        }
        /// <summary>
        /// Skipped when Source.Total is null. Otherwise it adds a blank row and one bold row that
        /// reuses the body's widths and gaps. The sTotales label sits right-aligned in the date
        /// column, and each total sits under its own column.
        /// </summary>
        private void AddLineasPieA4()
        {
            if (Source == null || Source.Total == null) return;
            
            BandaInforme banda = AddBanda();
            banda.AddFilaEnBlanco();
            FormatoFila fila = banda.AddFilaDetalle();
            fila.AddCampo(new FormatoCampo(WIDTH_COL_FECHA, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sTotales")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Source.Total.LabelOperaciones));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Source.Total.LabelUnidades));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Source.Total.LabelPeso));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Source.Total.LabelImporte));
            banda.AddFila(fila);
        }
        /// <summary>
        /// Creates a fresh report over the same Source for the requested paper format, with 0 as
        /// the preview item count.
        /// </summary>
        protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
        {
            InformeVentaFecha informe = new InformeVentaFecha(Source, 0, isInformePapelA4);
            return informe;
        }
    }
}
