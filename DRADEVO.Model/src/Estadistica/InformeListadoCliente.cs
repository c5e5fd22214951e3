/*
 * Builds the customer listing report in one of two layouts, and the base class decides which
 * Generar method runs. The ticket layout stacks each customer as seven caption/value rows. The A4
 * layout prints one bold header row of column titles and then one row per customer, in matching
 * columns. Both layouts read customers from Source by index for the first NumeroItemsAGenerar
 * entries, and both print the filter caption first when it is non-empty. BuildInformeImpresion
 * gives the base class a new instance over the same Source, with the paper format it asks for.
 */
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System.Windows;

namespace DRADEVO.Model.Estadistica
{
    public class InformeListadoCliente : InformeEstadisticaBase<SourceListadoCliente>
    {
        /// <summary>
        /// These are the A4 column widths. The header and body rows use the same constants in the
        /// same order, so each title sits above its values. One row is 65+68+180+100+110+110+80 =
        /// 713 of data, plus seven spacers of 10, for 783 in all.
        /// </summary>
        private const int WIDTH_COL_CODIGO = 65;
        private const int WIDTH_COL_NIF = 68;
        private const int WIDTH_COL_NOMBRE = 180;
        private const int WIDTH_COL_CODIGO_POSTAL = 100;
        private const int WIDTH_COL_POBLACION = 110;
        private const int WIDTH_COL_PROVINCIA = 110;
        private const int WIDTH_COL_TELEFONO = 80;
        /// <summary>
        /// This gap is added after every A4 column, including the last one, in both the header and
        /// the body.
        /// </summary>
        private const int ESPACIO_COLUMNAS = 10;

        /// <summary>
        /// Passes the localized sListadoClientes text to the base as the report title. The
        /// constructor keeps no state of its own.
        /// </summary>
        public InformeListadoCliente(SourceListadoCliente source, int topItemsPrevisualizacion, bool isInformePapelA4) : base(source, topItemsPrevisualizacion, Strings.Get("sListadoClientes"), isInformePapelA4)
        {

        }

        protected override void GenerarInformeTiquet()
        {
            // With no source, nothing is added and the ticket report has no bands.
            if (Source == null) return;

            // The filter block appears only when there is a caption to show. A separate band with
            // one blank row goes ahead of it.
            if (Source.Filtro != null && !string.IsNullOrEmpty(Source.Filtro.CaptionFiltro))
            {
                AddBanda().AddFilaEnBlanco();
                AddFiltroListadoCliente(Source.Filtro);
            }
            // All customers share this one band. Each iteration starts with a blank row, so
            // consecutive customers stay apart.
            BandaInforme banda = AddBanda();
            for (int i = 0; i < NumeroItemsAGenerar; i++)
            {
                banda.AddFilaEnBlanco();
                // Index i runs from 0 to NumeroItemsAGenerar - 1. That count comes from the base
                // class.
                DRADEVO.Entities.Cliente cliente = Source.GetCliente(i);

                // Each field gets its own two-cell row: the localized caption on the left, and the
                // value on the right in bold. A null value becomes "", so no cell receives null.
                // The six rows that follow repeat this pattern for NIF, name, postal code, town,
                // province and phone.
                FormatoFila filaCodigo = banda.AddFilaDetalle();
                filaCodigo.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sCodigo")));
                filaCodigo.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Right, enumEstiloCampo.Negrita, cliente.Codigo == null ? "" : cliente.Codigo));
                banda.AddFila(filaCodigo);

