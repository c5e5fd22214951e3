/*
 * Describes a report field shown as a barcode. The constructor stores width, alignment, style,
 * barcode kind and value on inherited members, and SetEstilo later configures a WPF TextBlock so
 * that value renders in a barcode font. FooterCampo is a plain holder for a footer field's title,
 * kind, template and width.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DRADEVO.Base.Informes
{
    public class FormatoCampoCodigoBarras : FormatoCampo
    {
        
        #region Propiedades
        public TipoCodigoBarras TipoCodigoBarras { get; set; }
        #endregion

        public FormatoCampoCodigoBarras(double width, TextAlignment textAlignment, enumEstiloCampo estilo, TipoCodigoBarras tipoCodigoBarras, string valor)
	    {
            this.Body.Estilo = estilo;
            this.Width = width;
            this.Valor = valor;
            this.TextAlignment = textAlignment;
            this.TipoCodigoBarras = tipoCodigoBarras;
	    }

        internal override void SetEstilo(TextBlock textBlock, bool isParaImpresion)
        {
            EstiloCampo estilo = new EstiloCampo(this.Body.Estilo, isParaImpresion);

            textBlock.TextAlignment = this.TextAlignment;
            textBlock.TextWrapping = TextWrapping.Wrap;
            textBlock.VerticalAlignment = VerticalAlignment.Bottom;
            // NaN width and height make WPF size the block to its content.
            textBlock.Width = double.NaN;
            textBlock.Height = double.NaN;

            // Only EAN13 and CODE39 are handled; any other kind leaves the block's font as it was.
            switch (TipoCodigoBarras)
            {
                case TipoCodigoBarras.EAN13:

                    textBlock.Style = (Style)(Application.Current.Resources["FontEAN13"]);

                    // These sizes override whatever the style set: Normal 36, Grande 48, Subtitulo
                    // 72, Titulo 100. Resaltado, Subrayado, Pequeno and any unlisted value keep
                    // the size the block already has.
                    switch (this.Body.Estilo)
                    {
                        case enumEstiloCampo.Resaltado:
                        case enumEstiloCampo.Subrayado:
                        case enumEstiloCampo.Pequeno:
                            break;
                        case enumEstiloCampo.Normal:
                            textBlock.FontSize = 36;                            
                            break;                     
                        case enumEstiloCampo.Titulo:
                            textBlock.FontSize = 100;
                            break;
                        case enumEstiloCampo.Subtitulo:
                            textBlock.FontSize = 72;
                            break;
                        case enumEstiloCampo.Grande:
                            textBlock.FontSize = 48;
                            break;
                    }

                    break;
                case TipoCodigoBarras.CODE39:
                    // Only the font family is set, by name; size and style are left as they were.
                    textBlock.FontFamily = new FontFamily("IDAutomationHC39M");
                    break;
            }


        }
    }

    /// <summary>
    /// Clase que representa a los campos del footer.
    /// </summary>
    public class FooterCampo
    {
        public string Titulo { get; set; }
        public enumTipoPieCampo Tipo { get; set; }
        public ControlTemplate Template { get; set; }
        public double Width { get; set; }
    }
}
