/*
 * Supplies WPF ControlTemplates for report fields: header and footer templates picked per
 * FormatoCampo, and one fixed template per kind of field value.
 */
using System.Windows.Controls;

namespace DRADEVO.Base.Informes
{
    public interface ITemplatesCamposDefecto
    {
        ControlTemplate GetHeaderTemplate(FormatoCampo formatoCampo);
        ControlTemplate GetFooterTemplate(FormatoCampo formatoCampo);
        /// <summary>
        /// Despite the Get prefix these are read-only properties, not methods.
        /// </summary>
        ControlTemplate GetTemplateCampoString { get; }
        ControlTemplate GetTemplateCampoFecha { get; }
        ControlTemplate GetTemplateCampoDecimal { get; }
        ControlTemplate GetTemplateCampoEntero { get; }
        ControlTemplate GetTemplateCampoCurrency { get; }
        ControlTemplate GetTemplateCampoBarraPorcentaje { get; }
        ControlTemplate GetTemplateCampoAcumulado { get; }
    }
}
