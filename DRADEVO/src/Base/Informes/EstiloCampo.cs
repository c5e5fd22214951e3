/*
 * Holds the font family, weight, size, margin, vertical alignment and height for one report field
 * style, all set once by the constructor. Each style starts with the Segoe UI family and bottom
 * alignment. One of two switches then fills in size, height and sometimes weight: one for printing
 * and one for the screen. Every print size is larger than the screen size for the same style.
 */
using System.Windows;
using System.Windows.Media;

namespace DRADEVO.Base.Informes
{
    public class EstiloCampo
    {
        /// <summary>
        /// The family and alignment are set before the switch so that the print Normal case can
        /// override the alignment to Center.
        /// </summary>
        public EstiloCampo(enumEstiloCampo estilo, bool isParaImpresion)
        {
            FontFamily = new FontFamily("Segoe UI");
            VerticalAlignment = VerticalAlignment.Bottom;
            if (isParaImpresion)
                SetFormatoImpresion(estilo);
            else
                SetFormatoVisualizacion(estilo);
        }

        public FontFamily FontFamily { get; set; }

        /// <summary>
        /// Only some styles set a weight. Normal, Pequeno and any enum value with no case keep the
        /// type's default.
        /// </summary>
        public FontWeight FontWeight { get; set; }

        public double FontSize { get; set; }

        /// <summary>
        /// This is never set in this class, so it keeps the default Thickness of zero on all sides.
        /// </summary>
        public Thickness Margin { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>
        /// Screen Grande and Screen Normal use double.NaN, the WPF value for automatic height when
        /// it is assigned to an element. An enum value with no case leaves this and FontSize at 0.
        /// </summary>
        public double Height { get; set; }

        private void SetFormatoVisualizacion(enumEstiloCampo estilo)
        {
            switch (estilo)
            {
                case enumEstiloCampo.Titulo:
                    FontWeight = FontWeights.Bold;
                    FontSize = 24;
                    Height = 33;
                    break;

                case enumEstiloCampo.Subtitulo:
                    FontWeight = FontWeights.Black;
                    FontSize = 20;
                    Height = 27;
                    break;

                case enumEstiloCampo.Grande:
                    FontWeight = FontWeights.Black;
                    FontSize = 18;
                    Height = double.NaN;
                    break;

                case enumEstiloCampo.Normal:
                    FontSize = 12;
                    Height = double.NaN;
                    break;

                case enumEstiloCampo.Resaltado:
                    FontSize = 14;
                    Height = 19;
                    FontWeight = FontWeights.Bold;
                    break;

                // Subrayado gets the same values as Resaltado in both switches; this class has no
                // underline property.
                case enumEstiloCampo.Subrayado:
                    FontSize = 14;
                    Height = 19;
                    FontWeight = FontWeights.Bold;
                    break;

                case enumEstiloCampo.Pequeno:
                    FontSize = 8;
                    Height = 12;
                    break;

                case enumEstiloCampo.PequenoResaltado:
                    FontSize = 8;
                    FontWeight = FontWeights.Bold;
                    Height = 12;
                    break;
            }
        }

        private void SetFormatoImpresion(enumEstiloCampo estilo)
        {
            switch (estilo)
            {
                case enumEstiloCampo.Titulo:
                    FontWeight = FontWeights.Bold;
                    FontSize = 30;
                    Height = 35;
                    break;

                case enumEstiloCampo.Subtitulo:
                    FontWeight = FontWeights.Black;
                    FontSize = 22;
                    Height = 30;
                    break;

                case enumEstiloCampo.Grande:
                    FontWeight = FontWeights.Black;
                    FontSize = 24;
                    Height = 30;
                    break;

                case enumEstiloCampo.Normal:
                    // This is the only case in either switch that changes VerticalAlignment.
                    VerticalAlignment = VerticalAlignment.Center;
                    FontSize = 18;
                    Height = 24;
                    break;

                case enumEstiloCampo.Resaltado:
                    FontSize = 18;
                    Height = 24;
                    FontWeight = FontWeights.Bold;
                    break;

                case enumEstiloCampo.Subrayado:
                    FontSize = 18;
                    Height = 24;
                    FontWeight = FontWeights.Bold;
                    break;

                case enumEstiloCampo.Pequeno:
                    FontSize = 16;
                    Height = 12;
                    break;

                case enumEstiloCampo.PequenoResaltado:
                    FontSize = 16;
                    FontWeight = FontWeights.Bold;
                    Height = 15;
                    break;
            }
        }
    }
}
