/*
 * A money field. It extends the decimal field with Importe formatting and binds the amount
 * together with its own Moneda through a multibinding, so the converter receives both amount and
 * currency. The zero handling inherited from the numeric base class becomes the converter
 * parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;

using DRADEVO.Entities;

namespace DRADEVO.Base.Informes
{
    public class FormatoCampoCurrency : FormatoCampoDecimal
    {
       
        public FormatoCampoCurrency(double width, int numCaracteres, enumEstiloCampo estilo, string valor, Moneda moneda, bool mostrarInicialesMoneda, bool noImprimirSiEsCero)
            : base(width, numCaracteres, estilo, valor, enumTipoFormateo.Importe)
        {
            // The base constructor already built these. They are rebuilt here, and the currency
            // body template replaces the decimal one that SetTemplate chose.
            this.Header.Template = TemplatesCampos.GetHeaderTemplate(this);
            this.Footer.Template = TemplatesCampos.GetFooterTemplate(this);
            this.Body.Template = TemplatesCampos.GetTemplateCampoCurrency;
            this.Moneda = moneda;
            this.MostrarInicialesMoneda = mostrarInicialesMoneda;
            this.NoImprimirSiEsCero = noImprimirSiEsCero;
            this.IsSimboloVisible = true;
        }
        public Moneda Moneda { get; set; }
        public bool MostrarInicialesMoneda { get; set; }


        protected override void CrearBinding(DependencyObject element, DependencyProperty dp, string pathValue, object converter)
        {
            HelperReflexion helper = new HelperReflexion();

            // Without a caller-supplied converter, ImporteMonedaToStringConverter is used. A
            // supplied converter must implement IMultiValueConverter, or the as cast leaves the
            // multibinding without one.
            if (converter == null)
            {
                converter = new ImporteMonedaToStringConverter();
            }
            Binding firstValue = null;
            Binding secondValue = null;
            if (this.DataContext != null)//Indico que el dataobject será el valor indicado en el contexto.
            {
                helper.SetValueByPropertyName(element, "DataContext", this.DataContext);
            }
            string path = HelperBinding.GetBindingPath(pathValue);
            firstValue = new Binding(path);

            FormatoCampoNumerico formatoNumerico = this as FormatoCampoNumerico;
           
            MultiBinding newMultiBinding = new MultiBinding();
            // Moneda is read from this field object, not from the element's DataContext. It is
            // added after the amount, so the converter receives the value first and then the
            // currency.
            secondValue = new Binding("Moneda");
            //Aseguro que al convertidor le llegue el orden correspondiente.
            secondValue.Source = this;
            newMultiBinding.Bindings.Add(firstValue);
            newMultiBinding.Bindings.Add(secondValue);
            newMultiBinding.Converter = converter as IMultiValueConverter;
            // NoImprimirSiEsCero wins over TextoAImprimirSiEsCero; with neither set, the parameter
            // stays null.
            if (formatoNumerico.NoImprimirSiEsCero)
            {
                newMultiBinding.ConverterParameter = "CeroEnBlanco";
            }
            else if (!string.IsNullOrEmpty(formatoNumerico.TextoAImprimirSiEsCero))
            {
                newMultiBinding.ConverterParameter = formatoNumerico.TextoAImprimirSiEsCero;
            }
            BindingOperations.SetBinding(element, dp, newMultiBinding);
        }

        /// <summary>
        /// Hace una clonación superficial del objeto
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The copy shares Moneda and the Header, Body and Footer objects with the original.
            return this.MemberwiseClone() as FormatoCampoCurrency;
        }
	
    }
}
