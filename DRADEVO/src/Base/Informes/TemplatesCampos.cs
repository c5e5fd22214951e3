/*
 * Looks up WPF control templates for report fields by fixed keys in Application.Current.Resources,
 * so a running Application with those keys loaded is required. The header and footer methods
 * choose a key from the runtime type of the field format: integer, decimal, or anything else
 * treated as a string. Each property returns a single template. Every lookup casts the resource to
 * ControlTemplate, so a resource of another type under one of these keys throws.
 */
using System.Windows.Controls;

namespace DRADEVO.Base.Informes
{
    /// <summary>
    /// Proporciona templates predefinidas para campos de informes
    /// </summary>
    public static class TemplatesCampos
    {
        public static ControlTemplate GetHeaderTemplate(FormatoCampo formatoCampo)
        {
            // A format that is neither integer nor decimal, null included, falls through to the
            // string template.
            if (formatoCampo is FormatoCampoEntero)
            {
                return (ControlTemplate)System.Windows.Application.Current.Resources["HeaderTemplateEntero"];
            }
            else if (formatoCampo is FormatoCampoDecimal)
            {
                return (ControlTemplate)System.Windows.Application.Current.Resources["HeaderTemplateDecimal"];
            }
            else //Strings
            {
                return (ControlTemplate)System.Windows.Application.Current.Resources["HeaderTemplateString"];
            }
        }

        public static ControlTemplate GetFooterTemplate(FormatoCampo formatoCampo)
        {
            // The footer check runs first, so a footer of type EtiquetaSinFondo overrides the
            // type-based choice. A null formatoCampo throws here, unlike in GetHeaderTemplate.
            if (formatoCampo.Footer != null && formatoCampo.Footer.Tipo == enumTipoPieCampo.EtiquetaSinFondo)
                return (ControlTemplate)System.Windows.Application.Current.Resources["FooterTemplateSinFondo"];

            if (formatoCampo is FormatoCampoEntero)
            {
                return (ControlTemplate)System.Windows.Application.Current.Resources["FooterTemplateEntero"];
            }
            else if (formatoCampo is FormatoCampoDecimal)
            {
                return (ControlTemplate)System.Windows.Application.Current.Resources["FooterTemplateDecimal"];
            }
            else //Strings
            {
                return (ControlTemplate)System.Windows.Application.Current.Resources["FooterTemplateString"];
            }
        }

        /// <summary>
        /// Each property reads the resource on every get and caches nothing, so it reflects the
        /// current dictionary.
        /// </summary>
        public static ControlTemplate GetTemplateCampoString
        {
            get
            {
                return (ControlTemplate)System.Windows.Application.Current.Resources["TemplateCampoString"];
            }
        }

        public static ControlTemplate GetTemplateCampoFecha
        {
            get
            {
                return (ControlTemplate)System.Windows.Application.Current.Resources["TemplateCampoFecha"];
            }
        }

        public static ControlTemplate GetTemplateCampoEntero
        {
            get
            {
                return (ControlTemplate)System.Windows.Application.Current.Resources["TemplateCampoEntero"];
            }
        }

        public static ControlTemplate GetTemplateCampoCurrency
        {
            get
            {
                return (ControlTemplate)System.Windows.Application.Current.Resources["TemplateCampoCurrency"];
            }
        }

        public static ControlTemplate GetTemplateCampoDecimal
        {
            get
            {
                return (ControlTemplate)System.Windows.Application.Current.Resources["TemplateCampoDecimal"];
            }
        }

        public static ControlTemplate GetTemplateCampoBarraPorcentaje
        {
            get
            {
                return (ControlTemplate)System.Windows.Application.Current.Resources["TemplateCampoBarraPorcentaje"];
            }
        }

        /// <summary>
        /// Reads the key TemplateCampoBarraAcumulado, so the resource dictionary must define that
        /// exact key.
        /// </summary>
        public static ControlTemplate GetTemplateCampoAcumulado
        {
            get
            {
                return (ControlTemplate)System.Windows.Application.Current.Resources["TemplateCampoBarraAcumulado"];
            }
        }


    }
}
