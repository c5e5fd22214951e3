/*
 * A right-aligned, Normal-style field for accumulated values with its own body template, carrying
 * three percentage limits and a colour string, PropiedadColor.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Base.Informes
{
    public class FormatoCampoAcumulado : FormatoCampo
    {
        private const string COLOR_VERDE = "#B200AA0E";
        private const string COLOR_AMARILLO = "#B2FFFF00";
        private const string COLOR_NARANJA = "#BFFD711C";
        private const string COLOR_ROJO = "#BFFF0000";
        public FormatoCampoAcumulado(double width, int numCaracteres, string valor,decimal maxPorcentajeVerde, decimal maxPorcentajeAmarillo, decimal maxPorcentajeNaranja)
            : base(width, numCaracteres, TextAlignment.Right, enumEstiloCampo.Normal, valor)
        {
            this.Body.Template = TemplatesCampos.GetTemplateCampoAcumulado;
            this.MaxPorcentajeAmarillo = maxPorcentajeAmarillo;
            this.MaxPorcentajeVerde = maxPorcentajeVerde;
            this.MaxPorcentajeNaranja = maxPorcentajeNaranja;
            // PropiedadColor starts at the yellow ARGB constant whatever the limits are; the
            // constructor compares no value against them.
            this.PropiedadColor = COLOR_AMARILLO;
        }

		public decimal MaxPorcentajeVerde { get; set;}
        public decimal MaxPorcentajeAmarillo { get; set;}
        public decimal MaxPorcentajeNaranja { get; set;}
        public string PropiedadColor { get; set; }

        /// <summary>
        /// Hace una clonación superficial del objeto
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The copy shares Body, Header and Footer with the original, so changing a template on
            // the copy changes it on both; the limits and PropiedadColor are copied.
            return this.MemberwiseClone() as FormatoCampoAcumulado;
        }      	
    }
}
