/*
 * Abstract base for numeric fields. It stores how a number is formatted (TipoFormateo), what to
 * print for zero and whether a unit symbol follows. Its CrearBinding passes the whole field to the
 * converter as the parameter, and the static FormatearValor turns a value into text from those
 * settings. Subclasses choose templates and, for money, replace the binding.
 */
using System;
using System.Windows;
using System.Windows.Data;
using DRADEVO.Recursos;
using System.Windows.Controls;
using DRADEVO.Entities;
namespace DRADEVO.Base.Informes
{
    public abstract class FormatoCampoNumerico : FormatoCampo
    {
        #region Propiedades

        public enumTipoFormateo TipoFormateo { get; set; }
        public bool NoImprimirSiEsCero { get; set; }
        public string TextoAImprimirSiEsCero { get; set; }
        public bool IsSimboloVisible { get; set; }
        #endregion Propiedades

        #region Constructor
        public FormatoCampoNumerico()
        {
        }

        public FormatoCampoNumerico(enumTipoFormatoCampo tipo, double width, int numCaracteres, TextAlignment textAlignment, enumEstiloCampo estilo, string valor)
            : base(width, numCaracteres, textAlignment, estilo, valor)
        {
        }

        #endregion Constructor

        #region Métodos
        /// <summary>
        /// The converter receives this field as ConverterParameter, which gives it access to the
        /// formatting settings. A caller's converter that is not an IValueConverter is dropped by
        /// the as cast.
        /// </summary>
        protected override void CrearBinding(DependencyObject element, DependencyProperty dp, string pathValue, object converter)
        {
            HelperReflexion helper = new HelperReflexion();
            if (converter == null)
            {
                converter = new ConverterFormatoCampoNumerico();
            }
            if (this.DataContext != null)//Indico que el dataobject será el valor indicado en el contexto.
            {
                helper.SetValueByPropertyName(element, "DataContext", this.DataContext);
            }
            string path = HelperBinding.GetBindingPath(pathValue);
            Binding newBinding = new Binding(path);
            newBinding.Converter = converter as IValueConverter;
            newBinding.ConverterParameter = this;
            BindingOperations.SetBinding(element, dp, newBinding);
        }


        /// <summary>
        /// Null gives an empty string, and so does any TipoFormateo value without a case.
        /// FormatoCampoDecimal's hiding TipoFormateo writes the same stored value that is read
        /// here.
        /// </summary>
        public static string FormatearValor(FormatoCampoNumerico formato, object valor)
        {
            string strValor = "";
            if (valor == null)
            {
                return strValor;
            }
            switch (formato.TipoFormateo)
            {
                case enumTipoFormateo.Importe:
                    // Importe requires formato to be a FormatoCampoCurrency, since the cast throws
                    // otherwise. A zero decimal with NoImprimirSiEsCero prints nothing, and a
                    // Moneda formats through FormatearImporte. Otherwise valor must be a decimal;
                    // for example, 1234.5 gives "1234.50" with the current culture's separator.
                    FormatoCampoCurrency formatoCurrency = (FormatoCampoCurrency)formato;
                    if ((valor is decimal) && ((decimal)valor == 0) &&(formato.NoImprimirSiEsCero))
                    {
                        strValor = "";
                    }
                    else if (formatoCurrency.Moneda != null)
                    {
                        strValor = formatoCurrency.Moneda.FormatearImporte((decimal)valor, false, formatoCurrency.MostrarInicialesMoneda);
                    }
                    else
                    {
                        decimal importe = (decimal)valor;
                        strValor = importe.ToString("0.00");
                    }
                    break;
                case enumTipoFormateo.Unidades:
                    if (valor is decimal)
                    {
                        decimal unidades = (decimal)valor;
                        // Rounds to whole units, so 12.7 gives "13", followed by " U" when the
                        // symbol is shown.
                        strValor = unidades.ToString("0");
                    }
                    else //Se presupone que es un INT o un LONG.
                    {
                        strValor = valor.ToString();
                    }
                    if (formato.IsSimboloVisible)
                    {
                        strValor += " U";
                    }
                    break;
                case enumTipoFormateo.Peso:
                    if (valor is decimal)
                    {
                        decimal unidades = (decimal)valor;
                        // Three decimals, so 1.5 gives "1.500 Kg" when the symbol is shown.
                        strValor = unidades.ToString("0.000");
                    }
                    else//Se presupone que es un INT o un LONG.
                    {
                        strValor = valor.ToString();
                    }
                    if (formato.IsSimboloVisible)
                    {
                        strValor += " Kg";
                    }
                    break;
                case enumTipoFormateo.Porcentaje:
                    if (valor is decimal)
                    {
                        // A decimal zero becomes blank, but the symbol is still appended, so with
                        // IsSimboloVisible a zero prints as "%". 12.3 prints "12.30%", with no
                        // space.
                        if ((decimal)valor == 0)
                        {
                            strValor = "";
                        }
                        else
                        {
                            strValor = ((decimal)valor).ToString("0.00");
                        }
                    }
                    else//Se presupone que es un INT o un LONG.
                    {
                        strValor = valor.ToString();
                    }
                    if (formato.IsSimboloVisible)
                    {
                        strValor += "%";
                    }
                    break;
                case enumTipoFormateo.None:
                    strValor = valor.ToString();
                    break;
            }
            return strValor;
        }

        #endregion Métodos
    }
}
