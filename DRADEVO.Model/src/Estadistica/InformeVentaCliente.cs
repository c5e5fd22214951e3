/*
 * Builds the sales-by-customer statistics report in one of two layouts over the same
 * SourceVentasPorCliente data. GenerarInformeTiquet writes each customer as a stacked block of
 * label/value rows for narrow ticket paper. GenerarInformeA4 writes a filter band, a column header
 * row, one table row per customer and a totals row. Every AddBanda call appends a new band, so the
 * order of the calls is the top-to-bottom order of the printed report. BuildInformeImpresion hands
 * the same source to a fresh instance for printing.
 */
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System.Windows;

namespace DRADEVO.Model.Estadistica
{
    public class InformeVentaCliente : InformeEstadisticaBase<SourceVentasPorCliente>
    {
        /// <summary>
        /// Column widths for the A4 table, shared by the header, detail and totals rows so their
        /// columns line up. From code through amount a detail row spans 95 + 15 + 210 + 15 + 95 +
        /// 15 + 95 + 15 + 95 + 15 + 95 = 760 units.
        /// </summary>
        private const int WIDTH_COL_CODIGO = 95;
        private const int WIDTH_COL_DESCRIPCION = 210;
        private const int WIDTH_COL_OPERACIONES = 95;
        private const int WIDTH_COL_UNIDADES = 95;
        private const int WIDTH_COL_PESO = 95;
        private const int WIDTH_COL_IMPORTE = 95;
        /// <summary>
        /// Width of the empty field placed between two adjacent A4 columns.
        /// </summary>
        private const int ESPACIO_COLUMNAS = 15;
        
        /// <summary>
        /// The report title is the localized string for the resource key sVentasPorCliente; the
        /// source, preview item count and paper choice pass unchanged to the base class.
        /// </summary>
        public InformeVentaCliente(SourceVentasPorCliente sourceVentas, int topItemsPrevisualizacion, bool isInformePapelA4)
            : base(sourceVentas, topItemsPrevisualizacion, DRADEVO.Recursos.Strings.Get("sVentasPorCliente"), isInformePapelA4)
        {
        }
        
        protected override void GenerarInformeTiquet()
        {
            // A null source gives an empty report rather than an exception.
            if (Source == null)
            {
                return;
            }

            // The filter band is written only when the source carries a filter; its blank first
            // row separates it from anything above.
            if (Source.Filtro != null)
            {
                BandaInforme bandaFiltro = AddBanda();
                bandaFiltro.AddFilaEnBlanco();
                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
            }

            BandaInforme bandaClientes = AddBanda();
            // NumeroItemsAGenerar bounds the loop, and each customer block is preceded by a blank
            // row.
            for (int i = 0; i < NumeroItemsAGenerar; i++)
            {
                bandaClientes.AddFilaEnBlanco();
                AddInfoVentaCliente(bandaClientes, Source.GetElementAt(i));
            }
            // The total is rendered with the same block layout as a customer. If Total is null,
            // AddInfoVentaCliente returns at once and only this trailing blank row remains.
            bandaClientes.AddFilaEnBlanco();
            AddInfoVentaCliente(bandaClientes, Source.Total);
        }

        /// <summary>
        /// Writes one entity as five rows: the description across the full ticket width in a taller
        /// 28-unit field, then four 140 + 140 label/value pairs. The pair order here is operations,
        /// amount, weight, units, which differs from the A4 column order of operations, units,
        /// weight, amount. Changing one layout therefore does not change the other.
        /// </summary>
        private void AddInfoVentaCliente(BandaInforme bandaCliente, VentasPorEntidad venta)
        {
            if (venta == null)
            {
                return;
            }
            FormatoFila fila;

            fila = bandaCliente.AddFilaDetalle();
            fila.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.magenta, venta.Descripcion));
            bandaCliente.AddFila(fila);
            
