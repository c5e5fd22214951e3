/*
 * Builds the seller listing report, reading each seller from Source by index as a Usuario. The
 * ticket layout prints three caption/value rows per seller (code, name and registration password),
 * with a blank row before each seller. The A4 layout prints a bold header row with the same three
 * titles, then one row per seller in matching columns. Unlike the customer and sales reports, this
 * one prints no filter block. BuildInformeImpresion gives the base class a new instance over the
 * same Source.
 */
using DRADEVO.Base.Informes;
using DRADEVO.Recursos;
using System.Windows;

namespace DRADEVO.Model.Estadistica
{
    public class InformeListadoVendedor : InformeEstadisticaBase<SourceListadoVendedor>
    {
        /// <summary>
        /// A4 widths, with 15 between columns. The columns start at offsets 0, 105 (90+15) and 340
        /// (105+220+15).
        /// </summary>
        private const int WIDTH_COL_CODIGO = 90;
        private const int WIDTH_COL_NOMBRE = 220;
        private const int WIDTH_COL_PASSWORD_REGISTRO = 220;
        private const int ESPACIO_COLUMNAS = 15;

        public InformeListadoVendedor(SourceListadoVendedor source, int topItemsPrevisualizacion, bool isInformePapelA4) : base(source, topItemsPrevisualizacion, Strings.Get("sListadoVendedores"), isInformePapelA4)
        {

        }

        /// <summary>
        /// All sellers go into one band. A blank row comes before each seller's three rows.
        /// </summary>
        protected override void GenerarInformeTiquet()
        {
            if (Source == null) return;
            BandaInforme banda = AddBanda();
            for (int i = 0; i < NumeroItemsAGenerar; i++)
            {
                banda.AddFilaEnBlanco();
                DRADEVO.Entities.Usuario vendedor = Source.GetVendedor(i);

                FormatoFila fila = banda.AddFilaDetalle();
                fila.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sCodigo")));
                // The ticket layout shows CodigoAsString, while the A4 body uses
                // Codigo.ToString(). A null string is shown as "".
                fila.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Right, enumEstiloCampo.Negrita, vendedor.CodigoAsString == null ? "" : vendedor.CodigoAsString));
                banda.AddFila(fila);

                FormatoFila filaR = banda.AddFilaDetalle();
                filaR.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sNombre")));
                filaR.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Right, enumEstiloCampo.Negrita, vendedor.Nombre == null ? "" : vendedor.Nombre));
                banda.AddFila(filaR);

                FormatoFila filaP = banda.AddFilaDetalle();
                filaP.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sPasswordRegistro")));
                filaP.AddCampo(new FormatoCampo(140d, 14, TextAlignment.Right, enumEstiloCampo.Negrita, vendedor.PasswordRegistro == null ? "" : vendedor.PasswordRegistro));
                banda.AddFila(filaP);
            }
        }

        protected override void GenerarInformeA4()
        {
            if (Source == null) return;
            AddLineasCabeceraA4();
            AddLineasCuerpoA4(0, NumeroItemsAGenerar);
        }
        /// <summary>
        /// The header has three bold titles with two spacers and no trailing spacer:
        /// 90+15+220+15+220 = 560 wide.
        /// </summary>
        private void AddLineasCabeceraA4()
        {
            if (Source == null) return;
            BandaInforme banda = AddBanda();
            banda.AddFilaEnBlanco();
            FormatoFila fila = banda.AddFilaDetalle();
            fila.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sCodigo")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_NOMBRE, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sNombre")));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_PASSWORD_REGISTRO, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sPasswordRegistro")));
            banda.AddFila(fila);
        }

        /// <summary>
        /// One row per seller for indices in [registroInicial, registroFinal). The row ends with an
        /// extra spacer, so it is 575 wide. The three columns still start at the same offsets as
        /// the header.
        /// </summary>
        private void AddLineasCuerpoA4(int registroInicial, int registroFinal)
        {
            if (Source == null) return;
            BandaInforme banda = AddBanda();
            for (int i = registroInicial; i < registroFinal; i++)
            {
                DRADEVO.Entities.Usuario vendedor = Source.GetVendedor(i);
                FormatoFila fila = banda.AddFilaDetalle();
                // Codigo is converted with ToString. Name and password fall back to "" when null.
                fila.AddCampo(new FormatoCampo(WIDTH_COL_CODIGO, 0, TextAlignment.Left, enumEstiloCampo.Normal, vendedor.Codigo.ToString()));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                fila.AddCampo(new FormatoCampo(WIDTH_COL_NOMBRE, 0, TextAlignment.Left, enumEstiloCampo.Normal, vendedor.Nombre == null ? "" : vendedor.Nombre));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                fila.AddCampo(new FormatoCampo(WIDTH_COL_PASSWORD_REGISTRO, 0, TextAlignment.Left, enumEstiloCampo.Normal, vendedor.PasswordRegistro == null ? "" : vendedor.PasswordRegistro));
                fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
                banda.AddFila(fila);
            }
        }

        /// <summary>
        /// Creates a fresh report over the same Source for the requested paper format, with 0 as
        /// the preview item count.
        /// </summary>
        protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
        {
            InformeListadoVendedor informe = new InformeListadoVendedor(Source, 0, isInformePapelA4);
            return informe;
        }
    }
}
