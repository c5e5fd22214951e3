/*
 * Builds the sales-by-section report; each entry carries code, description, operations, units,
 * weight and amount labels. The ticket layout prints every entry as a stacked block of label/value
 * lines, then the same block for the total. The A4 layout prints a six-column table with a header,
 * one row per entry and a totals footer. When Source.Filtro is set, both layouts add a filter
 * block with training mode, date range and document types. BuildInformeImpresion creates a second
 * instance over the same Source for printing.
 */
using System.Windows;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Estadistica
{
    public class InformeVentaSeccion : InformeEstadisticaBase<SourceVentasPorSeccion>
    {
        #region Constantes

        /// <summary>
        /// A4 widths: five 95-wide columns, a 210-wide description and 15-wide spacers. A body row
        /// is 5 × 95 + 210 + 5 × 15 = 760 units, and the header's trailing spacer makes it 775.
        /// </summary>
        const int WIDTH_COL_CODIGO = 95;
        const int WIDTH_COL_DESCRIPCION = 210;
        const int WIDTH_COL_OPERACIONES = 95;
        const int WIDTH_COL_UNIDADES = 95;
        const int WIDTH_COL_PESO = 95;
        const int WIDTH_COL_IMPORTE = 95;
        const int ESPACIO_COLUMNAS = 15;

        #endregion

        public InformeVentaSeccion(SourceVentasPorSeccion sourceVentas, int topItemsPrevisualizacion, bool isInformePapelA4)
            : base(sourceVentas, topItemsPrevisualizacion, 
            Strings.Get("sVentasPorMostrador"),
            isInformePapelA4)
        {
        }

        #region Generar Informe

        /// <summary>
        /// Genera el informe en formato tiquet.
        /// </summary>
        protected override void GenerarInformeTiquet()
        {
            // A null Source yields an empty report; a null Filtro only drops the filter lines.
            if (Source == null) return;

            //Imprimimos el filtro:
            if (Source.Filtro != null)
            {
                AddBanda().AddFilaEnBlanco();    //Añade una línea en blanco:
                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
            }

            BandaInforme bInfoTotalSeccion = AddBanda();

            // The loop bound is Source.NumeroTotalRegistros, not NumeroItemsAGenerar as in the A4
            // body, so the ticket's range is not taken from NumeroItemsAGenerar.
            int registroInicial = 0;
            int registroFinal = Source.NumeroTotalRegistros;

            for (int i = registroInicial; i < registroFinal; i++)
            {
                // A blank line comes before every block. For example, two entries plus the total
                // give three blank lines and three blocks.
                bInfoTotalSeccion.AddFilaEnBlanco();    //Añade una línea en blanco:

                VentasPorEntidad venta = Source.GetElementAt(i);
                AddInfoVentaSeccion(bInfoTotalSeccion,venta);
            }

            bInfoTotalSeccion.AddFilaEnBlanco();    //Añade una línea en blanco:
            // AddInfoVentaSeccion returns at once for a null Total, and then only this blank line
            // is added.
            AddInfoVentaSeccion(bInfoTotalSeccion, Source.Total);
        }

        /// <summary>
        /// Writes one block of five rows into the given band. The description comes first as a
        /// heading, followed by operations, amount, weight and units as label/value pairs. A null
        /// entry writes nothing.
        /// </summary>
        void AddInfoVentaSeccion(BandaInforme bandaSeccion, VentasPorEntidad venta)
        {
            if (venta == null)
                return;

            FormatoFila cabecera = bandaSeccion.AddFilaDetalle();
            // The heading spans WIDTH_PAPEL_TIQUET with 28 as its second argument, while the rows
            // below split into two 140-wide fields with 14.
            cabecera.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28,
                TextAlignment.Left, enumEstiloCampo.Destacado, venta.Descripcion));
            bandaSeccion.AddFila(cabecera);

            FormatoFila operaciones = bandaSeccion.AddFilaDetalle();
            // Labels are left-aligned in normal style and values right-aligned and highlighted,
            // the same as the payment-method ticket rows.
            operaciones.AddCampo(new FormatoCampo(140, 14,
                TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sOperaciones")));
            operaciones.AddCampo(new FormatoCampo(140, 14,
                TextAlignment.Right, enumEstiloCampo.Destacado, venta.LabelOperaciones));
            bandaSeccion.AddFila(operaciones);
            
            FormatoFila importe = bandaSeccion.AddFilaDetalle();
            importe.AddCampo(new FormatoCampo(140, 14,
                TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sImporte")));
            importe.AddCampo(new FormatoCampo(140, 14,
                TextAlignment.Right, enumEstiloCampo.Destacado, venta.LabelImporte));
            bandaSeccion.AddFila(importe);
            
            FormatoFila peso = bandaSeccion.AddFilaDetalle();
            peso.AddCampo(new FormatoCampo(140, 14,
                TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sPeso")));
            peso.AddCampo(new FormatoCampo(140, 14,
                TextAlignment.Right, enumEstiloCampo.Destacado, venta.LabelPeso));
            bandaSeccion.AddFila(peso);

            FormatoFila unidades = bandaSeccion.AddFilaDetalle();
            unidades.AddCampo(new FormatoCampo(140, 14,
                TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sUnidades")));
            unidades.AddCampo(new FormatoCampo(140, 14,
                TextAlignment.Right, enumEstiloCampo.Destacado, venta.LabelUnidades));
            bandaSeccion.AddFila(unidades);
                                                
        }


        /// <summary>
        /// Genera el informe en formato A4.
        /// </summary>
        protected override void GenerarInformeA4()
        {
            if (Source == null) return;

            //Primero las lineas de cabecera:
            AddLineasCabeceraA4();

            //Luego las lineas de cuerpo:
            AddLineasCuerpoA4(0, NumeroItemsAGenerar);

            //Finalmente las lineas de pie:
            AddLineasPieA4();
        }

        void AddLineasCabeceraA4()
        {
            if (Source == null)
                return;

            //Imprimimos el filtro:
            if (Source.Filtro != null)
            {
                BandaInforme bFiltro = AddBanda();
                bFiltro.AddFilaEnBlanco();    //Añade una línea en blanco:
                // The A4 filter block opens with a highlighted sFiltro heading, which the ticket
                // layout leaves out.
                bFiltro.AddFila(Strings.Get("sFiltro"), 
                    TextAlignment.Left, enumEstiloCampo.Destacado);

                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
            }

            BandaInforme cab = AddBanda();
            cab.AddFilaEnBlanco();    //Añade una línea en blanco:

            FormatoFila formatoCab = cab.AddFilaDetalle();
            // The header uses the same sequence of widths and spacers as the body and footer rows,
            // plus one trailing spacer after Importe.
            formatoCab.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, 
                TextAlignment.Left, enumEstiloCampo.Destacado, Strings.Get("sCodigo")));
            formatoCab.AddCampo(new FormatoCampo(){Width = ESPACIO_COLUMNAS});

            formatoCab.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, 
                TextAlignment.Left, enumEstiloCampo.Destacado, Strings.Get("sDescripcion")));
            formatoCab.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS});

            // Code and description are left-aligned, while operations, units, weight and amount
            // are right-aligned, matching the body rows below.
            formatoCab.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right, enumEstiloCampo.Destacado, Strings.Get("sOperaciones")));
            formatoCab.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            
            formatoCab.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right, enumEstiloCampo.Destacado, Strings.Get("sUnidades")));
            formatoCab.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });

            formatoCab.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, 
                TextAlignment.Right, enumEstiloCampo.Destacado, Strings.Get("sPeso")));
            formatoCab.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });

            formatoCab.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, 
                TextAlignment.Right, enumEstiloCampo.Destacado, Strings.Get("sImporte")));
            formatoCab.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });

            cab.AddFila(formatoCab);
        }

        void AddLineasCuerpoA4(int registroInicial, int registroFinal)
        {
            if (Source == null)
                return;

            BandaInforme b = AddBanda();
            // registroFinal is exclusive; called with 0 and NumeroItemsAGenerar of 4, it prints
            // indexes 0 to 3.
            for (int i = registroInicial; i < registroFinal; i++)
            {
                VentasPorEntidad venta = Source.GetElementAt(i);

                FormatoFila formatoBody = b.AddFilaDetalle();
                formatoBody.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, 
                    TextAlignment.Left, enumEstiloCampo.Normal, venta.Codigo));
                formatoBody.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });

                // Only the description is coalesced, so a null Descripcion prints as an empty
                // field; the other labels are passed as they are.
                formatoBody.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, 
                    TextAlignment.Left, enumEstiloCampo.Normal, venta.Descripcion ?? ""));
                formatoBody.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });

                formatoBody.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, 
                    TextAlignment.Right, enumEstiloCampo.Normal, venta.LabelOperaciones));
                formatoBody.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });

                formatoBody.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, 
                    TextAlignment.Right, enumEstiloCampo.Normal, venta.LabelUnidades));
                formatoBody.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });

                formatoBody.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0, 
                    TextAlignment.Right, enumEstiloCampo.Normal, venta.LabelPeso));
                formatoBody.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });

                // The amount is the last field, with no spacer after it, unlike the header row.
                formatoBody.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, 
                    TextAlignment.Right, enumEstiloCampo.Normal, venta.LabelImporte));

                b.AddFila(formatoBody);
            }
        }

        void AddLineasPieA4()
        {
            // Without a Total no footer band is created, not even its blank line.
            if (Source == null || Source.Total == null)
                return;

            BandaInforme pie = AddBanda();
            pie.AddFilaEnBlanco();    //Añade una línea en blanco:

            FormatoFila formatoPie = pie.AddFilaDetalle();
            // An empty highlighted code field fills the code column so the fields after it stay
            // under their headings. Totales is right-aligned in the description column, next to
            // the operations total.
            formatoPie.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, 
                TextAlignment.Left, enumEstiloCampo.Destacado, ""));
            formatoPie.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });

            formatoPie.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Right,
                enumEstiloCampo.Destacado, Strings.Get("sTotales")));
            formatoPie.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });

            formatoPie.AddCampo(new FormatoCampo(WIDTH_COL_OPERACIONES, 0, TextAlignment.Right,
                enumEstiloCampo.Destacado, Source.Total.LabelOperaciones));
            formatoPie.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });

            formatoPie.AddCampo(new FormatoCampo(WIDTH_COL_UNIDADES, 0, TextAlignment.Right,
                enumEstiloCampo.Destacado, Source.Total.LabelUnidades));
            formatoPie.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });

            formatoPie.AddCampo(new FormatoCampo(WIDTH_COL_PESO, 0,
                TextAlignment.Right, enumEstiloCampo.Destacado, Source.Total.LabelPeso));
            formatoPie.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            
            formatoPie.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, 
                TextAlignment.Right, enumEstiloCampo.Destacado, Source.Total.LabelImporte));

            pie.AddFila(formatoPie);
        }
        
        protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
        {
            // Reuses the same Source object and passes 0 for topItemsPrevisualizacion with the
            // requested paper format.
            InformeVentaSeccion other = new InformeVentaSeccion(Source, 0, isInformePapelA4);
            return other;
        }

        #endregion   
    }
}
