/*
 * Builds the sales-by-payment-method report as rows of description and amount. It has a narrow
 * ticket layout and an A4 layout with header, body and total sections. Both layouts read entries
 * from Source by index, up to NumeroItemsAGenerar, and add an optional filter block and total row.
 * BuildInformeImpresion creates a second report over the same data in the requested paper format.
 */
using System.Windows;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Estadistica
{
    public class InformeVentaMedioPago : InformeEstadisticaBase<SourceVentasPorMedioPago>
    {
        #region Constantes
        
        /// <summary>
        /// A4 column widths: description 260 and amount 95, with 15 between them, so a body row
        /// totals 260 + 15 + 95 = 370.
        /// </summary>
        const int WIDTH_COL_DESCRIPCION = 260;
        const int WIDTH_COL_IMPORTE = 95;
        const int ESPACIO_COLUMNAS = 15;

        #endregion

        public InformeVentaMedioPago(SourceVentasPorMedioPago source, int topItemsPrevisualizacion, bool isInformePapelA4)
            : base(source, topItemsPrevisualizacion, Strings.Get("sVentasPorMedioPago"), isInformePapelA4)
        {
        }

        #region Generar Informe

        /// <summary>
        /// Genera el informe en formato tiquet.
        /// </summary>
        protected override void GenerarInformeTiquet()
        {
            // A null Source produces an empty report; a null Filtro or Total only leaves out that
            // block.
            if (Source == null) return;

            if (Source.Filtro != null)
            {
                AddBanda().AddFilaEnBlanco();
                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddMonedaFiltrado(Source.Filtro.Moneda);
            }

            BandaInforme bInfoMediosPago = AddBanda();
            bInfoMediosPago.AddFilaEnBlanco();

            for (int i = 0; i < NumeroItemsAGenerar; i++)
            {
                VentasPorEntidad venta = Source.GetElementAt(i);

                FormatoFila bodyMedPago = bInfoMediosPago.AddFilaDetalle();
                // Each ticket row is two 140-wide fields, 280 in all: the description left-aligned
                // in normal style, the amount right-aligned and highlighted.
                bodyMedPago.AddCampo(new FormatoCampo(140, 14,
                    TextAlignment.Left, enumEstiloCampo.Normal, venta.Descripcion));
                bodyMedPago.AddCampo(new FormatoCampo(140, 14,
                    TextAlignment.Right, enumEstiloCampo.Destacado, venta.LabelImporte));
                bInfoMediosPago.AddFila(bodyMedPago);
            }
              
            // The total row follows a blank line and is labelled with sTotal, while the A4 footer
            // uses sTotales.
            if (Source.Total != null)
            {
                bInfoMediosPago.AddFilaEnBlanco();
                FormatoFila totalMedPago = bInfoMediosPago.AddFilaDetalle();
                totalMedPago.AddCampo(new FormatoCampo(140, 14,
                    TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sTotal")));
                totalMedPago.AddCampo(new FormatoCampo(140, 14,
                    TextAlignment.Right, enumEstiloCampo.Destacado, Source.Total.LabelImporte));
                bInfoMediosPago.AddFila(totalMedPago);
            }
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
                bFiltro.AddFilaEnBlanco();                               //Añade una línea en blanco:
                // Unlike the ticket, the A4 filter block opens with a highlighted heading line.
                bFiltro.AddFila(Strings.Get("sFiltro"), TextAlignment.Left, enumEstiloCampo.Destacado);

                AddModoTraining(Source.Filtro.ModoTraining);
                AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
                AddMonedaFiltrado(Source.Filtro.Moneda);
            }

            BandaInforme cab = AddBanda();
            cab.AddFilaEnBlanco();

            FormatoFila headerMedPago = cab.AddFilaDetalle();
            headerMedPago.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Left, 
                enumEstiloCampo.Destacado, Strings.Get("sDescripcion")));
            headerMedPago.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });

            headerMedPago.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, 
                enumEstiloCampo.Destacado, Strings.Get("sImporte")));
            // This trailing 15-wide spacer makes the header 385 units against 370 for body and
            // footer rows. The first three fields have the same widths in all three, so the
            // columns line up.
            headerMedPago.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            cab.AddFila(headerMedPago);
        }
        void AddLineasCuerpoA4(int registroInicial, int registroFinal)
        {
            if (Source == null)
                return;

            BandaInforme b = AddBanda();
            // registroFinal is exclusive. With 0 and NumeroItemsAGenerar of 3, indexes 0, 1 and 2
            // are printed.
            for (int i = registroInicial; i < registroFinal; i++)
            {
                VentasPorEntidad venta = Source.GetElementAt(i);

                FormatoFila bodyMedPago = b.AddFilaDetalle();
                bodyMedPago.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Left, enumEstiloCampo.Normal, venta.Descripcion));
                bodyMedPago.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                bodyMedPago.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.Normal, venta.LabelImporte));
                b.AddFila(bodyMedPago);
            }
        }
        void AddLineasPieA4()
        {
            // Without a Total the A4 report gets no footer band at all, not even the blank line.
            if (Source == null || Source.Total == null)
                return;

            BandaInforme pie = AddBanda();
            pie.AddFilaEnBlanco();

            FormatoFila pieMedPago = pie.AddFilaDetalle();
            // Totales is right-aligned inside the description column so it sits next to the total
            // amount.
            pieMedPago.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Right,
                enumEstiloCampo.Destacado, Strings.Get("sTotales")));
            pieMedPago.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            pieMedPago.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right,
                enumEstiloCampo.Destacado, Source.Total.LabelImporte));
            pie.AddFila(pieMedPago);

        }

        protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
        {
            // Reuses the same Source object and passes 0 for topItemsPrevisualizacion, so both
            // reports read the same data.
            InformeVentaMedioPago other = new InformeVentaMedioPago(Source, 0, isInformePapelA4);
            return other;
        }
        #endregion  
    }
}
