/*
 * Lays out the per-family sales statistics report in one of two formats, a narrow ticket layout or
 * a columnar A4 layout, chosen by the flag given to the constructor. The base class decides which
 * Generar method runs and supplies Source, NumeroItemsAGenerar, AddBanda and the filter helpers.
 * Each layout optionally adds a band describing the filter, then the family rows, then the
 * Source.Total row. Rows are built as FormatoFila objects filled with FormatoCampo fields, and
 * each row is appended to its band with AddFila.
 */
using System.Windows;
using DRADEVO.Base;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Estadistica
{
    public class InformeVentaFamilia : InformeEstadisticaBase<SourceVentasPorFamilia>
    {
        #region Declaraciones

        /// <summary>
        /// Column widths for the A4 layout. With the 15-unit spacer between columns, a body or
        /// footer row spans 80+15+220+15+90+15+90+15+90+15+90 = 735 units.
        /// </summary>
        const int WIDTH_COL_CODIGO = 80;
        const int WIDTH_COL_DESCRIPCION = 220;
        const int WIDTH_COL_OPERACIONES = 90;
        const int WIDTH_COL_UNIDADES = 90;
        const int WIDTH_COL_PESO = 90;
        const int WIDTH_COL_IMPORTE = 90;
        /// <summary>
        /// Width of the empty field placed between columns. The same spacing is used in the header,
        /// body and footer so their columns line up.
        /// </summary>
        const int ESPACIO_COLUMNAS = 15;

        #endregion

        /// <summary>
        /// The report title is always the localized "sVentasPorFamilia" string. The other arguments
        /// pass through to the base class unchanged.
        /// </summary>
        public InformeVentaFamilia(SourceVentasPorFamilia sourceVentas, int topItemsPrevisualizacion, bool isInformePapelA4)
            : base(sourceVentas, topItemsPrevisualizacion, Strings.Get("sVentasPorFamilia"), isInformePapelA4)
        {
         
        }

        /// <summary>
        /// Ticket layout. Each family becomes a vertical block of label/value rows rather than a
        /// table row, because a ticket is too narrow for columns.
        /// </summary>
        protected override void GenerarInformeTiquet()
        {
            if (Source == null)
                return;

            // The filter band is written only when the source carries a filter. Its blank row goes
            // in before the three filter helpers are called.
            if (Source.Filtro != null)
            {
                //Inicio banda del filtro
                AddBanda().AddFilaEnBlanco();

                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
            }

            // A single band holds every family block and the total. Each block is preceded by a
            // blank row that separates it from the one above.
            BandaInforme bandaFamilias = AddBanda();
            
            for (int i = 0;  i < NumeroItemsAGenerar; i++)
            {
                //Inicio banda de la familia
                bandaFamilias.AddFilaEnBlanco();

                // Items are read by index from 0 up to NumeroItemsAGenerar - 1. For example, a
                // value of 5 renders only the first five families.
                VentasPorEntidad vpf = Source.GetElementAt(i);

                AddInfoVentaFamilia(bandaFamilias, vpf);
            }

            //Total
            bandaFamilias.AddFilaEnBlanco();
            // The total is rendered with the same five-row block as a family. If Source.Total is
            // null, AddInfoVentaFamilia returns at once and only the blank row remains.
            AddInfoVentaFamilia(bandaFamilias, Source.Total);
        }

        /// <summary>
        /// Writes five rows for one entry: its description, then Operaciones, Importe, Peso and
        /// Unidades. This order differs from the A4 column order. A null entry writes nothing.
        /// </summary>
        private void AddInfoVentaFamilia(BandaInforme bandaFamilias, VentasPorEntidad venta)
        {
            if (venta == null)
                return;

            FormatoFila fMarca = bandaFamilias.AddFilaDetalle();
            
            // The description takes the full ticket width in bold. Its second argument is 28,
            // against 14 for the label/value rows.
            fMarca.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, System.Windows.TextAlignment.Left, enumEstiloCampo.Negrita, venta.Descripcion));
            
            bandaFamilias.AddFila(fMarca);

            FormatoFila fOperaciones = bandaFamilias.AddFilaDetalle();

            // Each detail row pairs a left-aligned localized label with a right-aligned bold
            // value, using two 140-unit fields (280 in total).
            fOperaciones.AddCampo(new FormatoCampo(140, 14, System.Windows.TextAlignment.Left, enumEstiloCampo.Corriente, Strings.Get("sOperaciones")));
            fOperaciones.AddCampo(new FormatoCampo(140, 14, System.Windows.TextAlignment.Right, enumEstiloCampo.Negrita, venta.LabelOperaciones));

            bandaFamilias.AddFila(fOperaciones);

            FormatoFila fImporte = bandaFamilias.AddFilaDetalle();

            fImporte.AddCampo(new FormatoCampo(140, 14, System.Windows.TextAlignment.Left, enumEstiloCampo.Corriente, Strings.Get("sImporte")));
            fImporte.AddCampo(new FormatoCampo(140, 14, System.Windows.TextAlignment.Right, enumEstiloCampo.Negrita, venta.LabelImporte));

            bandaFamilias.AddFila(fImporte);

            FormatoFila fPeso = bandaFamilias.AddFilaDetalle();

            fPeso.AddCampo(new FormatoCampo(140, 14, System.Windows.TextAlignment.Left, enumEstiloCampo.Corriente, Strings.Get("sPeso")));
            fPeso.AddCampo(new FormatoCampo(140, 14, System.Windows.TextAlignment.Right, enumEstiloCampo.Negrita, venta.LabelPeso));

            bandaFamilias.AddFila(fPeso);

            FormatoFila fUnidades = bandaFamilias.AddFilaDetalle();

            fUnidades.AddCampo(new FormatoCampo(140, 14, System.Windows.TextAlignment.Left, enumEstiloCampo.Corriente, Strings.Get("sUnidades")));
            fUnidades.AddCampo(new FormatoCampo(140, 14, System.Windows.TextAlignment.Right, enumEstiloCampo.Negrita, venta.LabelUnidades));

            bandaFamilias.AddFila(fUnidades);
        }

        /// <summary>
        /// A4 layout. It builds the header, the body rows for items 0 to NumeroItemsAGenerar, then
        /// the totals footer, each in its own band and in that order.
        /// </summary>
        protected override void GenerarInformeA4()
        {
            if (Source == null)
                return;

            AddLineasCabeceraA4();
            AddLineasCuerpoA4(0,NumeroItemsAGenerar);
            AddLineasPieA4();
        }

        /// <summary>
        /// Writes the optional filter band (bold "sFiltro" title plus the filter helpers), then the
        /// column header row. The header uses the same widths and alignments as the body so the
        /// labels sit over their values.
        /// </summary>
        private void AddLineasCabeceraA4()
        {
            if (Source != null)
            {
                //Inicio banda del filtro
                if (Source.Filtro != null)
                {
                    BandaInforme bandaFiltro = AddBanda();

                    bandaFiltro.AddFilaEnBlanco();
                    bandaFiltro.AddFila(Strings.Get("sFiltro"), System.Windows.TextAlignment.Left, enumEstiloCampo.Negrita);                    
                    AddModoTraining(Source.Filtro.ModoTraining);
                    AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                    AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
                }

                //Banda de la cabecera del listado
                BandaInforme bandaCabecera = AddBanda();
                bandaCabecera.AddFilaEnBlanco();

                FormatoFila filaCabecera = bandaCabecera.AddFilaDetalle();

                filaCabecera.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, System.Windows.TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sCodigo")));
                filaCabecera.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });
                filaCabecera.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, System.Windows.TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sDescripcion")));
                filaCabecera.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });
                
                filaCabecera.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sOperaciones")));
                filaCabecera.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS }); 

                filaCabecera.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sUnidades")));
                filaCabecera.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                filaCabecera.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sPeso")));
                filaCabecera.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                filaCabecera.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sImporte")));
                // The header row ends with an extra spacer that body and footer rows lack, making
                // it 750 units wide against their 735.
                filaCabecera.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                bandaCabecera.AddFila(filaCabecera);
            }
        }

        /// <summary>
        /// Renders items in the half-open range [registroInicial, registroFinal), all into one
        /// newly added band.
        /// </summary>
        private void AddLineasCuerpoA4(int registroInicial, int registroFinal)
        {
            if (Source == null)
                return;

            BandaInforme banda = AddBanda();

            for (int i = registroInicial; i < registroFinal; i++)
            {
                VentasPorEntidad vpe = Source.GetElementAt(i);

                FormatoFila filaVenta = banda.AddFilaDetalle();

                filaVenta.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, System.Windows.TextAlignment.Left, enumEstiloCampo.Corriente, vpe.Codigo));
                filaVenta.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                // A null description is rendered as an empty string, while the code value is
                // passed through as it is.
                filaVenta.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, System.Windows.TextAlignment.Left, enumEstiloCampo.Corriente, vpe.Descripcion ?? ""));
                filaVenta.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                filaVenta.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Corriente, vpe.LabelOperaciones));
                filaVenta.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                filaVenta.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Corriente, vpe.LabelUnidades));
                filaVenta.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                filaVenta.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Corriente, vpe.LabelPeso));
                filaVenta.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                filaVenta.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Corriente, vpe.LabelImporte));

                banda.AddFila(filaVenta);
            }
        }

        /// <summary>
        /// The totals footer is added only when Source.Total exists. The "sTotales" label is
        /// right-aligned inside the description column so it sits next to the first numeric column.
        /// </summary>
        private void AddLineasPieA4()
        {
            if (Source != null && Source.Total != null)
            {
                BandaInforme bandaPie = AddBanda();
                bandaPie.AddFilaEnBlanco();

                FormatoFila filaPie = bandaPie.AddFilaDetalle();                

                // The empty bold code field keeps the footer's columns aligned with the header and
                // body.
                filaPie.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, System.Windows.TextAlignment.Left, enumEstiloCampo.Negrita, ""));
                filaPie.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                filaPie.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sTotales")));
                filaPie.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                filaPie.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Negrita, Source.Total.LabelOperaciones));
                filaPie.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                filaPie.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Negrita, Source.Total.LabelUnidades));
                filaPie.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                filaPie.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Negrita, Source.Total.LabelPeso));
                filaPie.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                filaPie.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Negrita, Source.Total.LabelImporte));

                bandaPie.AddFila(filaPie);
            }
        }

        /// <summary>
        /// Builds the printable version as a new report over the same Source object and paper flag.
        /// It passes 0 as topItemsPrevisualizacion instead of this instance's value.
        /// </summary>
        protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
        {
            InformeVentaFamilia informe = new InformeVentaFamilia(Source, 0, isInformePapelA4);

            return informe;
        }
    }
}