                FormatoFila filaNif = banda.AddFilaDetalle();
                filaNif.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sNIF")));
                filaNif.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Right, enumEstiloCampo.Negrita, cliente.NIF == null ? "" : cliente.NIF));
                banda.AddFila(filaNif);

                FormatoFila filaNombre = banda.AddFilaDetalle();
                filaNombre.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sNombre")));
                filaNombre.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Right, enumEstiloCampo.Negrita, cliente.Nombre == null ? "" : cliente.Nombre));
                banda.AddFila(filaNombre);

                FormatoFila filaCodigoPostal = banda.AddFilaDetalle();
                filaCodigoPostal.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sCodigoPostal")));
                filaCodigoPostal.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Right, enumEstiloCampo.Negrita, cliente.CodigoPostal == null ? "" : cliente.CodigoPostal));
                banda.AddFila(filaCodigoPostal);

                FormatoFila filaPoblacion = banda.AddFilaDetalle();
                filaPoblacion.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sPoblacion")));
                filaPoblacion.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Right, enumEstiloCampo.Negrita, cliente.Poblacion == null ? "" : cliente.Poblacion));
                banda.AddFila(filaPoblacion);

                FormatoFila filaProvincia = banda.AddFilaDetalle();
                filaProvincia.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sProvincia")));
                filaProvincia.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Right, enumEstiloCampo.Negrita, cliente.Provincia == null ? "" : cliente.Provincia));
                banda.AddFila(filaProvincia);

                FormatoFila filaTelefono = banda.AddFilaDetalle();
                filaTelefono.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sTelefono")));
                filaTelefono.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Right, enumEstiloCampo.Negrita, cliente.Telefono == null ? "" : cliente.Telefono));
                banda.AddFila(filaTelefono);
            }
        }
        /// <summary>
        /// Adds its own band with a single cell, WIDTH_PAPEL_TIQUET wide, that holds the caption.
        /// The guard repeats the callers' check, so a null filter or an empty caption adds nothing.
        /// The A4 header also calls it, so the caption row keeps the ticket width there too.
        /// </summary>
        private void AddFiltroListadoCliente(FiltroListadoCliente filtro)
        {
            if (filtro == null || string.IsNullOrEmpty(filtro.CaptionFiltro)) return;
            BandaInforme banda = AddBanda();
            FormatoFila fila = banda.AddFilaDetalle();
            fila.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.Normal, filtro.CaptionFiltro));
            banda.AddFila(fila);
        }

        /// <summary>
        /// The A4 layout is the header followed by the body over indices 0 to NumeroItemsAGenerar -
        /// 1. It has no footer or totals row.
        /// </summary>
        protected override void GenerarInformeA4()
        {
            if (Source == null) return;
            AddLineasCabeceraA4();
            AddLineasCuerpoA4(0, NumeroItemsAGenerar);
        }
        
        private void AddLineasCabeceraA4()
        {
            if (Source == null) return;
            // Unlike the ticket layout, the A4 filter block puts a bold sFiltro heading in its own
            // band before the caption band.
            if (Source.Filtro != null && !string.IsNullOrEmpty(Source.Filtro.CaptionFiltro))
            {
                BandaInforme banda = AddBanda();
                banda.AddFilaEnBlanco();
                banda.AddFila(Strings.Get("sFiltro"), TextAlignment.Left, enumEstiloCampo.Negrita);
                AddFiltroListadoCliente(Source.Filtro);
            }
            
            // The column header always gets its own band, whether or not a filter was printed. A
            // blank row comes first, then seven bold titles.
            BandaInforme banda2 = AddBanda();
            banda2.AddFilaEnBlanco();
            FormatoFila fila = banda2.AddFilaDetalle();
            fila.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sCodigo")));
            // A FormatoCampo with only Width set serves as an empty spacer cell between columns.
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_NIF, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sNIF")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_NOMBRE, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sNombre")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO_POSTAL, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sCodigoPostal")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_POBLACION, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sPoblacion")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_PROVINCIA, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sProvincia")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_TELEFONO, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sTelefono")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            banda2.AddFila(fila);
        }
        /// <summary>
        /// Adds one band with a row for each customer in the half-open range [registroInicial,
        /// registroFinal). With equal bounds the band is still added but stays empty.
        /// </summary>
        private void AddLineasCuerpoA4(int registroInicial, int registroFinal)
        {
            if (Source == null) return;

            BandaInforme banda = AddBanda();
            for (int i = registroInicial; i < registroFinal; i++)
            {
                FormatoFila fila = banda.AddFilaDetalle();

                DRADEVO.Entities.Cliente cliente = Source.GetCliente(i);

                // Values go in as read from the entity, without the null-to-empty substitution
                // that the ticket layout applies.
                fila.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Normal, cliente.Codigo));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                fila.AddCampo(new FormatoCampo(WIDTH_COL_NIF, 0, TextAlignment.Left, enumEstiloCampo.Normal, cliente.NIF));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                fila.AddCampo(new FormatoCampo(WIDTH_COL_NOMBRE, 0, TextAlignment.Left, enumEstiloCampo.Normal, cliente.Nombre));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                fila.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO_POSTAL, 0, TextAlignment.Left, enumEstiloCampo.Normal, cliente.CodigoPostal));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                fila.AddCampo(new FormatoCampo(WIDTH_COL_POBLACION, 0, TextAlignment.Left, enumEstiloCampo.Normal, cliente.Poblacion));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                fila.AddCampo(new FormatoCampo(WIDTH_COL_PROVINCIA, 0, TextAlignment.Left, enumEstiloCampo.Normal, cliente.Provincia));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                fila.AddCampo(new FormatoCampo(WIDTH_COL_TELEFONO, 0, TextAlignment.Left, enumEstiloCampo.Normal, cliente.Telefono));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                banda.AddFila(fila);
            }
        }
        /// <summary>
        /// Creates a fresh report over the same Source for the requested paper format, passing 0 as
        /// the preview item count.
        /// </summary>
        protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
        {
            InformeListadoCliente informe = new InformeListadoCliente(Source, 0, isInformePapelA4);
            return informe;
        }
    }
}
