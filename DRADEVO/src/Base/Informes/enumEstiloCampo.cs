/*
 * Report field text styles: eight distinct values 0 to 7, followed by alias names mapped onto
 * them.
 */
namespace DRADEVO.Base.Informes
{
    public enum enumEstiloCampo
    {
        Normal,
        Titulo,
        Subtitulo,
        Grande,
        Resaltado,
        Subrayado,
        Pequeno,
        PequenoResaltado,
        // Names the reports of the model use: plain text, bold text and headings.
        None = Normal, SinEstilo = Normal, normal = Normal, Corriente = Normal, Cuerpo = Normal,
        cEsInformeNormal = Normal, cEsInformeCampoDesc = Normal, ETIQUETA = Normal, VALOR = Normal,
        TextoPlanoInterlineado = Normal, Italic = Normal, RojoNormal = Normal,
        /// <summary>
        /// Each alias equals its target, so Enum.ToString on such a value may return either name;
        /// compare values rather than strings.
        /// </summary>
        Negrita = Resaltado, Bold = Resaltado, BoldItalic = Resaltado, Destacado = Resaltado,
        Emphasized = Resaltado, RojoNegrita = Resaltado, magenta = Resaltado, NegritaMediana = Grande,
        NegritaGrande = Subtitulo, Cabecera = Titulo
    }
}
