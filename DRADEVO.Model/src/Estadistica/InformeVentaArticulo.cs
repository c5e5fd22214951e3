/*
 * Builds the "sales by article" statistics report from a SourceVentasPorArticulo in either ticket
 * layout or A4 layout. Both layouts follow the same structure: an optional filter section, one
 * entry per item for the first NumeroItemsAGenerar items taken by index from the source, and a
 * totals entry from Source.Total. Each section is placed in a band added through the base class's
 * AddBanda, and each row is built from FormatoCampo cells. In the ticket layout these cells are
 * stacked vertically; in the A4 layout they form fixed-width columns separated by spacer cells.
 * BuildInformeImpresion creates a sibling report over the same Source for printing.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using DRADEVO.Base.Informes;
using System.Windows;


namespace DRADEVO.Model.Estadistica
{
    public class InformeVentaArticulo : InformeEstadisticaBase<SourceVentasPorArticulo>
    {
        #region Constructors

        /// <summary>
        /// The report title comes from the localized string "sVentasPorArticulo". The source,
        /// preview item count and paper flag are passed to the base class unchanged.
        /// </summary>
        public InformeVentaArticulo(SourceVentasPorArticulo source, int topItemsPrevisualizacion, bool isInformePapelA4) : base(source, topItemsPrevisualizacion, Strings.Get("sVentasPorArticulo"), isInformePapelA4)
        { 
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// Ticket layout: each article becomes a vertical block of labelled rows. All articles
        /// share one band, with a blank row before each article and before the totals.
        /// </summary>
        protected override void GenerarInformeTiquet()
        {
            if (Source == null)
            {
                return;
            }

            //Filtro
            if (Source.Filtro != null)
            {
                // The filter lines go into a new band that starts with a blank row. In this layout
                // the filter has no "sFiltro" title, unlike the A4 header.
                AddBanda().AddFilaEnBlanco();
                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);                
            }

            //Cuerpo
            BandaInforme bandaArticulos = AddBanda();
            // Items are fetched by index from 0 up to NumeroItemsAGenerar - 1; a null element is
            // skipped by AddInfoVentaArticulo, but its blank row is still added.
            for (int i = 0; i < NumeroItemsAGenerar; i++)
            {
                bandaArticulos.AddFilaEnBlanco();   
                VentasPorEntidad venta = Source.GetElementAt(i);
                AddInfoVentaArticulo(bandaArticulos, venta, false);                
            }

            //Pie
            bandaArticulos.AddFilaEnBlanco();                    
            // The totals use the same block as an article, with isInfoTotalVentas set to true,
            // which drops the code row. If Source.Total is null, only the preceding blank row
            // appears.
            AddInfoVentaArticulo(bandaArticulos, Source.Total, true);            
        }
        
        /// <summary>
        /// Writes one article or totals block: a description row, a code row (articles only), then
        /// operations, amount, weight and units rows. Each of these rows is a left-aligned label of
        /// width 140 followed by a right-aligned value of width 140.
        /// </summary>
        private void AddInfoVentaArticulo(BandaInforme bandaArticulos, VentasPorEntidad venta, bool isInfoTotalVentas)
        {
            if (venta == null)
            {
                return;
            }

            FormatoFila fila1 = bandaArticulos.AddFilaDetalle(); //Add línea descripción
            // The description spans the full ticket paper width given by the base class's
            // WIDTH_PAPEL_TIQUET, on its own row above the label and value pairs.
            fila1.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.Cabecera, venta.Descripcion));
            bandaArticulos.AddFila(fila1);

            // The totals entry has no article code, so its code row is left out.
            if(!isInfoTotalVentas) //Add línea Código
            {
                FormatoFila fila2 = bandaArticulos.AddFilaDetalle();
                fila2.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Cuerpo, Strings.Get("sCodigo")))
                     .AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Cabecera, venta.Codigo));
                bandaArticulos.AddFila(fila2);
            }
            
            //Add línea Operaciones
            FormatoFila fila3 = bandaArticulos.AddFilaDetalle();
            fila3.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Cuerpo, Strings.Get("sOperaciones")))
                 .AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Cabecera, venta.LabelOperaciones));
            bandaArticulos.AddFila(fila3);

            //Add línea Importe
            FormatoFila fila4 = bandaArticulos.AddFilaDetalle();
            fila4.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Cuerpo, Strings.Get("sImporte")))
                 .AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Cabecera, venta.LabelImporte));
            bandaArticulos.AddFila(fila4);

            //Add línea Peso
            FormatoFila fila5 = bandaArticulos.AddFilaDetalle();
            fila5.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Cuerpo, Strings.Get("sPeso")))
                 .AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Cabecera, venta.LabelPeso));

            bandaArticulos.AddFila(fila5);

            //Add línea Unidades
            FormatoFila fila6 = bandaArticulos.AddFilaDetalle();
            fila6.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Cuerpo, Strings.Get("sUnidades")))
                 .AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Cabecera, venta.LabelUnidades));
            bandaArticulos.AddFila(fila6);
        }

        /// <summary>
        /// A4 layout: a header band (filter plus column titles), a body band with one row per item
        /// in the range 0 to NumeroItemsAGenerar, and a totals band.
        /// </summary>
        protected override void GenerarInformeA4()
        {
            if (Source == null)
            {
                return;
            }

            //Cabecera
            AddLineasCabeceraA4();

            //Cuerpo
            AddLineasCuerpoA4(0, NumeroItemsAGenerar);

            //Pie
            AddLineasPieA4();                     
        }

        private void AddLineasCabeceraA4()
        {
            if (Source == null)
            {
                return;
            }            

            //Filtro
            if (Source.Filtro != null)
            {
                // In A4 layout the filter gets its own band titled "sFiltro" before the training
                // mode, period and document type lines.
                BandaInforme bandaFiltro = AddBanda();
                bandaFiltro.AddFilaEnBlanco();
                bandaFiltro.AddFila(Strings.Get("sFiltro"), TextAlignment.Left, enumEstiloCampo.Cabecera);
                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);                
            }

            //Cabecera
            BandaInforme bandaArticulos = AddBanda();
            bandaArticulos.AddFilaEnBlanco();           

            FormatoFila lineaCabecera = bandaArticulos.AddFilaDetalle();            
            // Data columns are 80 (code), 210 (description) and 95 each for operations, units,
            // weight and amount, which adds up to 670. With a 15-wide spacer after every column,
            // this header row spans 670 + 6 × 15 = 760. The body and totals rows use the same
            // sequence without the trailing spacer, so their columns line up.
            lineaCabecera.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Cabecera, Strings.Get("sCodigo")))
                         .AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS })
                         .AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Left, enumEstiloCampo.Cabecera, Strings.Get("sDescripcion")))
                         .AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS })
                         .AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.Cabecera, Strings.Get("sOperaciones")))
                         .AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS })
                         .AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.Cabecera, Strings.Get("sUnidades")))
                         .AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS })
                         .AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, TextAlignment.Right, enumEstiloCampo.Cabecera, Strings.Get("sPeso")))
                         .AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS })
                         .AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.Cabecera, Strings.Get("sImporte")))
                         .AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });

            bandaArticulos.AddFila(lineaCabecera);
        }
                
        /// <summary>
        /// Writes rows for the half-open index range from registroInicial to registroFinal. For
        /// example, (0, 10) writes elements 0 through 9 into a single new band.
        /// </summary>
        private void AddLineasCuerpoA4(int registroInicial, int registroFinal)
        {
            if (Source == null)
            {
                return;
            }

            BandaInforme bandaArticulos = AddBanda();

            for (int i = registroInicial; i < registroFinal; i++)
            {
                VentasPorEntidad venta = Source.GetElementAt(i);

                FormatoFila lineaArticulo = bandaArticulos.AddFilaDetalle();
                // The cells follow the header's column order and widths. Text columns are
                // left-aligned and numeric label columns are right-aligned, so the values sit
                // under their right-aligned titles.
                lineaArticulo.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Cuerpo, venta.Codigo))
                             .AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS })
                             .AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Left, enumEstiloCampo.Cuerpo, venta.Descripcion ?? "")) //A veces, al hacer print desde fuera, la descripción puede llegar a venir a null.                         
                             .AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS })
                             .AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.Cuerpo, venta.LabelOperaciones))
                             .AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS })
                             .AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.Cuerpo, venta.LabelUnidades))
                             .AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS })
                             .AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, TextAlignment.Right, enumEstiloCampo.Cuerpo, venta.LabelPeso))
                             .AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS })
                             .AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.Cuerpo, venta.LabelImporte));

                bandaArticulos.AddFila(lineaArticulo);
            }
        }

        /// <summary>
        /// Nothing is written when Source.Total is null, so a report without totals simply ends
        /// after the body.
        /// </summary>
        private void AddLineasPieA4()
        {
            if (Source == null || Source.Total == null)
            {
                return;
            }

            BandaInforme bandaTotales = AddBanda();
            bandaTotales.AddFilaEnBlanco();

            FormatoFila lineaTotales = bandaTotales.AddFilaDetalle();
            // An empty code cell keeps the column grid intact. The right-aligned "sTotales" label
            // in the description column then ends next to the totals values.
            lineaTotales.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Cabecera, ""))
                        .AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS })
                        .AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Right, enumEstiloCampo.Cabecera, Strings.Get("sTotales")))
                        .AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS })
                        .AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.Cabecera, Source.Total.LabelOperaciones))
                        .AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS })
                        .AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.Cabecera, Source.Total.LabelUnidades))
                        .AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS })
                        .AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, TextAlignment.Right, enumEstiloCampo.Cabecera, Source.Total.LabelPeso))
                        .AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS })
                        .AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.Cabecera, Source.Total.LabelImporte));

            bandaTotales.AddFila(lineaTotales);
        }

        /// <summary>
        /// The print copy reuses the same Source and the requested paper format, and passes 0 as
        /// the preview item count.
        /// </summary>
        protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
        {
            InformeVentaArticulo informe = new InformeVentaArticulo(Source, 0, isInformePapelA4);
            return informe;
        }

        #endregion

        #region Constants

        private const int WIDTH_COL_CODIGO = 80;
        private const int WIDTH_COL_DESCRIPCION = 210;
        private const int WIDTH_COL_OPERACIONES = 95;
        private const int WIDTH_COL_UNIDADES = 95;
        private const int WIDTH_COL_PESO = 95;
        private const int WIDTH_COL_IMPORTE = 95;
        private const int ESPACIO_COLUMNAS = 15;

        #endregion
    }
}
