using System.Windows;

namespace DRADEVO.Base.Informes
{
    /// <summary>
    /// Integer number field: right aligned, unit formatting, no currency symbol.
    /// </summary>
    public class FormatoCampoEntero : FormatoCampoNumerico
    {
        /// <summary>
        /// Creamos un formato de campo numerico entero.
        /// </summary>
        public FormatoCampoEntero()
        {
            base.Body.Template = TemplatesCampos.GetTemplateCampoEntero;
            // The header and footer templates are built from this instance, so they are assigned
            // in the constructor after the base state exists.
            base.Header.Template = TemplatesCampos.GetHeaderTemplate(this);
            base.Footer.Template = TemplatesCampos.GetFooterTemplate(this);
        }

        /// <summary>
        /// Creamos un formato de campo numérico entero.
        /// </summary>
        /// <param name="width">Ancho en pixels</param>
        /// <param name="numCaracteres">Número de caracteres maximo</param>
        /// <param name="estilo">Estilo del campo</param>
        /// <param name="valor">Valor del campo</param>
        public FormatoCampoEntero(double width, int numCaracteres, enumEstiloCampo estilo, string valor)
            : base(enumTipoFormatoCampo.Campo, width, numCaracteres, TextAlignment.Right, estilo, valor)
        {
            this.TipoFormateo = enumTipoFormateo.Unidades;
            base.Header.Template = TemplatesCampos.GetHeaderTemplate(this);
            base.Footer.Template = TemplatesCampos.GetFooterTemplate(this);
            base.Body.Template = TemplatesCampos.GetTemplateCampoEntero;
            base.IsSimboloVisible = false;
        }

        /// <summary>
        /// Obtenemos un nuevo formato campo de tipo FormatoCampoEntero Clonado.
        /// </summary>
        /// <returns>Objeto clonado de tipo FormatoCampoEntero.</returns>
        public override object Clone()
        {
            // Shallow copy: Header, Body, Footer and other reference members are shared with the
            // original.
            return (FormatoCampoEntero)this.MemberwiseClone();
        }
    }
}
