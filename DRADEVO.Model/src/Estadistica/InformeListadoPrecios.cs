/*
 * Builds a price-list report from a SourceListadoPrecios in one of two layouts, a narrow ticket
 * and an A4 table, each reached through its own base-class override. Both layouts optionally print
 * the active filter and then read NumeroItemsAGenerar prices from Source in index order. The
 * ticket layout groups consecutive prices by article id and prints, for each article, its code and
 * description, then its default prices, then its future price changes. The A4 layout prints a
 * column header and then one row per price, showing code, description and date range only on the
 * first price of a tariff. BuildInformeImpresion returns a second report over the same source for
 * printing.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using DRADEVO.Entities;
using DRADEVO.Base.Informes;
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Estadistica
{
    public class InformeListadoPrecios : InformeEstadisticaBase<SourceListadoPrecios>
    {
        /// <summary>
        /// Column widths for the A4 layout; ESPACIO_COLUMNAS is the width of the empty spacer field
        /// placed between each pair of columns, so a full row spans 735 plus five spacers of 10,
        /// which is 785.
        /// </summary>
        private const int WIDTH_COL_CODIGO = 75;
        private const int WIDTH_COL_DESCRIPCION = 210;
        private const int WIDTH_COL_PRECIO = 65;
        private const int WIDTH_COL_RANGO = 95;
        private const int WIDTH_COL_CAMBIOPRECIO = 120;
        private const int WIDTH_COL_FECHACAMBIO = 170;
        private const int ESPACIO_COLUMNAS = 10;

        public InformeListadoPrecios(SourceListadoPrecios source, int topItemsPrevisualizacion, bool isInformePapelA4)
            : base(source, topItemsPrevisualizacion, Strings.Get("sListadoPrecios"), isInformePapelA4)
        {
        }

        protected override void GenerarInformeTiquet()
        {
            // Without a source no band is added, so the report stays empty.
            if (Source == null) return;

            // Unlike the A4 layout, the ticket prints the filter values after a blank row, with no
            // heading row.
            if (Source.Filtro != null)
            {
                BandaInforme bandaFiltro = AddBanda();
                bandaFiltro.AddFilaEnBlanco();
                AddTarifaFiltrado(Source.Filtro.Tarifa);
                AddMostradorFiltrado(Source.Filtro.Seccion);
                AddFamiliaFiltrado(Source.Filtro.Familia);
            }

            // All articles share one band. idArticuloActual starts at -1 so the first price always
            // starts a group, and that first flush does nothing because the list is still empty.
            // For article ids 5, 5, 7: at i=0 the empty list is flushed and a group for 5 begins;
            // at i=2 the two prices of 5 are flushed and 7 begins. Prices of one article must be
            // adjacent in Source, or the article is printed twice.
            BandaInforme bandaArticulo = AddBanda();
            List<Precio> preciosArticulo = new List<Precio>();
            int idArticuloActual = -1;
            for (int i = 0; i < NumeroItemsAGenerar; i++)
            {
                Precio precio = Source.GetPrecio(i);
                if (precio.IdArticulo != idArticuloActual)
                {
                    idArticuloActual = precio.IdArticulo;
                    AddPreciosArticulo(bandaArticulo, preciosArticulo);
                    preciosArticulo.Clear();
                }
                preciosArticulo.Add(precio);
            }
            // The loop only flushes when the article changes, so the last group has to be flushed
            // here.
            AddPreciosArticulo(bandaArticulo, preciosArticulo);
        }

        /// <summary>
        /// An empty list returns at once, which makes the first flush from the loop harmless. Code
        /// and description are read from the first price alone, with null shown as an empty string.
        /// </summary>
        private void AddPreciosArticulo(BandaInforme bandaArticulo, List<Precio> preciosArticulo)
        {
            if (preciosArticulo.Count == 0) return;

            bandaArticulo.AddFilaEnBlanco();
            FormatoFila filaCodigoArticulo = bandaArticulo.AddFilaDetalle();
            filaCodigoArticulo.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sCodigo")));
            string codigoArticulo = preciosArticulo[0].CodigoArticulo == null ? "" : preciosArticulo[0].CodigoArticulo;
            filaCodigoArticulo.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Negrita, codigoArticulo));
            bandaArticulo.AddFila(filaCodigoArticulo);
            FormatoFila filaDescripcionArticulo = bandaArticulo.AddFilaDetalle();
            filaDescripcionArticulo.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sDescripcion")));
            string descripcionArticulo = preciosArticulo[0].DescripcionArticulo == null ? "" : preciosArticulo[0].DescripcionArticulo;
            filaDescripcionArticulo.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Negrita, descripcionArticulo));
            bandaArticulo.AddFila(filaDescripcionArticulo);

            // Two passes keep the sections apart: every default price is listed first, then every
            // future price change, instead of alternating them per price.
            foreach (Precio precio in preciosArticulo)
            {
                AddPrecioDefecto(bandaArticulo, precio);
            }
            foreach (Precio precio in preciosArticulo)
            {
                AddCambioPrecio(bandaArticulo, precio);
            }
        }

        private void AddPrecioDefecto(BandaInforme bandaArticulo, Precio precio)
        {
            // A price that is both first and last of its tariff is the tariff's only price, so it
            // goes on a single label and value row.
            if (precio.IsPrimerPrecioTarifa && precio.IsUltimoPrecioTarifa)
            {
                FormatoFila filaPrecio = bandaArticulo.AddFilaDetalle();
                filaPrecio.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sPrecio")));
                filaPrecio.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.Negrita, precio.LabelPrecioDefecto));
                bandaArticulo.AddFila(filaPrecio);
                return;
            }
            // The first of several prices prints a full-width "Precio" header once, then its row
            // indented by an empty 20-wide field, with unit range and price.
            if (precio.IsPrimerPrecioTarifa)
            {
                FormatoFila filaCabeceraNoAgrupada = bandaArticulo.AddFilaDetalle();
                filaCabeceraNoAgrupada.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sPrecio")));
                bandaArticulo.AddFila(filaCabeceraNoAgrupada);
                FormatoFila filaPrecio = bandaArticulo.AddFilaDetalle();
                filaPrecio.AddCampo(new FormatoCampo(20, 2, TextAlignment.Left, enumEstiloCampo.Normal, ""));
                filaPrecio.AddCampo(new FormatoCampo(150, 15, TextAlignment.Left, enumEstiloCampo.Normal, precio.DescripcionRangoUnidades));
                filaPrecio.AddCampo(new FormatoCampo(110, 11, TextAlignment.Right, enumEstiloCampo.Negrita, precio.LabelPrecioDefecto));
                bandaArticulo.AddFila(filaPrecio);
            }
            else
            {
                // Later prices of the same tariff add only the indented row under the header
                // printed for the first one.
                FormatoFila filaPrecio = bandaArticulo.AddFilaDetalle();
                filaPrecio.AddCampo(new FormatoCampo(20, 2, TextAlignment.Left, enumEstiloCampo.Normal, ""));
                filaPrecio.AddCampo(new FormatoCampo(150, 15, TextAlignment.Left, enumEstiloCampo.Normal, precio.DescripcionRangoUnidades));
                filaPrecio.AddCampo(new FormatoCampo(110, 11, TextAlignment.Right, enumEstiloCampo.Negrita, precio.LabelPrecioDefecto));
                bandaArticulo.AddFila(filaPrecio);
            }
        }

        private void AddCambioPrecio(BandaInforme bandaArticulo, Precio precio)
        {
            // Only future changes are listed: a price with no offer start date (DateTime.MinValue)
            // or one starting today or earlier is skipped. An offer starting tomorrow is printed;
            // one starting today is not.
            if (precio.FechaInicioOferta == DateTime.MinValue || precio.FechaInicioOferta <= DateTime.Today)
            {
                return;
            }

            // A single-price tariff shows its date range and offer price on one row.
            if (precio.IsPrimerPrecioTarifa && precio.IsUltimoPrecioTarifa)
            {
                FormatoFila filaPrecio = bandaArticulo.AddFilaDetalle();
                filaPrecio.AddCampo(new FormatoCampo(170, 17, TextAlignment.Left, enumEstiloCampo.Normal, precio.DescripcionRangoFechas));
                filaPrecio.AddCampo(new FormatoCampo(110, 11, TextAlignment.Right, enumEstiloCampo.Negrita, precio.LabelPrecioOferta));
                bandaArticulo.AddFila(filaPrecio);
                return;
            }
            // For several prices, the header carries the date range of the first price of the
            // tariff. If that first price was skipped by the date check above, no header is
            // printed for the later rows.
            if (precio.IsPrimerPrecioTarifa)
            {
                FormatoFila filaCabeceraNoAgrupada = bandaArticulo.AddFilaDetalle();
                filaCabeceraNoAgrupada.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.Normal, precio.DescripcionRangoFechas));
                bandaArticulo.AddFila(filaCabeceraNoAgrupada);
            }
            FormatoFila filaPrecioOferta = bandaArticulo.AddFilaDetalle();
            filaPrecioOferta.AddCampo(new FormatoCampo(20, 2, TextAlignment.Left, enumEstiloCampo.Normal, ""));
            filaPrecioOferta.AddCampo(new FormatoCampo(150, 15, TextAlignment.Left, enumEstiloCampo.Normal, precio.DescripcionRangoUnidades));
            filaPrecioOferta.AddCampo(new FormatoCampo(110, 11, TextAlignment.Right, enumEstiloCampo.Negrita, precio.LabelPrecioOferta));
            bandaArticulo.AddFila(filaPrecioOferta);
        }

        /// <summary>
        /// The A4 body covers all items from index 0 up to NumeroItemsAGenerar.
        /// </summary>
        protected override void GenerarInformeA4()
        {
            if (Source == null) return;

            AddLineasCabeceraA4();
            AddLineasCuerpoA4(0, NumeroItemsAGenerar);
        }

        private void AddLineasCabeceraA4()
        {
            if (Source.Filtro != null)
            {
                BandaInforme bandaFiltro = AddBanda();
                bandaFiltro.AddFilaEnBlanco();
                // Unlike the ticket, the A4 filter block starts with a bold "Filtro" heading row.
                bandaFiltro.AddFila(Strings.Get("sFiltro"), TextAlignment.Left, enumEstiloCampo.Negrita);
                AddTarifaFiltrado(Source.Filtro.Tarifa);
                AddMostradorFiltrado(Source.Filtro.Seccion);
                AddFamiliaFiltrado(Source.Filtro.Familia);
            }
            
            BandaInforme bandaCabecera = AddBanda();
            bandaCabecera.AddFilaEnBlanco();
            // The header row uses the same widths, spacers and alignments as the body rows in
            // AddLineasCuerpoA4, so titles line up over their columns; changing one means changing
            // the other.
            FormatoFila filaTitulo = bandaCabecera.AddFilaDetalle();
            
            filaTitulo.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sCodigo")));
            filaTitulo.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });
            filaTitulo.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sDescripcion")));
            filaTitulo.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });
            filaTitulo.AddCampo(new FormatoCampo(WIDTH_COL_PRECIO, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sPrecio")));
            filaTitulo.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });
            filaTitulo.AddCampo(new FormatoCampo(WIDTH_COL_RANGO, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sRango")));
            filaTitulo.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });
            filaTitulo.AddCampo(new FormatoCampo(WIDTH_COL_CAMBIOPRECIO, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sCambioPrecio")));
            filaTitulo.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });
            filaTitulo.AddCampo(new FormatoCampo(WIDTH_COL_FECHACAMBIO, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sFechaCambioPrecio")));

            bandaCabecera.AddFila(filaTitulo);
        }

        /// <summary>
        /// Adds one row per price in the range from registroInicial up to but not including
        /// registroFinal.
        /// </summary>
        private void AddLineasCuerpoA4(int registroInicial, int registroFinal)
        {
            if (Source == null) return;

            BandaInforme banda = AddBanda();
            FormatoFila filaDetalle;
            for (int i = registroInicial; i < registroFinal; i ++)
            {
                Precio p = Source.GetPrecio(i);
                filaDetalle = banda.AddFilaDetalle();

                // Code and description appear only on a tariff's first price, so an article's rows
                // read as one block. Price, unit range and offer price appear on every row.
                string codigoArticulo = p.IsPrimerPrecioTarifa ? p.CodigoArticulo : "";
                filaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Normal, codigoArticulo));
                filaDetalle.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                string descripcionArticulo = p.IsPrimerPrecioTarifa ? p.DescripcionArticulo : "";
                filaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Left, enumEstiloCampo.Normal, descripcionArticulo));
                filaDetalle.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                filaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_PRECIO, 0, TextAlignment.Right, enumEstiloCampo.Normal, p.LabelPrecioDefecto));
                filaDetalle.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                filaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_RANGO, 0, TextAlignment.Left, enumEstiloCampo.Normal, p.DescripcionRangoUnidades));
                filaDetalle.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                filaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_CAMBIOPRECIO, 0, TextAlignment.Right, enumEstiloCampo.Normal, p.LabelPrecioOferta));
                filaDetalle.AddCampo(new FormatoCampo { Width = ESPACIO_COLUMNAS });

                // The date range is shown once per tariff, on its first row, like the code and
                // description.
                string descripcionRangoFechas = p.IsPrimerPrecioTarifa ? p.DescripcionRangoFechas : "";
                filaDetalle.AddCampo(new FormatoCampo(WIDTH_COL_FECHACAMBIO, 0, TextAlignment.Left, enumEstiloCampo.Normal, descripcionRangoFechas));

                banda.AddFila(filaDetalle);
            }
        }

        protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
        {
            // The copy gets the same source and paper choice, with zero passed as the preview item
            // count.
            InformeListadoPrecios informe = new InformeListadoPrecios(Source, 0, isInformePapelA4);
            return informe;
        }

    }
}
