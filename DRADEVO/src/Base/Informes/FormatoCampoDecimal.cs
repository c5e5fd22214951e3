/*
 * A right-aligned decimal field whose TipoFormateo picks the body template: the plain decimal
 * template for None, Importe and Unidades, and a percentage bar for Porcentaje.
 */
using System.Windows;

namespace DRADEVO.Base.Informes
{
    public class FormatoCampoDecimal : FormatoCampoNumerico
    {
        #region Constructor
        /// <summary>
        /// This path keeps the string body template set by FormatoCampo.
        /// </summary>
        public FormatoCampoDecimal()
        {
        }
        public FormatoCampoDecimal(double width, int numCaracteres, enumEstiloCampo estilo, string valor, enumTipoFormateo tipoFormateo):
            base(enumTipoFormatoCampo.Campo, width, numCaracteres, TextAlignment.Right, estilo, valor)
        {
            // These are rebuilt here after base construction, and SetTemplate then replaces the
            // body template that FormatoCampo chose.
            this.Header.Template = TemplatesCampos.GetHeaderTemplate(this);
            this.Footer.Template = TemplatesCampos.GetFooterTemplate(this);
            SetTemplate(tipoFormateo);
            base.TipoFormateo = tipoFormateo;
            this.IsSimboloVisible = true;
        }

        #endregion Constructor

        #region Propiedades
        public int NumDecimales { get; set; }
        /// <summary>
        /// Hides the base property. Setting it through this type re-selects the template, but
        /// setting it through a FormatoCampoNumerico reference only stores the value; both read the
        /// same stored value.
        /// </summary>
        public new enumTipoFormateo TipoFormateo
        {
            get { return base.TipoFormateo; }
            set
            {
                base.TipoFormateo = value;
                SetTemplate(base.TipoFormateo);
            }
        }
        #endregion Propiedades

        #region Métodos
        /// <summary>
        /// Hace una clonación superficial del objeto
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            return this.MemberwiseClone() as FormatoCampoDecimal;
        }

        private void SetTemplate(enumTipoFormateo tipo)
        {
            // Values with no case here, such as Peso, leave the current body template unchanged.
            switch (tipo)
            {
                case enumTipoFormateo.None:
                case enumTipoFormateo.Importe:
                case enumTipoFormateo.Unidades:
                    this.Body.Template = TemplatesCampos.GetTemplateCampoDecimal;
                    break;
                case enumTipoFormateo.Porcentaje:
                    this.Body.Template = TemplatesCampos.GetTemplateCampoBarraPorcentaje;
                    break;
            }
        }
        #endregion Métodos
    }
}