            FormatoFila filaOperaciones = bandaCliente.AddFilaDetalle();
            filaOperaciones.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.normal, Strings.Get("sOperaciones")));
            filaOperaciones.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.magenta, venta.LabelOperaciones));
            bandaCliente.AddFila(filaOperaciones);

            FormatoFila filaImporte = bandaCliente.AddFilaDetalle();
            filaImporte.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.normal, Strings.Get("sImporte")));
            filaImporte.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.magenta, venta.LabelImporte));
            bandaCliente.AddFila(filaImporte);

            FormatoFila filaPeso = bandaCliente.AddFilaDetalle();
            filaPeso.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.normal, Strings.Get("sPeso")));
            filaPeso.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.magenta, venta.LabelPeso));
            bandaCliente.AddFila(filaPeso);

            FormatoFila filaUnidades = bandaCliente.AddFilaDetalle();
            filaUnidades.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.normal, Strings.Get("sUnidades")));
            filaUnidades.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.magenta, venta.LabelUnidades));
            bandaCliente.AddFila(filaUnidades);
        }
        
        /// <summary>
        /// Header, body and footer must run in this order because each appends its own band after
        /// the previous ones; the body covers items 0 up to NumeroItemsAGenerar.
        /// </summary>
        protected override void GenerarInformeA4()
        {
            if (Source == null)
            {
                return;
            }

            AddLineasCabeceraA4();
            AddLineasCuerpoA4(0, NumeroItemsAGenerar);
            AddLineasPieA4();
        }

        private void AddLineasCabeceraA4()
        {
            if (Source == null)
            {
                return;
            }

            #region Filtro
            // Unlike the ticket layout, the A4 filter band opens with a localized sFiltro title
            // row before the filter details.
            if (Source.Filtro != null)
            {
                BandaInforme bandaFiltro = AddBanda();
                bandaFiltro.AddFilaEnBlanco();
                bandaFiltro.AddFila(Strings.Get("sFiltro"), TextAlignment.Left, enumEstiloCampo.magenta);
                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
            }
            #endregion

            BandaInforme bandaCabecera = AddBanda();
            bandaCabecera.AddFilaEnBlanco();

            // Header labels use the same widths and alignments as the detail columns: text columns
            // left-aligned, numeric columns right-aligned.
            FormatoFila fila = bandaCabecera.AddFilaDetalle();
            fila.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.magenta, Strings.Get("sCodigo")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Left, enumEstiloCampo.magenta, Strings.Get("sDescripcion")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.magenta, Strings.Get("sOperaciones")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.magenta, Strings.Get("sUnidades")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, TextAlignment.Right, enumEstiloCampo.magenta, Strings.Get("sPeso")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.magenta, Strings.Get("sImporte")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            bandaCabecera.AddFila(fila);
        }

        /// <summary>
        /// Writes rows for the half-open range from registroInicial up to but not including
        /// registroFinal. For example, 0 and 3 render items 0, 1 and 2.
        /// </summary>
        private void AddLineasCuerpoA4(int registroInicial, int registroFinal)
        {
            if (Source == null)
            {
                return;
            }

            BandaInforme bandaDetalle = AddBanda();
            for (int i = registroInicial; i < registroFinal; i++)
            {
                VentasPorEntidad venta = Source.GetElementAt(i);

                FormatoFila fila = bandaDetalle.AddFilaDetalle();
                fila.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.normal, venta.Codigo));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                // A missing description is written as an empty string.
                fila.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Left, enumEstiloCampo.normal, venta.Descripcion ?? ""));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                fila.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.normal, venta.LabelOperaciones));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                fila.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.normal, venta.LabelUnidades));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                fila.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, TextAlignment.Right, enumEstiloCampo.normal, venta.LabelPeso));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                fila.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.normal, venta.LabelImporte));
                bandaDetalle.AddFila(fila);
            }
        }

        private void AddLineasPieA4()
        {
            // Without a total there is no footer band at all, not even the blank separator row.
            if (Source == null || Source.Total == null)
            {
                return;
            }

            BandaInforme bandaTotal = AddBanda();
            bandaTotal.AddFilaEnBlanco();

            FormatoFila fila = bandaTotal.AddFilaDetalle();
            // The code column stays empty and the totals label is right-aligned in the description
            // column, so it sits next to the first figure.
            fila.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.magenta, ""));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Right, enumEstiloCampo.magenta, Strings.Get("sTotales")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.magenta, Source.Total.LabelOperaciones));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.magenta, Source.Total.LabelUnidades));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, TextAlignment.Right, enumEstiloCampo.magenta, Source.Total.LabelPeso));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.magenta, Source.Total.LabelImporte));
            bandaTotal.AddFila(fila);
        }

        /// <summary>
        /// Builds a separate instance for printing over the same Source object, with 0 as the
        /// preview item count; how 0 is read is decided by the base class.
        /// </summary>
        protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
        {
            InformeVentaCliente informe = new InformeVentaCliente(Source, 0, isInformePapelA4);
            return informe;
        }
    }
}
